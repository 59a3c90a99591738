/*
 * Maps one order element of a trade response onto an Order, reading each field through TopObject's
 * helpers, so absent text fields become "N/A" and an absent num becomes 0.
 */
using System.Xml.Linq;

namespace API.Domain
{
    /// <summary>
    /// 子订单
    /// </summary>
    public class Order : TopObject
    {
        /// <summary>
        /// 商品标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 商品图片地址
        /// </summary>
        public string PicPath { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public long Num { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 商品规格
        /// </summary>
        public string SkuPropertiesName { get; set; }

        public static Order ParseXElement(XElement order)
        {
            // Price stays as the returned text; num is the only parsed field, and non-numeric num
            // text throws FormatException.
            return new Order()
            {
                Title = GetValue(order, "title"),
                PicPath = GetValue(order, "pic_path"),
                Price = GetValue(order, "price"),
                Num = GetLong(order, "num"),
                Status = GetValue(order, "status"),
                SkuPropertiesName = GetValue(order, "sku_properties_name")
            };
        }
    }
}
