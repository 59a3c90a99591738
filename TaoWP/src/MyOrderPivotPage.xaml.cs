/*
 * Order detail page showing one trade's items and its logistics trace. The trade arrives either as
 * an object set on Trade by the page that navigated here, or as a tid read from the TraceTid query
 * value; OnNavigatedTo stores that tid before the Loaded event calls Load. Load binds the orders
 * at once when Trade is known and otherwise fetches the trade first. In both cases it then looks
 * up the trace unless BlackTrade's Check returns true for the tid. A fetched trace is bound to the
 * trace panel and pushed to the live tile.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using API;
using API.Request;
using API.Domain;
using Taobao;
using TaobaoAPI.EventArgs;
using API.EventArgs;
using TaoWP.ViewModel;
using System.Windows.Resources;
using API.Error;


namespace TaoWP
{
    public partial class MyOrderPivotPage : PhoneApplicationPage
    {
        public String Tid { get; set; }

        /// <summary>
        /// Trade and Trace are public so a caller can hand in data it has already loaded; a
        /// non-null Trace skips the trace search.
        /// </summary>
        public API.Domain.Trade Trade;
        public Trace Trace;
        
        MyOrderPivotPageOrders Orders;
        MyOrderPivotPageTraceViewModel TraceViewModel;


        public MyOrderPivotPage()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Load();
        }

        private void Load()
        {
            if (Trade != null)
            {
                UpdateOrder();
                if (Trace != null)
                {
                    UpdateTrace();
                }
                else
                {
                    // A tid for which BlackTrade's Check returns true gets no trace search, which
                    // leaves the trace panel unbound.
                    if (!BlackTrade.Get().Check(Trade.Tid.ToString()))
                    {
                        Taobao.Logistics.Trace.Search(Trade.Tid.ToString(), Trade.SellerNick, TraceCallBack);
                    }
                }
            }
            else
            {
                if (Tid != null)
                {
                    // Only these fields are requested: the seller, tid, creation time, payment,
                    // post fee, and each order item's title, picture, price, count and status.
                    FieldsList fieldsList = new FieldsList("seller_nick, tid,created, payment,post_fee, orders.title, orders.pic_path, orders.price, orders.num, orders.status");
                    Taobao.Trade.Get(fieldsList, Tid, callback);
                    TaoWPCode.Tile.TileManager.ClearTraceTileCount(Tid);
                }
                else
                {
                    // With neither a trade nor a tid there is nothing to show, so the page goes
                    // back.
                    GoBack();
                }
            }
        }

        private void callback(TaobaoAPI.EventArgs.TradeGetCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                Trade = e.Result;
                UpdateOrder();
                if (!BlackTrade.Get().Check(Trade.Tid.ToString()))
                {
                    Taobao.Logistics.Trace.Search(Trade.Tid.ToString(), Trade.SellerNick, TraceCallBack);
                }
            }
            // Result and Error are checked separately, so a response carrying both binds the trade
            // and still runs the default error handling.
            if (e.Error != null)
            {
                e.Error.DoDefault(this);
            }
        }

        private void Refresh()
        {
            // Refresh keeps Trade, so Load rebinds the same orders and searches the trace again
            // rather than fetching the trade anew.
            TraceStackPanel.DataContext = null;
            Trace = null;

            Orders = null;
            TraceViewModel = null;
            Load();
        }

        private void TraceCallBack(TaobaoAPI.EventArgs.LogisticsTraceGetCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                Trace = e.Result;
                UpdateTrace();

                // The tile title takes the seller nick and the first order's title, so
                // Trade.Orders needs at least one entry here.
                string[] title={Trade.SellerNick,Trade.Orders[0].Title};
                TaoWPCode.Tile.TileManager.UpdateTile(Trace,false,title);
            }
            if (e.Error != null)
            {
                e.Error.DoDefault(e);
            }
        }

        private void UpdateOrder()
        {
            Orders = new MyOrderPivotPageOrders();

            foreach (var order in Trade.Orders)
            {
                // A single null order discards the whole collection, so OrderGrid is bound to null
                // rather than to a partial list.
                if (order != null)
                {
                    MyOrderPivotPageOrderViewModel orderViewModel = new MyOrderPivotPageOrderViewModel();
                    orderViewModel.OrderToViewModel(order);
                    Orders.Add(orderViewModel);
                }
                else { Orders = null; break; }
            }

            OrderGrid.DataContext = Orders;
        }

        private void UpdateTrace()
        {
            // A null Trace binds null, which clears the trace panel.
            if (Trace != null)
            {
                TraceViewModel = new MyOrderPivotPageTraceViewModel();
                TraceViewModel.TraceToViewModel(Trace);
            }
            else { TraceViewModel = null; }

            TraceStackPanel.DataContext = TraceViewModel;
        }

        private void TraceListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void StackPanel_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void GoBack()
        {
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                MessageBox.Show("无法返回");
            }
        }

        private void AboutApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            // The About item passes Index=2 in the query string, the help button passes Index=1,
            // and the setting button passes none.
            this.NavigationService.Navigate(new Uri("/SettingPivotPage.xaml?Index=2", UriKind.Relative));
        }

        private void HelpApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SettingPivotPage.xaml?Index=1", UriKind.Relative));
        }

        private void RefreshApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            Refresh();
        }

        private void SettingApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SettingPivotPage.xaml", UriKind.Relative));
        }

        private void PinApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Pinning needs only the trade; Trace may still be null when the tile is added.
            if (Trade != null)
            {
                TaoWPAppCode.Tile.TileManager.AddOrUpdateTraceTile(Trade,Trace);
            }
            else
            {
                MessageBox.Show("请等待订单加载完毕");
            }

        }

        private void MainPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ApplicationBarIconButton aib = null;
            foreach (var v in this.ApplicationBar.Buttons)
            {
                // The refresh button is found by its text 刷新; if several buttons match, the last
                // one found wins.
                if (((ApplicationBarIconButton)v).Text == "刷新")
                {
                    aib = (ApplicationBarIconButton)v;
                }
            }
            if (aib != null)
            {
                // Refresh is enabled only on the second pivot item, index 1, and disabled on every
                // other item.
                if (MainPivot.SelectedIndex == 1)
                {
                    aib.IsEnabled = true;
                }
                else
                {
                    aib.IsEnabled = false;
                }
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {

            string arg = null;
            if (this.NavigationContext.QueryString != null)
            {
                // Only TileKind=Trace together with a TraceTid value sets Tid, for example
                // ?TileKind=Trace&TraceTid=123 sets Tid to 123; any other query leaves Tid
                // unchanged.
                this.NavigationContext.QueryString.TryGetValue("TileKind", out arg);
                if (arg != null && arg == "Trace")
                {
                    string tid = null;
                    this.NavigationContext.QueryString.TryGetValue("TraceTid", out tid);
                    if (tid != null)
                    {
                        Tid = tid;
                    }
                }
            }

            base.OnNavigatedTo(e);
        }
    }
}
