namespace API.EventArgs
{
    /// <summary>
    /// 交易数据下载完成事件参数
    /// </summary>
    public class TradeGetCompletedEventArgs
    {
        /// <summary>
        /// 交易，出错时为null
        /// </summary>
        public API.Domain.Trade Result { get; set; }
    }
}
