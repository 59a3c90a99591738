/*
 * Login page that lets the user pick one of eight fixed account slots and obtains an OAuth session
 * for it. OpenWebBrowser first switches the slot in the Oauth store. It then goes back if the
 * session key is still valid, tries a token refresh if only the refresh token is valid, and
 * otherwise loads the authorization page in the embedded browser. When the browser lands on a URL
 * holding an access token, the token is saved under the chosen slot and the user is asked whether
 * to enable background updates before returning.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Animation;
using Microsoft.Phone.Tasks;
using API;
using API.Request;
using API.Domain;
using Taobao;
using System.IO.IsolatedStorage;
using System.Windows.Resources;

namespace TaoWP
{
    public partial class Login : PhoneApplicationPage
    {
        /// <summary>
        /// Slot name used when saving tokens; it is replaced on load by the stored login id and on
        /// each button press by that button's slot.
        /// </summary>
        string loginId = "普通1";

        public Login()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            loginId = API.Code.Oauth.GetOauth().LoginId;
            LastLoginTextBlock.Text = loginId;
            LoginStackPanel.Visibility = System.Windows.Visibility.Visible;
        }

        //验证是否回调到TaoWP
        private void LoginWebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            String v = LoginWebBrowser.Source.ToString();
            // Any address containing the text access_token counts as the callback, and the whole
            // URL string is handed to SetOauth.
            if (v.Contains("access_token"))
            {
                API.Config.oauth.SetOauth(loginId, v);
                // Tiles are cleared, the background prompt shown and the page left only when there
                // is a page to go back to; otherwise the token is saved and the page stays on the
                // browser.
                if (this.NavigationService.CanGoBack)
                {
                    TaoWPCode.Tile.TileManager.Clear();
                    if (MessageBox.Show("是否开启后台更新？若开启，可以在固定在桌面的图标上显示最新信息，发现信息更新后会以Toast通知的形式告知。", "TaoWP", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        TaoWPCode.Setting.GetSetting().IsBackground = true;
                        TaoWPAppCode.BackgroundTask task = new TaoWPAppCode.BackgroundTask();
                        task.Start(this);
                    }
                    else
                    {
                        TaoWPCode.Setting.GetSetting().IsBackground = false;
                    }
                    this.NavigationService.GoBack();
                }
            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // When the navigation target is PanoramaPage1, its Status is set to 3 before that page
            // is shown.
            if (e.Content is PanoramaPage1)
            {
                (e.Content as PanoramaPage1).Status = 3;
            }
            base.OnNavigatedFrom(e);
        }

        private void VIP1Button_Click(object sender, RoutedEventArgs e)
        {
            OpenWebBrowser("VIP1");
        }

        private void VIP2Button_Click(object sender, RoutedEventArgs e)
        {
            OpenWebBrowser("VIP2");
        }

        private void VIP3Button_Click(object sender, RoutedEventArgs e)
        {
            OpenWebBrowser("VIP3");
        }

        private void VIP4Button_Click(object sender, RoutedEventArgs e)
        {
            OpenWebBrowser("VIP4");
        }

        private void PT1Button_Click(object sender, RoutedEventArgs e)
        {
            OpenWebBrowser("普通1");
        }

        private void PT2Button_Click(object sender, RoutedEventArgs e)
        {
            OpenWebBrowser("普通2");
        }

        private void PT3Button_Click(object sender, RoutedEventArgs e)
        {
            OpenWebBrowser("普通3");
        }

        private void PT4Button_Click(object sender, RoutedEventArgs e)
        {
            OpenWebBrowser("普通4");
        }

        private void OpenWebBrowser(string logId)
        {
            loginId = logId;
            // If ChangeLoginId returns false, the browser login opens without any token being
            // checked.
            if (API.Code.Oauth.GetOauth().ChangeLoginId(loginId))
            {
                if (API.Code.Oauth.GetOauth().IsSessionKeyValid())
                {
                    if (this.NavigationService.CanGoBack)
                    {
                        this.NavigationService.GoBack();
                    }
                    return;
                }
                else
                {
                    if (API.Code.Oauth.GetOauth().IsRefreshTokenValid())
                    {
                        // Refresh completes asynchronously; RefreshCallBack then decides whether
                        // to go back or fall back to the browser.
                        API.Code.Oauth.GetOauth().Refresh(RefreshCallBack);
                    }
                    else
                    {
                        LoginWebBrowser.Navigate(new Uri(API.Config.GetSessionKeyUri(loginId)));
                        // The slot panel stays collapsed while the browser login is in progress;
                        // PhoneApplicationPage_Loaded makes it visible again.
                        LoginStackPanel.Visibility = Visibility.Collapsed;
                    }
                    return;
                }
            }
            else
            {
                LoginWebBrowser.Navigate(new Uri(API.Config.GetSessionKeyUri(loginId)));
                LoginStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        private void RefreshCallBack(string e)
        {
            // The callback result is matched against exact text, so any other string leaves the
            // page unchanged.
            if (e == "刷新失败")
            {
                LoginWebBrowser.Navigate(new Uri(API.Config.GetSessionKeyUri(loginId)));
                LoginStackPanel.Visibility = Visibility.Collapsed;
            }

            if (e == "刷新成功")
            {
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
            }
        }
    }
}
