/*
 * Settings page code-behind. On load it builds a SettingPivotPageViewModel from the stored
 * setting, binds it to the settings pivot item, and shows the assembly version. Its buttons
 * navigate to the login page, clear the stored OAuth data, and delete the image cache folder after
 * a confirmation dialog. The background switch starts or disables the background task. A pivot
 * index passed in the query string is applied only on the first navigation. The refresh-time text
 * box is forced into the range 0.5 to 12 when it loses focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TaoWPCode;

namespace TaoWP
{
    public partial class SettingPivotPage : PhoneApplicationPage
    {
        #region 成员

        /// <summary>
        /// Created in the Loaded handler. ClearButton_Click writes UserNick on it, so the page must
        /// have loaded before that handler runs.
        /// </summary>
        private ViewModel.SettingPivotPageViewModel settingViewModel;

        #endregion

        #region 方法

        /// <summary>
        /// Starts at -1 so that OnNavigatedTo reads the "Index" query value only until a pivot
        /// selection has been recorded. MainPivot_SelectionChanged then keeps it equal to the
        /// current item, which stops a later return to the page from resetting the pivot.
        /// </summary>
        public int SelectedPivotIndex = -1;

        public SettingPivotPage()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            settingViewModel = new ViewModel.SettingPivotPageViewModel();
            settingViewModel.SettingToViewModel(Setting.GetSetting());
            SettingPivotItem.DataContext=settingViewModel;

            VerTextBlock.Text = "ver - " + GetVersionNumber();
        }

        /// <summary>
        /// 获取当前应用程序的版本号信息
        /// </summary>
        /// <returns></returns>
        static string GetVersionNumber()
        {
            //首先获得当前程序集的引用
            System.Reflection.Assembly asmCurrent = System.Reflection.Assembly.GetExecutingAssembly();

            //获得程序集全名
            string fullName = asmCurrent.FullName;

            string[] sArray = fullName.Split(new char[] { ',' });

            return sArray[1].Split(new char[] { '=' })[1];
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
                NavigationService.Navigate(new Uri("/Login.xaml", UriKind.Relative));
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing runs only after the user confirms with OK.
            if (MessageBox.Show("确定清除所有登录点的信息？清楚后需要重新登录才可继续使用。如果是切换登陆点，建议直接点击“切换”", "TaoWP", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Clear reports success as a bool. Only on success is the bound nick reset to
                // "N/A", so the settings view stops showing the old login.
                if (API.Config.oauth.Clear())
                {
                    settingViewModel.UserNick = "N/A";
                    MessageBox.Show("清除成功");
                }
                else
                {
                    MessageBox.Show("清除失败");
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (SelectedPivotIndex < 0)
            {
                string strIndexTmp = null;
                if (NavigationContext.QueryString != null)
                {
                    NavigationContext.QueryString.TryGetValue("Index", out strIndexTmp);
                    // A missing "Index" key leaves strIndexTmp null, and int.Parse(null) throws;
                    // non-numeric text throws as well. Any exception here, including one from
                    // setting SelectedIndex, selects the first pivot item instead.
                    try
                    {
                        MainPivot.SelectedIndex = int.Parse(strIndexTmp);
                    }
                    catch (Exception)
                    {
                        MainPivot.SelectedIndex = 0;
                    }
                }
            }
            base.OnNavigatedTo(e);
        }

        private void ClearPicCacheButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("确定清楚图片缓存?", "TaoWP", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Deletes the path formed by ImageCache.CacheDirectory plus a trailing "/", after
                // the user confirms.
                IsolatedStorageHelper.Delete(ImageCache.CacheDirectory + "/");
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void MainPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedPivotIndex = MainPivot.SelectedIndex;
        }

        private void BackgroundToggleSwitch_Checked(object sender, RoutedEventArgs e)
        {
            // If Start returns false, the switch is turned back off so that it does not show a
            // task that never started.
            if (!(new TaoWPAppCode.BackgroundTask().Start(null)))
                BackgroundToggleSwitch.IsChecked = false;
        }

        private void BackgroundToggleSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            new TaoWPAppCode.BackgroundTask().DisableTask();
        }

        private void TimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Out-of-range values are clamped and others left as typed. For example, "20"
                // becomes "12", "0.2" and "-1" become "0.5", "4" stays "4", and unparseable text
                // such as "abc" makes Parse throw, so the text is reset to "3".
                double d = double.Parse(TimeTextBox.Text);
                if (d > 12)
                {
                    TimeTextBox.Text = "12";
                }
                if (d < 0.5)
                {
                    TimeTextBox.Text = "0.5";
                }
            }
            catch (Exception)
            {
                TimeTextBox.Text = "3";
            }
        }
        #endregion
    }
}
