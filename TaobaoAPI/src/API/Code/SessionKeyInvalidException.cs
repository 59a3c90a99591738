/*
 * Raised by Config.SessionKey when the active login point has no valid access token.
 */
using System;

namespace API.Code
{
    /// <summary>
    /// 当前登录点没有有效的SessionKey
    /// </summary>
    public class SessionKeyInvalidException : Exception
    {
        public SessionKeyInvalidException(string message) : base(message) { }
    }
}
