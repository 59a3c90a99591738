/*
 * Holds the display text for one order line. Each string property shows null and "N/A" as an empty
 * string and raises a change notification only when the stored value changes. Setting Price or Num
 * rebuilds PriceNum from both, and Status stores a Chinese label mapped from a trade status code.
 * OrderToViewModel fills every property except Status from an order, and the constructor sets
 * sample values only in the design tool.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using TaoWPCode;
using API.Domain;

namespace TaoWP.ViewModel
{
    /// <summary>
    /// 订单视图
    /// </summary>
    public class MyOrderPivotPageOrderViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string status;
        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get
            {
                if (status != null && status != "N/A")
                {
                    return status;
                }
                return "";
            }
            set
            {
                // The code is translated before the comparison, so once set, the field holds a
                // label, and a null or unknown code becomes "未知状态".
                if (status == ChangeStatus(value))
                {
                    return;
                }

                status = ChangeStatus(value);
                RaisePropertyChanged("Status");
            }
        }

        private string title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                if (title != null && title != "N/A")
                {
                    return title;
                }
                return "";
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
        /// <summary>
        /// 物品类型
        /// </summary>
        public string SkuPropertiesName
        {
            get
            {
                if (skuPropertiesName == null || skuPropertiesName == "N/A")
                {
                    return "";
                }
                return skuPropertiesName;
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
        /// <summary>
        /// 宝贝头像
        /// </summary>
        public BitmapSource PicPath
        {
            get
            {
                if (picPath != null)
                {
                    return picPath;
                }
                // While no picture is set, each read returns a new default image object.
                return new BitmapImage(new Uri("image/GoodsDefault.jpg", UriKind.Relative));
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
        /// <summary>
        /// 价格
        /// </summary>
        public string Price
        {
            get
            {
                if (price != null && price != "N/A")
                {
                    return price;
                }
                return "";
            }
            set
            {
                if (price == value)
                {
                    return;
                }

                price = value;
                // Passing Price only triggers the recompute in the PriceNum setter, which reads
                // Price and Num itself.
                PriceNum = Price;
                RaisePropertyChanged("Price");
            }
        }

        private string num;
        /// <summary>
        /// 数量
        /// </summary>
        public string Num
        {
            get
            {
                if (num != null && num != "N/A")
                {
                    return num;
                }
                return "";
            }
            set
            {
                if (num == value)
                {
                    return;
                }

                num = value;
                PriceNum = Num;
                RaisePropertyChanged("Num");
            }
        }

        private string priceNum;
        /// <summary>
        /// 总价格
        /// </summary>
        public string PriceNum
        {
            get
            {
                if (priceNum != null && priceNum != "N/A")
                {
                    return priceNum;
                }
                return "";
            }
            set
            {
                // The incoming value is used only for this equality check; the text is built from
                // Price and Num. Example: setting Price "1000.00" gives "" because Num is still
                // empty, and then setting Num "3" gives "￥1000.00*3".
                if (priceNum == value)
                {
                    return;
                }

                if (Price != "" && Num != "")
                {
                    priceNum = @"￥" + Price + @"*" + Num;
                }
                else
                {
                    priceNum = "";
                }
                
                RaisePropertyChanged("PriceNum");
            }
        }

        public MyOrderPivotPageOrderViewModel()
        {
            // Sample values appear only in the designer. At runtime every field starts null, so
            // the getters return "" and the default picture.
            if (System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                PicPath = new BitmapImage(new Uri("image/GoodsDefault.jpg", UriKind.Relative));
                Status = "TRADE_FINISHED";
                Title = "正品行货 lumia 800(标题)";
                SkuPropertiesName = "套餐一";
                Price = "1000.00";
                Num = "3";

            }
        }

        public void OrderToViewModel(Order order)
        {
            Title = order.Title;
            // When goods pictures are switched off in settings, the picture is null and the getter
            // falls back to the default image.
            PicPath = Setting.GetSetting().IsShowGoodsPic ? new ImageCache(order.PicPath) : null;
            SkuPropertiesName = order.SkuPropertiesName;
            Price = order.Price;
            Num = order.Num.ToString();
        }

        /// <summary>
        /// 状态汉化
        /// </summary>
        /// <param name="s">原状态码</param>
        /// <returns>译状态值</returns>
        private string ChangeStatus(string s)
        {
            // Unlisted codes, null included, map to the unknown-status label.
            switch (s)
            {
                case "TRADE_NO_CREATE_PAY":
                    return @"未创建支付宝交易";
                case "WAIT_BUYER_PAY":
                    return @"等待付款";
                case "WAIT_SELLER_SEND_GOODS":
                    return @"等待发货";
                case "WAIT_BUYER_CONFIRM_GOODS":
                    return @"等待确认收货";
                case "TRADE_BUYER_SIGNED":
                    return @"已签收（货到付款）";
                case "TRADE_FINISHED":
                    return @"交易成功";
                case "TRADE_CLOSED":
                    return @"退款成功";
                case "TRADE_CLOSED_BY_TAOBAO":
                    return @"交易关闭";
                default:
                    return @"未知状态";
            }
        }
    }
}
