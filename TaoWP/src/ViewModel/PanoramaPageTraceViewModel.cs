/*
 * View model for one trade and its shipment trail. TradeToViewModel fills the trade-level fields
 * plus the item details of the trade's first order. TraceToViewModel fills the carrier, waybill
 * number and trail status, and wraps each transit step in a PanoramaPageStepInfoViewModel. Setters
 * raise PropertyChanged only on change, and three of them update derived properties: OrderSum sets
 * OtherOrdersNum, StepInfoList sets LatestStepInfo, and Price or Num rebuild PriceNum. Several
 * getters add Chinese display prefixes or fall back to empty text or a default picture. Sample
 * data is filled in when running in the designer.
 */
using System;
using GalaSoft.MvvmLight;
using API;
using API.Domain;
using API.Request;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using TaoWPCode;

namespace TaoWP.ViewModel
{
    /// <summary>
    /// TaoWP.View.Orders.PanoramaPageTrace.xaml 对应的 ViewModel
    /// </summary>
    public class PanoramaPageTraceViewModel : ViewModelBase
    {
        #region
        /// <summary>
        /// 卖家
        /// </summary>
        private string sellerNick;
        /// <summary>
        /// 创建订单时间
        /// </summary>
        private string createdTime;
        /// <summary>
        /// 实付款
        /// </summary>
        private string payment;
        /// <summary>
        /// 子订单数
        /// </summary>
        private int orderSum;
        /// <summary>
        /// 快递
        /// </summary>
        private string postFee;
        /// <summary>
        /// 交易状态
        /// 可选值:
        /// 
        /// TRADE_NO_CREATE_PAY(没有创建支付宝交易) 
        /// WAIT_BUYER_PAY(等待买家付款) 
        /// SELLER_CONSIGNED_PART(卖家部分发货) 
        /// WAIT_SELLER_SEND_GOODS(等待卖家发货,即:买家已付款) 
        /// WAIT_BUYER_CONFIRM_GOODS(等待买家确认收货,即:卖家已发货) 
        /// TRADE_BUYER_SIGNED(买家已签收,货到付款专用) 
        /// TRADE_FINISHED(交易成功) 
        /// TRADE_CLOSED(付款以后用户退款成功，交易自动关闭) 
        /// TRADE_CLOSED_BY_TAOBAO(付款以前，卖家或买家主动关闭交易) 
        /// PAY_PENDING(国际信用卡支付付款确认中) 
        /// </summary>
        private string status;
        /// <summary>
        /// 商品标题
        /// </summary>
        private string title;
        /// <summary>
        /// 商品规格
        /// </summary>
        private string skuPropertiesName;
        /// <summary>
        /// 物品图片1
        /// </summary>
        private BitmapSource picPath;
        /// <summary>
        /// 价格
        /// </summary>
        private string price;
        /// <summary>
        /// 数量
        /// </summary>
        private string num;
        /// <summary>
        /// 物流公司名称
        /// </summary>
        private string companyName;
        /// <summary>
        /// 运单号
        /// </summary>
        private string outSid;
        /// <summary>
        /// 物流状态
        /// </summary>
        private string traceStatus;
        /// <summary>
        /// 物流订单列表
        /// </summary>
        private PanoramaPageStepInfos stepInfoList;
        /// <summary>
        /// 价格 x 数量
        /// </summary>
        private string priceNum;
        /// <summary>
        /// 其他子订单数量
        /// </summary>
        private string otherOrdersNum;
        /// <summary>
        /// 最后一条物流详细信息
        /// </summary>
        private PanoramaPageStepInfoViewModel latestStepInfo;
        #endregion

        #region API.Request.Trace.Get用到的参数
        /// <summary>
        /// A plain auto-property with no change notification. It is set by the two-argument
        /// constructor and by TradeToViewModel.
        /// </summary>
        public long Tid { get; set; }
        #endregion

