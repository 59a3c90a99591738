/*
 * Runs as a scheduled background agent that refreshes logistics tiles with tracking results.
 * OnInvoke checks the session key, or starts an asynchronous refresh when it is invalid, and then
 * DoTileUpdates removes blacklisted orders from the tile-info list in use, saves the list and
 * sends one tracking search for each remaining entry. Each reply updates the matching tile,
 * blacklists orders that report code 15 with an unsupported-company subcode, and is counted.
 * EndBackground calls NotifyComplete after every reply is counted or on an early exit. Progress is
 * written to Log.txt under a shared mutex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using TaoWPCode.Tile;
using Microsoft.Phone.Info;
using API;
using TaoWPCode;
using System.Windows.Threading;
using System.Net.NetworkInformation;

namespace TaskLocationAgent
{
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// Static, so only the first agent instance constructed in the process subscribes the
        /// handler.
        /// </summary>
        private static volatile bool _classInitialized;

        /// <remarks>
        /// ScheduledAgent 构造函数，初始化 UnhandledException 处理程序。
        /// </remarks>
        public ScheduledAgent()
        {
            if (!_classInitialized)
            {
                _classInitialized = true;
                // The subscription is queued on the dispatcher, so it takes effect after the
                // constructor has returned.
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    Application.Current.UnhandledException += ScheduledAgent_UnhandledException;
                });
            }
        }

        /// <summary>
        /// 出现未处理的异常时执行代码。
        ///</summary>
        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // This only breaks into an attached debugger. The exception is not marked as handled
            // here.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // 发生未处理的异常，请立即停止应用程序;
                // 检查代理中的所有未处理的异常
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// 执行代理操作。
        /// </summary>
        /// <param name="task">
        /// 调用的任务
        /// </param>
        /// <remarks>
        /// 系统将在后台运行时调用此方法, 在利用新工作以近可能平均的时间间隔调用代理使用时可以调用此方法。
        /// 
        /// 如果任务需要执行大量工作，则调用 NotifyComplete 通知系统。
        /// 完成通知将在任务请求的期限后与下一个调用一起发送回系统。
        /// 必须每两周后重新启动使用此代理的应用程序，以执行其后台代理的操作。
        ///
        /// 如果在后台运行时超过了配额限制，则任务有可能会暂停
        /// 如果在过去 14 天内任务没有运行或者被手机所有者禁用。
        /// </remarks>
        /// 
        //调试TimeTrigger课参考
        //Technet.microsoft.com/zh-CN/library/hh202935.aspx
        protected override void OnInvoke(ScheduledTask task)
        {
            AddLog("后台运行");
            // Shows the time since the last SetNow call made by a reply callback. The value is
            // only logged, and nothing branches on it.
            AddLog("时间检测通过,时差：" + (DateTime.Now - BackgroundTime.GetBackgroundTime().Time).ToString());
            if (API.Config.oauth.IsSessionKeyValid())
            {
                AddLog("SessionKey有效");
                this.DoTileUpdates();
            }
            else
            {
                AddLog("SessionKey失效，尝试刷新");
                // A true result means the refresh has started and the run continues in
                // RefreshOauthCallBack. So NotifyComplete must be left to that callback, not
                // called here.
                if (!API.Config.oauth.Refresh(RefreshOauthCallBack))
                {
                    AddLog("SessionKey刷新失败");
                    EndBackground();
                }
            }
        }

        private void RefreshOauthCallBack(string content)
        {
            // Success needs both the exact reply text and a key that is now valid. A success text
            // with a key that is still invalid falls through to the unknown-state exit.
            if (content == "刷新成功" && API.Config.oauth.IsSessionKeyValid())
            {
                AddLog("SessionKey刷新成功");
                this.DoTileUpdates();
                return;
            }
            if (content == "刷新失败")
            {
                AddLog("SessionKey刷新失败");
                EndBackground();
                return;
            }
            AddLog("RefreshOauthCallBack未知状态");
            EndBackground();
        }

        private void DoTileUpdates()
        {
            // Runs before the branch so that ShellTiles and the info lists match the tiles that
            // currently exist.
            TileManager.CheckTileAndInfo();
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                AddLog("网络异常");
                EndBackground();
                return;
            }
            // When only one shell tile exists, the main tile is refreshed. Otherwise the separate
            // trace tiles are refreshed.
            if (TileManager.ShellTiles.Count() == 1)
            {
                AddLog("更新主Tile");

                #region 更新主Tile
                if (TileManager.MainTileInfo.TraceTileInfos == null)
                {
                    AddLog("没有可查询物流");
                    EndBackground();
                    return;
                }
                // Searches again after each Remove so the list is never changed while it is being
                // enumerated. Example: with three entries of which two are blacklisted, two passes
                // remove them and the third search returns null.
                var blackList = TileManager.MainTileInfo.TraceTileInfos.FirstOrDefault(x => BlackTrade.Get().Check(x.Tid));
                while (blackList != null)
                {
                    TileManager.MainTileInfo.TraceTileInfos.Remove(blackList);
                    blackList = TileManager.MainTileInfo.TraceTileInfos.FirstOrDefault(x => BlackTrade.Get().Check(x.Tid));
                }
                // Saved before any request, so the pruned list is kept even if the run ends early.
                TileManager.MainTileInfo.Save();
                // An empty list sends no request, so no reply would ever end the run.
                if (TileManager.MainTileInfo.TraceTileInfos.Count == 0)
                {
                    AddLog("没有可查询物流");
                    EndBackground();
                    return;
                }
                foreach (var info in TileManager.MainTileInfo.TraceTileInfos)
                {
                    AddLog("发送物流查询请求，Tid:" + info.Tid.ToString() + " SellerNick:" + info.SellerNick);
                    // Replies are counted against this list's Count, so the list must keep its
                    // size while requests are outstanding.
                    Taobao.Logistics.Trace.Search(info.Tid.ToString(), info.SellerNick, MainTileTraceSearchCallBack);
                }
                #endregion
            }
            else
            {
                AddLog("更新物流Tile");

                #region 更新物流Tile
                if (TileManager.TraceTileInfo.TraceTileInfos == null)
                {
                    EndBackground();
                    return;
                }
                var blackList = TileManager.TraceTileInfo.TraceTileInfos.FirstOrDefault(x => BlackTrade.Get().Check(x.Tid));
                while (blackList != null)
                {
                    TileManager.TraceTileInfo.TraceTileInfos.Remove(blackList);
                    blackList = TileManager.TraceTileInfo.TraceTileInfos.FirstOrDefault(x => BlackTrade.Get().Check(x.Tid));
                }
                TileManager.TraceTileInfo.Save();
                TileManager.CheckTileAndInfo();
                // Ends without querying when the number of tiles and info entries differ. Example:
                // three trace tiles and two entries end the run. It also ends when no entries
                // remain.
                if (TileManager.TraceTile.Count != TileManager.TraceTileInfo.TraceTileInfos.Count || TileManager.TraceTileInfo.TraceTileInfos.Count <= 0)
                {
                    EndBackground();
                    return;
                }
                foreach (var info in TileManager.TraceTileInfo.TraceTileInfos)
                {
                    AddLog("发送物流查询请求，Tid:" + info.Tid.ToString() + " SellerNick:" + info.SellerNick);
                    Taobao.Logistics.Trace.Search(info.Tid.ToString(), info.SellerNick, TraceTileTraceSearchCallBack);
                }
                #endregion
            }
        }

        /// <summary>
        /// Per-instance reply counters that start at zero. Each one is compared with the size of
        /// the list its requests were sent from.
        /// </summary>
        int mainTileTraceCallBackTime = 0;

        int traceTileCallBackTime = 0;

        /// <summary>
        /// 主Tile物流查询请求返回
        /// </summary>
        /// <param name="e"></param>
        private void MainTileTraceSearchCallBack(TaobaoAPI.EventArgs.LogisticsTraceGetCompletedEventArgs e)
        {
            if (e.Result != null && TileManager.MainTileInfo.TraceTileInfos != null)
            {
                foreach (var info in TileManager.MainTileInfo.TraceTileInfos)
                {
                    // The stored Tid is a string, so the result's Tid is converted before the
                    // comparison.
                    if (info.Tid == e.Result.Tid.ToString())
                    {
                        AddLog("物流查询返回，Tid:" + info.Tid.ToString() + " SellerNick:" + info.SellerNick);
                        // The main tile's back title is the goods' title, which the entry keeps.
                        TileManager.UpdateTile(e.Result, true, new string[] { info.SellerNick, info.BackTitle });
                        BackgroundTime.GetBackgroundTime().SetNow();
                    }
                }
            }
            // Blacklisting only affects pruning on a later run. This reply still counts toward
            // completion below.
            if (e.Error != null && e.Error.Code == "15" && e.Error.SubCode.Contains("isv.company-not-support"))
            {
                BlackTrade.Get().Add(e.Tid);
                AddLog("屏蔽订单：" + e.Tid);
            }
            mainTileTraceCallBackTime++;
            // Every reply, including a failed or unmatched one, moves the counter forward.
            // Example: with two entries, the second reply ends the run. If a reply never arrives,
            // completion is not reached from here.
            if (mainTileTraceCallBackTime >= TileManager.MainTileInfo.TraceTileInfos.Count)
            {
                EndBackground();
            }
        }

        /// <summary>
        /// 除主Tile外物流查询请求返回
        /// </summary>
        /// <param name="e"></param>
        private void TraceTileTraceSearchCallBack(TaobaoAPI.EventArgs.LogisticsTraceGetCompletedEventArgs e)
        {
            if (e.Result != null && TileManager.TraceTileInfo.TraceTileInfos != null)
            {
                foreach (var info in TileManager.TraceTileInfo.TraceTileInfos)
                {
                    if (info.Tid == e.Result.Tid.ToString())
                    {
                        AddLog("物流查询返回，Tid:" + info.Tid.ToString() + " SellerNick:" + info.SellerNick);
                        // Only the seller nick is passed as extra text for a trace tile.
                        TileManager.UpdateTile(e.Result, true, new string[] { info.SellerNick });
                        BackgroundTime.GetBackgroundTime().SetNow();
                    }
                }
            }
            if (e.Error != null && e.Error.Code == "15" && e.Error.SubCode.Contains("isv.company-not-support"))
            {
                BlackTrade.Get().Add(e.Tid);
                AddLog("屏蔽订单：" + e.Tid);
            }
            traceTileCallBackTime++;
            // Uses the same counting rule as the main-tile callback, but against the trace-tile
            // list.
            if (traceTileCallBackTime >= TileManager.TraceTileInfo.TraceTileInfos.Count)
            {
                EndBackground();
            }
        }

        //日志
        private void AddLog(string content)
        {
            // Holds the shared log mutex for the append so that writers using the same mutex do
            // not interleave. The finally block releases it even if the append throws.
            MutexManager.BackgroundLogMutex.WaitOne();
            try
            {
                IsolatedStorageHelper.AppendLog(new Log() { Time = DateTime.Now, Dec = content }, "Log.txt");
            }
            finally
            {
                MutexManager.BackgroundLogMutex.ReleaseMutex();
            }
        }

        //关闭后台代理
        private void EndBackground()
        {
            AddLog("后台结束");
            // Every exit path ends here, and the system treats the agent's work as finished once
            // NotifyComplete is called.
            base.NotifyComplete();
        }

    }
}
