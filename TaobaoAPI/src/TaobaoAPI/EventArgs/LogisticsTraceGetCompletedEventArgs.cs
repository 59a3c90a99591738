using System;

namespace TaobaoAPI.EventArgs
{
    /// <summary>
    /// 物流数据下载完成事件处理参数
    /// </summary>
    public class LogisticsTraceGetCompletedEventArgs : API.EventArgs.LogisticsTraceGetCompletedEventArgs
    {
        /// <summary>
        /// 错误响应
        /// </summary>
        public TaobaoAPI.Error.ErrorResponse Error { get; set; }
    }
}