        #region 公开属性
        /// <summary>
        /// 卖家
        /// </summary>
        public string SellerNick
        {
            get
            {
                // Unlike Title or Price, only null is replaced here. "N/A" would be shown as is.
                if (sellerNick != null)
                {
                    return sellerNick;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (sellerNick == value)
                    return;
                sellerNick = value;
                RaisePropertyChanged("SellerNick");
            }
        }
        /// <summary>
        /// 创建订单时间
        /// </summary>
        public string CreatedTime
        {
            get
            {
                if (createdTime != null)
                {
                    return createdTime;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (createdTime == value)
                    return;
                createdTime = value;
                RaisePropertyChanged("CreatedTime");
            }
        }
        /// <summary>
        /// 实付款
        /// </summary>
        public string Payment
        {
            get
            {
                if (payment != null)
                {
                    // For example, "200.00" is shown as "总计:￥200.00". A null payment shows
                    // nothing, with no prefix.
                    return "总计:￥" + payment;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (payment == value)
                    return;
                payment = value;
                RaisePropertyChanged("Payment");
            }
        }
        /// <summary>
        /// 子订单总数
        /// </summary>
        public int OrderSum
        {
            get
            {
                return orderSum;
            }
            set
            {
                if (orderSum == value)
                    return;
                orderSum = value;
                // Stores the count of orders besides the first as text. For example, OrderSum 2
                // gives "1", shown as "More(1)". OrderSum 1 gives "0", shown as "". Setting
                // OrderSum to 0 on a new instance returns early, leaving otherOrdersNum null, so
                // the getter also shows "".
                OtherOrdersNum = (OrderSum - 1).ToString();
                RaisePropertyChanged("OrderSum");
            }
        }
        /// <summary>
        /// 快递
        /// </summary>
        public string PostFee
        {
            get
            {
                if (postFee != null)
                {
                    // For example, "10.00" is shown as "(含快递:10.00)". Null shows nothing.
                    return "(含快递:" + postFee + ")";
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (postFee == value)
                    return;
                postFee = value;
                RaisePropertyChanged("PostFee");
            }
        }
        /// <summary>
        /// 交易状态
        /// 转换前可选值:
        /// 
        /// TRADE_NO_CREATE_PAY(没有创建支付宝交易) 
        /// WAIT_BUYER_PAY(等待买家付款) 
        /// SELLER_CONSIGNED_PART(卖家部分发货) 
        /// WAIT_SELLER_SEND_GOODS(等待卖家发货,即:买家已付款) 
        /// WAIT_BUYER_CONFIRM_GOODS(等待买家确认收货,即:卖家已发货) 
        /// TRADE_BUYER_SIGNED(买家已签收,货到付款专用) 
        /// TRADE_FINISHED(交易成功) 
        /// TRADE_CLOSED(付款以后用户退款成功，交易自动关闭) 
        /// TRADE_CLOSED_BY_TAOBAO(付款以前，卖家或买家主动关闭交易) 
        /// PAY_PENDING(国际信用卡支付付款确认中) 
        /// </summary>
        public string Status
        {
            get
            {
                if (status != null &&
                    status != "N/A")
                {
                    return status;
                }
                else
                {
                    return "";
                }
            }
            // Compares with the converted label, as in the order view model, and unknown or null
            // codes become "未知状态". TradeToViewModel sets it from the first order; the trail's
            // own status goes to TraceStatus.
            set
            {
                if (status == ChangeStatus(value))
                    return;
                status = ChangeStatus(value);
                RaisePropertyChanged("Status");
            }
        }
        /// <summary>
        /// 商品标题
        /// </summary>
        public string Title
        {
            get
            {
                if (title != null &&
                    title != "N/A")
                {
                    return title;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (title == value)
                    return;
                title = value;
                RaisePropertyChanged("Title");
            }
        }
        /// <summary>
        /// 商品规格
        /// </summary>
        public string SkuPropertiesName
        {
            get
            {
                if (skuPropertiesName != null &&
                    skuPropertiesName != "N/A")
                {
                    return skuPropertiesName;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (skuPropertiesName == value)
                    return;
                skuPropertiesName = value;
                RaisePropertyChanged("SkuPropertiesName");
            }
        }
        /// <summary>
        /// 物品图片
        /// </summary>
        public BitmapSource PicPath
        {
            get
            {
                if (picPath != null)
                {
                    return picPath;
                }
                else
                {
                    // A new default BitmapImage is built on each read while no picture is set.
                    return new BitmapImage(new Uri("image/GoodsDefault.jpg", UriKind.Relative));
                }
            }
            set
            {
                if (picPath == value)
                    return;
                picPath = value;
                RaisePropertyChanged("PicPath");
            }
        }
        /// <summary>
        /// 单价
        /// </summary>
        public string Price
        {
            get
            {
                if (price != null &&
                    price != "N/A")
                {
                    return price;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (price == value)
                    return;
                price = value;
                // Triggers the PriceNum setter, which ignores the value and rebuilds "￥price*num"
                // once both Price and Num are non-empty. For example, Price "1000.00" and Num "3"
                // give "￥1000.00*3".
                PriceNum = Price;
                RaisePropertyChanged("Price");
            }
        }
        /// <summary>
        /// 数量
        /// </summary>
        public string Num
        {
            get
            {
                if (num != null &&
                    num != "N/A")
                {
                    return num;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (num == value)
                    return;
                num = value;
                // Whichever of Price and Num is set second completes PriceNum. TradeToViewModel
                // sets Price first.
                PriceNum = Num;
                RaisePropertyChanged("Num");
            }
        }
        /// <summary>
        /// 物流公司名称
        /// </summary>
        public string CompanyName
        {
            get
            {
                // There is no null check. Concatenating a null companyName yields just the prefix,
                // and the same holds for OutSid and TraceStatus.
                return "物流公司：" + companyName;
            }
            set
            {
                if (companyName == value)
                    return;
                companyName = value;
                RaisePropertyChanged("CompanyName");
            }
        }
        /// <summary>
        /// 运单号
        /// </summary>
        public string OutSid
        {
            get
            {
                return "运单号码：" + outSid;
            }
            set
            {
                if (outSid == value)
                    return;
                outSid = value;
                RaisePropertyChanged("OutSid");
            }
        }
        /// <summary>
        /// 物流状态
        /// </summary>
        public string TraceStatus
        {
            get
            {
                return "物流状态：" + traceStatus;
            }
            set
            {
                if (traceStatus == value)
                    return;
                traceStatus = value;
                RaisePropertyChanged("TraceStatus");
            }
        }
        /// <summary>
        /// 物流订单列表
        /// </summary>
        public PanoramaPageStepInfos StepInfoList
        {
            get
            {
                return stepInfoList;
            }
            set
            {
                // This is a reference comparison, so assigning the same list again does nothing.
                if (stepInfoList == value)
                    return;
                stepInfoList = value;
                // LatestStepInfo is the last element at assignment time, or null for a null or
                // empty list. Steps added to the same list afterwards do not update it; only a new
                // assignment does.
                LatestStepInfo = (value != null && value.Count > 0) ? value[value.Count - 1] : null;
                RaisePropertyChanged("StepInfoList");
            }
        }
        /// <summary>
        /// 价格 x 数量
        /// </summary>
        public string PriceNum
        {
            get
            {
                if (priceNum != null &&
                    priceNum != "N/A")
                {
                    return priceNum;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (priceNum == value)
                    return;
                // Reads Price and Num through their getters, so null or "N/A" in either gives "".
                if (Price != "" && Num != "")
                {
                    priceNum = "￥" + Price + "*" + Num;
                }
                else
                {
                    priceNum = "";
                }
                RaisePropertyChanged("PriceNum");
            }
        }
        /// <summary>
        /// 其他子订单数量
        /// </summary>
        public string OtherOrdersNum
        {
            get
            {
                try
                {
                    // int.Parse throws on null or non-numeric text, which is caught and shows "".
                    // For example, "3" shows "More(3)", while "0" or "-1" show "".
                    if (int.Parse(otherOrdersNum) > 0)
                    {
                        return "More(" + otherOrdersNum + ")";
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                if (otherOrdersNum == value)
                    return;
                otherOrdersNum = value;
                RaisePropertyChanged("OtherOrdersNum");
            }
        }
        /// <summary>
        /// 最后一条物流详细信息
        /// </summary>
        public PanoramaPageStepInfoViewModel LatestStepInfo {
            get {
                return latestStepInfo;
            }
            set
            {
                if (latestStepInfo == value)
                    return;
                latestStepInfo = value;
                RaisePropertyChanged("LatestStepInfo");
            }
        }
        #endregion

        #region 公共方法
        public PanoramaPageTraceViewModel()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                CompanyName = "韵达快运";
                OutSid = "1900120970006";
                TraceStatus = "卖家已发货";
                SellerNick = "sampleseller001";
                // An empty list sets LatestStepInfo to null.
                StepInfoList = new PanoramaPageStepInfos();
                PicPath = new BitmapImage(new Uri("image/GoodsDefault.jpg", UriKind.Relative));
                Status = "TRADE_FINISHED";
                Title = "正品行货 lumia 800(标题)";
                SkuPropertiesName = "套餐一";
                Price = "1000.00";
                Num = "3";
                CreatedTime = "2012-02-19 00:00:00";
                Payment = "200.00";
                OrderSum = 2;
                PostFee = "10.00";
            }
        }

        /// <summary>
        /// 构造ViewModel
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="sellerNick"></param>
        public PanoramaPageTraceViewModel(long tid, string sellerNick)
        {
            // Every other field stays at its default, so the getters return empty text, bare
            // prefixes or the default picture until the ToViewModel methods fill them.
            Tid = tid;
            SellerNick = sellerNick;
        }

        /// <summary>
        /// 将API.Trace对象转成ViewModel
        /// </summary>
        /// <param name="trace"></param>
        public void TraceToViewModel(API.Domain.Trace trace)
        {
            // trace and its TraceList must be non-null, because the loop enumerates TraceList
            // directly.
            CompanyName = trace.CompanyName;
            OutSid = trace.OutSid;
            TraceStatus = trace.Status;
            // A fresh list is built on each call, so the StepInfoList setter's reference check
            // always passes and LatestStepInfo is recomputed.
            PanoramaPageStepInfos stepInfoList = new PanoramaPageStepInfos();
            PanoramaPageStepInfoViewModel viewModel;
            foreach (TransitStepInfo i in trace.TraceList)
            {
                viewModel = new PanoramaPageStepInfoViewModel();
                viewModel.TransitStepInfoToViewModel(i);
                stepInfoList.Add(viewModel);
            }
            StepInfoList = stepInfoList;
        }

        /// <summary>
        /// 将API.Trade对象转成ViewModel
        /// </summary>
        /// <param name="trade"></param>
        public void TradeToViewModel(API.Domain.Trade trade)
        {
            Tid = trade.Tid;
            SellerNick = trade.SellerNick;
            CreatedTime = trade.Created;
            Payment = trade.Payment;
            // Setting OrderSum here also updates the "More(n)" text for the remaining orders.
            OrderSum = trade.Orders.Count;
            PostFee = trade.PostFee;
            // trade.Orders must hold at least one order. Only this first one supplies the title,
            // picture, status, spec and price shown.
            API.Domain.Order order = trade.Orders[0];
            Title = order.Title;
            // When the IsShowGoodsPic setting is on, an ImageCache for the first order's picture
            // is stored. Otherwise null is stored, so the getter shows the default picture.
            PicPath = Setting.GetSetting().IsShowGoodsPic ? new ImageCache(order.PicPath) : null;
            Status = order.Status;
            SkuPropertiesName = order.SkuPropertiesName;
            Price = order.Price;
            Num = order.Num.ToString();
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// The same mapping as in MyTaobaoPivotPageOrderViewModel: eight known codes get Chinese
        /// labels, and any other string, including null, becomes "未知状态".
        /// </summary>
        private string ChangeStatus(string s)
        {
            switch (s)
            {
                case "TRADE_NO_CREATE_PAY":
                    return "未创建支付宝交易";

                case "WAIT_BUYER_PAY":
                    return "等待付款";

                case "WAIT_SELLER_SEND_GOODS":
                    return "等待发货";

                case "WAIT_BUYER_CONFIRM_GOODS":
                    return "等待确认收货";

                case "TRADE_BUYER_SIGNED":
                    return "已签收（货到付款）";

                case "TRADE_FINISHED":
                    return "交易成功";

                case "TRADE_CLOSED":
                    return "退款成功";

                case "TRADE_CLOSED_BY_TAOBAO":
                    return "交易关闭";

                default:
                    return "未知状态";
            }

        }
        #endregion
    }
}
