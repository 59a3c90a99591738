/*
 * Normalizes a comma-separated field list for the fields parameter by trimming spaces around each
 * name.
 */
using System.Linq;

namespace API.Request
{
    /// <summary>
    /// 需要返回的字段列表，由逗号分隔的字段名构造（逗号后可带空格）
    /// </summary>
    public class FieldsList
    {
        private string fields;

        public FieldsList(string fields)
        {
            // "nick, avatar" becomes "nick,avatar", and empty entries stay, so "a,,b" is
            // unchanged.
            this.fields = string.Join(",", fields.Split(',').Select(x => x.Trim()));
        }

        /// <summary>
        /// fields参数的值
        /// </summary>
        public override string ToString()
        {
            return fields;
        }
    }
}
