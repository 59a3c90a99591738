using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using TaoWPAppCode;
using TaoWPCode;
using TaoWPCode.Tile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaoWP.Tests
{
    /// <summary>
    /// Each test starts from an empty isolated store, with its own stand-in server on the port of the
    /// tests' Config.xml answering from its own copy of the server's data.xml; message boxes are
    /// recorded and answered from Answers (OK when it is empty).
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected const string Port = "18090";
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "taowp-data-" + Guid.NewGuid().ToString("N") + ".xml");
        protected readonly List<string> Messages = new List<string>();
        protected readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();
        protected TaobaoServer.Server Server;

        protected readonly List<ShellToast> Toasts = new List<ShellToast>();

        /// <summary>
        /// The UI dispatcher runs on a thread of its own for the whole test run, as the host runs it,
        /// and there is an Application, as in the agent's process.
        /// </summary>
        static PhoneTest()
        {
            new Application();
            new Thread(() => Deployment.Current.Dispatcher.Run()) { IsBackground = true, Name = "UI" }.Start();
        }

        protected PhoneTest()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            IsolatedStorageFile.GetUserStoreForApplication().Remove();
            IsolatedStorageSettings.ApplicationSettings.Clear();
            IsolatedStorageFile.GetUserStoreForApplication().CreateDirectory(ImageCache.CacheDirectory);
            Setting.GetSetting().Clear();
            BackgroundTime.GetBackgroundTime().Clear();
            TileManager.Clear();
            new BackgroundTask().DisableTask();
            ShellToast.Host = toast => { lock (Toasts) { Toasts.Add(toast); } };
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data.xml"), DataPath);
            Server = new TaobaoServer.Server(int.Parse(Port), DataPath);
            Server.Start();
            MessageBox.Host = (text, caption, button) =>
            {
                lock (Messages)
                {
                    Messages.Add(text);
                    return Answers.Count > 0 ? Answers.Dequeue() : MessageBoxResult.OK;
                }
            };
        }

        public virtual void Dispose()
        {
            Server.Dispose();
            File.Delete(DataPath);
        }

        /// <summary>
        /// Starts an asynchronous call and waits (10 s at most) for its callback's argument.
        /// </summary>
        protected static T Wait<T>(Action<Action<T>> call)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>();
            call(x => done.TrySetResult(x));
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(10)), "no callback in 10 s");
            return done.Task.Result;
        }

        /// <summary>
        /// Runs an action on the UI dispatcher and waits for it; what it throws fails the test.
        /// </summary>
        protected static void OnUi(Action action)
        {
            Assert.Null(Wait<Exception>(done => Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    action();
                    done(null);
                }
                catch (Exception ex)
                {
                    done(ex);
                }
            })));
        }

        /// <summary>
        /// Edits the server's data file, which it reads again on each request.
        /// </summary>
        protected void EditData(Action<XElement> edit)
        {
            XElement data = XElement.Load(DataPath);
            edit(data);
            data.Save(DataPath);
        }

        /// <summary>
        /// Signs in to a login point as the Login page does: the stand-in sign-in redirects to the
        /// redirect address, which SetOauth reads.
        /// </summary>
        protected static void SignIn(string loginId)
        {
            using (HttpClient http = new HttpClient())
            {
                HttpResponseMessage response = http.GetAsync(API.Config.GetSessionKeyUri(loginId)).Result;
                API.Config.oauth.SetOauth(loginId, response.RequestMessage.RequestUri.ToString());
            }
        }
    }
}
