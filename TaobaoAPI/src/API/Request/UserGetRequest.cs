/*
 * Describes a single-user lookup with optional fields and nick parameters; the caller sets whether
 * a session key is needed.
 */
using API.Code;

namespace API.Request
{
    /// <summary>
    /// taobao.user.get 获取单个用户信息
    /// </summary>
    public class UserGetRequest : ITopRequest
    {
        public FieldsList FieldsList { get; set; }

        /// <summary>
        /// 用户昵称，为null时取SessionKey对应的用户
        /// </summary>
        public string Nick { get; set; }

        /// <summary>
        /// Defaults to false and is not included in GetParameters.
        /// </summary>
        public bool IsNeedSessionKey { get; set; }

        public string GetApiName()
        {
            return "taobao.user.get";
        }

        public KeyValuePairs GetParameters()
        {
            KeyValuePairs parameters = new KeyValuePairs();
            if (FieldsList != null) parameters.Add(new KeyValuePair("fields", FieldsList.ToString()));
            if (Nick != null) parameters.Add(new KeyValuePair("nick", Nick));
            return parameters;
        }
    }
}
