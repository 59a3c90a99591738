/*
 * Drives the app through the phone host with action strings, checking My Taobao's trade list, the
 * order page and its pinned tile, the settings page and the test pages against the data the test
 * server serves. Each test starts with StartSignedIn, which signs in, starts the app and waits
 * until the home page has loaded the trails, so later steps begin from a settled home page.
 * Between actions the tests change the server's data with EditData, then tap the refresh button
 * and wait for the page lists to show the edit. Page state is read through Items, Find and Texts,
 * which run on the UI dispatcher.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using TaoWP.ViewModel;
using TaoWPCode;
using TaoWPCode.Tile;
using Xunit;

namespace TaoWP.Tests
{
    /// <summary>
    /// My Taobao, the order page and its tile, the settings and the test pages, in the phone host as
    /// the frame joins them.
    /// </summary>
    public class PagesTests : PhoneTest
    {
        /// <summary>
        /// Starts the app signed in, and waits for the home page's trade in transit with its trail.
        /// </summary>
        private void StartSignedIn()
        {
            // Signing in comes before StartApp, so the session is already stored when the app
            // starts.
            SignIn("VIP1");
            StartApp();
            // Waiting for a LatestStepInfo, not just for the page, means the trails have been
            // fetched. Without it, later selections in TradeTraceListBox and reads of preloaded
            // state would race the downloads.
            WaitFor(() => Page is PanoramaPage1 && Items<PanoramaPageTraceViewModel>("TradeTraceListBox").Any(x => x.LatestStepInfo != null));
        }

        /// <summary>
        /// Appends one transit step to the trail of the trade with this tid in the server data.
        /// Single throws when the tid matches no trade or several, or when the trade has no single
        /// trace_list, and that fails the test.
        /// </summary>
        private static void AddStep(XElement data, string tid, string time, string desc)
        {
            data.Elements("trade").Single(x => (string)x.Element("tid") == tid).Descendants("trace_list").Single()
                .Add(new XElement("transit_step_info", new XElement("status_time", time), new XElement("status_desc", desc)));
        }

        /// <summary>
        /// The application bar button whose text is "刷新". Single fails when the shown page has none
        /// or several, so read this on the UI dispatcher while a page with that button is shown.
        /// </summary>
        private ApplicationBarIconButton Refresh
        {
            get { return Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Single(x => x.Text == "刷新"); }
        }

        [Fact]
        public void MyTaobaoDownloadsTheTradesRefreshesAndOpensTheTappedOne()
        {
            StartSignedIn();
            Do("tap MyTradeTaobaoBlock");
            // Five trades is the whole list the server holds for this buyer.
            WaitFor(() => Page is MyTaobaoPivotPage && Items<MyTaobaoPivotPageTradeViewModel>("TradeListBox").Count == 5);

            // The server reads its data again on each request, so the renamed title must appear
            // after the refresh. First throws if no title has the old value.
            EditData(data => data.Descendants("title").First(x => x.Value == "跑步鞋").Value = "越野跑鞋");
            Do("tap 刷新");
            WaitFor(() => Items<MyTaobaoPivotPageTradeViewModel>("TradeListBox").Any(x => x.Title == "越野跑鞋"));

            // Newest first: 303, then 301, the trade with two orders and a trail.
            Do("select TradeListBox 1");
            // Trade 301 has two orders and three steps. The order page lists the newest step at
            // index 0, whereas the trace search returns the same step last.
            WaitFor(() => Page is MyOrderPivotPage && Items<MyOrderPivotPageOrderViewModel>("OrderListBox").Count == 2 && Items<MyOrderPivotPageTransitStepInfoViewModel>("TraceListBox").Count == 3);
            Assert.Equal("北京转运中心 已到达", Items<MyOrderPivotPageTransitStepInfoViewModel>("TraceListBox")[0].StatusDesc);
        }

        [Fact]
        public void MyTaobaoShowsTheListThatTheHomePagePreloaded()
        {
            // With every trail in (the unsupported carrier black-listed, as the agent does), the home page preloads.
            API.BlackTrade.Get().Add("195470347302");
            StartSignedIn();
            // A private field of the home page, read by reflection. It is set once the home page
            // holds a bought-trades result it can hand over.
            FieldInfo preloaded = typeof(PanoramaPage1).GetField("tradesBoughtGetCompletedEventArgs", BindingFlags.Instance | BindingFlags.NonPublic);
            // Waiting here makes sure the handover can happen before the tap.
            WaitFor(() => preloaded.GetValue(Page) != null);

            Do("tap MyTradeTaobaoBlock");
            WaitFor(() => Page is MyTaobaoPivotPage);
            // Handed over, so the page shows it without asking the server.
            Assert.NotNull(OnUi(() => ((MyTaobaoPivotPage)Page).tradesBoughtGetCompletedEventArgs));
            // All five trades are shown from the handed-over result.
            Assert.Equal(5, Items<MyTaobaoPivotPageTradeViewModel>("TradeListBox").Count);

            // A black-listed trade opens without asking for its trail, which the server would refuse.
            Do("select TradeListBox 2");
            // One order identifies trade 302, the black-listed one. In the newest-first list 303,
            // 301, 302 it sits at index 2.
            WaitFor(() => Page is MyOrderPivotPage && Items<MyOrderPivotPageOrderViewModel>("OrderListBox").Count == 1);
            // The pause gives any trail request time to fail and record its message box before the
            // assertion. The assertion can only show absence after this delay.
            System.Threading.Thread.Sleep(300);
            Assert.DoesNotContain("Remote service error：该物流公司不支持流转信息查询", Messages);
        }

        [Fact]
        public void TheOrderPageIsPinnedAndOpensFromItsTile()
        {
            // Switched on before the app starts, because the agent step later in this test needs
            // background updates on.
            Setting.GetSetting().IsBackground = true;
            StartSignedIn();
            Do("select MainPanorama 1");
            // The second panorama item holds the trace list, and its first entry is trade 301 with
            // three steps.
            Do("select TradeTraceListBox 0");
            WaitFor(() => Page is MyOrderPivotPage && Items<MyOrderPivotPageTransitStepInfoViewModel>("TraceListBox").Count == 3);
            // The refresh button is disabled on the first pivot item and enabled once the second,
            // trail-showing item is selected.
            Assert.False(OnUi(() => Refresh.IsEnabled));
            Do("select MainPivot 1");
            Assert.True(OnUi(() => Refresh.IsEnabled));

            // Pinning creates the trace tile. Its URI carries the tid, so the tile reopens this
            // order, and its back content is the newest step.
            Do("tap 固定");
            ShellTile tile = TileManager.TraceTile.Single();
            Assert.Equal("/MyOrderPivotPage.xaml?TileKind=Trace&TraceTid=195470347301", tile.NavigationUri.ToString());
            Assert.Equal("北京转运中心 已到达", tile.BackContent);

            EditData(data => AddStep(data, "195470347301", "2012-05-04 08:30:00", "北京市朝阳区公司 派件中"));
            Do("tap 刷新");
            WaitFor(() => Items<MyOrderPivotPageTransitStepInfoViewModel>("TraceListBox").Count == 4);
            Do("tap 固定");
            // A second pin after a new step reuses the same ShellTile and only updates its back
            // content.
            Assert.Same(tile, TileManager.TraceTile.Single());
            Assert.Equal("北京市朝阳区公司 派件中", tile.BackContent);

            // The background agent counts the next step on the tile; opening the tile clears it.
            EditData(data => AddStep(data, "195470347301", "2012-05-04 15:02:11", "已签收"));
            // The agent sees one more step than the tile holds, so the tile count becomes 1 and a
            // toast pointing at the tile's URI is recorded.
            Do("agent");
            Assert.Equal(1, tile.Count);
            Assert.Equal(tile.NavigationUri, Toasts.Single().NavigationUri);
            // Opening tile 1 navigates by its URI. The order page then shows all five steps and
            // resets the count to 0.
            Do("tile 1");
            WaitFor(() => Page is MyOrderPivotPage && Items<MyOrderPivotPageOrderViewModel>("OrderListBox").Count == 2 && Items<MyOrderPivotPageTransitStepInfoViewModel>("TraceListBox").Count == 5);
            Assert.Equal(0, tile.Count);
        }

        [Fact]
        public void SettingsKeepTheBackgroundSwitchAndIntervalAndClearWhatTheyClear()
        {
            StartSignedIn();
            Do("tap 设置");
            WaitFor(() => Page is SettingPivotPage);
            // Signed in, the settings show the buyer's nick and the button offers "切换". The
            // interval box stays collapsed while background updates are off.
            Assert.Contains("小王的淘宝", Texts("SettingPivotItem"));
            Assert.Equal("切换", Find<Button>("LoginButton").Content);
            Assert.Equal(Visibility.Collapsed, Find<TextBox>("TimeTextBox").Visibility);

            // Turning the switch on registers the periodic task TaoWPPeriodic, and turning it off
            // again removes it.
            Do("tap BackgroundToggleSwitch");
            Assert.True(Setting.GetSetting().IsBackground);
            Assert.NotNull(ScheduledActionService.Find("TaoWPPeriodic"));
            // Typed intervals are kept within bounds: 20 is saved as 12, 0.2 as 0.5, and 1.5 is
            // kept as typed.
            Do("type TimeTextBox 20");
            Assert.Equal(12, Setting.GetSetting().BackgroundTime);
            Do("type TimeTextBox 0.2");
            Assert.Equal(0.5, Setting.GetSetting().BackgroundTime);
            Do("type TimeTextBox 1.5");
            Assert.Equal(1.5, Setting.GetSetting().BackgroundTime);
            Do("tap BackgroundToggleSwitch");
            Assert.False(Setting.GetSetting().IsBackground);
            Assert.Null(ScheduledActionService.Find("TaoWPPeriodic"));

            // A file written into the picture cache directory must be gone after the clear-picture
            // button.
            IsolatedStorageHelper.Save("picture", ImageCache.CacheDirectory + "/picture.jpg");
            Do("tap ClearPicCacheButton");
            Assert.Empty(IsolatedStorageFile.GetUserStoreForApplication().GetFileNames(ImageCache.CacheDirectory + "/*"));

            // The clear button wipes the sign-in. The nick falls back to N/A, the button reads
            // "登录" again, and VIP1 no longer has tokens to switch to.
            Do("tap ClearButton");
            Assert.Contains("清除成功", Messages);
            Assert.Contains("N/A", Texts("SettingPivotItem"));
            Assert.Equal("登录", Find<Button>("LoginButton").Content);
            Assert.False(API.Config.oauth.ChangeLoginId("VIP1"));

            Do("tap LoginButton");
            // With no session left, the login button opens the Login page.
            WaitFor(() => Page is Login);
        }

        [Fact]
        public void TheIndexPicksTheSettingsPivotItem()
        {
            StartSignedIn();
            Do("tap 关于");
            WaitFor(() => Page is SettingPivotPage);
            // Each entry opens the settings page on its own pivot item: "关于" selects index 2.
            Assert.Equal(2, Find<Pivot>("MainPivot").SelectedIndex);
            Assert.Equal("ver - 1.0.0.0", Find<TextBlock>("VerTextBlock").Text);
            Do("back");
            Do("tap 帮助");
            // The page is looked up again inside the condition because a new settings page
            // replaces the one left by "back". "帮助" selects index 1.
            WaitFor(() => Page is SettingPivotPage && ((Pivot)Page.FindName("MainPivot")).SelectedIndex == 1);
        }

        [Fact]
        public void TheTestPagesShowTheAgentsLogAndTheBuyer()
        {
            Setting.GetSetting().IsBackground = true;
            StartSignedIn();
            // With background updates on, the agent run writes its start and end log entries,
            // which RunButton3 then lists.
            Do("agent");
            Do("tap MyCollectionTaobaoBlock");
            WaitFor(() => Page is TestPage);
            Do("tap RunButton3");
            Assert.Contains(Items<StringShowViewModel>("ResultListBox"), x => x.S.EndsWith(" 后台运行"));
            // The last entry must be the end entry, so the agent's run finished.
            Assert.EndsWith(" 后台结束", Items<StringShowViewModel>("ResultListBox").Last().S);

            // Opened directly by URI. SendButton asks the server for the buyer, and the result box
            // starts with the nick.
            Do("open /APITestPage.xaml");
            WaitFor(() => Page is APITestPage);
            Do("tap SendButton");
            WaitFor(() => Find<TextBox>("ResultTextBoxLeft").Text.StartsWith("nick: 小王的淘宝"));
        }
    }
}
