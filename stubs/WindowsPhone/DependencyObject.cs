// Stand-in for Silverlight's System.Windows.DependencyObject, DependencyProperty and Deployment:
// property values kept by name, so that bindings can follow them.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyObject
    {
        private static readonly Dispatcher dispatcher = new Dispatcher();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The one UI dispatcher.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp.Name, out value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            SetProperty(value, dp.Name);
        }

        protected T GetProperty<T>(T defaultValue = default(T), [CallerMemberName] string name = null)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : defaultValue;
        }

        /// <summary>
        /// Keeps the value and, when it changed, tells the bindings on it.
        /// </summary>
        protected void SetProperty(object value, [CallerMemberName] string name = null)
        {
            object old;
            bool had = values.TryGetValue(name, out old);
            values[name] = value;
            if (!had || !Equals(old, value))
            {
                ValueChanged(name);
            }
        }

        internal bool HasValue(string name)
        {
            return values.ContainsKey(name);
        }

        internal virtual void ValueChanged(string name)
        {
        }
    }

    public class DependencyProperty
    {
        private DependencyProperty(string name, Type propertyType, PropertyMetadata metadata)
        {
            Name = name;
            DefaultValue = metadata != null ? metadata.DefaultValue : (propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null);
        }

        internal string Name { get; private set; }

        internal object DefaultValue { get; private set; }

        /// <summary>
        /// The ownerType is ignored and values are keyed by name alone, so two properties
        /// registered with one name share a single value on an object; Silverlight keeps them
        /// apart.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, typeMetadata);
        }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; private set; }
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

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        /// <summary>
        /// The phone is never the designer.
        /// </summary>
        public static bool IsInDesignTool
        {
            get { return false; }
        }
    }
}
