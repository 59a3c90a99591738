/*
 * Fetches one trade asynchronously and reports it through a TradeGetCompletedEventArgs. Get
 * creates a Trade instance that holds the caller's callback and sends a TradeGetRequest with the
 * chosen field list through a new Client. The Client later calls client_OnLoadDataCompleted on
 * that instance. The handler fills Result from the "trade" child of the reply, or fills Error, and
 * then invokes the callback.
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
    /// 公开给外部，实现交易数据的Get函数
    /// </summary>
    public class Trade
    {
        /// <summary>
        /// 当交易数据下载完成时会调用由此声明的委托
        /// </summary>
        /// <param name="e">数据下载完成事件参数</param>
        public delegate void TradeDownloadCompleted(TradeGetCompletedEventArgs e);
        /// <summary>
        /// 当交易数据下载完成时会调用此事件
        /// </summary>
        public TradeDownloadCompleted OnTradeDownloadCompleted;

        /// <summary>
        /// 构造函数
        /// </summary>
        protected Trade() { }

        /// <summary>
        /// 获取单笔交易的部分信息
        /// </summary>
        /// <param name="fieldsList">要返回的字段列表对象</param>
        /// <param name="tid">交易编号</param>
        /// <param name="callback">淘宝API交易订单下载完成后执行回调的回调方法</param>
        public static void Get(sdk.FieldsList fieldsList, String tid, TradeDownloadCompleted callback)
        {
            // The constructor is protected, so this static method is how callers start a fetch;
            // each call gets its own instance and callback.
            Trade taobao = new Trade();

            sdk.TradeGetRequest request = new sdk.TradeGetRequest()
            {
                FieldsList = fieldsList,
                Tid = tid
            };
            taobao.OnTradeDownloadCompleted += callback;

            TaobaoAPI.Code.Client client = new TaobaoAPI.Code.Client();
            client.OnLoadDataCompleted += new TaobaoAPI.Code.Client.LoadDataCompleted(taobao.client_OnLoadDataCompleted);

            // The request itself decides whether the session key is signed in.
            client.Send(request, request.IsNeedSessionKey);
        }
        /// <summary>
        /// Rest API接口数据下载完成后，返回在回调中调用的方法
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="error"></param>
        private void client_OnLoadDataCompleted(XElement entry, TaobaoAPI.Error.ErrorResponse error)
        {
            TaobaoAPI.EventArgs.TradeGetCompletedEventArgs e = new TaobaoAPI.EventArgs.TradeGetCompletedEventArgs();

            if (error != null)
            {
                e.Error = error;
            }

            // Client passes either a reply root or an error, never both, so at most one of Result
            // and Error ends up set.
            if (entry != null)
            {
                XElement trade = entry.Element("trade");
                e.Result = API.Domain.Trade.ParseXElement(trade);
            }

            // Invoked once per Get on every path, directly, so the callback must not be null.
            OnTradeDownloadCompleted(e);
        }
    }
}
