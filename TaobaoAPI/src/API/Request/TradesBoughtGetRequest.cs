/*
 * Describes the bought-trades query with paging; fields and status are optional, while page_no and
 * page_size are always sent.
 */
using API.Code;

namespace API.Request
{
    /// <summary>
    /// taobao.trades.bought.get 买家已买到的交易
    /// </summary>
    public class TradesBoughtGetRequest : ITopRequest
    {
        public FieldsList FieldsList { get; set; }

        public long page_no { get; set; }

        public long page_size { get; set; }

        /// <summary>
        /// 交易状态，为null时不按状态筛选
        /// </summary>
        public string status { get; set; }

        public string GetApiName()
        {
            return "taobao.trades.bought.get";
        }

        public KeyValuePairs GetParameters()
        {
            KeyValuePairs parameters = new KeyValuePairs();
            if (FieldsList != null) parameters.Add(new KeyValuePair("fields", FieldsList.ToString()));
            // Sent even when unset, so a new request sends page_no=0 and page_size=0 unless both
            // are assigned; for example, page_no 2 is sent as "2".
            parameters.Add(new KeyValuePair("page_no", page_no.ToString()));
            parameters.Add(new KeyValuePair("page_size", page_size.ToString()));
            if (status != null) parameters.Add(new KeyValuePair("status", status));
            return parameters;
        }
    }
}
