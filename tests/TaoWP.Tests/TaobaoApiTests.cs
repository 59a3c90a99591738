/*
 * Calls the Taobao client's user, trade, bought-trades and trace methods against the test server.
 * It checks their results, the error code that each kind of failure gives, and the OAuth token
 * handling. Every call goes through Wait, which passes in a callback and blocks until the event
 * args arrive. Tests sign in as a login point first when the call needs a session; the trace
 * searches here run without one.
 */
using System.Linq;
using System.Xml.Linq;
using API.Request;
using TaobaoAPI.EventArgs;
using Xunit;

namespace TaoWP.Tests
{
    /// <summary>
    /// The four Taobao.* calls through the real client against the stand-in server, and the paths
    /// they rest on: errors, sign-in and the token refresh.
    /// </summary>
    public class TaobaoApiTests : PhoneTest
    {
        /// <summary>
        /// The trade field list; the tests assert on the seller nick, the tid and the orders' title
        /// and num taken from it.
        /// </summary>
        private const string TradeFields = "seller_nick, tid,created, payment,post_fee, orders.title, orders.pic_path, orders.price, orders.num, orders.status, orders.sku_properties_name";

        [Fact]
        public void UserGetReturnsTheSignedInBuyerWithTheFieldsAskedFor()
        {
            SignIn("VIP1");

            // With all five fields asked for, the credit level and avatar come back, the avatar on
            // the test server's own port. ToString includes the Alipay account.
            UserGetCompletedEventArgs e = Wait<UserGetCompletedEventArgs>(cb => Taobao.User.Get(new FieldsList("alipay_account,avatar,buyer_credit,last_visit,nick"), null, true, x => cb(x)));
            Assert.Null(e.Error);
            Assert.Equal("小王的淘宝", e.Result.Nick);
            Assert.Equal(5, e.Result.BuyerCredit.Level);
            Assert.Equal("http://127.0.0.1:" + Port + "/pic/avatar.jpg", e.Result.Avatar);
            Assert.Contains("xiaowang@example.com", e.Result.ToString());

            // Asking only for nick leaves the Alipay account as N/A and the credit null.
            e = Wait<UserGetCompletedEventArgs>(cb => Taobao.User.Get(new FieldsList("nick"), null, true, x => cb(x)));
            Assert.Equal("N/A", e.Result.AlipayAccount);
            Assert.Null(e.Result.BuyerCredit);
        }

        [Fact]
        public void TradeGetReturnsTheTradeWithItsOrders()
        {
            SignIn("VIP1");

            // The tid is passed as a string and comes back as a long.
            TradeGetCompletedEventArgs e = Wait<TradeGetCompletedEventArgs>(cb => Taobao.Trade.Get(new FieldsList(TradeFields), "195470347301", x => cb(x)));
            Assert.Null(e.Error);
            Assert.Equal(195470347301, e.Result.Tid);
            Assert.Equal("数码专营店", e.Result.SellerNick);
            Assert.Equal(new[] { "诺基亚 Lumia 800 智能手机", "手机保护套" }, e.Result.Orders.Select(x => x.Title));
            Assert.Equal(2, e.Result.Orders[1].Num);
        }

        [Fact]
        public void TradesBoughtGetFiltersByStatusNewestFirstAndPages()
        {
            SignIn("普通2");

            // Login point 普通2 with status WAIT_BUYER_CONFIRM_GOODS gives exactly trades 301 and
            // 302.
            TradesBoughtGetCompletedEventArgs e = Wait<TradesBoughtGetCompletedEventArgs>(cb => Taobao.Trades.Bought.Get(new FieldsList(TradeFields), 1, 10, "WAIT_BUYER_CONFIRM_GOODS", x => cb(x)));
            Assert.Equal(new long[] { 195470347301, 195470347302 }, e.Result.Select(x => x.Tid));

            // All five trades, newest first: 303, 301, 302, 304, 305; the second page of two.
            e = Wait<TradesBoughtGetCompletedEventArgs>(cb => Taobao.Trades.Bought.Get(new FieldsList(TradeFields), 2, 2, null, x => cb(x)));
            // Page 2 with two trades per page skips 303 and 301 and returns 302 and 304.
            Assert.Equal(new long[] { 195470347302, 195470347304 }, e.Result.Select(x => x.Tid));
        }

        [Fact]
        public void TraceSearchReturnsTheDeliveryTrail()
        {
            // No sign-in is needed. Tid echoes the tid asked for, and the trail comes oldest
            // first.
            LogisticsTraceGetCompletedEventArgs e = Wait<LogisticsTraceGetCompletedEventArgs>(cb => Taobao.Logistics.Trace.Search("195470347301", "数码专营店", x => cb(x)));
            Assert.Null(e.Error);
            Assert.Equal("195470347301", e.Tid);
            Assert.Equal("圆通速递", e.Result.CompanyName);
            Assert.Equal("1900120970006", e.Result.OutSid);
            Assert.Equal(new[] { "2012-05-01 18:20:11", "2012-05-02 03:41:52", "2012-05-03 09:05:27" }, e.Result.TraceList.Select(x => x.StatusTime));
            Assert.Equal("北京转运中心 已到达", e.Result.TraceList[2].StatusDesc);
        }

