using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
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
            // The store itself stays, so that work of the last test still under way saves without failing.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string file in store.GetFileNames("*"))
                {
                    store.DeleteFile(file);
                }
                store.CreateDirectory(ImageCache.CacheDirectory);
                foreach (string file in store.GetFileNames(ImageCache.CacheDirectory + "/*"))
                {
                    store.DeleteFile(ImageCache.CacheDirectory + "/" + file);
                }
            }
            IsolatedStorageSettings.ApplicationSettings.Clear();
            Setting.GetSetting().Clear();
            BackgroundTime.GetBackgroundTime().Clear();
            TileManager.Clear();
            new BackgroundTask().DisableTask();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data.xml"), DataPath);
            Server = new TaobaoServer.Server(int.Parse(Port), DataPath);
            Server.Start();
            Record();
        }

        /// <summary>
        /// Message boxes and toasts are recorded here.
        /// </summary>
        private void Record()
        {
            ShellToast.Host = toast => { lock (Toasts) { Toasts.Add(toast); } };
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

        /// <summary>
        /// The server stops first, so that what the app still waits for fails at once, then the UI
        /// dispatcher runs what is queued.
        /// </summary>
        public virtual void Dispose()
        {
            Server.Dispose();
            Thread.Sleep(100);
            OnUi(() => { });
            File.Delete(DataPath);
            File.Delete(DataPath + ".tokens");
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
            bool met = false;
            for (int i = 0; i < 200 && !(met = OnUi(condition)); i++)
            {
                Thread.Sleep(50);
            }
            if (!met && Phone != null)
            {
                Do("show");
            }
            Assert.True(met, "the condition did not come about in 10 s; the phone printed:\n" + Screen + "\nmessage boxes:\n" + string.Join("\n", Messages));
        }

        /// <summary>
        /// Starts the app in the phone host, as the phone does, with its message boxes and toasts
        /// recorded here. Pictures are off: the pages load each list twice at times, and ImageCache
        /// throws when it reads a cached picture that another copy is still writing.
        /// </summary>
        protected void StartApp()
        {
            Setting.GetSetting().IsShowGoodsPic = false;
            Setting.GetSetting().IsShowUserPic = false;
            Phone = new Host(TextWriter.Synchronized(Screen));
            Phone.Start();
            Record();
            WaitFor(() => Page != null);
        }

        /// <summary>
        /// A user action in the phone host; it returns once the action has run.
        /// </summary>
        protected void Do(string action)
        {
            Phone.Execute(action);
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
        /// The texts of the TextBlocks under an element, as its bindings have set them.
        /// </summary>
        protected List<string> Texts(string name)
        {
            return OnUi(() =>
            {
                List<string> texts = new List<string>();
                Collect((FrameworkElement)Page.FindName(name));
                return texts;

                void Collect(FrameworkElement element)
                {
                    if (element is TextBlock) texts.Add(((TextBlock)element).Text);
                    if (element is Panel) foreach (FrameworkElement child in ((Panel)element).Children) Collect(child);
                    if (element is ContentControl && ((ContentControl)element).Content is FrameworkElement) Collect((FrameworkElement)((ContentControl)element).Content);
                }
            });
        }

        protected List<T> Items<T>(string list)
        {
            return OnUi(() => (((ListBox)Page.FindName(list)).ItemsSource ?? new T[0]).Cast<T>().ToList());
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
