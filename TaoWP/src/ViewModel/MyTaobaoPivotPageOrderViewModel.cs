/*
 * View model for one order line on the order list. OrderToViewModel copies the fields from an API
 * Order, and each setter raises PropertyChanged only when the stored value actually changes. The
 * string getters turn null and "N/A" into an empty string. PicPath falls back to a bundled default
 * picture. The Status setter stores a Chinese label produced by ChangeStatus rather than the API
 * code. Setting Price or Num triggers the PriceNum setter, which ignores the value passed in and
 * rebuilds "￥price*num" from the current Price and Num. In the designer, sample values are filled
 * in.
 */
using System;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using API.Domain;
using TaoWPCode;

namespace TaoWP.ViewModel
{
    /// <summary>
    /// TaoWP.View.Menu.MyTaobaoPivotPage.xaml 对应的 ViewModel
    /// </summary>
    public class MyTaobaoPivotPageOrderViewModel : ViewModelBase
    {
        #region 成员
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
        /// 价格 x 数量
        /// </summary>
        private string priceNum;
        #endregion

        #region 公开属性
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
                // "N/A" is treated the same as a missing value, so the view shows an empty string
                // for either.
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
            set
            {
                // The stored value is the converted label, so the comparison converts the incoming
                // code first. For example, setting "TRADE_FINISHED" twice raises PropertyChanged
                // only once. Codes with no case in ChangeStatus, such as SELLER_CONSIGNED_PART or
                // PAY_PENDING, and null all store "未知状态".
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
                    // When no picture is set, a new default BitmapImage is created on every read.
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
                // Price is passed only to trigger PriceNum's setter, which rebuilds the text from
                // both parts. For example, with Num still empty, setting Price to "1000.00" leaves
                // PriceNum "". A later Num of "3" then produces "￥1000.00*3".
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
                // Same recalculation as in Price. Whichever of the two is set second completes the
                // combined text.
                PriceNum = Num;
                RaisePropertyChanged("Num");
            }
        }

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
                // The early return compares the stored formatted text with the raw value passed
                // in. It therefore only skips when both are empty strings, for example when Num is
                // cleared while PriceNum is already "".
                if (priceNum == value)
                    return;
                // Both parts are read through their getters, so a null or "N/A" price or quantity
                // counts as empty and yields "".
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
        #endregion

        #region 公共方法
        public MyTaobaoPivotPageOrderViewModel()
        {
            // Outside the designer nothing is set, so the getters return "" and the default
            // picture until OrderToViewModel is called.
            if (DesignerProperties.IsInDesignTool)
            {
                PicPath = new BitmapImage(new Uri("image/GoodsDefault.jpg", UriKind.Relative));
                Status = "TRADE_FINISHED";
                Title = "正品行货 lumia 800(标题)";
                SkuPropertiesName = "套餐一";
                Price = "1000.00";
                Num = "3";
            }
        }

        /// <summary>
        /// 将API.Order对象转成ViewModel
        /// </summary>
        /// <param name="order"></param>
        public void OrderToViewModel(API.Domain.Order order)
        {
            // order must be non-null. Price is assigned before Num, so PriceNum is complete only
            // after the Num line.
            Title = order.Title;
            // When the IsShowGoodsPic setting is on, an ImageCache built from the order's picture
            // path is stored. Otherwise null is stored and the getter falls back to the default
            // picture.
            PicPath = Setting.GetSetting().IsShowGoodsPic ? new ImageCache(order.PicPath) : null;
            Status = order.Status;
            SkuPropertiesName = order.SkuPropertiesName;
            Price = order.Price;
            Num = order.Num.ToString();
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Maps eight Taobao trade-status codes to short Chinese labels for display. Any other
        /// string, including null, maps to "未知状态".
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
