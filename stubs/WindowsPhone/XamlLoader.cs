// Stand-in for Silverlight's XAML reader: loads the XAML that the app embeds onto its page or
// application object. Elements are made by their XML namespace, x:Names go to FindName, events go
// to the component's methods of that name, plain values are converted to the property's type and
// {Binding} follows the DataContext. Resources, templates, row and column definitions, attached
// properties and {StaticResource} are skipped: nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// The XAML embedded in the assembly under its path (Login.xaml), or null.
        /// </summary>
        internal static XElement ReadXaml(Assembly assembly, string name)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                return stream != null ? XElement.Load(stream) : null;
            }
        }

        internal static void Load(object component, Uri uri)
        {
            string path = uri.OriginalString.TrimStart('/');
            int at = path.IndexOf(";component/");
            XElement root = ReadXaml(Assembly.Load(path.Substring(0, at)), path.Substring(at + ";component/".Length));
            if (root == null)
            {
                throw new InvalidOperationException("No XAML " + uri);
            }
            Dictionary<string, object> names = new Dictionary<string, object>();
            if (component is FrameworkElement)
            {
                ((FrameworkElement)component).NameScope = names;
            }
            Fill(component, root, component, names);
        }

        private static void Fill(object target, XElement element, object component, Dictionary<string, object> names)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                SetAttribute(target, attribute, component, names);
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (!name.Contains('.'))
                {
                    AddChild(target, Create(child, component, names));
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1));
                if (property == null)
                {
                    // An unknown property element is passed over here, and so is an unknown
                    // attribute further down, where Silverlight's XAML parser throws.
                    continue;
                }
                IList list = property.GetValue(target) as IList;
                foreach (XElement item in child.Elements())
                {
                    object value = Create(item, component, names);
                    if (list != null) list.Add(value);
                    else property.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// The presentation namespace is System.Windows.Controls; clr-namespace:X is X, in any
        /// loaded assembly.
        /// </summary>
        private static object Create(XElement element, object component, Dictionary<string, object> names)
        {
            string ns = element.Name.NamespaceName;
            // Only System.Windows.Controls is searched for the presentation namespace, whereas
            // Silverlight maps that namespace to System.Windows, Media, Shapes and its other
            // framework namespaces too. The assembly= part of a clr-namespace is also dropped, and
            // every loaded assembly is tried in turn.
            string typeName = (ns == Presentation.NamespaceName ? "System.Windows.Controls" : ns.Substring("clr-namespace:".Length).Split(';')[0]) + "." + element.Name.LocalName;
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(typeName)).FirstOrDefault(x => x != null);
            if (type == null)
            {
                // This stub throws InvalidOperationException for an unknown element, a handler
                // method it can't find and a child its parent can't hold. Silverlight's parser
                // reports each of these as a XamlParseException.
                throw new InvalidOperationException("No type " + typeName + " for XAML element " + element.Name.LocalName);
            }
            object value = Activator.CreateInstance(type);
            Fill(value, element, component, names);
            return value;
        }

        private static void AddChild(object parent, object child)
        {
            if (parent is Panel) ((Panel)parent).Children.Add((UIElement)child);
            else if (parent is ItemsControl) ((ItemsControl)parent).Items.Add(child);
            else if (parent is ApplicationBar) ((ApplicationBar)parent).Buttons.Add(child);
            else if (parent is ContentControl) ((ContentControl)parent).Content = child;
            else throw new InvalidOperationException(parent.GetType().Name + " takes no child " + child.GetType().Name);
        }

        private static void SetAttribute(object target, XAttribute attribute, object component, Dictionary<string, object> names)
        {
            string name = attribute.Name.LocalName;
            if (attribute.IsNamespaceDeclaration || name.Contains('.') || (attribute.Name.Namespace != XNamespace.None && attribute.Name.Namespace != Xaml))
            {
                return;
            }
            if (name == "Name")
            {
                names[attribute.Value] = target;
                if (target is FrameworkElement) ((FrameworkElement)target).Name = attribute.Value;
                return;
            }
            if (attribute.Name.Namespace == Xaml)
            {
                return;
            }
            EventInfo handler = target.GetType().GetEvent(name);
            if (handler != null)
            {
                MethodInfo method = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null)
                {
                    throw new InvalidOperationException(component.GetType().Name + " has no method " + attribute.Value + " for " + name);
                }
                handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, component, method));
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(name);
            if (property == null || !property.CanWrite || attribute.Value.StartsWith("{StaticResource"))
            {
                return;
            }
            if (attribute.Value.StartsWith("{Binding"))
            {
                ((FrameworkElement)target).AddBinding(new Binding((FrameworkElement)target, property, attribute.Value));
                return;
            }
            property.SetValue(target, Binding.Convert(attribute.Value, property.PropertyType));
        }
    }

    /// <summary>
    /// {Binding Path} ({Binding A.B}, {Binding}, Mode=TwoWay): reads the path from the element's
    /// DataContext and follows PropertyChanged along it; TwoWay writes the element's new value back
    /// before the element raises its own change event.
    /// </summary>
    internal class Binding
    {
        private readonly FrameworkElement target;
        private readonly PropertyInfo property;
        private readonly string[] path;
        private readonly bool twoWay;
        private readonly List<INotifyPropertyChanged> sources = new List<INotifyPropertyChanged>();
        private object leaf;
        private bool updating;

        internal Binding(FrameworkElement target, PropertyInfo property, string text)
        {
            this.target = target;
            this.property = property;
            string[] parts = text.Trim('{', '}').Substring("Binding".Length).Split(',').Select(x => x.Trim()).ToArray();
            string pathText = parts.Select(x => x.StartsWith("Path=") ? x.Substring(5) : x).FirstOrDefault(x => x != "" && !x.Contains('='));
            path = pathText != null ? pathText.Split('.') : new string[0];
            // Any other setting in the markup, such as Converter, ElementName or StringFormat, is
            // ignored here, whereas Silverlight applies it.
            twoWay = parts.Contains("Mode=TwoWay");
        }

        /// <summary>
        /// The source's value to the element.
        /// </summary>
        internal void Update()
        {
            foreach (INotifyPropertyChanged source in sources)
            {
                source.PropertyChanged -= SourceChanged;
            }
            sources.Clear();
            leaf = null;
            object value = target.DataContext;
            for (int i = 0; i < path.Length && value != null; i++)
            {
                if (value is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)value).PropertyChanged += SourceChanged;
                    sources.Add((INotifyPropertyChanged)value);
                }
                leaf = value;
                PropertyInfo step = value.GetType().GetProperty(path[i]);
                value = step != null ? step.GetValue(value) : null;
            }
            updating = true;
            try
            {
                property.SetValue(target, Convert(value, property.PropertyType));
            }
            finally
            {
                updating = false;
            }
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || path.Contains(e.PropertyName))
            {
                Update();
            }
        }

        /// <summary>
        /// TwoWay: the element's new value to the source; a value that doesn't convert stays out.
        /// </summary>
        internal void TargetChanged(string name)
        {
            if (!twoWay || updating || name != property.Name || leaf == null || path.Length == 0)
            {
                return;
            }
            PropertyInfo source = leaf.GetType().GetProperty(path[path.Length - 1]);
            object value;
            try
            {
                value = Convert(property.GetValue(target), source.PropertyType);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return;
            }
            source.SetValue(leaf, value);
        }

        internal static object Convert(object value, Type type)
        {
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || plain.IsInstanceOfType(value))
            {
                return value == null && type.IsValueType && plain == type ? Activator.CreateInstance(type) : value;
            }
            string text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (plain == typeof(string) || plain == typeof(object)) return text;
            if (plain.IsEnum) return Enum.Parse(plain, text);
            if (plain == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (plain == typeof(ImageSource)) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            return System.Convert.ChangeType(text, plain, CultureInfo.InvariantCulture);
        }
    }
}
