/*
 * View models for trade cards, plus the observable lists that hold them for binding.
 * TradeToViewModel copies a Trade's totals and its first Order into notifying properties. The
 * getters then format the raw strings for display: null or "N/A" becomes empty text, and currency
 * and shipping labels are added. Setting OrderSum also sets OtherOrdersNum, and setting Price or
 * Num rebuilds PriceNum, so the derived texts follow their sources. Inside the design tool, the
 * constructors fill sample values and the parameterless list constructors add default-constructed
 * items so the lists have rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using API.Domain;
using TaoWP.ViewModel;
using System.Windows.Media.Imaging;

namespace TaoWP.ViewModel
{
    /// <summary>
    /// Display model for one trade card; MyTaobaoPivotPageTradeViewModel below has the same members
    /// with the same code.
    /// </summary>
    public class PanoramaPageWaitSendViewModel : ViewModelBase
    {
        /// <summary>
        /// 卖家昵称
        /// </summary>
        private string sellerNick;

        /// <summary>
        /// A binding never receives null here: an unset nickname reads as an empty string.
        /// </summary>
        public string SellerNick
        {
            get
            {
                if (sellerNick == null)
                {
                    return "";
                }
                else
                {
                    return sellerNick;
                }
            }
            set
            {
                // Skipping equal values means reapplying the same trade raises no PropertyChanged
                // for this property.
                if (sellerNick == value)
                {
                    return;
                }
                sellerNick = value;
                RaisePropertyChanged("SellerNick");
            }
        }
        /// <summary>
        /// Holds the creation time as the raw text from Trade.Created; no parsing or date
        /// formatting happens in this class.
        /// </summary>
        private string createdTime;

        public string CreatedTime
        {
            get
            {
                if (createdTime == null)
                {
                    return "";
                }
                else
                {
                    return createdTime;
                }
            }
            set
            {
                if (createdTime == value)
                {
                    return;
                }
                createdTime = value;
                RaisePropertyChanged("CreatedTime");
            }
        }
        /// <summary>
        /// Holds the raw amount text; the total label and the yuan sign are only added when the
        /// value is read.
        /// </summary>
        private string payment;

        public string Payment
        {
            get
            {
                if (payment == null)
                {
                    return "";
                }
                else
                {
                    // For example, a stored "200.00" reads as "总计:￥200.00", where the prefix
                    // labels it as the total.
                    return "总计:￥" + payment;
                }
            }
            set
            {
                if (payment == value)
                {
                    return;
                }
                payment = value;
                RaisePropertyChanged("Payment");
            }
        }

        /// <summary>
        /// Number of orders in the trade, taken from trade.Orders.Count.
        /// </summary>
        private int orderSum;

        public int OrderSum
        {
            get
            {
                return orderSum;
            }
            set
            {
                if (orderSum == value)
                {
                    return;
                }
                orderSum = value;
                // Derives the count of further orders before OrderSum itself is announced. For
                // example, 2 orders give "1", shown as "More(1)". One order gives "0" and zero
                // orders give "-1", and both show as empty text.
                this.OtherOrdersNum = (this.OrderSum - 1).ToString();
                RaisePropertyChanged("OrderSum");
            }
        }

        private string postFee;

        public string PostFee
        {
            get
            {
                if (postFee == null)
                {
                    return "";
                }
                else
                {
                    // For example, "10.00" reads as "(含快递:10.00)", a note that the total includes
                    // express shipping.
                    return "(含快递:" + postFee + ")";
                }
            }
            set
            {
                if (postFee == value)
                {
                    return;
                }
                postFee = value;
                RaisePropertyChanged("PostFee");
            }
        }

        private string status;

        public string Status
        {
            get
            {
                // Until the setter first runs the field is null, so Status reads as empty text.
                if (status == null || status == "N/A")
                {
                    return "";
                }
                else
                {
                    return status;
                }
            }
            set
            {
                // Compares and stores the translated label, not the raw code. So two different
                // codes with the same label, such as two unknown codes that both map to "未知状态",
                // raise no second event.
                if (status == ChangeStatus(value))
                {
                    return;
                }
                status = ChangeStatus(value);
                RaisePropertyChanged("Status");
            }
        }

        private string title;

        public string Title
        {
            get
            {
                // Both null and the placeholder "N/A" read as empty text, so the title line never
                // shows the placeholder.
                if (title == null || title == "N/A")
                {
                    return "";
                }
                else
                {
                    return title;
                }
            }
            set
            {
                if (title == value)
                {
                    return;
                }
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        private string skuPropertiesName;

        public string SkuPropertiesName
        {
            get
            {
                // SKU properties text, for example "套餐一" in the design data; null or "N/A" reads
                // as empty.
                if (skuPropertiesName == null || skuPropertiesName == "N/A")
                {
                    return "";
                }
                else
                {
                    return skuPropertiesName;
                }
            }
            set
            {
                if (skuPropertiesName == value)
                {
                    return;
                }
                skuPropertiesName = value;
                RaisePropertyChanged("SkuPropertiesName");
            }
        }

        /// <summary>
        /// Null when no picture was set or goods pictures are switched off; the getter then
        /// substitutes the bundled default image.
        /// </summary>
        private BitmapSource picPath;

        public BitmapSource PicPath
        {
            get
            {
                if (picPath == null)
                {
                    // Builds a new BitmapImage from the relative resource path on every read while
                    // the field is null.
                    return new BitmapImage(new Uri("image/GoodsDefault.jpg", UriKind.Relative));
                }
                else
                {
                    return picPath;
                }
            }
            set
            {
                // Compares references, so assigning a newly built ImageCache raises PicPath even
                // when it uses the same picture URL as before.
                if (picPath == value)
                {
                    return;
                }
                picPath = value;
                RaisePropertyChanged("PicPath");
            }
        }
        
        private string price;

        public string Price
        {
            get
            {
                if (price == null || price == "N/A")
                {
                    return "";
                }
                else
                {
                    return price;
                }
            }
            set
            {
                if (price == value)
                {
                    return;
                }
                price = value;
                // Passes Price only to trigger the PriceNum setter, which rebuilds its text from
                // both Price and Num. While Num is still empty, as when Price is set first, the
                // result is empty.
                this.PriceNum = this.Price;
                RaisePropertyChanged("Price");
            }
        }

        private string num;

        public string Num
        {
            get
            {
                if (num == null || num == "N/A")
                {
                    return "";
                }
                else
                {
                    return num;
                }
            }
            set
            {
                if (num == value)
                {
                    return;
                }
                num = value;
                // Setting Num after Price completes the pair. For example, Price "1000.00" and Num
                // "3" make PriceNum "￥1000.00*3".
                this.PriceNum = this.Num;
                RaisePropertyChanged("Num");
            }
        }

        private string priceNum;

        public string PriceNum
        {
            get
            {
                if (priceNum == null || priceNum == "N/A")
                {
                    return "";
                }
                else
                {
                    return priceNum;
                }
            }
            set
            {
                // The incoming value is used only for this equality check; the text stored below
                // is built from Price and Num instead.
                if (priceNum == value)
                {
                    return;
                }

                // Checks the formatted getters, so a null or "N/A" Price or Num leaves PriceNum
                // empty rather than showing a partial "￥x*".
                if (this.Price != "" && this.Num != "")
                {
                    priceNum = "￥" + this.Price + "*" + this.Num;
                }
                else
                {
                    priceNum = "";
                }

                RaisePropertyChanged("PriceNum");
            }
        }

        private string otherOrdersNum;

        public string OtherOrdersNum
        {
            get
            {
                try
                {
                    // Int32.Parse throws on null or non-numeric text, and the catch below turns
                    // that into empty text, so an unset count shows nothing; zero or negative
                    // counts also show nothing.
                    if (Int32.Parse(otherOrdersNum) > 0)
                    {
                        // For example, a stored "3" reads as "More(3)", meaning three orders
                        // beyond the one shown on the card.
                        return "More(" + this.otherOrdersNum + ")";
                    }
                    return "";
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                if (otherOrdersNum == value)
                {
                    return;
                }
                otherOrdersNum = value;
                RaisePropertyChanged("OtherOrdersNum");
            }
        }

        public PanoramaPageWaitSendViewModel()
        {
            // Sample values exist only on the design surface; at run time every property stays
            // unset until TradeToViewModel fills it.
            if (DesignerProperties.IsInDesignTool)
            {
                this.SellerNick = "卖家昵称";
                this.CreatedTime = "2012-02-19 00:00:00";
                this.Payment = "200.00";
                this.OrderSum = 2;
                this.PostFee = "10.00";
                this.PicPath = new BitmapImage(new Uri("image/GoodsDefault.jpg", UriKind.Relative));
                this.Status = "TRADE_FINISHED";
                this.Title = "正品行货 lumia 800(标题)";
                this.SkuPropertiesName = "套餐一";
                this.Price = "1000.00";
                this.Num = "3";
            }
        }

        /// <summary>
        /// Fills the card from a Trade: totals come from the trade, and item details come only from
        /// the first order. The trade must hold at least one order, because Orders[0] is read.
        /// </summary>
        public void TradeToViewModel(Trade trade)
        {
            this.SellerNick = trade.SellerNick;
            this.CreatedTime = trade.Created;
            this.Payment = trade.Payment;
            this.OrderSum = trade.Orders.Count;
            this.PostFee = trade.PostFee;
            Order order = trade.Orders[0];
            this.Title = order.Title;
            // Reads the setting on every call, so a changed setting affects the next trade
            // converted. When the setting is off, PicPath becomes null and the getter shows the
            // default image.
            if (TaoWPCode.Setting.GetSetting().IsShowGoodsPic)
            {
                // ImageCache is assigned where a BitmapSource is expected and is built from the
                // order's picture URL.
                this.PicPath = new TaoWPCode.ImageCache(order.PicPath);
            }
            else
            {
                this.PicPath = null;
            }
            // Passes the raw status code; the setter stores its display label.
            this.Status = order.Status;
            this.SkuPropertiesName = order.SkuPropertiesName;
            // Price is set before Num, so the PriceNum text is complete once Num is assigned on
            // the next line.
            this.Price = order.Price;
            this.Num = order.Num.ToString();
        }

        /// <summary>
        /// Maps a trade status code to its Chinese display label. For example, "WAIT_BUYER_PAY"
        /// becomes "等待付款" (awaiting payment). Any other input, null included, falls to the default
        /// "未知状态" (unknown status).
        /// </summary>
        private string ChangeStatus(string s)
        {
            switch (s)
            {
                case "TRADE_NO_CREATE_PAY": return "未创建支付宝交易";
                case "WAIT_BUYER_PAY": return "等待付款";
                case "WAIT_SELLER_SEND_GOODS": return "等待发货";
                case "WAIT_BUYER_CONFIRM_GOODS": return "等待确认收货";
                case "TRADE_BUYER_SIGNED": return "已签收（货到付款）";
                case "TRADE_FINISHED": return "交易成功";
                case "TRADE_CLOSED": return "退款成功";
                case "TRADE_CLOSED_BY_TAOBAO": return "交易关闭";
                default: return "未知状态";
            }
        }
    }

    /// <summary>
    /// 用于显示一个交易
    /// </summary>
    public class MyTaobaoPivotPageTradeViewModel : ViewModelBase
    {
        /// <summary>
        /// 卖家昵称
        /// </summary>
        private string sellerNick;

        /// <summary>
        /// Same rule as the wait-send card: an unset nickname reads as empty text instead of null.
        /// </summary>
        public string SellerNick
        {
            get
            {
                if (sellerNick == null)
                {
                    return "";
                }
                else
                {
                    return sellerNick;
                }
            }
            set
            {
                if (sellerNick == value)
                {
                    return;
                }
                sellerNick = value;
                RaisePropertyChanged("SellerNick");
            }
        }
        private string createdTime;

        public string CreatedTime
        {
            get
            {
                if (createdTime == null)
                {
                    return "";
                }
                else
                {
                    return createdTime;
                }
            }
            set
            {
                if (createdTime == value)
                {
                    return;
                }
                createdTime = value;
                RaisePropertyChanged("CreatedTime");
            }
        }
        private string payment;

        public string Payment
        {
            get
            {
                if (payment == null)
                {
                    return "";
                }
                else
                {
                    // The stored amount gains the total label and yuan sign only on read, e.g.
                    // "200.00" becomes "总计:￥200.00".
                    return "总计:￥" + payment;
                }
            }
            set
            {
                if (payment == value)
                {
                    return;
                }
                payment = value;
                RaisePropertyChanged("Payment");
            }
        }

        /// <summary>
        /// Order count of the trade; its setter drives OtherOrdersNum.
        /// </summary>
        private int orderSum;

        public int OrderSum
        {
            get
            {
                return orderSum;
            }
            set
            {
                if (orderSum == value)
                {
                    return;
                }
                orderSum = value;
                // Keeps the "More(n)" text in step with the order count; a single order yields
                // "0", so no "More" text appears.
                this.OtherOrdersNum = (this.OrderSum - 1).ToString();
                RaisePropertyChanged("OrderSum");
            }
        }

        private string postFee;

        public string PostFee
        {
            get
            {
                if (postFee == null)
                {
                    return "";
                }
                else
                {
                    return "(含快递:" + postFee + ")";
                }
            }
            set
            {
                if (postFee == value)
                {
                    return;
                }
                postFee = value;
                RaisePropertyChanged("PostFee");
            }
        }

        private string status;

        public string Status
        {
            get
            {
                if (status == null || status == "N/A")
                {
                    return "";
                }
                else
                {
                    return status;
                }
            }
            set
            {
                // A null or unrecognised code becomes "未知状态" through ChangeStatus, so Status is
                // never empty once it has been set.
                if (status == ChangeStatus(value))
                {
                    return;
                }
                status = ChangeStatus(value);
                RaisePropertyChanged("Status");
            }
        }

        private string title;

        public string Title
        {
            get
            {
                if (title == null || title == "N/A")
                {
                    return "";
                }
                else
                {
                    return title;
                }
            }
            set
            {
                if (title == value)
                {
                    return;
                }
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        private string skuPropertiesName;

        public string SkuPropertiesName
        {
            get
            {
                // Null or the "N/A" placeholder reads as empty, so a missing SKU leaves that line
                // blank.
                if (skuPropertiesName == null||skuPropertiesName=="N/A")
                {
                    return "";
                }
                else
                {
                    return skuPropertiesName;
                }
            }
            set
            {
                if (skuPropertiesName == value)
                {
                    return;
                }
                skuPropertiesName = value;
                RaisePropertyChanged("SkuPropertiesName");
            }
        }

        private BitmapSource picPath;

        public BitmapSource PicPath
        {
            get
            {
                if (picPath == null)
                {
                    // Default picture whenever the field is null, including when goods pictures
                    // are switched off in settings.
                    return new BitmapImage(new Uri("image/GoodsDefault.jpg", UriKind.Relative));
                }
                else
                {
                    return picPath;
                }
            }
            set
            {
                if (picPath == value)
                {
                    return;
                }
                picPath = value;
                RaisePropertyChanged("PicPath");
            }
        }
        
        private string price;

        public string Price
        {
            get
            {
                if (price == null||price=="N/A")
                {
                    return "";
                }
                else
                {
                    return price;
                }
            }
            set
            {
                if (price == value)
                {
                    return;
                }
                price = value;
                // Price and Num both pass through the PriceNum setter. Whichever one is set last
                // triggers the rebuild that sees both values.
                this.PriceNum = this.Price;
                RaisePropertyChanged("Price");
            }
        }

        private string num;

        public string Num
        {
            get
            {
                if (num == null || num == "N/A")
                {
                    return "";
                }
                else
                {
                    return num;
                }
            }
            set
            {
                if (num == value)
                {
                    return;
                }
                num = value;
                // Num is set last in TradeToViewModel, so this call is what normally produces the
                // final "￥price*num" text.
                this.PriceNum = this.Num;
                RaisePropertyChanged("Num");
            }
        }

        private string priceNum;

        public string PriceNum
        {
            get
            {
                if (priceNum == null || priceNum == "N/A")
                {
                    return "";
                }
                else
                {
                    return priceNum;
                }
            }
            set
            {
                if (priceNum == value)
                {
                    return;
                }

                // Both parts must be non-empty. For example, Price "5.00" with an empty Num gives
                // "", while Price "5.00" with Num "2" gives "￥5.00*2".
                if (this.Price != "" && this.Num != "")
                {
                    priceNum = "￥" + this.Price + "*" + this.Num;
                }
                else
                {
                    priceNum = "";
                }

                RaisePropertyChanged("PriceNum");
            }
        }

        private string otherOrdersNum;

        public string OtherOrdersNum
        {
            get
            {
                try
                {
                    // Null or unparsable text ends in the catch below and shows nothing, as do
                    // zero and negative counts.
                    if (Int32.Parse(otherOrdersNum) > 0)
                    {
                        return "More(" + this.otherOrdersNum+")";
                    }
                    return "";
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                if (otherOrdersNum == value)
                {
                    return;
                }
                otherOrdersNum = value;
                RaisePropertyChanged("OtherOrdersNum");
            }
        }

        public MyTaobaoPivotPageTradeViewModel()
        {
            // Design-surface sample data only; at run time the card stays empty until
            // TradeToViewModel runs.
            if (DesignerProperties.IsInDesignTool)
            {
                this.SellerNick = "卖家昵称";
                this.CreatedTime = "2012-02-19 00:00:00";
                this.Payment = "200.00";
                this.OrderSum = 2;
                this.PostFee = "10.00";
                this.PicPath = new BitmapImage(new Uri("image/GoodsDefault.jpg", UriKind.Relative));
                this.Status = "TRADE_FINISHED";
                this.Title = "正品行货 lumia 800(标题)";
                this.SkuPropertiesName = "套餐一";
                this.Price = "1000.00";
                this.Num = "3";
            }
        }

        /// <summary>
        /// Same conversion as the wait-send card. A trade needs at least one order, because
        /// Orders[0] supplies the title, picture, status, price and quantity.
        /// </summary>
        public void TradeToViewModel(Trade trade)
        {
            this.SellerNick = trade.SellerNick;
            this.CreatedTime = trade.Created;
            this.Payment = trade.Payment;
            this.OrderSum = trade.Orders.Count;
            this.PostFee = trade.PostFee;
            Order order = trade.Orders[0];
            this.Title = order.Title;
            // Goods pictures load through ImageCache only when the stored setting allows them;
            // otherwise PicPath falls back to the default picture.
            if (TaoWPCode.Setting.GetSetting().IsShowGoodsPic)
            {
                this.PicPath = new TaoWPCode.ImageCache(order.PicPath);
            }
            else
            {
                this.PicPath = null;
            }
            this.Status = order.Status;
            this.SkuPropertiesName = order.SkuPropertiesName;
            this.Price = order.Price;
            this.Num = order.Num.ToString();
        }

        /// <summary>
        /// Second copy of the status table; a label changed in only one of the two classes would
        /// make the two cards disagree for the same trade.
        /// </summary>
        private string ChangeStatus(string s)
        {
            switch (s)
            {
                case "TRADE_NO_CREATE_PAY": return "未创建支付宝交易";
                case "WAIT_BUYER_PAY": return "等待付款";
                case "WAIT_SELLER_SEND_GOODS": return "等待发货";
                case "WAIT_BUYER_CONFIRM_GOODS": return "等待确认收货";
                case "TRADE_BUYER_SIGNED": return "已签收（货到付款）";
                case "TRADE_FINISHED": return "交易成功";
                case "TRADE_CLOSED": return "退款成功";
                case "TRADE_CLOSED_BY_TAOBAO": return "交易关闭";
                default: return "未知状态";
            }
        }
    }

    /// <summary>
    /// Bindable list of trade cards that raises collection-change events as items are added or
    /// removed.
    /// </summary>
    public class MyTaobaoPivotPageTrades : ObservableCollection<MyTaobaoPivotPageTradeViewModel>
    {
        public MyTaobaoPivotPageTrades()
        {
            // Inside the design tool, five default items are added, and each one carries the
            // sample data from its own constructor.
            if (DesignerProperties.IsInDesignTool)
            {
                for (int i = 0; i < 5; i++)
                {
                    Add(new MyTaobaoPivotPageTradeViewModel());
                }
            }
        }

        /// <summary>
        /// Starts the collection with the given list's items, in their order.
        /// </summary>
        public MyTaobaoPivotPageTrades(List<MyTaobaoPivotPageTradeViewModel> mainUIPageTradeViewModel)
            : base(mainUIPageTradeViewModel)
        { }

        public MyTaobaoPivotPageTrades(IEnumerable<MyTaobaoPivotPageTradeViewModel> collection)
            : base(collection)
        { }
    }

    /// <summary>
    /// Bindable list of tracking steps for one order.
    /// </summary>
    public class MyOrderPivotPageTransitStepInfos : ObservableCollection<MyOrderPivotPageTransitStepInfoViewModel>
    {
        public MyOrderPivotPageTransitStepInfos()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                // Three sample steps for the designer, each showing the sample description and
                // time.
                for (int i = 0; i < 3; i++)
                {
                    Add(new MyOrderPivotPageTransitStepInfoViewModel());
                }
            }
        }

        public MyOrderPivotPageTransitStepInfos(List<MyOrderPivotPageTransitStepInfoViewModel> mainUIPageOrderViewModel)
            : base(mainUIPageOrderViewModel)
        { }

        public MyOrderPivotPageTransitStepInfos(IEnumerable<MyOrderPivotPageTransitStepInfoViewModel> collection)
            : base(collection)
        { }
    }

    /// <summary>
    /// Bindable list of MyOrderPivotPageOrderViewModel items.
    /// </summary>
    public class MyOrderPivotPageOrders : ObservableCollection<MyOrderPivotPageOrderViewModel>
    {
        public MyOrderPivotPageOrders()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                // Five default-constructed items, added only inside the design tool.
                for (int i = 0; i < 5; i++)
                {
                    Add(new MyOrderPivotPageOrderViewModel());
                }
            }
        }

        /// <summary>
        /// Starts the collection with the given list's items, in their order.
        /// </summary>
        public MyOrderPivotPageOrders(List<MyOrderPivotPageOrderViewModel> mainUIPageTradeViewModel)
            : base(mainUIPageTradeViewModel)
        { }

        public MyOrderPivotPageOrders(IEnumerable<MyOrderPivotPageOrderViewModel> collection)
            : base(collection)
        { }
    }
}
