/*
 * Names the logistics trace search method and supplies tid and seller_nick as parameters, leaving
 * out whichever is null.
 */
using API.Code;

namespace API.Request
{
    /// <summary>
    /// taobao.logistics.trace.search 物流流转信息查询
    /// </summary>
    public class LogisticsTraceSearchRequest : ITopRequest
    {
        /// <summary>
        /// 交易编号
        /// </summary>
        public string Tid { get; set; }

        /// <summary>
        /// 卖家昵称
        /// </summary>
        public string SellerNick { get; set; }

        public string GetApiName()
        {
            return "taobao.logistics.trace.search";
        }

        public KeyValuePairs GetParameters()
        {
            KeyValuePairs parameters = new KeyValuePairs();
            // Parameters come back in the order they were added, unsorted; with both properties
            // null the list is empty.
            if (Tid != null) parameters.Add(new KeyValuePair("tid", Tid));
            if (SellerNick != null) parameters.Add(new KeyValuePair("seller_nick", SellerNick));
            return parameters;
        }
    }
}
