/*
 * Starts an asynchronous logistics trace query for one trade and turns the reply into a
 * LogisticsTraceGetCompletedEventArgs. Search builds a fresh Trace for each call, stores the trade
 * number on it, attaches the caller's callback to that instance and hands a
 * LogisticsTraceSearchRequest to a new Client. The Client later calls client_OnLoadDataCompleted
 * on the same instance. That handler copies the stored trade number into the event data, fills
 * either Result or Error, and invokes the callback once.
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
using TaobaoAPI.Error;

namespace Taobao.Logistics
{
    /// <summary>
    /// 公开给外部，返回物流路由查询结果（支持Json与XML格式）
    /// </summary>
    public class Trace
    {
        /// <summary>
        /// 当交易物流路由查询数据下载完成时会调用由此声明的委托
        /// </summary>
        /// <param name="e">数据下载完成事件参数</param>
        public delegate void LogisticsTraceDownloadCompleted(LogisticsTraceGetCompletedEventArgs e);
        /// <summary>
        /// 当交易物流路由查询数据下载完成时会调用此事件
        /// </summary>
        public LogisticsTraceDownloadCompleted OnTraceDownloadCompleted;
        /// <summary>
        /// 请求路由信息的交易编号
        /// </summary>
        private String tid;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Trace(){}

        /// <summary>
        /// 公开给外部，返回物流路由查询结果（支持Json与XML格式）
        /// </summary>
        /// <param name="tid">要查询的交易编号（必要）</param>
        /// <param name="sellerNick">卖家帐户（管理员验证中非必要，其他验证中必要）</param>
        /// <param name="callback">交易路由消息下载完成后执行回调的回调方法</param>
        public static void Search(String tid, String sellerNick, LogisticsTraceDownloadCompleted callback)
        {
            // Each call gets its own instance, so concurrent searches keep their trade numbers and
            // callbacks apart; the reply handler reads both from this instance.
            Trace taobao = new Trace();
            taobao.tid = tid;

            sdk.LogisticsTraceSearchRequest request = new sdk.LogisticsTraceSearchRequest()
            {
                Tid = tid,
                SellerNick = sellerNick
            };
            taobao.OnTraceDownloadCompleted += callback;

            TaobaoAPI.Code.Client client = new TaobaoAPI.Code.Client();
            client.OnLoadDataCompleted += new TaobaoAPI.Code.Client.LoadDataCompleted(taobao.client_OnLoadDataCompleted);

            // False means no session parameter is added to the signed request.
            client.Send(request, false);
        }
        /// <summary>
        /// Rest API接口数据下载完成后，返回在回调中调用的方法
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="error"></param>
        private void client_OnLoadDataCompleted(XElement entry, TaobaoAPI.Error.ErrorResponse error)
        {
            LogisticsTraceGetCompletedEventArgs e = new LogisticsTraceGetCompletedEventArgs();
            // Set before any check, so the callback can tell which trade a reply belongs to even
            // when the reply carries only an error.
            e.Tid = tid;

            if (error != null)
            {
                e.Error = error;
            }

            if (entry != null)
            {
                // All five elements must be present; if any one is missing, the reply is treated
                // as malformed rather than filled in partly.
                if (entry.Element("tid") != null && entry.Element("company_name") != null && entry.Element("out_sid") != null && entry.Element("status") != null && entry.Element("trace_list")!=null)
                {
                    e.Result = new API.Domain.Trace()
                    {
                        CompanyName = entry.Element("company_name").Value,
                        OutSid = entry.Element("out_sid").Value,
                        Status = entry.Element("status").Value,
                        Tid = long.Parse(entry.Element("tid").Value),
                        TraceList = API.Domain.TransitStepInfo.ParseXElementToList(entry.Element("trace_list"))
                    };
                }
                else
                {
                    // Replaces any earlier error with the TaoWP01 code, so the callback sees a
                    // null Result and a set Error.
                    e.Result = null;
                    e.Error = ErrorResponse.GetErrorResponse("TaoWP01");
                }
            }

            // The delegate is invoked directly, so Search expects a non-null callback.
            OnTraceDownloadCompleted(e);
        }
    }
}
