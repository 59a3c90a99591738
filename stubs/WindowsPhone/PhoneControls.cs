// Stand-in for the phone's pages, frame and controls (Microsoft.Phone.Controls and the toolkit's
// ToggleSwitch): navigation between the app's XAML pages, values and events only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        public event EventHandler<CancelEventArgs> BackKeyPress;

        public ApplicationBar ApplicationBar { get; set; }

        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        /// <summary>
        /// The address the page was opened with.
        /// </summary>
        internal Uri Source { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }

        /// <summary>
        /// True when a handler cancelled the back key.
        /// </summary>
        internal bool RaiseBackKeyPress()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (BackKeyPress != null) BackKeyPress(this, e);
            return e.Cancel;
        }
    }

    /// <summary>
    /// Shows one page at a time. Navigate and GoBack happen on the dispatcher, after the caller's
    /// code, as on the phone.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        private readonly NavigationService service;

        public PhoneApplicationFrame()
        {
            service = new NavigationService(this);
            Current = this;
        }

        /// <summary>
        /// The frame that the app made, which the phone shows and navigates to the start page.
        /// </summary>
        internal static PhoneApplicationFrame Current { get; private set; }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Open(source));
            return true;
        }

        public void GoBack()
        {
            Dispatcher.BeginInvoke(() => Show(backStack.Pop()));
        }

        /// <summary>
        /// "/Page.xaml?k=v": the page whose XAML, embedded in the app's assembly, has that name.
        /// </summary>
        private void Open(Uri source)
        {
            string[] parts = source.OriginalString.Split(new char[] { '?' }, 2);
            PhoneApplicationPage page;
            try
            {
                Assembly app = Application.Current.GetType().Assembly;
                XElement xaml = XamlLoader.ReadXaml(app, parts[0].TrimStart('/'));
                if (xaml == null)
                {
                    throw new InvalidOperationException("No page " + parts[0] + " in " + app.GetName().Name);
                }
                page = (PhoneApplicationPage)Activator.CreateInstance(app.GetType((string)xaml.Attribute(XamlLoader.Xaml + "Class"), true));
            }
            catch (Exception)
            {
                NavigationFailedEventArgs failed = new NavigationFailedEventArgs();
                if (NavigationFailed != null) NavigationFailed(this, failed);
                if (!failed.Handled) throw;
                return;
            }
            page.Source = source;
            page.NavigationContext = new NavigationContext((parts.Length > 1 ? parts[1].Split('&') : new string[0])
                .Select(x => x.Split(new char[] { '=' }, 2)).Where(x => x.Length == 2)
                .ToDictionary(x => Uri.UnescapeDataString(x[0]), x => Uri.UnescapeDataString(x[1])));
            PhoneApplicationPage old = Content as PhoneApplicationPage;
            if (old != null)
            {
                backStack.Push(old);
            }
            Show(page);
        }

        private void Show(PhoneApplicationPage page)
        {
            NavigationEventArgs e = new NavigationEventArgs(page, page.Source);
            PhoneApplicationPage old = Content as PhoneApplicationPage;
            if (old != null)
            {
                old.NavigatedFrom(e);
            }
            Content = page;
            page.NavigationService = service;
            page.NavigatedTo(e);
            if (Navigated != null) Navigated(this, e);
            page.RaiseLoaded();
        }
    }

    /// <summary>
    /// A Pivot or Panorama: its items are written in the XAML, and the first is selected.
    /// </summary>
    public class Pivot : Selector
    {
        public object Title { get; set; }

        internal override void ItemAdded()
        {
            if (SelectedIndex < 0) SetProperty(0, "SelectedIndex");
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Panorama : Pivot
    {
    }

    public class PanoramaItem : PivotItem
    {
    }

    public class ToggleSwitch : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Checked;

        public event EventHandler<RoutedEventArgs> Unchecked;

        public object Header { get; set; }

        /// <summary>
        /// Checked or Unchecked follows each change, after the bindings have it.
        /// </summary>
        public bool? IsChecked
        {
            get { return GetProperty<bool?>(false); }
            set
            {
                bool? old = IsChecked;
                SetProperty(value);
                if (old == value) return;
                EventHandler<RoutedEventArgs> handler = value == true ? Checked : Unchecked;
                if (handler != null) handler(this, new RoutedEventArgs());
            }
        }
    }

    /// <summary>
    /// Loads the address (following redirects) without showing it; Source is where it landed.
    /// </summary>
    public class WebBrowser : Control
    {
        private static readonly HttpClient http = new HttpClient();

        public event EventHandler<NavigationEventArgs> Navigated;

        public Uri Source
        {
            get { return GetProperty<Uri>(); }
            set { SetProperty(value); }
        }

        public void Navigate(Uri uri)
        {
            Task.Run(async () =>
            {
                HttpResponseMessage response = await http.GetAsync(uri);
                Dispatcher.BeginInvoke(() =>
                {
                    Source = response.RequestMessage.RequestUri;
                    if (Navigated != null) Navigated(this, new NavigationEventArgs(null, Source));
                });
            });
        }
    }
}
