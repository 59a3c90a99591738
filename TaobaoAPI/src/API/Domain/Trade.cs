/*
 * Builds a Trade from one trade element of a response and parses its orders through
 * Order.ParseXElement; absent fields take TopObject's defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace API.Domain
{
    /// <summary>
    /// 交易
    /// </summary>
    public class Trade : TopObject
    {
        /// <summary>
        /// 交易编号
        /// </summary>
        public long Tid { get; set; }

        /// <summary>
        /// 卖家昵称
        /// </summary>
        public string SellerNick { get; set; }

        /// <summary>
        /// 交易创建时间
        /// </summary>
        public string Created { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        public string Payment { get; set; }

        /// <summary>
        /// 邮费
        /// </summary>
        public string PostFee { get; set; }

        /// <summary>
        /// 子订单
        /// </summary>
        public List<Order> Orders { get; set; }

        public static Trade ParseXElement(XElement trade)
        {
            // Orders is never null: with no orders element it is an empty list, and every child of
            // orders is parsed as an order whatever its name. A missing tid leaves Tid at 0.
            return new Trade()
            {
                Tid = GetLong(trade, "tid"),
                SellerNick = GetValue(trade, "seller_nick"),
                Created = GetValue(trade, "created"),
                Payment = GetValue(trade, "payment"),
                PostFee = GetValue(trade, "post_fee"),
                Orders = XElementsToList(trade.Element("orders")).Select(Order.ParseXElement).ToList()
            };
        }
    }
}
