// Stand-in for Silverlight's System.Windows.Threading.Dispatcher: the one UI dispatcher, a queue of
// actions that the host's UI thread runs.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public void BeginInvoke(Action a)
        {
            queue.Add(a);
        }

        /// <summary>
        /// The host's UI loop: runs the queued actions one by one on the calling thread, with a
        /// SynchronizationContext that queues here, so WebClient replies come back on it. An
        /// exception goes to Application.UnhandledException.
        /// </summary>
        public void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Application.RaiseUnhandledException(ex);
                }
            }
        }

        private class DispatcherSynchronizationContext : SynchronizationContext
        {
            private readonly Dispatcher dispatcher;

            public DispatcherSynchronizationContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                dispatcher.BeginInvoke(() => d(state));
            }
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// Ticks on the UI dispatcher every Interval while started.
    /// </summary>
    public class DispatcherTimer
    {
        private Timer timer;

        public event EventHandler Tick;

        public TimeSpan Interval { get; set; }

        public void Start()
        {
            Stop();
            timer = new Timer(x => Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (timer != null && Tick != null) Tick(this, EventArgs.Empty);
            }), null, Interval, Interval);
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }
    }
}
