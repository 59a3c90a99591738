/*
 * Loads Config.xml once, at type initialization, and answers endpoint addresses and
 * per-login-point credentials from it. The credentials are chosen by the LoginId that Oauth holds.
 * A missing element gives null through the string casts, while an unknown login point makes First
 * throw.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using API.Code;

namespace API
{
    /// <summary>
    /// 应用配置，读自随应用发布的Config.xml：网关地址、授权地址、令牌地址、回调地址，以及各登录点的AppKey与AppSecret
    /// </summary>
    public class Config
    {
        /// <summary>
        /// A failure to read the resource shows up as a TypeInitializationException on the first
        /// use of Config.
        /// </summary>
        private static XElement config = Load();

        private static XElement Load()
        {
            using (Stream stream = Application.GetResourceStream(new Uri("Config.xml", UriKind.Relative)).Stream)
            {
                return XElement.Load(stream);
            }
        }

        /// <summary>
        /// TOP网关地址
        /// </summary>
        public static string RestUri
        {
            get { return (string)config.Element("RestUri"); }
        }

        /// <summary>
        /// 刷新令牌所用的地址
        /// </summary>
        internal static string TokenUri
        {
            get { return (string)config.Element("TokenUri"); }
        }

        /// <summary>
        /// 保存各登录点令牌的Oauth
        /// </summary>
        public static Oauth oauth
        {
            // Looked up in the settings on every access.
            get { return Oauth.GetOauth(); }
        }

        /// <summary>
        /// 当前登录点的AppKey
        /// </summary>
        public static string AppKey
        {
            get { return GetAppKey(oauth.LoginId); }
        }

        /// <summary>
        /// 当前登录点的AppSecret
        /// </summary>
        public static string AppSecret
        {
            get { return GetAppSecret(oauth.LoginId); }
        }

        /// <summary>
        /// 当前登录点的SessionKey（access token），没有有效的SessionKey时抛出SessionKeyInvalidException
        /// </summary>
        public static string SessionKey
        {
            get
            {
                if (!oauth.IsSessionKeyValid())
                {
                    // Checked before Current is read, so Current is non-null on the line below.
                    throw new SessionKeyInvalidException("登录点" + oauth.LoginId + "没有有效的SessionKey");
                }
                return oauth.Current.AccessToken;
            }
        }

        /// <summary>
        /// 该登录点的登录授权地址
        /// </summary>
        public static string GetSessionKeyUri(string loginId)
        {
            // response_type=token asks for the token in the redirect, and Oauth.SetOauth then
            // parses it from the part after '#' or '?'.
            return (string)config.Element("AuthorizeUri") + "?response_type=token&client_id=" + Uri.EscapeDataString(GetAppKey(loginId))
                + "&redirect_uri=" + Uri.EscapeDataString((string)config.Element("RedirectUri"));
        }

        internal static string GetAppKey(string loginId)
        {
            return (string)GetLoginPoint(loginId).Attribute("AppKey");
        }

        internal static string GetAppSecret(string loginId)
        {
            return (string)GetLoginPoint(loginId).Attribute("AppSecret");
        }

        private static XElement GetLoginPoint(string loginId)
        {
            // Matches the Id attribute exactly. First throws InvalidOperationException when no
            // LoginPoint has that Id, for example a LoginId not listed in Config.xml.
            return config.Elements("LoginPoint").First(x => (string)x.Attribute("Id") == loginId);
        }
    }
}
