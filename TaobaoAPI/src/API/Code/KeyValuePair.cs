/*
 * One request parameter as a name and a value, collected by KeyValuePairs for signing and the
 * query string.
 */
namespace API.Code
{
    /// <summary>
    /// 请求参数
    /// </summary>
    public class KeyValuePair
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public KeyValuePair(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
