// Stand-in for the Taobao gateway (/router/rest), its sign-in service (/authorize, /token, /redirect)
// and its picture server (/pic/...), on HttpListener bound to 127.0.0.1. It answers from its data
// file, read again on each request, and keeps the tokens it issued beside it (data.xml.tokens), so a
// phone's sign-in outlives a restart of the server, as with the real service.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace TaobaoServer
{
    public class Server : IDisposable
    {
        /// <summary>
        /// A blank 1x1 picture, the answer to every picture address.
        /// </summary>
        private static readonly byte[] BlankPicture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        private readonly HttpListener listener = new HttpListener();
        private readonly string dataPath;

        /// <summary>
        /// Issued access tokens and refresh tokens, each with its app key and expiry.
        /// </summary>
        private readonly Dictionary<string, Grant> accessTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> refreshTokens = new Dictionary<string, Grant>();

        private class Grant
        {
            public string AppKey;
            public DateTime Expires;
        }

        public Server(int port, string dataPath)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            this.dataPath = dataPath;
            if (File.Exists(TokensPath))
            {
                foreach (XElement token in XElement.Load(TokensPath).Elements())
                {
                    (token.Name == "access" ? accessTokens : refreshTokens)[(string)token.Attribute("token")] = new Grant() { AppKey = (string)token.Attribute("app_key"), Expires = (DateTime)token.Attribute("expires") };
                }
            }
        }

        private string TokensPath
        {
            get { return dataPath + ".tokens"; }
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string baseAddress = request.Url.GetLeftPart(UriPartial.Authority);
            // No connection outlives its request, so none is left open to a server that has stopped.
            context.Response.KeepAlive = false;
            try
            {
                XElement data = XElement.Load(dataPath);
                NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
                switch (request.Url.AbsolutePath)
                {
                    case "/router/rest":
                        Reply(context, 200, "text/xml; charset=utf-8", Gateway(data, query, baseAddress).ToString());
                        break;
                    case "/authorize":
                        Authorize(context, data, query);
                        break;
                    case "/token":
                        using (StreamReader reader = new StreamReader(request.InputStream))
                        {
                            Token(context, data, HttpUtility.ParseQueryString(reader.ReadToEnd()));
                        }
                        break;
                    case "/redirect":
                        Reply(context, 200, "text/html; charset=utf-8", "<html><body></body></html>");
                        break;
                    default:
                        if (request.Url.AbsolutePath.StartsWith("/pic/"))
                        {
                            context.Response.ContentType = "image/png";
                            context.Response.OutputStream.Write(BlankPicture, 0, BlankPicture.Length);
                        }
                        else
                        {
                            Reply(context, 404, "text/plain", "not found");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Reply(context, 500, "text/plain", ex.Message);
            }
            finally
            {
                context.Response.Close();
            }
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        #region The gateway

        /// <summary>
        /// Checks the app key, the md5 signature and, for all but the trace search, the session, then
        /// answers the method with only the fields asked for.
        /// </summary>
        private XElement Gateway(XElement data, NameValueCollection query, string baseAddress)
        {
            XElement app = data.Elements("app").FirstOrDefault(x => (string)x.Attribute("key") == query["app_key"]);
            if (app == null)
            {
                return Error("29", "Invalid app Key", null, null);
            }
            // This stub checks only the app key, the signature and, below, the session. The
            // timestamp, format and version parameters pass unchecked, whereas the real gateway
            // rejects a request whose timestamp is missing or stale.
            if (!string.Equals(Sign((string)app.Attribute("secret"), query), query["sign"], StringComparison.OrdinalIgnoreCase))
            {
                return Error("25", "Invalid signature", null, null);
            }
            string method = query["method"];
            string[] fields = (query["fields"] ?? "").Split(',');
            if (method != "taobao.logistics.trace.search" && !IsValid(accessTokens, query["session"], (string)app.Attribute("key")))
            {
                return Error("27", "Invalid session", "invalid-sessionkey", "SessionKey不存在或已过期");
            }
            switch (method)
            {
                case "taobao.user.get":
                    XElement buyer = data.Element("buyer");
                    if (query["nick"] != null && query["nick"] != (string)buyer.Element("nick"))
                    {
                        return Error("15", "Remote service error", "isv.user-not-exist", "用户不存在");
                    }
                    return new XElement("user_get_response", Pick(buyer, "user", fields, baseAddress));
                case "taobao.trades.bought.get":
                    return TradesBought(data, query, fields, baseAddress);
                case "taobao.trade.get":
                    if (query["tid"] == null)
                    {
                        return Error("40", "Missing required arguments:tid", null, null);
                    }
                    XElement trade = FindTrade(data, query["tid"]);
                    if (trade == null)
                    {
                        return Error("15", "Remote service error", "isv.trade-not-exist", "交易不存在");
                    }
                    return new XElement("trade_get_response", Pick(trade, "trade", fields, baseAddress));
                case "taobao.logistics.trace.search":
                    return TraceSearch(data, query);
                default:
                    return Error("22", "Invalid method", null, null);
            }
        }

        /// <summary>
        /// The buyer's trades, newest first, of the status asked for (all when none is), one page of them.
        /// </summary>
        private static XElement TradesBought(XElement data, NameValueCollection query, string[] fields, string baseAddress)
        {
            string status = query["status"];
            List<XElement> trades = data.Elements("trade")
                .Where(x => status == null || (string)x.Element("status") == status)
                .OrderByDescending(x => (string)x.Element("created"), StringComparer.Ordinal)
                .ToList();
            int pageNo = query["page_no"] != null ? int.Parse(query["page_no"]) : 1;
            int pageSize = query["page_size"] != null ? int.Parse(query["page_size"]) : 40;
            List<XElement> page = trades.Skip((pageNo - 1) * pageSize).Take(pageSize).ToList();
            XElement response = new XElement("trades_bought_get_response");
            if (page.Count > 0)
            {
                response.Add(new XElement("trades", new XAttribute("list", "true"), page.Select(x => Pick(x, "trade", fields, baseAddress))));
            }
            response.Add(new XElement("total_results", trades.Count));
            return response;
        }

        /// <summary>
        /// The delivery trail of a shipped trade, by tid and seller nick; a carrier that the data
        /// marks as unsupported answers error 15 isv.company-not-support.
        /// </summary>
        private static XElement TraceSearch(XElement data, NameValueCollection query)
        {
            if (query["tid"] == null || query["seller_nick"] == null)
            {
                return Error("40", "Missing required arguments:" + (query["tid"] == null ? "tid" : "seller_nick"), null, null);
            }
            XElement trade = FindTrade(data, query["tid"]);
            if (trade == null || (string)trade.Element("seller_nick") != query["seller_nick"])
            {
                return Error("15", "Remote service error", "isv.trade-not-exist", "交易不存在");
            }
            XElement trace = trade.Element("trace");
            if (trace == null)
            {
                return Error("15", "Remote service error", "isv.logistics-trace-not-exist", "该交易还没有物流信息");
            }
            if ((string)trace.Attribute("supported") == "false")
            {
                return Error("15", "Remote service error", "isv.company-not-support", "该物流公司不支持流转信息查询");
            }
            return new XElement("logistics_trace_search_response", new XElement("tid", query["tid"]), trace.Elements());
        }

        private static XElement FindTrade(XElement data, string tid)
        {
            return data.Elements("trade").FirstOrDefault(x => (string)x.Element("tid") == tid);
        }

        /// <summary>
        /// A copy of source under the name given, with only the fields asked for; "orders.title"
        /// asks for an order field, "orders" for all of them. A picture path of the data ("/pic/…")
        /// becomes an address on this server.
        /// </summary>
        private static XElement Pick(XElement source, string name, string[] fields, string baseAddress)
        {
            XElement result = new XElement(name);
            foreach (XElement field in source.Elements())
            {
                string fieldName = field.Name.LocalName;
                if (fieldName == "orders")
                {
                    string[] orderFields = fields.Where(x => x.StartsWith("orders.")).Select(x => x.Substring(7)).ToArray();
                    if (fields.Contains("orders") || orderFields.Length > 0)
                    {
                        result.Add(new XElement("orders", new XAttribute("list", "true"),
                            field.Elements("order").Select(x => Pick(x, "order", fields.Contains("orders") ? x.Elements().Select(y => y.Name.LocalName).ToArray() : orderFields, baseAddress))));
                    }
                }
                else if (fields.Contains(fieldName))
                {
                    XElement copy = new XElement(field);
                    if (copy.Value.StartsWith("/pic/"))
                    {
                        copy.Value = baseAddress + copy.Value;
                    }
                    result.Add(copy);
                }
            }
            return result;
        }

        private static XElement Error(string code, string msg, string subCode, string subMsg)
        {
            XElement error = new XElement("error_response", new XElement("code", code), new XElement("msg", msg));
            if (subCode != null)
            {
                error.Add(new XElement("sub_code", subCode), new XElement("sub_msg", subMsg));
            }
            return error;
        }

        /// <summary>
        /// md5 of secret + every parameter but sign, name then value, sorted by name + secret, in upper-case hex.
        /// </summary>
        private static string Sign(string secret, NameValueCollection query)
        {
            // This stub ignores sign_method and always uses md5, unlike the real gateway, which
            // also accepts an HMAC signature when sign_method asks for one.
            string text = secret + string.Concat(query.AllKeys.Where(x => x != null && x != "sign").OrderBy(x => x, StringComparer.Ordinal).Select(x => x + query[x])) + secret;
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        #endregion

        #region Sign-in

        /// <summary>
        /// No login form: redirects at once to the redirect address with the data's buyer's tokens.
        /// </summary>
        private void Authorize(HttpListenerContext context, XElement data, NameValueCollection query)
        {
            XElement app = data.Elements("app").FirstOrDefault(x => (string)x.Attribute("key") == query["client_id"]);
            if (app == null || query["response_type"] != "token" || query["redirect_uri"] == null)
            {
                Reply(context, 400, "text/html; charset=utf-8", "<html><body>invalid client_id, response_type or redirect_uri</body></html>");
                return;
            }
            context.Response.Redirect(query["redirect_uri"] + "?" + string.Join("&", Issue(data, query["client_id"]).Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value.ToString()))));
        }

        /// <summary>
        /// Renews a known, unexpired refresh token of that app (grant_type=refresh_token), answering JSON.
        /// </summary>
        private void Token(HttpListenerContext context, XElement data, NameValueCollection form)
        {
            XElement app = data.Elements("app").FirstOrDefault(x => (string)x.Attribute("key") == form["client_id"]);
            if (form["grant_type"] != "refresh_token" || app == null || (string)app.Attribute("secret") != form["client_secret"]
                || !IsValid(refreshTokens, form["refresh_token"], form["client_id"]))
            {
                Reply(context, 400, "application/json", JsonSerializer.Serialize(new Dictionary<string, string>() { { "error", "invalid_grant" }, { "error_description", "refresh token is invalid" } }));
                return;
            }
            lock (refreshTokens)
            {
                refreshTokens.Remove(form["refresh_token"]);
            }
            Reply(context, 200, "application/json", JsonSerializer.Serialize(Issue(data, form["client_id"])));
        }

        /// <summary>
        /// New tokens for the app, with the lifetimes (in seconds) of the data file.
        /// </summary>
        private Dictionary<string, object> Issue(XElement data, string appKey)
        {
            XElement lifetimes = data.Element("tokens");
            long expiresIn = (long)lifetimes.Attribute("expires_in");
            long reExpiresIn = (long)lifetimes.Attribute("re_expires_in");
            string accessToken = Guid.NewGuid().ToString("N");
            string refreshToken = Guid.NewGuid().ToString("N");
            lock (refreshTokens)
            {
                accessTokens[accessToken] = new Grant() { AppKey = appKey, Expires = DateTime.Now.AddSeconds(expiresIn) };
                refreshTokens[refreshToken] = new Grant() { AppKey = appKey, Expires = DateTime.Now.AddSeconds(reExpiresIn) };
                new XElement("tokens", accessTokens.Select(x => Save("access", x)), refreshTokens.Select(x => Save("refresh", x))).Save(TokensPath);
            }
            return new Dictionary<string, object>()
            {
                { "access_token", accessToken },
                { "token_type", "Bearer" },
                { "expires_in", expiresIn },
                { "refresh_token", refreshToken },
                { "re_expires_in", reExpiresIn },
                { "taobao_user_nick", (string)data.Element("buyer").Element("nick") }
            };
        }

        private static XElement Save(string kind, KeyValuePair<string, Grant> token)
        {
            return new XElement(kind, new XAttribute("token", token.Key), new XAttribute("app_key", token.Value.AppKey), new XAttribute("expires", token.Value.Expires));
        }

        private bool IsValid(Dictionary<string, Grant> tokens, string token, string appKey)
        {
            lock (refreshTokens)
            {
                Grant grant;
                return token != null && tokens.TryGetValue(token, out grant) && grant.AppKey == appKey && grant.Expires > DateTime.Now;
            }
        }

        #endregion
    }
}
