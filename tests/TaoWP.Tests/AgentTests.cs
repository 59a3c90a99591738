using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;
using API.Request;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using TaobaoAPI.EventArgs;
using TaoWPCode;
using TaoWPCode.Tile;
using TaskLocationAgent;
using Xunit;

namespace TaoWP.Tests
{
    /// <summary>
    /// The background agent, run once as the phone runs it, against the stand-in server.
    /// </summary>
    public class AgentTests : PhoneTest
    {
        private static bool RunAgent()
        {
            // Each run makes a new agent because an agent's completion signal stays set once
            // NotifyComplete is called. Reusing one agent would let every later run return true at
            // once.
            return new ScheduledAgent().Run(new PeriodicTask("TaoWPPeriodic"), TimeSpan.FromSeconds(25));
        }

        private static string ReadLog()
        {
            // FileMode.Open throws if the agent has never written Log.txt, so each read expects at
            // least one earlier run to have logged.
            using (IsolatedStorageFileStream log = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("Log.txt", FileMode.Open))
            {
                return new StreamReader(log).ReadToEnd();
            }
        }

        [Fact]
        public void AMovedParcelUpdatesTheMainTileAndShowsOneToast()
        {
            SignIn("VIP1");
            Setting.GetSetting().IsBackground = true;
            // As the home page does with the trail of a trade in transit.
            API.Domain.Trace trace = Wait<LogisticsTraceGetCompletedEventArgs>(cb => Taobao.Logistics.Trace.Search("195470347301", "数码专营店", x => cb(x))).Result;
            TileManager.UpdateTile(trace, false, new[] { "数码专营店", "诺基亚 Lumia 800 智能手机" });
            // The trail is unchanged since the tile was set, so this run must show no toast. Only
            // the step added below is news for the second run.
            Assert.True(RunAgent());
            Assert.Empty(Toasts);

            EditData(data => data.Descendants("trace_list").First().Add(new XElement("transit_step_info",
                new XElement("status_time", "2012-05-04 08:30:00"), new XElement("status_desc", "北京市朝阳区公司 派件中"))));
            Assert.True(RunAgent());
            ShellTile main = TileManager.MainTile;
            // A count of 1 together with the new step's description on the back shows that exactly
            // one update was found.
            Assert.Equal(1, main.Count);
            Assert.Equal("北京市朝阳区公司 派件中", main.BackContent);
            Assert.Equal("诺基亚 Lumia 800 智能手机", main.BackTitle);
            Assert.Equal("您有一条物流更新", Toasts.Single().Content);
            Assert.Contains("物流查询返回，Tid:195470347301", ReadLog());
        }

        [Fact]
        public void AnUnsupportedCarrierLandsOnTheBlackList()
        {
            SignIn("VIP1");
            Setting.GetSetting().IsBackground = true;
            // As the order page pins a trade whose trail could not be read.
            API.Domain.Trade trade = Wait<TradeGetCompletedEventArgs>(cb => Taobao.Trade.Get(new FieldsList("seller_nick, tid, orders.title, orders.pic_path"), "195470347302", x => cb(x))).Result;
            // The null second argument stands for the missing trail, so the tile is pinned with
            // nothing to compare against.
            TaoWPAppCode.Tile.TileManager.AddOrUpdateTraceTile(trade, null);

            Assert.True(RunAgent());
            Assert.True(API.BlackTrade.Get().Check("195470347302"));

            // The next run drops it and its tile.
            Assert.True(RunAgent());
            // Both the stored tile records and the live trace tiles must be gone, not just one of
            // them.
            Assert.Empty(TileManager.TraceTileInfo.TraceTileInfos);
            Assert.Empty(TileManager.TraceTile);
        }

        [Fact]
        public void ALapsedSessionIsRefreshedFirstAndEveryRunEnds()
        {
            // With expires_in at 0, SignIn stores a token that has already lapsed. Setting 3600
            // afterwards gives the agent's refresh a fresh, valid session to receive.
            EditData(data => data.Element("tokens").SetAttributeValue("expires_in", 0));
            SignIn("VIP1");
            EditData(data => data.Element("tokens").SetAttributeValue("expires_in", 3600));

            Assert.True(RunAgent());
            Assert.True(API.Config.oauth.IsSessionKeyValid());
            Assert.Contains("SessionKey刷新成功", ReadLog());
            Assert.Contains("没有可查询物流", ReadLog());

            // A refresh token that the sign-in service refuses.
            API.Config.oauth.Tokens.Single().AccessTokenExpires = DateTime.Now.AddMinutes(-1);
            API.Config.oauth.Tokens.Single().RefreshToken = "revoked";
            Assert.True(RunAgent());
            Assert.Contains("SessionKey刷新失败", ReadLog());

            // With no tokens left at all, the agent must still call NotifyComplete.
            API.Config.oauth.Clear();
            Assert.True(RunAgent());
        }
    }
}
