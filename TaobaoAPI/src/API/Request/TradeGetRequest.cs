/*
 * Describes a single-trade lookup: the method name plus the fields and tid parameters, each
 * omitted when null.
 */
using API.Code;

namespace API.Request
{
    /// <summary>
    /// taobao.trade.get 获取单笔交易的部分信息
    /// </summary>
    public class TradeGetRequest : ITopRequest
    {
        public FieldsList FieldsList { get; set; }

        /// <summary>
        /// 交易编号
        /// </summary>
        public string Tid { get; set; }

        /// <summary>
        /// 此接口总是需要SessionKey
        /// </summary>
        public bool IsNeedSessionKey
        {
            // Fixed at true and not part of ITopRequest, so only code that knows this type can
            // read it.
            get { return true; }
        }

        public string GetApiName()
        {
            return "taobao.trade.get";
        }

        public KeyValuePairs GetParameters()
        {
            KeyValuePairs parameters = new KeyValuePairs();
            // FieldsList.ToString supplies the normalized comma list as the fields value.
            if (FieldsList != null) parameters.Add(new KeyValuePair("fields", FieldsList.ToString()));
            if (Tid != null) parameters.Add(new KeyValuePair("tid", Tid));
            return parameters;
        }
    }
}
