/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the raw 16-byte digest, not hex text.
 */
using System.Security.Cryptography;
using System.Text;

namespace API.Code
{
    /// <summary>
    /// 计算签名用的MD5
    /// </summary>
    public class MD5Core
    {
        /// <summary>
        /// 字符串按UTF-8编码后的MD5值
        /// </summary>
        public static byte[] GetHash(string input)
        {
            return MD5.HashData(Encoding.UTF8.GetBytes(input));
        }
    }
}
