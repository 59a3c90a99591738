/*
 * Gives each image address a bitmap served from an isolated-storage file, and downloads the file
 * first when it is absent. The constructor rewrites the address, derives the file name and picks a
 * source at once. Downloads finish asynchronously and are written to the file under a lock that
 * all instances share, and the bitmap is then loaded from that file on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.Net;

namespace TaoWPCode
{
    public class ImageCache : BitmapSource
    {
        public const string CacheDirectory = "CachedImages";
        private readonly string _uriSource;
        private readonly string _filePath;

        /// <summary>
        /// Held while a cached file is written or read, so no copy reads a file that another copy
        /// is still writing.
        /// </summary>
        private static readonly object _cacheLock = new object();

        /// <summary>
        /// Runs once before any instance is built, so the directory exists before a download opens
        /// a file inside it.
        /// </summary>
        static ImageCache()
        {
            using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isoFile.DirectoryExists(CacheDirectory))
                {
                    isoFile.CreateDirectory(CacheDirectory);
                }
            }
        }

        public ImageCache(string uri)
        {
            // The address must be rewritten first, because the file name is derived from the
            // rewritten form.
            _uriSource = ConvertUriToSmallPic(uri);
            _filePath = Path.Combine(CacheDirectory, ConvertUriToFileName(_uriSource));
            OpenCacheSource();
        }

        private void OpenCacheSource()
        {
            bool isFileExists;
            using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                isFileExists = isoFile.FileExists(_filePath);
            }
            if (isFileExists)
            {
                SetCacheStreamSource();
            }
            else
            {
                SetWebStreamSource();
            }
        }

        private void SetCacheStreamSource()
        {
            lock (_cacheLock)
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // 打开独立存储区中的图片文件
                    using (var isoFileStream = isoFile.OpenFile(_filePath, FileMode.Open, FileAccess.Read))
                    {
                        //将流赋予给 BitmapSource
                        SetSource(isoFileStream);
                    }
                }
            }
        }

        private void SetWebStreamSource()
        {
            var request = (HttpWebRequest)WebRequest.Create(_uriSource);
            // The whole response is buffered before the callback runs, so CopyTo reads from memory
            // rather than from the network.
            request.AllowReadStreamBuffering = true;
            request.BeginGetResponse(ResponseCallBack, request);
        }

        private void ResponseCallBack(IAsyncResult asyncResult)
        {
            var request = asyncResult.AsyncState as HttpWebRequest;
            if (request == null) return;
            // Any failure, including one rethrown after the delete below, is swallowed at the end
            // and leaves the bitmap without a source. Since no file remains, a later instance for
            // the same address downloads again.
            try
            {
                var response = request.EndGetResponse(asyncResult);
                using (var responseStream = response.GetResponseStream())
                {
                    lock (_cacheLock)
                    {
                        using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            try
                            {
                                using (IsolatedStorageFileStream isoFileStream = isoFile.OpenFile(_filePath, FileMode.Create, FileAccess.Write))
                                {
                                    responseStream.CopyTo(isoFileStream);
                                }
                            }
                            catch (Exception)
                            {
                                // A file cut short would be shown from the cache from then on.
                                isoFile.DeleteFile(_filePath);
                                throw;
                            }
                        }
                    }
                }
                // This callback runs off the UI thread, while SetSource on the bitmap must run on
                // its dispatcher. The image is read from the file just written, because the
                // response stream has already been consumed.
                Dispatcher.BeginInvoke(SetCacheStreamSource);
            }
            catch (Exception) { }
        }

        protected string ConvertUriToSmallPic(string uri)
        {
            // 将图片地址变成可控制大小的200x200的图片地址
            if (uri.Contains("taobaocdn.com"))
            {
                // Only addresses that contain the host string in the check get the suffix, e.g.
                // ".../p.jpg" becomes ".../p.jpg_200x200.jpg".
                uri += "_200x200.jpg";
            }
            return uri;
        }

        protected string ConvertUriToFileName(string uri)
        {

            return uri.Replace('/', '_').Replace('?', '!').Replace('&', '-').Replace(':', '~');
        }
    }
}
