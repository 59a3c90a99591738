/*
 * Parses a user element into a User, including an optional nested buyer credit, and formats it
 * back as one field per line for display.
 */
using System.Xml.Linq;

namespace API.Domain
{
    /// <summary>
    /// 用户
    /// </summary>
    public class User : TopObject
    {
        /// <summary>
        /// 昵称
        /// </summary>
        public string Nick { get; set; }

        /// <summary>
        /// 头像地址
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 支付宝账户
        /// </summary>
        public string AlipayAccount { get; set; }

        /// <summary>
        /// 买家信用，返回值中没有时为null
        /// </summary>
        public UserCredit BuyerCredit { get; set; }

        /// <summary>
        /// 上次登录时间
        /// </summary>
        public string LastVisit { get; set; }

        public static User ParseXElement(XElement user)
        {
            // Looked up once, so the credit object exists only when the element does.
            XElement credit = user.Element("buyer_credit");
            // A buyer_credit element without level still yields a UserCredit with Level 0.
            return new User()
            {
                Nick = GetValue(user, "nick"),
                Avatar = GetValue(user, "avatar"),
                AlipayAccount = GetValue(user, "alipay_account"),
                BuyerCredit = credit != null ? new UserCredit() { Level = GetLong(credit, "level") } : null,
                LastVisit = GetValue(user, "last_visit")
            };
        }

        /// <summary>
        /// 用户的各个字段，一行一个
        /// </summary>
        public override string ToString()
        {
            // A missing credit prints "N/A", matching what GetValue gives for absent text fields.
            // Lines are joined with "\n", and the last line has no trailing newline.
            return "nick: " + Nick + "\n"
                + "avatar: " + Avatar + "\n"
                + "alipay_account: " + AlipayAccount + "\n"
                + "buyer_credit.level: " + (BuyerCredit != null ? BuyerCredit.Level.ToString() : "N/A") + "\n"
                + "last_visit: " + LastVisit;
        }
    }

    /// <summary>
    /// 信用
    /// </summary>
    public class UserCredit
    {
        /// <summary>
        /// 信用等级
        /// </summary>
        public long Level { get; set; }
    }
}
