using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Scheduler;
using TaoWP.ViewModel;
using TaoWPCode;
using Xunit;

namespace TaoWP.Tests
{
    /// <summary>
    /// The app in the phone host: the home page and sign-in, through the frame and the pages as the
    /// app joins them.
    /// </summary>
    public class HomePageTests : PhoneTest
    {
        /// <summary>
        /// Waits for the home page with the buyer, a trade awaiting shipment and a trade in transit
        /// with its trail, and gives that trade's row (the page may load its lists twice, so the rows
        /// that count are those that have their trail).
        /// </summary>
        private PanoramaPageTraceViewModel WaitForHomePage()
        {
            PanoramaPageTraceViewModel inTransit = null;
            // The assignment inside the condition keeps the row found on the last check, so the
            // caller gets the row that satisfied the wait.
            WaitFor(() => Page is PanoramaPage1 && Texts("UserStackPanel").Contains("小王的淘宝")
                && Items<PanoramaPageWaitSendViewModel>("WaitSendListBox").Count > 0
                && (inTransit = Items<PanoramaPageTraceViewModel>("TradeTraceListBox").FirstOrDefault(x => x.LatestStepInfo != null)) != null);
            return inTransit;
        }

        [Fact]
        public void OnAFreshPhoneSignInLeadsToTheHomePageWithTheBuyersAccount()
        {
            StartApp();
            WaitFor(() => Page is Login);
            // A fresh phone has no token, so the app must report the missing sign-in before the
            // login page is usable.
            Assert.Contains("登录失效或未登录,请重新登录", Messages);

            Do("tap VIP1Button");
            PanoramaPageTraceViewModel inTransit = WaitForHomePage();
            // The sign-in is expected to ask whether to turn on background updates. The checks
            // below show that the question was accepted: the setting is on and the periodic task
            // is registered.
            Assert.Contains(Messages, x => x.StartsWith("是否开启后台更新"));
            Assert.Equal("VIP1", API.Config.oauth.LoginId);
            Assert.True(API.Config.oauth.IsSessionKeyValid());
            Assert.True(Setting.GetSetting().IsBackground);
            Assert.NotNull(ScheduledActionService.Find("TaoWPPeriodic"));

            Assert.Equal(new[] { "小王的淘宝", "xiaowang@example.com", "上次登陆：2012-05-03 21:18:40" }, Texts("UserStackPanel"));
            Assert.Equal("诺基亚 Lumia 800 智能手机", inTransit.Title);
            Assert.Equal("北京转运中心 已到达", inTransit.LatestStepInfo.StatusDesc);
            Assert.Equal("物流状态：运输中", inTransit.TraceStatus);
            Assert.Equal("等待确认收货", inTransit.Status);
            Assert.Equal("C#程序设计教程", Items<PanoramaPageWaitSendViewModel>("WaitSendListBox").Single().Title);
            // The trade whose carrier the trace service doesn't support gets the error's default handling.
            WaitFor(() => Messages.Contains("Remote service error：该物流公司不支持流转信息查询"));
        }

        [Fact]
        public void TheAppBarRefreshReloadsTheShownPanoramaItem()
        {
            SignIn("VIP1");
            StartApp();
            WaitForHomePage();
            EditData(data =>
            {
                data.Element("buyer").Element("alipay_account").Value = "new@example.com";
                data.Descendants("trace_list").First().Add(new XElement("transit_step_info",
                    new XElement("status_time", "2012-05-04 08:30:00"), new XElement("status_desc", "北京市朝阳区公司 派件中")));
            });

            // Index 1 is the panorama item with the trades, which is the only list the refresh
            // below should reload.
            Do("select MainPanorama 1");
            Do("tap 刷新");
            WaitFor(() => Items<PanoramaPageTraceViewModel>("TradeTraceListBox").Any(x => x.LatestStepInfo != null && x.LatestStepInfo.StatusDesc == "北京市朝阳区公司 派件中"));
            // The account still shows the old address, which proves the refresh reloaded just the
            // shown item and not the buyer.
            Assert.Contains("xiaowang@example.com", Texts("UserStackPanel"));

            Do("select MainPanorama 0");
            Do("tap 刷新");
            WaitFor(() => Texts("UserStackPanel").Contains("new@example.com"));
        }

