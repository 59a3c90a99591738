// Stand-in for the phone's Microsoft.Phone.Scheduler: the scheduled actions are a list in memory, and
// the host runs the background agent once when asked, as the phone does at its own times.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string Description { get; set; }

        public DateTime ExpirationTime { get; set; }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name) : base(name) { }
    }

    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name) : base(name) { }
    }

    public class SchedulerServiceException : Exception
    {
        public SchedulerServiceException(string message) : base(message) { }
    }

    public static class ScheduledActionService
    {
        private static readonly List<ScheduledAction> actions = new List<ScheduledAction>();

        /// <summary>
        /// The host's way to run the agent when LaunchForTest asks for it.
        /// </summary>
        public static Action<ScheduledTask> Launch;

        public static IEnumerable<T> GetActions<T>() where T : ScheduledAction
        {
            lock (actions) { return actions.OfType<T>().ToList(); }
        }

        public static ScheduledAction Find(string name)
        {
            lock (actions) { return actions.FirstOrDefault(x => x.Name == name); }
        }

        public static void Add(ScheduledAction action)
        {
            lock (actions)
            {
                if (actions.Any(x => x.Name == action.Name))
                {
                    throw new InvalidOperationException("A ScheduledAction named " + action.Name + " has already been added");
                }
                actions.Add(action);
            }
        }

        public static void Remove(string name)
        {
            lock (actions)
            {
                ScheduledAction action = actions.FirstOrDefault(x => x.Name == name);
                if (action == null)
                {
                    throw new InvalidOperationException("No ScheduledAction named " + name);
                }
                actions.Remove(action);
            }
        }

        public static void LaunchForTest(string name, TimeSpan delay)
        {
            ScheduledTask task = Find(name) as ScheduledTask;
            if (task != null && Launch != null)
            {
                Task.Delay(delay).ContinueWith(x => Launch(task));
            }
        }
    }

    public abstract class ScheduledTaskAgent
    {
        private readonly ManualResetEventSlim completed = new ManualResetEventSlim();

        protected abstract void OnInvoke(ScheduledTask task);

        protected void NotifyComplete()
        {
            completed.Set();
        }

        /// <summary>
        /// For the host: runs OnInvoke on the UI dispatcher, as the phone runs an agent on its own,
        /// and waits (as long as the phone allows) for NotifyComplete; false when it never came.
        /// </summary>
        public bool Run(ScheduledTask task, TimeSpan timeout)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => OnInvoke(task));
            return completed.Wait(timeout);
        }
    }
}
