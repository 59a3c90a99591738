/*
 * Keeps one persisted DateTime in the phone's application settings under a fixed key, reached
 * through a single shared instance. BackgroundTime is created when the type initialises. It loads
 * the stored SBackgroundTime, or starts a fresh one if none is found. Setting Time or calling
 * SetNow writes the whole object back at once. SBackgroundTime does the raw storage work: it
 * stores itself, removes its key and reads itself back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;

namespace TaoWPCode
{
    public class BackgroundTime
    {
        protected BackgroundTime()
        {
            // A missing key, or a stored value of another type, gives null here, which is why a
            // new object is made as a fallback.
            sbt = SBackgroundTime.GetBackgroundTimeFromIsolatedStorage();
            if (sbt == null)
            {
                sbt = new SBackgroundTime();
            }
        }
        /// <summary>
        /// Built during type initialisation, so the stored value is read the first time
        /// BackgroundTime is used.
        /// </summary>
        private static BackgroundTime bt = new BackgroundTime();
        private SBackgroundTime sbt;
        public DateTime Time
        {
            get
            {
                return sbt.Time;
            }
            set
            {
                // The value is saved on every assignment, so no separate save call is needed.
                sbt.Time = value;
                sbt.Save();
            }
        }
        public static BackgroundTime GetBackgroundTime()
        {
            return bt;
        }
        public void Clear()
        {
            // The key is removed first, so the reload that follows normally finds nothing and
            // leaves a new object whose Time is default(DateTime).
            sbt.Clear();
            sbt = SBackgroundTime.GetBackgroundTimeFromIsolatedStorage();
            if (sbt == null)
            {
                sbt = new SBackgroundTime();
            }
        }
        public void SetNow()
        {
            sbt.Time = DateTime.Now;
            sbt.Save();
        }
    }
    public class SBackgroundTime
    {
        private static string saveName = "BackgroundTime";
        public DateTime Time;
        public void Save()
        {
            // The object itself is stored under the key, and ApplicationSettings.Save then writes
            // the whole settings dictionary.
            IsolatedStorageSettings.ApplicationSettings[saveName] = this;
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
        public bool Clear()
        {
            try
            {
                // Remove returns false when the key was absent, and then nothing is written.
                if (IsolatedStorageSettings.ApplicationSettings.Remove(saveName))
                {
                    IsolatedStorageSettings.ApplicationSettings.Save();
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
        public static SBackgroundTime GetBackgroundTimeFromIsolatedStorage()
        {
            if(IsolatedStorageSettings.ApplicationSettings.Contains(saveName)){
                return IsolatedStorageSettings.ApplicationSettings[saveName] as SBackgroundTime;
            }
            return null;
        }
    }
}