        [Fact]
        public void ALapsedSessionIsRenewedThroughRefresh()
        {
            SignIn("VIP2");
            // The lapsed token is kept so the assertion below can prove that a new one replaced
            // it.
            string lapsed = API.Config.oauth.Tokens.Single().AccessToken;
            API.Config.oauth.Tokens.Single().AccessTokenExpires = DateTime.Now.AddMinutes(-1);

            StartApp();
            WaitForHomePage();
            Assert.True(API.Config.oauth.IsSessionKeyValid());
            Assert.NotEqual(lapsed, API.Config.oauth.Tokens.Single().AccessToken);
            Assert.DoesNotContain("登录失效或未登录,请重新登录", Messages);

            // It lapses again while another page is shown: back on the home page, once it is
            // renewed, the lists are fetched again.
            object shown = OnUi(() => Find<ListBox>("TradeTraceListBox").DataContext);
            Do("tap MyTradeTaobaoBlock");
            API.Config.oauth.Tokens.Single().AccessTokenExpires = DateTime.Now.AddMinutes(-1);
            Do("back");
            // A non-null DataContext that differs from the saved one means the lists were fetched
            // again after the renewal.
            WaitFor(() => Find<ListBox>("TradeTraceListBox").DataContext != null && Find<ListBox>("TradeTraceListBox").DataContext != shown);
            WaitForHomePage();
            Assert.DoesNotContain("登录失效或未登录,请重新登录", Messages);
        }

        [Fact]
        public void AfterASignInThatTimedOutTheNextWaitHasItsOwnThirtySeconds()
        {
            SignIn("VIP1");
            API.Config.oauth.Tokens.Single().AccessTokenExpires = DateTime.Now.AddMinutes(-1);
            // The sign-in service takes the renewal and never answers.
            Server.Dispose();
            TcpListener silent = new TcpListener(IPAddress.Loopback, int.Parse(Port));
            silent.Start();
            try
            {
                // The queued Cancel answers the sign-in message box when it appears.
                Answers.Enqueue(MessageBoxResult.Cancel);
                StartApp();
                // 32 seconds is just past the thirty-second wait, so the single sign-in message
                // must have been raised by now.
                Thread.Sleep(TimeSpan.FromSeconds(32));
                Assert.Equal(new[] { "登录失效或未登录,请重新登录" }, Messages);

                Do("tap MyCollectionTaobaoBlock");
                Do("back");
                // After leaving and returning, no second message may appear within 3 seconds and
                // the home page must still be shown. This shows the new wait started its own
                // thirty seconds rather than expiring at once.
                Thread.Sleep(TimeSpan.FromSeconds(3));
                Assert.Single(Messages);
                Assert.IsType<PanoramaPage1>(OnUi(() => Page));
            }
            finally
            {
                silent.Stop();
            }
            // The renewal then fails, which ends the wait.
            WaitFor(() => Messages.Count == 2);
        }

        [Fact]
        public void TheSignButtonsCollapseAndExpandTheirLists()
        {
            SignIn("VIP1");
            StartApp();
            WaitForHomePage();
            ListBox list = Find<ListBox>("TradeTraceListBox");
            StackPanel panel = Find<StackPanel>("TradeTraceStackPanel");
            AddSignButton sign = Find<AddSignButton>("TradeTraceAddSignButton");

            // The first tap collapses the list and zeroes the panel's height with a "+" sign; the
            // second tap restores the visible list, the 400 height and the "-" sign.
            Do("tap TradeTraceAddSignButton");
            Assert.Equal(Visibility.Collapsed, OnUi(() => list.Visibility));
            Assert.Equal(0, OnUi(() => panel.Height));
            Assert.Equal("+", OnUi(() => sign.Sign));

            Do("tap TradeTraceAddSignButton");
            Assert.Equal(Visibility.Visible, OnUi(() => list.Visibility));
            Assert.Equal(400, OnUi(() => panel.Height));
            Assert.Equal("-", OnUi(() => sign.Sign));
        }
    }
}
