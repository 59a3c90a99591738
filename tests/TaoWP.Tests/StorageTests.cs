/*
 * Checks that the settings singletons persist to isolated storage, that IsolatedStorageHelper
 * saves, reads, appends logs and deletes, and that ImageCache downloads a picture once and then
 * reuses its file. Persistence is shown through subclasses that build a separate instance, so the
 * values read must come from storage rather than from the shared object. The picture test runs its
 * own HttpListener and counts requests made from the asynchronous callbacks.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Threading;
using TaoWPCode;
using TaoWPCode.Tile;
using Xunit;

namespace TaoWP.Tests
{
    /// <summary>
    /// The settings, the isolated-storage helpers and the picture cache that the app and its agent share.
    /// </summary>
    public class StorageTests : PhoneTest
    {
        /// <summary>
        /// A separate instance from the one GetSetting hands out, so its values come back from what
        /// was saved.
        /// </summary>
        private class FreshSetting : Setting { }

        /// <summary>
        /// Likewise a separate instance, so its Time is read back from storage.
        /// </summary>
        private class FreshBackgroundTime : BackgroundTime { }

        [Fact]
        public void SettingsAreReadBackByAFreshCopy()
        {
            Setting.GetSetting().IsBackground = true;
            Setting.GetSetting().BackgroundTime = 1.5;
            // Only 20 is kept. After setting 50 and then 0, a fresh copy still reads 20, and after
            // Clear it reads 10.
            Setting.GetSetting().TradeNumber = 20;
            Setting.GetSetting().TradeNumber = 50;
            Setting.GetSetting().TradeNumber = 0;
            BackgroundTime.GetBackgroundTime().Time = new DateTime(2012, 5, 3, 9, 0, 0);

            Setting fresh = new FreshSetting();
            Assert.True(fresh.IsBackground);
            Assert.Equal(1.5, fresh.BackgroundTime);
            Assert.Equal(20, fresh.TradeNumber);
            Assert.Equal(new DateTime(2012, 5, 3, 9, 0, 0), new FreshBackgroundTime().Time);

            // Clear returns true, and the trade number goes back to 10 for a fresh copy.
            Assert.True(Setting.GetSetting().Clear());
            Assert.Equal(10, new FreshSetting().TradeNumber);
        }

        [Fact]
        public void IsolatedStorageHelperSavesReadsLogsAndDeletes()
        {
            IsolatedStorageHelper.Save(new TraceTileInfo() { Tid = "1", SellerNick = "卖家" }, "Info.txt");
            // Read gives back the object saved under that file name, and null for a file that does
            // not exist.
            Assert.Equal("卖家", ((TraceTileInfo)IsolatedStorageHelper.Read("Info.txt", typeof(TraceTileInfo))).SellerNick);
            Assert.Null(IsolatedStorageHelper.Read("Missing.txt", typeof(TraceTileInfo)));

            // Each appended entry becomes one line: the time as yyyy-MM-dd HH:mm:ss, a space, the
            // text, then \n.
            IsolatedStorageHelper.AppendLog(new Log() { Time = new DateTime(2012, 5, 3, 9, 0, 0), Dec = "后台运行" }, "Log.txt");
            IsolatedStorageHelper.AppendLog(new Log() { Time = new DateTime(2012, 5, 3, 9, 0, 1), Dec = "后台结束" }, "Log.txt");
            using (IsolatedStorageFileStream log = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("Log.txt", FileMode.Open))
            {
                Assert.Equal("2012-05-03 09:00:00 后台运行\n2012-05-03 09:00:01 后台结束\n", new StreamReader(log).ReadToEnd());
            }

            IsolatedStorageHelper.Save("a", ImageCache.CacheDirectory + "/a.jpg");
            IsolatedStorageHelper.Save("b", ImageCache.CacheDirectory + "/b.jpg");
            // A path ending in "/" deletes the files inside the directory but keeps the directory
            // itself.
            IsolatedStorageHelper.Delete(ImageCache.CacheDirectory + "/");
            IsolatedStorageHelper.Delete("Info.txt");
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            Assert.Empty(store.GetFileNames(ImageCache.CacheDirectory + "/*"));
            Assert.True(store.DirectoryExists(ImageCache.CacheDirectory));
            Assert.False(store.FileExists("Info.txt"));
        }

        [Fact]
        public void ImageCacheDownloadsOnceThenReadsItsFile()
        {
            int requests = 0;
            // A local listener answers every request with three bytes and counts it. Interlocked
            // keeps the count right because the callbacks run on other threads.
            using (HttpListener pictures = new HttpListener())
            {
                pictures.Prefixes.Add("http://127.0.0.1:18091/");
                pictures.Start();
                pictures.BeginGetContext(Answer, null);

                void Answer(IAsyncResult result)
                {
                    HttpListenerContext context = pictures.EndGetContext(result);
                    Interlocked.Increment(ref requests);
                    context.Response.OutputStream.Write(new byte[] { 1, 2, 3 }, 0, 3);
                    context.Response.Close();
                    // Asking for the next context again keeps the listener answering after the
                    // first request.
                    pictures.BeginGetContext(Answer, null);
                }

                new ImageCache("http://127.0.0.1:18091/pic/a.jpg");
                string file = ImageCache.CacheDirectory + "/http~__127.0.0.1~18091_pic_a.jpg";
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                // Polls up to 5 s for the file, then waits longer so that a duplicate request
                // would have arrived before counting.
                for (int i = 0; i < 100 && !store.FileExists(file); i++)
                {
                    Thread.Sleep(50);
                }
                Thread.Sleep(300);
                Assert.Equal(1, requests);

                // With the cached file there, no second download is asked for.
                new ImageCache("http://127.0.0.1:18091/pic/a.jpg");
                // The pause gives a second download the time to show up in the count if one were
                // started.
                Thread.Sleep(300);
                Assert.Equal(1, requests);
            }
        }
    }
}
