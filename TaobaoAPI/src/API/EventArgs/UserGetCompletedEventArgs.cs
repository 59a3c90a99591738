namespace API.EventArgs
{
    /// <summary>
    /// 用户信息下载完成事件参数
    /// </summary>
    public class UserGetCompletedEventArgs
    {
        /// <summary>
        /// 用户信息，出错时为null
        /// </summary>
        public API.Domain.User Result { get; set; }
    }
}
