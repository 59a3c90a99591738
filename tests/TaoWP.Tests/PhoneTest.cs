using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneHost;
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
        protected Host Phone;
        protected readonly StringWriter Screen = new StringWriter();

        protected readonly List<ShellToast> Toasts = new List<ShellToast>();
        private static readonly Thread ui;

        /// <summary>
        /// The UI dispatcher runs on a thread of its own for the whole test run, as the host runs it,
        /// and there is an Application, as in the agent's process.
        /// </summary>
        static PhoneTest()
        {
            new Application();
            ui = new Thread(() => Deployment.Current.Dispatcher.Run()) { IsBackground = true, Name = "UI" };
            ui.Start();
        }

        protected PhoneTest()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            // The last test's picture downloads may still be writing; removal waits for them.
            for (int i = 0; ; i++)
            {
                try
                {
                    IsolatedStorageFile.GetUserStoreForApplication().Remove();
                    break;
                }
                catch (IsolatedStorageException) when (i < 40)
                {
                    Thread.Sleep(50);
                }
            }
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
            MessageBox.Host = RecordMessage;
        }

        private MessageBoxResult RecordMessage(string text, string caption, MessageBoxButton button)
        {
            lock (Messages)
            {
                Messages.Add(text);
                return Answers.Count > 0 ? Answers.Dequeue() : MessageBoxResult.OK;
            }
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
        /// Runs an action on the UI dispatcher (at once when already there) and waits for it; what
        /// it throws fails the test.
        /// </summary>
        protected static void OnUi(Action action)
        {
            if (Thread.CurrentThread == ui)
            {
                action();
                return;
            }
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
        /// Runs a function on the UI dispatcher and gives back its value.
        /// </summary>
        protected static T OnUi<T>(Func<T> function)
        {
            T value = default(T);
            OnUi(() => { value = function(); });
            return value;
        }

        /// <summary>
        /// Waits (10 s at most) until the condition, looked at on the UI dispatcher, holds.
        /// </summary>
        protected void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !OnUi(condition); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(OnUi(condition), "the condition did not come about in 10 s; the phone printed:\n" + Screen + "\nmessage boxes:\n" + string.Join("\n", Messages));
        }

        /// <summary>
        /// Starts the app in the phone host, as the phone does, with its message boxes recorded here.
        /// </summary>
        protected void StartApp()
        {
            Phone = new Host(TextWriter.Synchronized(Screen));
            Phone.Start();
            MessageBox.Host = RecordMessage;
            WaitFor(() => Page != null);
        }

        /// <summary>
        /// A user action in the phone host; it returns once the action has run.
        /// </summary>
        protected void Do(string action)
        {
            Phone.Execute(action);
            OnUi(() => { });
        }

        /// <summary>
        /// The page shown; read it on the UI dispatcher.
        /// </summary>
        protected PhoneApplicationPage Page
        {
            get { return Phone.Frame != null ? Phone.Frame.Content as PhoneApplicationPage : null; }
        }

        protected T Find<T>(string name)
        {
            return OnUi(() => (T)Page.FindName(name));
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
