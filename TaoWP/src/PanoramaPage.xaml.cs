/*
 * Runs the app's panorama home page. It checks the OAuth session, loads the member profile and two
 * bought-trade lists (trades waiting for the buyer to confirm receipt and trades waiting for the
 * seller to ship), and looks up logistics for each trade waiting for confirmation. Status decides
 * whether cached replies are reused or fetched again, and ReLogin sets it back to 0. Callbacks
 * chain the work: the profile reply requests the trade lists, the confirmation list starts one
 * trace search per trade, and the last trace reply can start a prefetch of all bought trades.
 * OnNavigatedFrom hands these cached results to the page being opened.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using TaobaoAPI.EventArgs;
using TaobaoAPI;
using API;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using API.Domain;
using TaoWPCode;
using API.Request;
using TaoWPAppCode;
using TaoWP.ViewModel;
using TaoWPCode.Tile;
using System.Windows.Threading;
using System.Linq;

namespace TaoWP
{
    public class PanoramaPage1 : PhoneApplicationPage
    {
        /// <summary>
        /// Last successful profile reply. On a normal re-entry (Status 1) it is replayed through
        /// UserGetCallBack instead of asking the server again.
        /// </summary>
        public TaobaoAPI.EventArgs.UserGetCompletedEventArgs userGetCompletedEventArgs;
        /// <summary>
        /// Rows of the list of trades waiting for confirmation. Null means the list has not loaded
        /// yet, and SecondPanoramaPageLoad then requests it even without a refresh.
        /// </summary>
        private PanoramaPageTraces panoramaPageTraces;
        /// <summary>
        /// Plays the same role as panoramaPageTraces for the list of trades waiting for shipment.
        /// </summary>
        private PanoramaPageWaitSends panoramaPageWaitSends;
        /// <summary>
        /// 交易记录信息
        /// </summary>
        private List<Trade> traceTradeResult;

        //物流查询结果
        private Trace[] traceResult;

        //登录
        private DispatcherTimer loginTimer = new DispatcherTimer();

        //用户结果
        private API.Domain.User userResult;

        /// <summary>
        /// 判断用户已查询的个数
        /// </summary>
        private int traceCallBackTime = 0;

        //我的淘宝预先加载数据
        private TradesBoughtGetCompletedEventArgs tradesBoughtGetCompletedEventArgs;

        /// <summary>
        /// 当前视图。
        /// Status meanings: 0 is first entry, 1 is a normal re-entry, 2 is a refresh and 3 is a
        /// full refresh. Loaded dispatches on this value, and the load methods reread it to decide
        /// whether to reuse cached results.
        /// </summary>
        public int Status = 0;

        //判断登陆超时
        private int loginTime = 0;

        //交易中的物品所点击的序号
        private int TradeListBoxIndex = 0;

        public PanoramaPage1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every arrival at the page, including returns from other pages, so the work
        /// chosen by Status and the tile upkeep below repeat each time.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The overlay starts hidden here; FirstLoad shows it again while signing in.
            LoginGrid.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;
            switch (Status)
            {
                case 0://第一次进入页面
                    FirstLoad();
                    break;
                case 1://非第一次进入页面
                    Load();
                    break;
                case 2://页面刷新
                    Refresh();
                    break;
                case 3://页面彻底刷新
                    CompletelyRefresh();
                    break;
            }

            // The background task and the tile calls run on every load, right after the Status
            // dispatch has issued its requests.
            BackgroundTask backgroundTask = new BackgroundTask();
            backgroundTask.Start(null);

            //更新需要用到
            TileManager.Check();
            TileManager.CheckTileAndInfo();
            TileManager.ResetMainTile();
            TileManager.ClearMainTileCount();
            TileManager.ClearAllTraceTileCount();

        }

        /// <summary>
        /// 第一次加载页面相关
        /// </summary>
        private void FirstLoad()
        {
            //登录
            ShowWarning("登录中");
            // Status is set to 1 before Load, so a later return to the page takes the cached path
            // instead of FirstLoad.
            Status = 1;
            Load();
        }

        private void Load()
        {
            // With a valid session key both panorama sections load at once. Otherwise a token
            // refresh is attempted and the timer polls for its outcome.
            if (Config.oauth.IsSessionKeyValid())
            {
                FirstPanoramaPageLoad();
                SecondPanoramaPageLoad();
            }
            else
            {
                // A true result starts the polling below; a false one sends the user to sign in
                // straight away.
                if (Config.oauth.Refresh(OauthRefreshCallback))
                {
                    // The timer polls once a second, and timer_Tick gives up after 30 ticks, so
                    // the wait lasts about 30 seconds.
                    loginTimer.Interval = TimeSpan.FromSeconds(1);
                    // Each wait counts its own 30 ticks, and the handler is attached once however
                    // often Load runs.
                    loginTime = 0;
                    loginTimer.Tick -= new System.EventHandler(timer_Tick);
                    loginTimer.Tick += new System.EventHandler(timer_Tick);
                    loginTimer.Start();
                }
                else
                {
                    ReLogin();
                }
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            // The lists are unbound here, so the loads must fetch them again, not keep the caches.
            Status = 2;
            UserStackPanel.DataContext = null;
            TradeTraceListBox.DataContext = null;
            WaitSendListBox.DataContext = null;
            Load();
        }

        /// <summary>
        /// 彻底刷新
        /// </summary>
        private void CompletelyRefresh()
        {
            // Status stays at 3, so the loads below drop every cached reply and fetch again.
            // UserGetCallBack later sets Status back to 1.
            userGetCompletedEventArgs = null;
            panoramaPageTraces = null;
            panoramaPageWaitSends = null;
            traceTradeResult = null;
            traceResult = null;
            userResult = null;
            traceCallBackTime = 0;
            tradesBoughtGetCompletedEventArgs = null;
            loginTime = 0;
            Load();
        }

        /// <summary>
        /// Only the failure message is acted on. Other messages leave the timer polling until the
        /// key becomes valid or 30 ticks pass.
        /// </summary>
        private void OauthRefreshCallback(string e)
        {
            //e会有"刷新成功","刷新失败"和"正在刷新请稍后"
            if (e == "刷新失败")//刷新失败
            {
                if (loginTimer != null)
                {
                    // Stopping the timer keeps a later tick from calling ReLogin a second time.
                    loginTimer.Stop();
                }
                ReLogin();
            }
        }

        /// <summary>
        /// 时间记数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            //时间增加
            loginTime++;
            // Example: the 30th tick raises loginTime to 30, stops the timer and asks the user to
            // sign in. Ticks 1 to 29 each add a dot to the overlay text instead.
            if (loginTime >= 30)
            {
                loginTimer.Stop();
                ReLogin();
                return;
            }
            else
            {
                LoginTextBlock.Text += @".";
            }

            // Once the refresh has produced a valid key, the page reloads through Refresh, which
            // sets Status to 2 so nothing cached is reused.
            if (Config.oauth.IsSessionKeyValid())
            {
                loginTimer.Stop();
                Refresh();
            }
        }

        /// <summary>
        /// 第一页的加载
        /// </summary>
        private void FirstPanoramaPageLoad()
        {

            // Only a normal re-entry that has a cached reply skips the request. Status 2 or 3, or
            // no cache yet, fetches the profile again.
            if (Status == 1 && userGetCompletedEventArgs != null) //如果是第一次加载
            {
                UserGetCallBack(userGetCompletedEventArgs);
            }
            else//不是第一次加载
            {
                //获取会员信息
                FieldsList fieldsList = new FieldsList(@"alipay_account,avatar,buyer_credit,last_visit,nick");
                // Requests these five profile fields. A SessionKeyInvalidException caught here
                // leads to the sign-in prompt.
                try
                {
                    Taobao.User.Get(fieldsList, null, true, UserGetCallBack);
                }
                catch (API.Code.SessionKeyInvalidException)
                {
                    ReLogin();
                }
            }
        }

        /// <summary>
        /// 会员信息获取的回调程序
        /// </summary>
        /// <param name="e">返回值</param>
        private void UserGetCallBack(TaobaoAPI.EventArgs.UserGetCompletedEventArgs e)
        {
            // Result and Error are checked separately, so a reply holding both updates the page
            // and then handles the error.
            if (e.Result != null)
            {
                //记录结果
                userGetCompletedEventArgs = e;

                CloseWarning();
                userResult = e.Result;
                // The nick is written to the shared Setting instance, where code outside this page
                // can read it.
                Setting.GetSetting().UserNick = userResult.Nick;

                PanoramaPageUserViewModel panoramaPageUserViewModel = new PanoramaPageUserViewModel();
                // The view model is bound before it is filled. Its setters raise change
                // notifications, so the panel updates as each property is set.
                UserStackPanel.DataContext = panoramaPageUserViewModel;
                panoramaPageUserViewModel.UserToViewModel(e.Result);
                // This runs before Status is set back to 1, so after a refresh or a full refresh
                // both trade lists are requested again from here.
                SecondPanoramaPageLoad();
                // Restoring Status 1 makes later visits reuse the fresh caches.
                if (Status == 2 || Status == 3)//如果刷新
                {
                    Status = 1;
                }
            }
            if (e.Error != null)//出现错误
            {
                //SessionKey失效则重新获取
                
                switch (e.Error.Code)
                {
                    // These two codes get the error's own default handling; every other code is
                    // treated as a sign-in problem.
                    case "TaoWP03"://如果没有网络
                    case "7":
                    e.Error.DoDefault(this);
                    break;
                    default:
                    ReLogin();
                    break;
                }
               
            }
        }

        /// <summary>
        /// 第二个页面加载
        /// </summary>
        private void SecondPanoramaPageLoad()
        {
            // Both lists share one field set and ask for page 1 with the page size from settings.
            // Only the trade status filter differs.
            FieldsList fieldsList = new FieldsList(@"seller_nick, tid,created, payment,post_fee, orders.title, orders.pic_path, orders.price, orders.num, orders.status, orders.sku_properties_name");
            // A list is fetched on a refresh or when it has never loaded. Otherwise its bound
            // collection is left as it is.
            if (Status == 2 || Status == 3 || panoramaPageTraces == null)
            {
                //用户
                Taobao.Trades.Bought.Get(fieldsList, 1, Setting.GetSetting().TradeNumber, "WAIT_BUYER_CONFIRM_GOODS", BuyerConfirmTradesBoughtDownloadCompleted); //用户回调
            }

            if (Status == 2 || Status == 3 || panoramaPageWaitSends == null)
            {
                //用户
                Taobao.Trades.Bought.Get(fieldsList, 1, Setting.GetSetting().TradeNumber, "WAIT_SELLER_SEND_GOODS", WaitSendTradesBoughtDownloadCompleted); //用户回调
            }
        }

        /// <summary>
        /// 已买到的宝贝（物流跟踪） 的回调程序
        /// </summary>
        /// <param name="e">返回值</param>
        private void BuyerConfirmTradesBoughtDownloadCompleted(TradesBoughtGetCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                // Removes the trades that BlackTrade flags by finding the first flagged trade
                // again and again until none is left. For example, with trades A, B and C where B
                // is flagged, the list becomes A, C.
                for (Trade trade = e.Result.FirstOrDefault(x => BlackTrade.Get().Check(x.Tid.ToString())); trade != null; trade = e.Result.FirstOrDefault(x => BlackTrade.Get().Check(x.Tid.ToString())))
                {
                    e.Result.Remove(trade);
                }

                // traceTradeResult, panoramaPageTraces and traceResult are built in the same
                // order, so index i names the same trade in all three. TraceSearchCallBack and
                // OnNavigatedFrom rely on this.
                traceTradeResult = e.Result;

                //清空原来的记录
                panoramaPageTraces = new PanoramaPageTraces();
                TradeTraceListBox.DataContext = panoramaPageTraces;

                // Entries stay null until the matching trace reply arrives.
                traceResult = new Trace[e.Result.Count];
                List<string> tids = new List<string>();

                foreach (Trade tmp in e.Result)
                {
                    // One trace search is started per trade, using the trade id and seller nick.
                    // Replies are matched to rows by Tid, not by arrival order.
                    PanoramaPageTraceViewModel panoramaPageTraceViewModel = new PanoramaPageTraceViewModel();
                    panoramaPageTraces.Add(panoramaPageTraceViewModel);
                    panoramaPageTraceViewModel.TradeToViewModel(tmp);

                    //查询哪个物流
                    Taobao.Logistics.Trace.Search(tmp.Tid.ToString(), tmp.SellerNick, TraceSearchCallBack);

                    tids.Add(tmp.Tid.ToString());
                }

                // The ids of the trades still listed are handed to the main tile's trace check.
                TileManager.MainTileInfo.CheckTrace(tids);
                // With no trades, no trace reply will come to trigger the prefetch, so it starts
                // here.
                if (tids.Count == 0)
                {
                    //预先加载
                    MyTaobaoPivotPageForeLoad();
                }
            }
            if (e.Error != null)//出现错误
            {
                // TaoWP02 only unbinds the list, and other errors get their default handling. The
                // prefetch starts in both cases.
                if (e.Error.Code != "TaoWP02")
                {
                    e.Error.DoDefault(this);
                }
                else
                {
                    TradeTraceListBox.DataContext = null;
                }

                //预先加载
                MyTaobaoPivotPageForeLoad();
            }
        }

        /// <summary>
        /// 物流查询的回调程序
        /// </summary>
        /// <param name="e">返回值</param>
        private void TraceSearchCallBack(LogisticsTraceGetCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                // A linear search finds the row whose Tid matches the reply. A reply with no
                // matching row changes nothing but is still counted below.
                for (int i = 0; i < panoramaPageTraces.Count; i++)
                {
                    if (panoramaPageTraces[i].Tid == e.Result.Tid)
                    {
                        traceResult[i] = e.Result;
                        panoramaPageTraces[i].TraceToViewModel(e.Result);

                        // Tiles are updated only when the background setting is on; otherwise the
                        // loop ends after the row update.
                        if (!Setting.GetSetting().IsBackground)
                        {
                            break;
                        }

                        // The tile text is the seller nick and the first order's title of the
                        // trade at the same index.
                        string[] strings = new string[] { traceTradeResult[i].SellerNick, traceTradeResult[i].Orders[0].Title };
                        TileManager.UpdateTile(e.Result, false, strings);

                        break;
                    }
                }
            }

            // Counts replies, failed ones too. Preloading starts once the count reaches the number
            // of listed trades; with zero trades it starts when the list arrives.
            traceCallBackTime++;
            if (traceCallBackTime >= panoramaPageTraces.Count)
            {
                //预先加载
                MyTaobaoPivotPageForeLoad();
            }
            if (e.Error != null)//出现错误
            {
                e.Error.DoDefault(e);
            }
        }

        /// <summary>
        /// 待发货的宝贝 的回调程序
        /// </summary>
        /// <param name="e">返回值</param>
        private void WaitSendTradesBoughtDownloadCompleted(TradesBoughtGetCompletedEventArgs e)
        {
            // The collection is replaced rather than cleared, and it is bound before it is filled,
            // so the list shows rows as they are added.
            if (e.Result != null)
            {
                panoramaPageWaitSends = new PanoramaPageWaitSends();
                WaitSendListBox.DataContext = panoramaPageWaitSends;

                foreach (Trade trade in e.Result)
                {
                    PanoramaPageWaitSendViewModel panoramaPageWaitSendViewModel = new PanoramaPageWaitSendViewModel();
                    panoramaPageWaitSends.Add(panoramaPageWaitSendViewModel);
                    panoramaPageWaitSendViewModel.TradeToViewModel(trade);
                }
            }
            if (e.Error != null)//出现错误
            {
                // TaoWP02 unbinds the list; any other error gets its default handling.
                if (e.Error.Code != "TaoWP02")
                {
                    e.Error.DoDefault(this);
                }
                else
                {
                    WaitSendListBox.DataContext = null;
                }
            }
        }

        private void Panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// 点击列表进入相应宝贝
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TradeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 lets the same row be tapped again. That reset fires
            // this handler once more, and the check skips it.
            if (TradeTraceListBox.SelectedIndex >= 0)
            {
                // The index is saved for OnNavigatedFrom, which reads the trade and the trace at
                // that position.
                TradeListBoxIndex = TradeTraceListBox.SelectedIndex;
                NavigationService.Navigate(new Uri("/MyOrderPivotPage.xaml", UriKind.Relative));
                TradeTraceListBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// 预先加载
        /// </summary>
        private void MyTaobaoPivotPageForeLoad()
        {
            // Does nothing unless the preload setting is on. It resets the trace reply counter,
            // then asks for page 1 of bought trades with no status filter.
            if (Setting.GetSetting().IsPreLoad)
            {
                traceCallBackTime = 0;

                FieldsList fieldsList = new FieldsList(@"seller_nick, tid,created, payment,post_fee, orders.title, orders.pic_path, orders.price, orders.num, orders.status, orders.sku_properties_name");
                Taobao.Trades.Bought.Get(fieldsList, 1, Setting.GetSetting().TradeNumber, null, TradesBoughtDownloadCompleted);
            }
        }

        /// <summary>
        /// 预先加载我的淘宝交易中心的回调程序
        /// </summary>
        /// <param name="e">返回值</param>
        private void TradesBoughtDownloadCompleted(TradesBoughtGetCompletedEventArgs e)
        {
            // The reply is only stored here. OnNavigatedFrom passes it on when MyTaobaoPivotPage
            // opens, and it is still null if the reply has not arrived.
            tradesBoughtGetCompletedEventArgs = e;
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Passes cached data to the page being opened before leaving.
            if (e.Content is MyTaobaoPivotPage)
            {
                (e.Content as MyTaobaoPivotPage).tradesBoughtGetCompletedEventArgs = tradesBoughtGetCompletedEventArgs;
            }

            // The trade and trace come from the index saved on tap. The trace may still be null if
            // its search has not replied.
            if (e.Content is MyOrderPivotPage)
            {
                (e.Content as MyOrderPivotPage).Trade = traceTradeResult[TradeListBoxIndex];
                (e.Content as MyOrderPivotPage).Trace = traceResult[TradeListBoxIndex];
            }
            base.OnNavigatedFrom(e);
        }

        private void WaitSendSignButton_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void TradeTraceSignButton_Copy_Click(object sender, RoutedEventArgs e)
        {

        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        #region 可收缩页面的收缩事件处理程序
        private void WaitSendAddSignButton_Click(object sender, RoutedEventArgs e)
        {
            // The sign is read once into a local. After the first branch flips the button to "-",
            // the second test still sees "+" and does not collapse the panel straight away.
            string sign = WaitSendAddSignButton.Sign;
            if (sign == @"+")
            {
                // Expanding sizes the panel to the list's height; collapsing sets the height to 0
                // and hides the list.
                WaitSendStackPanel.Height = WaitSendListBox.Height;
                WaitSendListBox.Visibility = Visibility.Visible;
                WaitSendAddSignButton.Sign = @"-";
            }
            if (sign == @"-")
            {
                WaitSendStackPanel.Height = 0;
                WaitSendListBox.Visibility = Visibility.Collapsed;
                WaitSendAddSignButton.Sign = @"+";
            }
        }

        private void TradeTraceAddSignButton_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as WaitSendAddSignButton_Click, applied to the list of trades waiting
            // for confirmation.
            string sign = TradeTraceAddSignButton.Sign;
            if (sign == @"+")
            {
                TradeTraceStackPanel.Height = TradeTraceListBox.Height;
                TradeTraceListBox.Visibility = Visibility.Visible;
                TradeTraceAddSignButton.Sign = @"-";
            }
            if (sign == @"-")
            {

                TradeTraceStackPanel.Height = 0;
                TradeTraceListBox.Visibility = Visibility.Collapsed;
                TradeTraceAddSignButton.Sign = @"+";
            }
        }
        #endregion

        #region 关于登陆的方法集合

        /// <summary>
        /// 回前页
        /// </summary>
        private void GoBack()
        {
            //回上一个页面如果有回上一个
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// 重新登录
        /// </summary>
        private void ReLogin()
        {
            //登录
            if (MessageBox.Show("登录失效或未登录,请重新登录", @"TaoWp", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Status 0 makes the next arrival at this page run FirstLoad again.
                Status = 0;
                NavigationService.Navigate(new Uri("/Login.xaml", UriKind.Relative));
            }
            else
            {
                // Declining shows the notice and leaves the page when there is a page to go back
                // to.
                ShowWarning("未登录时无法使用TaoWP");
                GoBack();
            }
        }

        /// <summary>
        /// 显示警告提示
        /// </summary>
        private void ShowWarning(string s)
        {
            // The overlay replaces the application bar while it is shown; CloseWarning restores
            // the bar.
            LoginGrid.Visibility = Visibility.Visible;
            ApplicationBar.IsVisible = false;
            LoginTextBlock.Text = s;
        }

        /// <summary>
        /// 关闭警告提示
        /// </summary>
        private void CloseWarning()
        {
            LoginGrid.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;
        }
        #endregion

        #region 导航菜单的处理程序
        private void MyTradeTaobaoBlock_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyTaobaoPivotPage.xaml", UriKind.Relative));
        }

        private void MyCartTaobaoBlock_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MyCollectionTaobaoBlock_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/TestPage.xaml", UriKind.RelativeOrAbsolute));
        }
        #endregion

        #region 菜单的处理程序
        private void HelpApplicationBarIconButton_Click(object sender, System.EventArgs e)
        {
            // The three app-bar entries open the same settings page, with Index 1 here, 0 for
            // settings and 2 for about.
            NavigationService.Navigate(new System.Uri("/SettingPivotPage.xaml?Index=1", System.UriKind.Relative));
        }

        private void RefreshApplicationBarIconButton_Click(object sender, System.EventArgs e)
        {
            // Reloads only the section on screen. Index 0 reloads the profile, whose reply then
            // reloads the trade lists, and index 1 reloads the trade lists. Any other index only
            // sets Status.
            Status = 2;
            switch (MainPanorama.SelectedIndex)
            {
                case 0://第一个页面
                    FirstPanoramaPageLoad();
                    break;
                case 1://第二个页面
                    SecondPanoramaPageLoad();
                    break;
            }
        }

        private void SettingApplicationBarIconButton_Click(object sender, System.EventArgs e)
        {
            NavigationService.Navigate(new System.Uri("/SettingPivotPage.xaml?Index=0", System.UriKind.Relative));
        }

        private void AboutApplicationBarMenuItem_Click(object sender, System.EventArgs e)
        {
            NavigationService.Navigate(new System.Uri("/SettingPivotPage.xaml?Index=2", System.UriKind.Relative));
        }
        #endregion
        #region InitializeComponent
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new global::System.Uri("/TaoWP;component/PanoramaPage.xaml", global::System.UriKind.Relative));
            this.AppBar = ((global::Microsoft.Phone.Shell.ApplicationBar)(this.FindName("AppBar")));
            this.AboutApplicationBarMenuItem = ((global::Microsoft.Phone.Shell.ApplicationBarMenuItem)(this.FindName("AboutApplicationBarMenuItem")));
            this.HelpApplicationBarIconButton = ((global::Microsoft.Phone.Shell.ApplicationBarIconButton)(this.FindName("HelpApplicationBarIconButton")));
            this.RefreshApplicationBarIconButton = ((global::Microsoft.Phone.Shell.ApplicationBarIconButton)(this.FindName("RefreshApplicationBarIconButton")));
            this.SettingApplicationBarIconButton = ((global::Microsoft.Phone.Shell.ApplicationBarIconButton)(this.FindName("SettingApplicationBarIconButton")));
            this.LayoutRoot = ((global::System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.MainStackPanel = ((global::System.Windows.Controls.StackPanel)(this.FindName("MainStackPanel")));
            this.MainPanorama = ((global::Microsoft.Phone.Controls.Panorama)(this.FindName("MainPanorama")));
            this.UserStackPanel = ((global::System.Windows.Controls.StackPanel)(this.FindName("UserStackPanel")));
            this.MyTradeTaobaoBlock = ((global::TaoWP.TaobaoBlock)(this.FindName("MyTradeTaobaoBlock")));
            this.MyCartTaobaoBlock = ((global::TaoWP.TaobaoBlock)(this.FindName("MyCartTaobaoBlock")));
            this.MyCollectionTaobaoBlock = ((global::TaoWP.TaobaoBlock)(this.FindName("MyCollectionTaobaoBlock")));
            this.WaitSendAddSignButton = ((global::TaoWP.AddSignButton)(this.FindName("WaitSendAddSignButton")));
            this.WaitSendStackPanel = ((global::System.Windows.Controls.StackPanel)(this.FindName("WaitSendStackPanel")));
            this.WaitSendListBox = ((global::System.Windows.Controls.ListBox)(this.FindName("WaitSendListBox")));
            this.TradeTraceAddSignButton = ((global::TaoWP.AddSignButton)(this.FindName("TradeTraceAddSignButton")));
            this.TradeTraceStackPanel = ((global::System.Windows.Controls.StackPanel)(this.FindName("TradeTraceStackPanel")));
            this.TradeTraceListBox = ((global::System.Windows.Controls.ListBox)(this.FindName("TradeTraceListBox")));
            this.LoginGrid = ((global::System.Windows.Controls.Grid)(this.FindName("LoginGrid")));
            this.LoginTextBlock = ((global::System.Windows.Controls.TextBlock)(this.FindName("LoginTextBlock")));
        }
        internal Microsoft.Phone.Shell.ApplicationBar AppBar;
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem AboutApplicationBarMenuItem;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton HelpApplicationBarIconButton;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton RefreshApplicationBarIconButton;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton SettingApplicationBarIconButton;
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.StackPanel MainStackPanel;
        internal Microsoft.Phone.Controls.Panorama MainPanorama;
        internal System.Windows.Controls.StackPanel UserStackPanel;
        internal TaobaoBlock MyTradeTaobaoBlock;
        internal TaobaoBlock MyCartTaobaoBlock;
        internal TaobaoBlock MyCollectionTaobaoBlock;
        internal AddSignButton WaitSendAddSignButton;
        internal System.Windows.Controls.StackPanel WaitSendStackPanel;
        internal System.Windows.Controls.ListBox WaitSendListBox;
        internal AddSignButton TradeTraceAddSignButton;
        internal System.Windows.Controls.StackPanel TradeTraceStackPanel;
        internal System.Windows.Controls.ListBox TradeTraceListBox;
        internal System.Windows.Controls.Grid LoginGrid;
        internal System.Windows.Controls.TextBlock LoginTextBlock;
        /// <summary>
        /// Set by InitializeComponent, so a second call returns at once.
        /// </summary>
        private bool _contentLoaded;
        #endregion
    }
}
