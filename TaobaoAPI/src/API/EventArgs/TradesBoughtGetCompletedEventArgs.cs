using System.Collections.Generic;

namespace API.EventArgs
{
    /// <summary>
    /// 已买到的交易下载完成事件参数
    /// </summary>
    public class TradesBoughtGetCompletedEventArgs
    {
        /// <summary>
        /// 交易列表，出错时为null
        /// </summary>
        public List<API.Domain.Trade> Result { get; set; }
    }
}
