/*
 * Shared XML helpers for response objects that turn an absent list, text field or number into an
 * empty sequence, "N/A" or 0 instead of null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace API.Domain
{
    /// <summary>
    /// 淘宝返回对象的基类，提供读取XML返回值的方法
    /// </summary>
    public class TopObject
    {
        /// <summary>
        /// 列表元素（例如trades）下的各个子元素；元素不存在时为空
        /// </summary>
        public static IEnumerable<XElement> XElementsToList(XElement list)
        {
            return list != null ? list.Elements() : Enumerable.Empty<XElement>();
        }

        /// <summary>
        /// 子元素的文本；返回值中没有该字段时为"N/A"
        /// </summary>
        protected static string GetValue(XElement parent, string name)
        {
            XElement element = parent.Element(name);
            // A present but empty element gives "", not "N/A".
            return element != null ? element.Value : "N/A";
        }

        /// <summary>
        /// 子元素的数值；返回值中没有该字段时为0
        /// </summary>
        protected static long GetLong(XElement parent, string name)
        {
            XElement element = parent.Element(name);
            // A present element with empty or non-numeric text makes long.Parse throw.
            return element != null ? long.Parse(element.Value) : 0;
        }
    }
}