        [Fact]
        public void ErrorsReachTheCallback()
        {
            // The server's own error: a session it never issued.
            API.Config.oauth.SetOauth("VIP1", "http://127.0.0.1/redirect?access_token=unknown&expires_in=3600&refresh_token=unknown&re_expires_in=3600&taobao_user_nick=x");
            // Tokens the server never issued give its error 27 in the args, with a null result
            // rather than an exception.
            UserGetCompletedEventArgs user = Wait<UserGetCompletedEventArgs>(cb => Taobao.User.Get(new FieldsList("nick"), null, true, x => cb(x)));
            Assert.Null(user.Result);
            Assert.Equal("27", user.Error.Code);
            Assert.Equal("Invalid session", user.Error.Msg);

            // An empty list is TaoWP02.
            SignIn("VIP1");
            // No trade has status TRADE_BUYER_SIGNED, so the empty list comes back as error
            // TaoWP02.
            TradesBoughtGetCompletedEventArgs trades = Wait<TradesBoughtGetCompletedEventArgs>(cb => Taobao.Trades.Bought.Get(new FieldsList(TradeFields), 1, 10, "TRADE_BUYER_SIGNED", x => cb(x)));
            Assert.Null(trades.Result);
            Assert.Equal("TaoWP02", trades.Error.Code);

            // An unsupported carrier is the server's error 15.
            LogisticsTraceGetCompletedEventArgs trace = Wait<LogisticsTraceGetCompletedEventArgs>(cb => Taobao.Logistics.Trace.Search("195470347302", "家居生活馆", x => cb(x)));
            // Error 15 keeps its sub code, and Tid is filled even on error, so the caller knows
            // which trade failed.
            Assert.Equal("15", trace.Error.Code);
            Assert.Contains("isv.company-not-support", trace.Error.SubCode);
            Assert.Equal("195470347302", trace.Tid);

            // A trail that comes back without its waybill number is TaoWP01.
            EditData(data => data.Descendants("out_sid").First().Remove());
            // Only the first out_sid in the data is removed, which belongs to trade 301's trail.
            trace = Wait<LogisticsTraceGetCompletedEventArgs>(cb => Taobao.Logistics.Trace.Search("195470347301", "数码专营店", x => cb(x)));
            Assert.Null(trace.Result);
            Assert.Equal("TaoWP01", trace.Error.Code);
            Assert.Equal("195470347301", trace.Tid);

            // No server at all is TaoWP03.
            Server.Dispose();
            trace = Wait<LogisticsTraceGetCompletedEventArgs>(cb => Taobao.Logistics.Trace.Search("195470347301", "数码专营店", x => cb(x)));
            Assert.Null(trace.Result);
            Assert.Equal("TaoWP03", trace.Error.Code);
        }

        [Fact]
        public void SignInKeepsEachLoginPointsTokens()
        {
            // Before any sign-in there are no tokens to switch to. A call that needs a session
            // throws SessionKeyInvalidException at once instead of reaching its callback.
            Assert.False(API.Config.oauth.ChangeLoginId("VIP1"));
            Assert.Throws<API.Code.SessionKeyInvalidException>(() => Taobao.User.Get(new FieldsList("nick"), null, true, x => { }));

            SignIn("VIP1");
            Assert.Equal("VIP1", API.Config.oauth.LoginId);
            Assert.True(API.Config.oauth.IsSessionKeyValid());
            Assert.Equal("小王的淘宝", API.Config.oauth.Tokens.Single().Nick);

            // Switching to a login point without tokens leaves no valid session, and SessionKey
            // throws. Switching back to VIP1 finds its tokens again, so tokens are kept per login
            // point.
            Assert.False(API.Config.oauth.ChangeLoginId("VIP2"));
            Assert.False(API.Config.oauth.IsSessionKeyValid());
            Assert.Throws<API.Code.SessionKeyInvalidException>(() => API.Config.SessionKey);
            Assert.True(API.Config.oauth.ChangeLoginId("VIP1"));
            Assert.True(API.Config.oauth.IsSessionKeyValid());

            // Clear returns true and removes the stored tokens, so VIP1 can no longer be switched
            // to.
            Assert.True(API.Config.oauth.Clear());
            Assert.False(API.Config.oauth.ChangeLoginId("VIP1"));
        }

        [Fact]
        public void RefreshRenewsALapsedSessionWithTheRefreshToken()
        {
            // With no tokens, Refresh returns false and starts nothing.
            Assert.False(API.Config.oauth.Refresh(x => { }));

            // An expires_in of 0 during sign-in gives a session that has already lapsed. The
            // server's lifetime is then restored so that the renewed tokens are valid.
            EditData(data => data.Element("tokens").SetAttributeValue("expires_in", 0));
            SignIn("VIP3");
            Assert.False(API.Config.oauth.IsSessionKeyValid());
            EditData(data => data.Element("tokens").SetAttributeValue("expires_in", 3600));

            // Refresh returns true when it starts a request, and reports "刷新成功" through the
            // callback once the server renews the session.
            Assert.Equal("刷新成功", Wait<string>(cb => Assert.True(API.Config.oauth.Refresh(cb))));
            Assert.True(API.Config.oauth.IsSessionKeyValid());
            UserGetCompletedEventArgs e = Wait<UserGetCompletedEventArgs>(cb => Taobao.User.Get(new FieldsList("nick"), null, true, x => cb(x)));
            Assert.Equal("小王的淘宝", e.Result.Nick);

            // The server gave a new refresh token, so the old one is refused.
            string used = API.Config.oauth.Tokens.Single().RefreshToken;
            Assert.Equal("刷新成功", Wait<string>(cb => API.Config.oauth.Refresh(cb)));
            // Putting back the refresh token that was already used makes the server refuse it, and
            // the callback gets "刷新失败".
            API.Config.oauth.Tokens.Single().RefreshToken = used;
            Assert.Equal("刷新失败", Wait<string>(cb => API.Config.oauth.Refresh(cb)));
        }
    }
}
