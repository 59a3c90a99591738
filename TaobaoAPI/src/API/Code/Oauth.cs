/*
 * Holds one token per login point plus the active login point, and Save writes the whole object
 * back to isolated-storage settings whenever the login point or a token changes. SetOauth fills a
 * token from a login callback address. Refresh renews the active point's token over HTTP using its
 * refresh token. IsSessionKeyValid and IsRefreshTokenValid compare the stored expiry times with
 * the local clock. Config reads LoginId to pick the AppKey, AppSecret and SessionKey, so
 * ChangeLoginId and SetOauth decide the credentials of every later request.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Xml.Serialization;

namespace API.Code
{
    /// <summary>
    /// 八个登录点（VIP1..VIP4，普通1..普通4）各自的令牌，保存在独立存储中，重启后仍在
    /// </summary>
    public class Oauth
    {
        private static string saveName = "Oauth";

        /// <summary>
        /// Stops a second refresh request while one is in flight; it is set before the upload
        /// starts and cleared in the completion handler before the callback runs, so the callback
        /// may start another refresh.
        /// </summary>
        private bool isRefreshing;

        /// <summary>
        /// 当前登录点
        /// </summary>
        public string LoginId { get; set; }

        public List<OauthToken> Tokens { get; set; }

        public Oauth()
        {
            LoginId = "普通1";
            Tokens = new List<OauthToken>();
        }

        /// <summary>
        /// 唯一的Oauth
        /// </summary>
        public static Oauth GetOauth()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (!settings.Contains(saveName))
            {
                settings[saveName] = new Oauth();
            }
            return settings[saveName] as Oauth;
        }

        /// <summary>
        /// 当前登录点的令牌，没有时为null
        /// </summary>
        [XmlIgnore]
        internal OauthToken Current
        {
            // Only SetOauth adds tokens, and only when none exists for that login point, so at
            // most one token matches here.
            get { return Tokens.FirstOrDefault(x => x.LoginId == LoginId); }
        }

        /// <summary>
        /// 切换到该登录点，返回是否保存有它的令牌
        /// </summary>
        public bool ChangeLoginId(string loginId)
        {
            LoginId = loginId;
            Save();
            return Current != null;
        }

        /// <summary>
        /// 从登录回调地址中取出令牌、有效期与昵称，保存为该登录点的令牌，并切换到该登录点
        /// </summary>
        public void SetOauth(string loginId, string address)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // Everything after the first '#' or '?' is parsed; with neither, IndexOfAny gives -1
            // and the whole string is parsed. For example, #access_token=abc&expires_in=86400
            // yields access_token=abc and expires_in=86400.
            foreach (string pair in address.Substring(address.IndexOfAny(new char[] { '#', '?' }) + 1).Split('&'))
            {
                string[] keyValue = pair.Split('=');
                // Pieces without '=', or with more than one unescaped '=', are dropped, and a
                // repeated name keeps its last value.
                if (keyValue.Length == 2)
                {
                    values[keyValue[0]] = Uri.UnescapeDataString(keyValue[1]);
                }
            }
            LoginId = loginId;
            if (Current == null)
            {
                Tokens.Add(new OauthToken() { LoginId = loginId });
            }
            // A missing expires_in or re_expires_in makes SetToken throw here, so Save below is
            // not reached.
            SetToken(Current, name => values.ContainsKey(name) ? values[name] : null);
            Save();
        }

        public bool IsSessionKeyValid()
        {
            OauthToken token = Current;
            return token != null && !string.IsNullOrEmpty(token.AccessToken) && DateTime.Now < token.AccessTokenExpires;
        }

        public bool IsRefreshTokenValid()
        {
            OauthToken token = Current;
            return token != null && !string.IsNullOrEmpty(token.RefreshToken) && DateTime.Now < token.RefreshTokenExpires;
        }

        /// <summary>
        /// 用refresh token到令牌地址刷新当前登录点的令牌，完成后回调"刷新成功"或"刷新失败"，
        /// 已在刷新时回调"正在刷新请稍后"；没有有效的refresh token时不刷新，返回false
        /// </summary>
        public bool Refresh(Action<string> callback)
        {
            if (!IsRefreshTokenValid())
            {
                // No callback is made on this path.
                return false;
            }
            if (isRefreshing)
            {
                callback("正在刷新请稍后");
                return true;
            }
            isRefreshing = true;
            // Captured before the request, so the response updates the login point that started
            // the refresh even if LoginId changes meanwhile.
            OauthToken token = Current;
            WebClient webClient = new WebClient();
            webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            webClient.UploadStringCompleted += (sender, e) =>
            {
                string content = "刷新失败";
                try
                {
                    // e.Result throws when the request failed, which lands in the catch and
                    // reports "刷新失败".
                    JsonElement json = JsonDocument.Parse(e.Result).RootElement;
                    JsonElement value;
                    // Numeric fields come back as raw text, so expires_in 86400 becomes "86400"
                    // for SetToken to parse; absent names map to null.
                    SetToken(token, name => json.TryGetProperty(name, out value) ? (value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText()) : null);
                    Save();
                    content = "刷新成功";
                }
                catch (Exception)
                {
                }
                isRefreshing = false;
                callback(content);
            };
            webClient.UploadStringAsync(new Uri(Config.TokenUri), "POST", "grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(token.RefreshToken)
                + "&client_id=" + Uri.EscapeDataString(Config.GetAppKey(token.LoginId)) + "&client_secret=" + Uri.EscapeDataString(Config.GetAppSecret(token.LoginId)));
            // The upload has been started, and the result arrives later through the callback.
            return true;
        }

        /// <summary>
        /// 忘记所有登录点的令牌，返回是否成功
        /// </summary>
        public bool Clear()
        {
            try
            {
                // Only the tokens are removed; LoginId keeps its value, so Current is null
                // afterwards.
                Tokens.Clear();
                Save();
                return true;
            }
            catch (IsolatedStorageException)
            {
                return false;
            }
        }

        /// <summary>
        /// 有效期以秒计；缺少令牌或有效期时抛出异常，令牌不变
        /// </summary>
        private static void SetToken(OauthToken token, Func<string, string> value)
        {
            // Both expiry times are parsed before any field is written, which is how a bad
            // response leaves the token as it was. For example, expires_in "86400" sets the expiry
            // one day after now.
            DateTime accessTokenExpires = DateTime.Now.AddSeconds(double.Parse(value("expires_in")));
            DateTime refreshTokenExpires = DateTime.Now.AddSeconds(double.Parse(value("re_expires_in")));
            token.AccessToken = value("access_token");
            token.AccessTokenExpires = accessTokenExpires;
            token.RefreshToken = value("refresh_token");
            token.RefreshTokenExpires = refreshTokenExpires;
            token.Nick = value("taobao_user_nick");
        }

        private void Save()
        {
            // Writes this object back under the shared key and flushes the settings, so the change
            // survives a restart.
            IsolatedStorageSettings.ApplicationSettings[saveName] = this;
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
    }

    /// <summary>
    /// 一个登录点的令牌
    /// </summary>
    public class OauthToken
    {
        public string LoginId;
        public string AccessToken;
        public DateTime AccessTokenExpires;
        public string RefreshToken;
        public DateTime RefreshTokenExpires;
        public string Nick;
    }
}
