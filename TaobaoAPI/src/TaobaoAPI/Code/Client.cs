/*
 * Builds signed TOP REST calls, downloads the reply over the phone's network and hands it to one
 * subscriber. Send collects the request's parameters, adds the fixed protocol parameters and sorts
 * them. It then signs them with an MD5 digest of the list wrapped in the app secret and starts an
 * asynchronous download. client_DownloadStringCompleted parses the XML and calls
 * OnLoadDataCompleted with either the reply root or an ErrorResponse, never both.
 * OnLoadDataCompleted should be set before Send: the offline path skips a null subscriber, while
 * the completion path invokes it directly.
 */
using System;
using System.Net;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using API.Code;
using TaobaoAPI.Error;
using System.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using System.Windows;

namespace TaobaoAPI.Code
{
    /// <summary>
    /// 客户端
    /// 提供对Phone环境才有效的数据下载函数
    /// </summary>
    public class Client : API.Code.Client
    {
        /// <summary>
        /// 当数据下载完成之后会调用由此声明的委托
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="error"></param>
        public delegate void LoadDataCompleted(XElement entry, ErrorResponse error);
        /// <summary>
        /// 当数据下载完成之后会调用此事件
        /// </summary>
        public LoadDataCompleted OnLoadDataCompleted;



        /// <summary>
        /// 发送HTTP请求到服务器端
        /// </summary>
        /// <param name="request">请求Request参数</param>
        /// <param name="isNeedSessionKey">是否需要管理员验证，一般文档中显示需要时，为TRUE，否则为FALSE（如无验证下载，服务器一般页面放回internal error错误）</param>
        public void Send(API.Request.ITopRequest request, bool isNeedSessionKey)
        {
            // The current local time becomes the timestamp parameter; the other overload lets a
            // caller supply its own time.
            Send(request, isNeedSessionKey, DateTime.Now);
        }

        /// <summary>
        /// 发送HTTP请求到服务器端
        /// </summary>
        /// <param name="request">请求Request参数</param>
        /// <param name="isNeedSessionKey">是否需要管理员验证，一般文档中显示需要时，为TRUE，否则为FALSE（如无验证下载，服务器一般页面放回internal error错误）</param>
        /// <param name="timestamp">调用阿里系API时传人的时间</param>
        public void Send(API.Request.ITopRequest request, bool isNeedSessionKey, DateTime timestamp)
        {
            API.Code.KeyValuePairs parameters = request.GetParameters();

            // 根据TOP协议将传入的参数加入不变参数列表中
            if (isNeedSessionKey)
            {
                // Added before sorting and signing, so the session key is covered by the
                // signature.
                parameters.Add(new KeyValuePair("session", API.Config.SessionKey));
            }
            parameters.Add(new KeyValuePair("method", request.GetApiName()));
            parameters.Add(new KeyValuePair("v", "2.0"));
            parameters.Add(new KeyValuePair("app_key", API.Config.AppKey));
            parameters.Add(new KeyValuePair("timestamp", GetTime(timestamp)));
            // This value must match the MD5 digest computed below; the list is sorted after this
            // point and sign is added only after the digest, so every parameter except sign is
            // signed.
            parameters.Add(new KeyValuePair("sign_method", "md5"));

            // 将不变参数进行排序（要先排序在和Key值交叉才能算出符合要求的正确的签名值）
            parameters.Sort();

            //将400参数拼接在一起，方便签名处理
            string originalsign = API.Config.AppSecret + parameters.ToString() + API.Config.AppSecret;

            // 根据TOP协议生成secretKey
            // 注意关于客户端在此生成签名所用的“secret”将在TOP沙箱的“查看应用详情”中获取，
            // 一定要记得将其修改为当前应用真正的“secret”（通常情况下当前应用的“secert”与“沙箱环境secert”要区分开）！！！
            string sign = BitConverter.ToString(MD5Core.GetHash(originalsign)).Replace("-", "");

            // 拼接字符串并编码
            parameters.Add(new KeyValuePair("sign", sign));

            //拼接收取资源的字符串
            string urlstr = API.Config.RestUri + "?" + parameters.ToUriString();

            // By now the URL holds the sorted parameters followed by sign. Its value is the digest
            // as 32 uppercase hex digits, because BitConverter.ToString yields pairs like "0A-1B"
            // and the dashes are stripped.
            GetDataFromNet(urlstr);
        }
        /// <summary>
        /// 从因特网上下载信息
        /// </summary>
        /// <param name="uri">下载路径</param>
        private void GetDataFromNet(string uri)
        {
            GetDataFromNet(uri, new DownloadStringCompletedEventHandler(client_DownloadStringCompleted));
        }
        /// <summary>
        /// 从因特网上下载信息
        /// </summary>
        /// <param name="uri">下载路径</param>
        /// <param name="callBack">回调函数</param>
        private void GetDataFromNet(String uri, DownloadStringCompletedEventHandler callBack)
        {
            // With no network available, no request is made and the subscriber, if any, gets
            // TaoWP03 synchronously, before Send returns.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                // A new WebClient is used for each download; its completion handler reports
                // through OnLoadDataCompleted on this Client instance.
                WebClient webClient = new WebClient();
                webClient.DownloadStringCompleted += callBack;
                this.uri = uri;
                webClient.DownloadStringAsync(new Uri(uri));
            }
            else
            {
                if (OnLoadDataCompleted != null)
                {
                    ErrorResponse error = ErrorResponse.GetErrorResponse("TaoWP03");
                    OnLoadDataCompleted(null, error);
                }
            }
        }

        /// <summary>
        /// 当HTTP请求的响应数据下载完后，执行数据处理的函数
        /// </summary>
        /// <param name="sender">事件发送者对象</param>
        /// <param name="e">数据下载完成事件参数</param>
        private void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            XElement topResponse = null;
            try
            {
                // Reading Result throws when the download failed or was cancelled, and the catch
                // below turns that into TaoWP03.
                result = e.Result;

                topResponse = XElement.Parse(result);
                // A root named error_response is converted to an ErrorResponse; any other root is
                // passed on whole as the reply.
                if (topResponse.Name != "error_response")
                {
                    OnLoadDataCompleted(topResponse, null);
                }
                else
                {
                    OnLoadDataCompleted(null, ErrorResponse.ParseXElement(topResponse));
                }
            }
            // Only a reply that can't be read is TaoWP03; what a subscriber throws is not reported
            // to it as a second reply.
            catch (Exception) when (topResponse == null)
            {
                ErrorResponse error = ErrorResponse.GetErrorResponse("TaoWP03");
                OnLoadDataCompleted(null, error);
            }
        }
    }
}
