/*
 * Fetches one user's information by nickname and reports it through a UserGetCompletedEventArgs.
 * Get puts the field list, the nick and the caller's session-key choice on a UserGetRequest. It
 * then binds a new User instance's handler to a new Client and sends the request. The handler
 * parses the "user" child of the reply into an API.Domain.User, or passes the error on, and then
 * invokes the callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using System.Xml.Linq;
using System.Net.NetworkInformation;
using TaobaoAPI.EventArgs;
using sdk = API.Request;
using API.Code;

namespace Taobao
{
    /// <summary>
    /// 获取单个用户信息
    /// </summary>
    public class User
    {
        /// <summary>
        /// 当用户信息数据下载完成时会调用由此声明的委托
        /// </summary>
        /// <param name="e">数据下载完成事件参数</param>
        public delegate void UserDownloadCompleted(UserGetCompletedEventArgs e);
        /// <summary>
        /// 当交用户信息数据下载完成时会调用此事件
        /// </summary>
        public UserDownloadCompleted OnUserDownloadCompleted;

        /// <summary>
        /// 构造函数
        /// </summary>
        protected User() { }

        /// <summary>
        /// 获取单个用户信息
        /// </summary>
        /// <param name="fieldsList">要返回的字段列表对象</param>
        /// <param name="nick">用户昵称</param>
        /// <param name="isNeedSessionKey">是否需要管理员验证，一般文档中显示需要时，为TRUE，否则为FALSE（如无验证下载，服务器一般页面放回internal error错误）</param>
        /// <param name="callback">淘宝API交易订单下载完成后执行回调的回调方法</param>
        public static void Get(sdk.FieldsList fieldsList, String nick, bool isNeedSessionKey, UserDownloadCompleted callback)
        {
            // The constructor is protected, so each fetch goes through Get and gets its own
            // instance holding one callback.
            User taobao = new User();

            sdk.UserGetRequest request = new sdk.UserGetRequest()
            {
                FieldsList = fieldsList,
                Nick = nick,
                IsNeedSessionKey = isNeedSessionKey,
            };
            taobao.OnUserDownloadCompleted += callback;

            TaobaoAPI.Code.Client client = new TaobaoAPI.Code.Client();
            client.OnLoadDataCompleted += new TaobaoAPI.Code.Client.LoadDataCompleted(taobao.client_OnLoadDataCompleted);

            // The flag is also stored on the request, but this argument is what makes Send add the
            // session parameter.
            client.Send(request, isNeedSessionKey);
        }
        /// <summary>
        /// Rest API接口数据下载完成后，返回在回调中调用的方法
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="error"></param>
        private void client_OnLoadDataCompleted(XElement entry, TaobaoAPI.Error.ErrorResponse error)
        {
            TaobaoAPI.EventArgs.UserGetCompletedEventArgs e = new TaobaoAPI.EventArgs.UserGetCompletedEventArgs();

            if (error != null)
            {
                e.Error = error;
            }

            // A non-null entry comes only from a successful reply, in which case error is null.
            if (entry != null)
            {
                XElement user = entry.Element("user");
                e.Result = API.Domain.User.ParseXElement(user);
            }

            // Invoked once per Get after Result or Error is set; a null callback would throw here.
            OnUserDownloadCompleted(e);
        }
    }
}
