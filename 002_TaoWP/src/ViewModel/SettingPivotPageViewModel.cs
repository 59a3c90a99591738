using GalaSoft.MvvmLight;
using System.Windows;

namespace TaoWP.ViewModel
{
    /// <summary>
    /// Exposes a shared Setting object to the settings page; every setting property reads and
    /// writes straight through to it, so changes land in that object, not in copies.
    /// </summary>
    public class SettingPivotPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until SettingToViewModel runs. Getters fall back to defaults while it is null, but
        /// every setter dereferences it and throws if called before then.
        /// </summary>
        private TaoWPCode.Setting s;

        /// <summary>
        /// Starts as the logged-out label so the page has text before SettingToViewModel supplies a
        /// setting.
        /// </summary>
        private string loginInfo = "登录";

        public string LoginInfo
        {
            get
            {
                return loginInfo;
            }
            set
            {
                if (loginInfo == value)
                {
                    return;
                }
                loginInfo = value;
                RaisePropertyChanged("LoginInfo");
            }
        }

        public string UserNick
        {
            get
            {
                if(s!=null)
                {
                    return s.UserNick;
                }
                return null;
            }
            set
            {
                if (s.UserNick == value)
                {
                    return;
                }
                s.UserNick = value;
                // LoginInfo is refreshed before UserNick is raised, so bindings on both see a
                // consistent state.
                UpdateLoginInfo(s.UserNick);
                RaisePropertyChanged("UserNick");
            }
        }

        public int TradeNumber
        {
            get
            {
                if (s != null)
                {
                    return s.TradeNumber;
                }
                return 0;
            }
            set
            {
                if (s.TradeNumber == value)
                {
                    return;
                }
                s.TradeNumber = value;
                RaisePropertyChanged("TradeNumber");
            }
        }

        public bool IsShowUserPic
        {
            get
            {
                if (s != null)
                {
                    return s.IsShowUserPic;
                }
                return false;
            }
            set
            {
                if (s.IsShowUserPic == value)
                {
                    return;
                }
                s.IsShowUserPic = value;
                RaisePropertyChanged("IsShowUserPic");
            }
        }

        public bool IsShowGoodsPic
        {
            get
            {
                if (s != null)
                {
                    return s.IsShowGoodsPic;
                }
                return false;
            }
            set
            {
                if (s.IsShowGoodsPic == value)
                {
                    return;
                }
                s.IsShowGoodsPic = value;
                RaisePropertyChanged("IsShowGoodsPic");
            }
        }

        public bool IsPreLoad
        {
            get
            {
                if (s != null)
                {
                    return s.IsPreLoad;
                }
                return false;
            }
            set
            {
                if (s.IsPreLoad == value)
                {
                    return;
                }
                s.IsPreLoad = value;
                RaisePropertyChanged("IsPreLoad");
            }
        }

        public bool IsBackground
        {
            get
            {
                if (s != null)
                {
                    return s.IsBackground;
                }
                return false;
            }
            set
            {
                if (s.IsBackground == value)
                {
                    return;
                }
                s.IsBackground = value;
                // Keeps the interval editor visible only while background refresh is on.
                UpdateUpdateTimeVisibility(s.IsBackground);
                RaisePropertyChanged("IsBackground");
            }
        }

        public double BackgroundTime
        {
            get
            {
                if (s != null)
                {
                    return s.BackgroundTime;
                }
                // Shown before a setting is attached; matches no value read from the setting
                // itself.
                return 3;
            }
            set
            {
                if (s.BackgroundTime == value)
                {
                    return;
                }
                s.BackgroundTime = value;
                RaisePropertyChanged("BackgroundTime");
            }
        }

        private Visibility updateTimeVisibility;

        public Visibility UpdateTimeVisibility
        {
            get
            {
                return updateTimeVisibility;
            }
            set
            {
                if (updateTimeVisibility == value)
                {
                    return;
                }
                updateTimeVisibility = value;
                RaisePropertyChanged("UpdateTimeVisibility");
            }
        }
        
        public SettingPivotPageViewModel()
        {
        }

        /// <summary>
        /// 用来转换Setting类用的
        /// </summary>
        /// <param name="setting"></param>
        public void SettingToViewModel(TaoWPCode.Setting setting)
        {
            this.s = setting;
            UpdateLoginInfo(s.UserNick);
            UpdateUpdateTimeVisibility(s.IsBackground);
        }

        private void UpdateLoginInfo(string s)
        {
            // "N/A" is treated as the not-logged-in nick; any other value, including null, shows
            // the switch-account label.
            if(s=="N/A")
            {
                LoginInfo = "登录";
            }
            else
            {
                LoginInfo = "切换";
            }
        }

        private void UpdateUpdateTimeVisibility(bool b)
        {
            if (b)
            {
                UpdateTimeVisibility = Visibility.Visible;
            }
            else
            {
                UpdateTimeVisibility = Visibility.Collapsed;
            }
        }
    }
}
