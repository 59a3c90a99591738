/*
 * Exposes a member's profile for the panorama page's user panel and raises a change notification
 * whenever a property actually changes. UserToViewModel copies the account, avatar, buyer credit
 * level, last visit and nick from a User; the page binds the panel first and fills it afterwards.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using API.Domain;
using TaoWPCode;

namespace TaoWP.ViewModel
{
    /// <summary>
    /// 用户视图
    /// </summary>
    public class PanoramaPageUserViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string alipayAccount;
        /// <summary>
        /// 支付宝账户
        /// </summary>
        public string AlipayAccount
        {
            get
            {
                return alipayAccount;
            }
            set
            {
                if (alipayAccount == value)
                {
                    return;
                }

                alipayAccount = value;
                RaisePropertyChanged("AlipayAccount");
            }
        }

        private BitmapSource avatar;
        /// <summary>
        /// 头像
        /// </summary>
        public BitmapSource Avatar
        {
            get
            {
                if (avatar != null)
                {
                    return avatar;
                }
                // While no avatar is set, each read returns a new default image.
                return new BitmapImage(new Uri("image/AvatarDefault.png", UriKind.Relative));
            }
            set
            {
                if (avatar == value)
                {
                    return;
                }

                avatar = value;
                RaisePropertyChanged("Avatar");
            }
        }

        private string levelPath;
        /// <summary>
        /// 会员等级图片路径
        /// </summary>
        public string LevelPath
        {
            get
            {
                return levelPath;
            }
            set
            {
                // The field stores the full image path built from the level, so the comparison
                // uses the built path. For example, level "8" becomes "image/buyerLevel(8).png".
                if (levelPath == "image/buyerLevel(" + value + ").png")
                {
                    return;
                }

                levelPath = "image/buyerLevel(" + value + ").png";
                RaisePropertyChanged("LevelPath");
            }
        }

        private string lastVisit;
        /// <summary>
        /// 上次登陆
        /// </summary>
        public string LastVisit
        {
            get
            {
                // The prefix is added on read, so a null visit time still shows the prefix alone.
                return "上次登陆：" + lastVisit;
            }
            set
            {
                if (lastVisit == value)
                {
                    return;
                }

                lastVisit = value;
                RaisePropertyChanged("LastVisit");
            }
        }

        private string nick;
        /// <summary>
        /// 昵称
        /// </summary>
        public string Nick
        {
            get
            {
                return nick;
            }
            set
            {
                if (nick == value)
                {
                    return;
                }

                nick = value;
                RaisePropertyChanged("Nick");
            }
        }

        public PanoramaPageUserViewModel()
        {
            if (System.ComponentModel.DesignerProperties.IsInDesignTool)
            {

                AlipayAccount = "user@mail.example";
                Avatar = new BitmapImage(new Uri("/image/AvatarDefault.png", UriKind.Relative));
                LevelPath = "8";
                LastVisit = "2012-02-12 00:00:00";
                Nick = "示例用户";
            }
        }

        public void UserToViewModel(User user)
        {
            AlipayAccount = user.AlipayAccount;
            // A null avatar, when user pictures are off, makes the getter supply the default
            // image.
            Avatar = Setting.GetSetting().IsShowUserPic ? new ImageCache(user.Avatar) : null;
            // A member without buyer credit gets level 0, which gives "image/buyerLevel(0).png".
            if (user.BuyerCredit != null)
            {
                LevelPath = user.BuyerCredit.Level.ToString();
            }
            else
            {
                LevelPath = "0";
            }

            LastVisit = user.LastVisit;
            Nick = user.Nick;
        }
    }
}
