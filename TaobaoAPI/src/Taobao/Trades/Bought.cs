/*
 * Queries the trades a buyer has bought, one page at a time, and reports them as a list. Get packs
 * the field list, page number, page size and optional status filter into a TradesBoughtGetRequest.
 * It always signs the request with the session key and sends it through a new Client bound to a
 * fresh Bought instance. client_OnLoadDataCompleted reads total_results, parses each trade under
 * "trades" into an API.Domain.Trade, and then invokes the caller's callback with either the list
 * or an error.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using System.Xml.Linq;
using System.Net.NetworkInformation;
using TaobaoAPI.EventArgs;
using sdk = API.Request;
using API.Code;

namespace Taobao.Trades
{
    /// <summary>
    /// 买家已买到的交易订单查询
    /// </summary>
    public class Bought
    {
        /// <summary>
        /// 当买家已买到的交易订单查询数据下载完成时会调用由此声明的委托
        /// </summary>
        /// <param name="e">数据下载完成事件参数</param>
        public delegate void TradesBoughtDownloadCompleted(TradesBoughtGetCompletedEventArgs e);
        /// <summary>
        /// 当买家已买到的交易订单查询数据下载完成时会调用此事件
        /// </summary>
        public TradesBoughtDownloadCompleted OnTradesBoughtDownloadCompleted;

        public Bought() { }

        /// <summary>
        /// 获取买家已买到的交易订单数据列表
        /// </summary>
        /// <param name="fieldsList">要返回的字段列表对象</param>
        /// <param name="page_no">页码[0-100]</param>
        /// <param name="page_size">页大小[1-40]</param>
        /// <param name="status">交易状态(可选),交易状态：WAIT_BUYER_PAY,TRADE_NO_CREATE_PAY,WAIT_SELLER_SEND_GOODS,SELLER_CONSIGNED_PART,WAIT_BUYER_CONFIRM_GOODS,TRADE_BUYER_SIGNED,TRADE_FINISHED,TRADE_CLOSED,TRADE_CLOSED_BY_TAOBAO,ALL_WAIT_PAY,ALL_CLOSED,PAY_PENDING, WAIT_PRE_AUTH_CONFIRM
        /// 默认查询WAIT_SELLER_SEND_GOODS,WAIT_BUYER_CONFIRM_GOODS,TRADE_BUYER_SIGNED,TRADE_FINISHED</param>
        /// <param name="callback">淘宝API交易订单下载完成后执行回调的回调方法</param>
        public static void Get(sdk.FieldsList fieldsList, long page_no, long page_size, String status, TradesBoughtDownloadCompleted callback)
        {
            // A fresh instance per call ties this reply to this caller's callback.
            Bought taobao = new Bought();

            sdk.TradesBoughtGetRequest request = new sdk.TradesBoughtGetRequest()
            {
                FieldsList = fieldsList,
                page_no = page_no,
                page_size = page_size,
                status = status
            };
            taobao.OnTradesBoughtDownloadCompleted += callback;

            TaobaoAPI.Code.Client client = new TaobaoAPI.Code.Client();
            client.OnLoadDataCompleted += new TaobaoAPI.Code.Client.LoadDataCompleted(taobao.client_OnLoadDataCompleted);

            // True means the session parameter is always added to the signed parameters for this
            // query.
            client.Send(request, true);
        }
        /// <summary>
        /// Rest API接口数据下载完成后，返回在回调中调用的方法
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="error"></param>
        private void client_OnLoadDataCompleted(XElement entry, TaobaoAPI.Error.ErrorResponse error)
        {
            TaobaoAPI.EventArgs.TradesBoughtGetCompletedEventArgs e = new TaobaoAPI.EventArgs.TradesBoughtGetCompletedEventArgs();

            if (error != null)
            {
                e.Error = error;
            }

            if (entry != null)
            {
                // The reply must carry a total_results element whose text parses as an int. A
                // value of 0 or less is not parsed further: Result stays unset and Error gets a
                // TaoWP02 response, built directly rather than through GetErrorResponse.
                if (int.Parse(entry.Element("total_results").Value) > 0)
                {
                    List<API.Domain.Trade> result = new List<API.Domain.Trade>();

                    IEnumerable<XElement> trades = API.Domain.TopObject.XElementsToList(entry.Element("trades"));
                    // Each trade element is parsed in the order XElementsToList yields it, one
                    // Trade per element.
                    foreach (XElement trade in trades)
                    {
                        result.Add(API.Domain.Trade.ParseXElement(trade));
                    }
                    e.Result = result;
                }
                else
                    e.Error = new TaobaoAPI.Error.ErrorResponse() { Code = "TaoWP02", Msg = "taobao.trades.bought.get返回空列表" };
            }

            // Runs on every path, including the empty-result case, and is invoked directly, so the
            // callback must be non-null.
            OnTradesBoughtDownloadCompleted(e);
        }
    }
}
