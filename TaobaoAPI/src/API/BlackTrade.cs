/*
 * Keeps a persisted set of trade ids in the isolated-storage application settings under one key.
 * Get returns the stored instance, creating an empty one on first use. Check tests membership, and
 * Add appends a new id and writes the settings back.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;

namespace API
{
    /// <summary>
    /// 物流公司不被物流查询支持的交易，保存在独立存储中：后台代理加入，页面跳过
    /// </summary>
    public class BlackTrade
    {
        /// <summary>
        /// Settings key shared by Get and Add; changing it orphans the ids already saved.
        /// </summary>
        private static string saveName = "BlackTrade";

        public List<string> Tids { get; set; }

        public BlackTrade()
        {
            Tids = new List<string>();
        }

        public static BlackTrade Get()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (!settings.Contains(saveName))
            {
                settings[saveName] = new BlackTrade();
            }
            return settings[saveName] as BlackTrade;
        }

        public bool Check(string tid)
        {
            return Tids.Contains(tid);
        }

        public void Add(string tid)
        {
            if (!Check(tid))
            {
                Tids.Add(tid);
                IsolatedStorageSettings.ApplicationSettings[saveName] = this;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }
    }
}
