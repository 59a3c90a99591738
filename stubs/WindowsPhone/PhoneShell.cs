// Stand-in for the phone's application bar and application lifetime (Microsoft.Phone.Shell).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public ApplicationBar()
        {
            IsVisible = true;
            Buttons = new List<object>();
            MenuItems = new List<object>();
        }

        public bool IsVisible { get; set; }

        public IList Buttons { get; private set; }

        public IList MenuItems { get; private set; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
            IsEnabled = true;
        }

        public event EventHandler Click;

        public string Text { get; set; }

        public bool IsEnabled { get; set; }

        internal void RaiseClick()
        {
            if (Click != null) Click(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// This stub derives it from the menu item and gives it no icon; on the phone the two are
    /// separate classes.
    /// </summary>
    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled,
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The app's lifetime, written in App.xaml; the host raises Launching and Closing.
    /// </summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public event EventHandler<LaunchingEventArgs> Launching;

#pragma warning disable CS0067 // The host neither deactivates nor reactivates the app.
        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;
#pragma warning restore CS0067

        public event EventHandler<ClosingEventArgs> Closing;

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        internal void RaiseLaunching()
        {
            if (Launching != null) Launching(this, new LaunchingEventArgs());
        }

        internal void RaiseClosing()
        {
            if (Closing != null) Closing(this, new ClosingEventArgs());
        }
    }
}
