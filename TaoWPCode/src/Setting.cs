/*
 * Persists user preferences in the application settings through one shared Setting instance. The
 * constructor loads the stored SavingSetting. When the key is absent the loader throws a dedicated
 * exception, which the constructor turns into defaults. Each setter that accepts a value changes
 * one field and then saves the whole SavingSetting, so values survive restarts without an explicit
 * save. Clear removes the stored key and puts the defaults back.
 */
using System;
using System.Windows.Controls;
using System.Windows;

using API.Domain;
using API;

namespace TaoWPCode
{
    public class Setting
    {
        /// <summary>
        /// Created during type initialisation, so the stored preferences are read the first time
        /// Setting is used.
        /// </summary>
        private static Setting setting = new Setting();
        private SavingSetting ssetting; 
        protected Setting()
        {
            try
            {
                ssetting = SavingSetting.GetSavingSettingFromIsolatedStorage();
            }
            catch (SavingSettingNullIsolatedStorageException)
            {
                ssetting = new SavingSetting();
            }
        }

        public string UserNick
        {
            get
            {
                return ssetting.UserNick;
            }
            set
            {
                ssetting.UserNick = value;
                ssetting.Save();
            }
        }
        public int TradeNumber
        {
            get
            {
                return ssetting.TradeNumber;
            }
            set
            {
                // Only 1 to 49 are kept; 0, 50 or a negative value leave the stored number
                // unchanged and raise no error.
                if (value > 0 && value < 50)
                {
                    ssetting.TradeNumber = value;
                    ssetting.Save();
                }
            }
        }
        public bool IsShowUserPic
        {
            get
            {
                return ssetting.IsShowUserPic;
            }
            set
            {
                ssetting.IsShowUserPic = value;
                ssetting.Save();
            }
        }
        public bool IsShowGoodsPic
        {
            get
            {
                return ssetting.IsShowGoodsPic;
            }
            set
            {
                ssetting.IsShowGoodsPic = value;
                ssetting.Save();
            }
        }
        public bool IsPreLoad
        {
            get
            {
                return ssetting.IsPreLoad;
            }
            set
            {
                ssetting.IsPreLoad = value;
                ssetting.Save();
            }
        }
        public bool IsBackground
        {
            get
            {
                return ssetting.IsBackground;
            }
            set
            {
                ssetting.IsBackground = value;
                ssetting.Save();
            }
        }
        public double BackgroundTime
        {
            get
            {
                return ssetting.BackgroundTime;
            }
            set
            {
                ssetting.BackgroundTime = value;
                ssetting.Save();
            }
        }
        public static Setting GetSetting()
        {
            return setting;
        }

        public bool Clear()
        {
            // Once the key is removed, the reload below normally throws. The method then installs
            // defaults and returns true; it returns false only if a value is still found under the
            // key.
            ssetting.Clear();
            try
            {
                ssetting = SavingSetting.GetSavingSettingFromIsolatedStorage();
                return false;
            }
            catch (SavingSettingNullIsolatedStorageException)
            {
                ssetting = new SavingSetting();
                return true;
            }
        }

        private static void GetUserNick() { }
    }

    public class SavingSetting
    {
        /// <summary>
        /// The single key under which the whole object is stored; Save, Clear and the loader all
        /// use it.
        /// </summary>
        private static string saveName = "TaoWPSetting";

        /// <summary>
        /// These initialisers are the defaults used on first run and after Clear.
        /// </summary>
        public string UserNick = "N/A";
        public int TradeNumber = 10;
        public bool IsShowUserPic = true;
        public bool IsShowGoodsPic = true;
        public bool IsPreLoad = true;
        public bool IsBackground = false;
        public double BackgroundTime = 3;

        public void Save()
        {
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings[saveName] = this;
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Save();
        }

        public bool Clear()
        {
            try
            {
                if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove(saveName))
                {
                    System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Save();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (ArgumentNullException)
            {
                return false;
            }
        }

        public static SavingSetting GetSavingSettingFromIsolatedStorage()
        {
            // Absence is signalled by an exception rather than null, and Setting's constructor and
            // Clear catch it.
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains(saveName))
            {
                return System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings[saveName] as SavingSetting;
            }
            else
            {
                throw new SavingSettingNullIsolatedStorageException("独立储存中没有SavingSetting");
            }
        }
    }
    /// <summary>
    /// Thrown by the loader when the settings key is absent.
    /// </summary>
    public class SavingSettingNullIsolatedStorageException : Exception
    {
        public SavingSettingNullIsolatedStorageException(string message) : base(message) { }
        public SavingSettingNullIsolatedStorageException(string message, Exception innerException) : base(message, innerException) { }
    }
}
