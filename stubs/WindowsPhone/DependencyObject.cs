// Stand-in for Silverlight's System.Windows.DependencyObject and Deployment.
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyObject
    {
        private static readonly Dispatcher dispatcher = new Dispatcher();

        /// <summary>
        /// The one UI dispatcher.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }
    }

    public sealed class Deployment : DependencyObject
    {
        private static readonly Deployment current = new Deployment();

        public static Deployment Current
        {
            get { return current; }
        }
    }
}
