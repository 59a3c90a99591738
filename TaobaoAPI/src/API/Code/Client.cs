using System;

namespace API.Code
{
    /// <summary>
    /// 客户端基类，保存请求地址与返回结果
    /// </summary>
    public class Client
    {
        /// <summary>
        /// 最近一次请求的地址
        /// </summary>
        protected string uri;

        /// <summary>
        /// 最近一次请求返回的原始数据
        /// </summary>
        protected string result;

        /// <summary>
        /// TOP协议要求的时间戳格式
        /// </summary>
        protected string GetTime(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
