using System;

namespace TaobaoAPI.EventArgs
{
    /// <summary>
    /// 交易数据下载完成事件参数
    /// </summary>
    public class TradeGetCompletedEventArgs : API.EventArgs.TradeGetCompletedEventArgs
    {
        /// <summary>
        /// 错误响应
        /// </summary>
        public TaobaoAPI.Error.ErrorResponse Error { get; set; }
    }
}
