// Stand-in for the phone itself: it starts the app named by Properties/WMAppManifest.xml as the phone
// does, and carries out the user's actions on the UI dispatcher, printing navigations, message boxes,
// toasts and exceptions that reach Application.UnhandledException.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public class Host
    {
        private readonly TextWriter output;
        private readonly BlockingCollection<MessageBoxResult> answers = new BlockingCollection<MessageBoxResult>();
        private readonly ManualResetEventSlim asking = new ManualResetEventSlim();
        private readonly XElement manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
        private readonly string appAssembly;

        public Host(TextWriter output, string appAssembly = "TaoWP")
        {
            this.output = output;
            this.appAssembly = appAssembly;
        }

        public PhoneApplicationFrame Frame { get; private set; }

        /// <summary>
        /// The back key left the first page, or quit: the app has closed.
        /// </summary>
        private bool Closed { get; set; }

        private string StartPage
        {
            get { return "/" + (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage"); }
        }

        /// <summary>
        /// Starts the app from its own tile.
        /// </summary>
        public void Start()
        {
            MessageBox.Host = ShowMessage;
            ShellToast.Host = toast => Print("toast: " + toast.Title + " " + toast.Content + " -> " + toast.NavigationUri);
            ScheduledActionService.Launch = task => RunAgent();
            Deployment.Current.Dispatcher.BeginInvoke(() => Launch(StartPage));
        }

        /// <summary>
        /// As the phone starts an app from a tile or a toast: the app that runs closes, then a new one
        /// (its Application class, Launching) opens the address as its first page.
        /// </summary>
        private void Launch(string address)
        {
            if (Frame != null && !Closed)
            {
                Close();
            }
            Closed = false;
            Assembly app = Assembly.Load(appAssembly);
            Activator.CreateInstance(app.GetTypes().First(x => typeof(Application).IsAssignableFrom(x)));
            Application.Current.UnhandledException += (sender, e) =>
            {
                Print("unhandled exception: " + e.ExceptionObject);
                e.Handled = true;
            };
            Frame = PhoneApplicationFrame.Current;
            Frame.Navigated += (sender, e) => Print("navigated: " + e.Uri);
            PhoneApplicationService.Current.RaiseLaunching();
            Frame.Navigate(new Uri(address, UriKind.Relative));
        }

        /// <summary>
        /// One user action; all but the answers to a message box and the agent run on the UI dispatcher,
        /// and the next action comes after what this one set going there (network replies aside).
        /// </summary>
        public void Execute(string line)
        {
            string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "ok":
                case "cancel":
                    asking.Reset();
                    answers.Add(words[0] == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel);
                    break;
                case "agent":
                    Flush(() => { });
                    RunAgent();
                    return;
                case "quit":
                    Flush(() => { if (!Closed) Close(); });
                    return;
                default:
                    Flush(() =>
                    {
                        try
                        {
                            Perform(words);
                        }
                        catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentOutOfRangeException)
                        {
                            Print("can't do: " + line);
                        }
                    });
                    break;
            }
            // What the action set going on the dispatcher (a navigation, then the page's Loaded) runs too.
            Flush(() => { });
            Flush(() => { });
        }

        private void Perform(string[] words)
        {
            PhoneApplicationPage page = Frame.Content as PhoneApplicationPage;
            if ((Closed || page == null) && words[0] != "tiles" && words[0] != "tile" && words[0] != "open")
            {
                Print(Closed ? "the app is closed: tile N or open URI starts it" : "no page yet");
                return;
            }
            switch (words[0])
            {
                case "show":
                    Show(page);
                    break;
                case "tap":
                    Tap(page, string.Join(" ", words.Skip(1)));
                    break;
                case "select":
                    ((Selector)Find(page, words[1])).SelectedIndex = int.Parse(words[2]);
                    break;
                case "type":
                    TextBox box = (TextBox)Find(page, words[1]);
                    box.Text = words.Length > 2 ? words[2] : "";
                    box.RaiseLostFocus();
                    break;
                case "back":
                    if (page.RaiseBackKeyPress()) break;
                    if (Frame.CanGoBack) Frame.GoBack();
                    else Close();
                    break;
                case "tiles":
                    List<ShellTile> tiles = ShellTile.ActiveTiles.ToList();
                    for (int i = 0; i < tiles.Count; i++)
                    {
                        ShellTile tile = tiles[i];
                        Print("tile " + i + ": " + tile.NavigationUri + " title=" + tile.Title + " count=" + tile.Count + " back=" + tile.BackTitle + " / " + tile.BackContent + " image=" + tile.BackgroundImage);
                    }
                    break;
                case "tile":
                    string address = ShellTile.ActiveTiles.ElementAt(int.Parse(words[1])).NavigationUri.ToString();
                    Launch(address == "/" ? StartPage : address);
                    break;
                case "open":
                    Launch(words[1]);
                    break;
                default:
                    Print("commands: show, tap NAME, select NAME N, type NAME TEXT, back, tiles, tile N, open URI, agent, ok, cancel, quit");
                    break;
            }
        }

        /// <summary>
        /// Runs the action on the UI dispatcher after what is already queued there, and waits for it
        /// (30 s at most), unless a message box is waiting for its answer first.
        /// </summary>
        private void Flush(Action action)
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.Set();
                }
            });
            WaitHandle.WaitAny(new WaitHandle[] { done.WaitHandle, asking.WaitHandle }, TimeSpan.FromSeconds(30));
        }

        private void Close()
        {
            PhoneApplicationService.Current.RaiseClosing();
            Closed = true;
            Print("app closed");
        }

        private static object Find(PhoneApplicationPage page, string name)
        {
            object found = Visible(page, name);
            if (found == null) throw new FormatException();
            return found;
        }

        /// <summary>
        /// A named element that the user can see, or null.
        /// </summary>
        private static object Visible(PhoneApplicationPage page, string name)
        {
            object found = page.FindName(name);
            for (FrameworkElement element = found as FrameworkElement; element != null; element = element.Parent)
            {
                if (element.Visibility == Visibility.Collapsed) return null;
            }
            return found;
        }

        /// <summary>
        /// A named element, or an app-bar button or menu item by its text.
        /// </summary>
        private void Tap(PhoneApplicationPage page, string name)
        {
            ApplicationBar bar = page.ApplicationBar;
            object target = Visible(page, name);
            if (target == null && bar != null && bar.IsVisible)
            {
                target = bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>()).FirstOrDefault(x => x.Text == name);
            }
            ToggleSwitch toggle = target as ToggleSwitch;
            Button button = target as Button;
            ApplicationBarMenuItem item = target as ApplicationBarMenuItem;
            if (toggle != null) toggle.IsChecked = toggle.IsChecked != true;
            else if (button != null && button.IsEnabled) button.RaiseClick();
            else if (item != null && item.IsEnabled) item.RaiseClick();
            else Print("can't tap " + name);
        }

        /// <summary>
        /// Printed; OKCancel waits for the next answer (ok or cancel).
        /// </summary>
        private MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton button)
        {
            if (button == MessageBoxButton.OK)
            {
                Print("message box: " + text);
                return MessageBoxResult.OK;
            }
            Print("message box: " + text + " (ok / cancel?)");
            asking.Set();
            return answers.Take();
        }

        /// <summary>
        /// Runs the background agent once if its periodic task is scheduled, waiting for NotifyComplete
        /// as long as the phone would.
        /// </summary>
        private void RunAgent()
        {
            PeriodicTask task = ScheduledActionService.GetActions<PeriodicTask>().FirstOrDefault();
            XElement agent = manifest.Descendants("BackgroundServiceAgent").FirstOrDefault();
            if (task == null || agent == null)
            {
                Print("agent: no periodic task is scheduled");
                return;
            }
            ScheduledTaskAgent instance = (ScheduledTaskAgent)Activator.CreateInstance(Assembly.Load((string)agent.Attribute("Source")).GetType((string)agent.Attribute("Type"), true));
            Print(instance.Run(task, TimeSpan.FromSeconds(25)) ? "agent: NotifyComplete" : "agent: no NotifyComplete in 25 s");
        }

        private void Print(string line)
        {
            lock (output)
            {
                output.WriteLine(line);
                output.Flush();
            }
        }

        #region show

        private void Show(PhoneApplicationPage page)
        {
            Print("page " + page.Source);
            Walk(page.Content as FrameworkElement, "  ");
            ApplicationBar bar = page.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                Print("  app bar: " + string.Join(" ", bar.Buttons.Cast<ApplicationBarMenuItem>().Select(Describe))
                    + " | menu: " + string.Join(" ", bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(Describe)));
            }
        }

        private static string Describe(ApplicationBarMenuItem item)
        {
            return "[" + item.Text + (item.IsEnabled ? "" : " (disabled)") + "]";
        }

        /// <summary>
        /// Elements with a name or something to show, one a line; a list's items one a line with
        /// their view-model values.
        /// </summary>
        private void Walk(FrameworkElement element, string indent)
        {
            if (element == null) return;
            string info = Describe(element);
            if (element.Visibility == Visibility.Collapsed)
            {
                if (element.Name != null) Print(indent + element.GetType().Name + " " + element.Name + " (collapsed)");
                return;
            }
            if (element.Name != null || info != "")
            {
                Print(indent + element.GetType().Name + (element.Name != null ? " " + element.Name : "") + info);
                indent += "  ";
            }
            ItemsControl items = element as ItemsControl;
            if (items != null && items.ItemsSource != null)
            {
                int i = 0;
                foreach (object item in items.ItemsSource)
                {
                    Print(indent + "[" + i++ + "] " + Values(item));
                }
            }
            foreach (FrameworkElement child in element.LogicalChildren)
            {
                Walk(child, indent);
            }
        }

        private static string Describe(FrameworkElement element)
        {
            string info = "";
            if (element is TextBlock && ((TextBlock)element).Text != null) info = " \"" + ((TextBlock)element).Text + "\"";
            if (element is TextBox) info = " [" + ((TextBox)element).Text + "]";
            if (element is ToggleSwitch) info = " " + ((ToggleSwitch)element).Header + ": " + (((ToggleSwitch)element).IsChecked == true ? "on" : "off");
            else if (element is ContentControl && ((ContentControl)element).Content is string) info = " \"" + ((ContentControl)element).Content + "\"";
            if (element is PivotItem) info = " " + ((PivotItem)element).Header;
            if (element is Selector) info += " selected " + ((Selector)element).SelectedIndex;
            if (element is Image && ((Image)element).Source != null) info = " " + Value(((Image)element).Source);
            if (element is WebBrowser && ((WebBrowser)element).Source != null) info = " " + ((WebBrowser)element).Source;
            // What the app's own controls add, such as a block's title or a button's sign.
            foreach (PropertyInfo property in element.GetType().GetProperties().Where(x => x.DeclaringType.Assembly != typeof(FrameworkElement).Assembly && x.PropertyType == typeof(string)))
            {
                info += " " + property.Name + "=" + property.GetValue(element);
            }
            if (element is Control && !((Control)element).IsEnabled) info += " (disabled)";
            return info;
        }

        /// <summary>
        /// The public properties that the item's own type declares, Name=value.
        /// </summary>
        private static string Values(object item)
        {
            return string.Join(", ", item.GetType().GetProperties().Where(x => x.DeclaringType.Assembly == item.GetType().Assembly)
                .Select(x => x.Name + "=" + Value(x.GetValue(item))));
        }

        private static string Value(object value)
        {
            if (value is BitmapImage) return ((BitmapImage)value).UriSource.ToString();
            if (value is INotifyPropertyChanged && !(value is IEnumerable)) return "{" + Values(value) + "}";
            if (value is IEnumerable && !(value is string)) return "(" + ((IEnumerable)value).Cast<object>().Count() + ")";
            return value == null ? "" : value.ToString();
        }

        #endregion
    }
}
