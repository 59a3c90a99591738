// Stand-in for Silverlight's UIElement and FrameworkElement: names, the inherited DataContext with
// the bindings that read it, visibility and height as values only (no layout, no rendering).
using System.Collections.Generic;
using System.Linq;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed,
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement : DependencyObject
    {
        public Visibility Visibility
        {
            get { return GetProperty<Visibility>(); }
            set { SetProperty(value); }
        }
    }

    public class FrameworkElement : UIElement
    {
        private readonly List<Binding> bindings = new List<Binding>();
        private FrameworkElement parent;

        public event RoutedEventHandler Loaded;

        public event RoutedEventHandler LostFocus;

        public string Name { get; set; }

        public double Height
        {
            get { return GetProperty(double.NaN); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Its own value when it has one (null included), else its parent's.
        /// </summary>
        public object DataContext
        {
            get { return HasValue("DataContext") ? GetProperty<object>() : (parent != null ? parent.DataContext : null); }
            set
            {
                SetProperty(value);
                DataContextChanged();
            }
        }

        public FrameworkElement Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// The x:Names of the XAML that was loaded onto this element.
        /// </summary>
        internal Dictionary<string, object> NameScope { get; set; }

        /// <summary>
        /// The object of that x:Name in the XAML of the page (or control) that holds this element.
        /// </summary>
        public object FindName(string name)
        {
            for (FrameworkElement element = this; element != null; element = element.parent)
            {
                object found;
                if (element.NameScope != null && element.NameScope.TryGetValue(name, out found))
                {
                    return found;
                }
            }
            return null;
        }

        internal virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        internal void SetParent(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element != null)
            {
                element.parent = this;
                element.DataContextChanged();
            }
        }

        internal void AddBinding(Binding binding)
        {
            bindings.Add(binding);
            binding.Update();
        }

        /// <summary>
        /// The bindings here and below, up to an element with a DataContext of its own, read again.
        /// </summary>
        private void DataContextChanged()
        {
            foreach (Binding binding in bindings)
            {
                binding.Update();
            }
            foreach (FrameworkElement child in LogicalChildren.Where(x => !x.HasValue("DataContext")))
            {
                child.DataContextChanged();
            }
        }

        internal override void ValueChanged(string name)
        {
            foreach (Binding binding in bindings)
            {
                binding.TargetChanged(name);
            }
        }

        internal void RaiseLoaded()
        {
            if (Loaded != null) Loaded(this, new RoutedEventArgs());
        }

        internal void RaiseLostFocus()
        {
            if (LostFocus != null) LostFocus(this, new RoutedEventArgs());
        }
    }
}
