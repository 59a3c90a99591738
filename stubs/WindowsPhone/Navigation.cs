// Stand-in for Silverlight's System.Windows.Navigation: what a page knows of the frame that shows it.
using System.Collections.Generic;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        /// <summary>
        /// The page navigated to.
        /// </summary>
        public object Content { get; private set; }

        public Uri Uri { get; private set; }
    }

    /// <summary>
    /// Unlike Silverlight's, these args carry only Handled, not the Exception or Uri of the failed
    /// navigation.
    /// </summary>
    public class NavigationFailedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return frame.CanGoBack; }
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }
}
