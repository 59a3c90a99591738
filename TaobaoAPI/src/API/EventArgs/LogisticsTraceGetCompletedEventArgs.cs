namespace API.EventArgs
{
    /// <summary>
    /// 物流数据下载完成事件参数
    /// </summary>
    public class LogisticsTraceGetCompletedEventArgs
    {
        /// <summary>
        /// 物流信息，出错时为null
        /// </summary>
        public API.Domain.Trace Result { get; set; }

        /// <summary>
        /// 所查询的交易编号，出错时也有
        /// </summary>
        public string Tid { get; set; }
    }
}
