// Stand-in for Silverlight's System.Windows.Application: see README.md.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Resources;

[assembly: InternalsVisibleTo("PhoneHost")]

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
        }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; private set; }

        /// <summary>
        /// The objects that App.xaml gives the application, such as the PhoneApplicationService.
        /// </summary>
        public IList ApplicationLifetimeObjects { get; private set; }

        /// <summary>
        /// Reads the XAML that "/Assembly;component/Name.xaml" names onto the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>
        /// The application of this process: the app, or the agent's.
        /// </summary>
        public static Application Current { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// For the UI dispatcher: an exception that no code caught goes to the application's
        /// UnhandledException, and is written out when nothing handles it.
        /// </summary>
        internal static void RaiseUnhandledException(Exception ex)
        {
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (Current != null && Current.UnhandledException != null)
            {
                Current.UnhandledException(Current, e);
            }
            if (!e.Handled)
            {
                Console.WriteLine("UnhandledException: " + ex);
            }
        }

        /// <summary>
        /// Reads a content file that ships in the app's folder, as the phone reads it from the XAP.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = Path.Combine(AppContext.BaseDirectory, uriResource.OriginalString.TrimStart('/'));
            if (!File.Exists(path))
            {
                return null;
            }
            return new StreamResourceInfo(File.OpenRead(path));
        }
    }
}

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}
