using API.Code;

namespace API.Request
{
    /// <summary>
    /// TOP请求：接口名与该接口的应用级参数
    /// </summary>
    public interface ITopRequest
    {
        /// <summary>
        /// 应用级参数，值为null的参数不发送
        /// </summary>
        KeyValuePairs GetParameters();

        /// <summary>
        /// 接口名，例如taobao.user.get
        /// </summary>
        string GetApiName();
    }
}
