/*
 * Binds the settings page to a TaoWPCode.Setting object held by reference. Each setting property
 * reads and writes that object's member directly, so a change on the page lands in the same
 * instance the caller passed. SettingToViewModel must run before any setter, because setters
 * dereference the object without a null check, while getters fall back to defaults. Two derived
 * display values live here: LoginInfo follows the user nickname, and UpdateTimeVisibility follows
 * the background flag.
 */
using GalaSoft.MvvmLight;
using System.Windows;

namespace TaoWP.ViewModel
{
    public class SettingPivotPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until SettingToViewModel attaches the caller's instance.
        /// </summary>
        private TaoWPCode.Setting setting;

        /// <summary>
        /// Starts as the login label, so the button reads 登录 (log in) before any setting is
        /// applied.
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
                // Returns null, 0, false or 3 in these getters while no setting is attached, so
                // bindings can read before SettingToViewModel runs.
                if(setting!=null)
                {
                    return setting.UserNick;
                }
                return null;
            }
            set
            {
                // Throws NullReferenceException if SettingToViewModel has not run yet; the same
                // holds for every setter below.
                if (setting.UserNick == value)
                {
                    return;
                }
                setting.UserNick = value;
                // Refreshes the login or switch label from the new nickname before notifying about
                // UserNick.
                UpdateLoginInfo(setting.UserNick);
                RaisePropertyChanged("UserNick");
            }
        }

        public int TradeNumber
        {
            get
            {
                if (setting != null)
                {
                    return setting.TradeNumber;
                }
                return 0;
            }
            set
            {
                if (setting.TradeNumber == value)
                {
                    return;
                }
                setting.TradeNumber = value;
                RaisePropertyChanged("TradeNumber");
            }
        }

        public bool IsShowUserPic
        {
            get
            {
                if (setting != null)
                {
                    return setting.IsShowUserPic;
                }
                return false;
            }
            set
            {
                if (setting.IsShowUserPic == value)
                {
                    return;
                }
                setting.IsShowUserPic = value;
                RaisePropertyChanged("IsShowUserPic");
            }
        }

        public bool IsShowGoodsPic
        {
            get
            {
                if (setting != null)
                {
                    return setting.IsShowGoodsPic;
                }
                return false;
            }
            set
            {
                if (setting.IsShowGoodsPic == value)
                {
                    return;
                }
                setting.IsShowGoodsPic = value;
                RaisePropertyChanged("IsShowGoodsPic");
            }
        }

        public bool IsPreLoad
        {
            get
            {
                if (setting != null)
                {
                    return setting.IsPreLoad;
                }
                return false;
            }
            set
            {
                if (setting.IsPreLoad == value)
                {
                    return;
                }
                setting.IsPreLoad = value;
                RaisePropertyChanged("IsPreLoad");
            }
        }

        public bool IsBackground
        {
            get
            {
                if (setting != null)
                {
                    return setting.IsBackground;
                }
                return false;
            }
            set
            {
                if (setting.IsBackground == value)
                {
                    return;
                }
                setting.IsBackground = value;
                // Shows or collapses the update-time elements to match the new flag before
                // IsBackground is announced.
                UpdateUpdateTimeVisibility(setting.IsBackground);
                RaisePropertyChanged("IsBackground");
            }
        }

        public double BackgroundTime
        {
            get
            {
                if (setting != null)
                {
                    return setting.BackgroundTime;
                }
                // Fallback of 3, used only while no setting is attached.
                return 3;
            }
            set
            {
                if (setting.BackgroundTime == value)
                {
                    return;
                }
                setting.BackgroundTime = value;
                RaisePropertyChanged("BackgroundTime");
            }
        }

        /// <summary>
        /// Starts as Visibility.Visible, the enum's zero value, until a setting is applied.
        /// </summary>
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
            // Stores the reference and derives the two display values. The setting-backed
            // properties raise no PropertyChanged here; only LoginInfo and UpdateTimeVisibility
            // may. A null argument throws on the next line.
            this.setting = setting;
            UpdateLoginInfo(setting.UserNick);
            UpdateUpdateTimeVisibility(setting.IsBackground);
        }

        /// <summary>
        /// Chooses the button label from the nickname.
        /// </summary>
        private void UpdateLoginInfo(string userNick)
        {
            // Only the exact text "N/A" counts as logged out and shows 登录 (log in); any other
            // value, null included, shows 切换 (switch).
            if(userNick=="N/A")
            {
                LoginInfo = "登录";
            }
            else
            {
                LoginInfo = "切换";
            }
        }

        /// <summary>
        /// True shows the elements bound to UpdateTimeVisibility; false collapses them so they take
        /// no layout space.
        /// </summary>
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
