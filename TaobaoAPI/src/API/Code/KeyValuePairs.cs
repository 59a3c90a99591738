/*
 * Collects request parameters in insertion order. ToString joins them as the signature source and
 * ToUriString builds the query string, but neither sorts, so Sort must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace API.Code
{
    /// <summary>
    /// 请求参数列表，用来签名和拼接请求地址
    /// </summary>
    public class KeyValuePairs
    {
        private List<KeyValuePair> pairs = new List<KeyValuePair>();

        public void Add(KeyValuePair pair)
        {
            pairs.Add(pair);
        }

        /// <summary>
        /// 按参数名排序（区分大小写的字节顺序），签名要求如此
        /// </summary>
        public void Sort()
        {
            // Ordinal order puts upper case before lower, so v, Fields, app_key sorts as Fields,
            // app_key, v.
            pairs = pairs.OrderBy(x => x.Key, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// 参数名与参数值依次相连，是签名所用的原文
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair pair in pairs)
            {
                // There are no separators: the pairs a=1 and b=2 give a1b2.
                sb.Append(pair.Key).Append(pair.Value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 参数值按UTF-8编码后以key=value&amp;key=value的形式相连
        /// </summary>
        public string ToUriString()
        {
            // Keys are not escaped, and a null value makes EscapeDataString throw.
            return string.Join("&", pairs.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value)));
        }
    }
}
