/*
 * Lists the user's bought trades and opens a chosen one in MyOrderPivotPage. Load asks for the
 * first page of trades, with the page size taken from the settings. TradesBoughtDownloadCompleted
 * turns each returned trade into a list item bound to TradeListBox. Selecting an item records its
 * index, and OnNavigatedFrom hands the matching Trade object to the order page, so that page need
 * not fetch it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using API;
using Taobao;
using TaobaoAPI.EventArgs;
using System.Collections.Generic;
using TaoWP.ViewModel;
using API.Domain;
using API.Request;

namespace TaoWP
{
    public partial class MyTaobaoPivotPage : PhoneApplicationPage
    {
        /// <summary>
        /// When this is already set, Load replays these results instead of calling the service;
        /// Refresh clears it to force a new request.
        /// </summary>
        public TradesBoughtGetCompletedEventArgs tradesBoughtGetCompletedEventArgs = null;
        MyTaobaoPivotPageTrades myTaobaoPivotPageTrades;

        public API.Domain.Trade SelectedTrade;
        public List<API.Domain.Trade> trades;

        // 构造函数
        public MyTaobaoPivotPage()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e) 
        {
            Load();
        }

        private void Load()
        {
            if (tradesBoughtGetCompletedEventArgs == null)
            {
                FieldsList fieldsList = new FieldsList("seller_nick, tid,created, payment,post_fee, orders.title, orders.pic_path, orders.price, orders.num, orders.status, orders.sku_properties_name");
                // Only the first page is requested, sized by the TradeNumber setting.
                Taobao.Trades.Bought.Get(fieldsList, 1, TaoWPCode.Setting.GetSetting().TradeNumber,null, TradesBoughtDownloadCompleted);
            }
            else
            {
                TradesBoughtDownloadCompleted(tradesBoughtGetCompletedEventArgs);
            }
        }

        /// <summary>
        /// Clears the bound list, the cached results, the selection data and the trade list before
        /// reloading, so the list shows empty until the new request returns.
        /// </summary>
        private void Refresh()
        {
            TradeListBox.DataContext = null;
            tradesBoughtGetCompletedEventArgs = null;
            myTaobaoPivotPageTrades = null;
            SelectedTrade = null;
            trades = null;
            Load();
        } 

        private void TradesBoughtDownloadCompleted(TradesBoughtGetCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                trades = e.Result;

                // The new collection is bound before it is filled, and items are added in the
                // order of e.Result, so list index i matches trades[i].
                myTaobaoPivotPageTrades = new MyTaobaoPivotPageTrades();
                TradeListBox.DataContext = myTaobaoPivotPageTrades;

                foreach (API.Domain.Trade trade in e.Result)
                {
                    MyTaobaoPivotPageTradeViewModel myTaobaoPivotPageTradeViewModel = new MyTaobaoPivotPageTradeViewModel();
                    myTaobaoPivotPageTrades.Add(myTaobaoPivotPageTradeViewModel);
                    myTaobaoPivotPageTradeViewModel.TradeToViewModel(trade);
                }
            }
            if (e.Error != null)
            {
                // Error code TaoWP02 only clears the list binding; every other error goes to
                // DoDefault.
                if (e.Error.Code != "TaoWP02")
                {
                    e.Error.DoDefault(this);
                }
                else
                {
                    TradeListBox.DataContext = null;
                }

            }
        }

        private void TradeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, and that must not trigger
            // navigation.
            if (TradeListBox.SelectedIndex >= 0)
            {
                TradeListBoxIndex = TradeListBox.SelectedIndex;
                this.NavigationService.Navigate(new Uri("/MyOrderPivotPage.xaml", UriKind.Relative));
            }
        }

        int TradeListBoxIndex;
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Uses the index saved at selection time; because trades and the list share the same
            // order, the tapped item's Trade is passed on.
            if (e.Content is MyOrderPivotPage)
            {
                (e.Content as MyOrderPivotPage).Trade = trades[TradeListBoxIndex];
            }
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        private void RefreshApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            Refresh();
        }

        private void SettingApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SettingPivotPage.xaml", UriKind.Relative));
        }

        private void AboutApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SettingPivotPage.xaml?Index=2", UriKind.Relative));
        }

        private void HelpApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SettingPivotPage.xaml?Index=1", UriKind.Relative));
        }


    }
}
