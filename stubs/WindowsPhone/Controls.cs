// Stand-in for the Silverlight controls that TaoWP's views use: their values and events only, no
// templates, layout or rendering.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Unlike Silverlight's, these args carry no AddedItems or RemovedItems lists.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class Control : FrameworkElement
    {
        public bool IsEnabled
        {
            get { return GetProperty(true); }
            set { SetProperty(value); }
        }
    }

    public class ContentControl : Control
    {
        public object Content
        {
            get { return GetProperty<object>(); }
            set
            {
                SetProperty(value);
                SetParent(value);
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Enumerable.Repeat(Content, 1).OfType<FrameworkElement>(); }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Page : UserControl
    {
    }

    public class ScrollViewer : ContentControl
    {
    }

    /// <summary>
    /// The children of a panel know it as their parent.
    /// </summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Silverlight throws when the element already has a parent; this stub sets the new parent
        /// without that check.
        /// </summary>
        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.SetParent(item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Children.OfType<FrameworkElement>(); }
        }
    }

    public class StackPanel : Panel
    {
    }

    public class Grid : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text
        {
            // Unset, Text gives null in this stub, while Silverlight's TextBlock gives an empty
            // string.
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
    }

    public class TextBox : Control
    {
        public event TextChangedEventHandler TextChanged;

        public string Text
        {
            get { return GetProperty<string>(""); }
            set
            {
                string old = Text;
                SetProperty(value);
                if (old != value && TextChanged != null) TextChanged(this, new TextChangedEventArgs());
            }
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source
        {
            get { return GetProperty<ImageSource>(); }
            set { SetProperty(value); }
        }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// The items written in the XAML know the control as their parent.
    /// </summary>
    public class ItemCollection : Collection<object>
    {
        private readonly ItemsControl owner;

        internal ItemCollection(ItemsControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            owner.SetParent(item);
            owner.ItemAdded();
        }
    }

    public class ItemsControl : Control
    {
        public ItemsControl()
        {
            Items = new ItemCollection(this);
        }

        public ItemCollection Items { get; private set; }

        public IEnumerable ItemsSource
        {
            get { return GetProperty<IEnumerable>(); }
            // Here ItemsSource is only kept: Items is not filled from it, and no check is made,
            // unlike Silverlight, which throws when Items is not empty.
            set { SetProperty(value); }
        }

        internal virtual void ItemAdded()
        {
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Items.OfType<FrameworkElement>(); }
        }
    }

    /// <summary>
    /// A list whose selected index the user changes; SelectionChanged follows each change. An index
    /// past its items is refused.
    /// </summary>
    public class Selector : ItemsControl
    {
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return GetProperty(-1); }
            set
            {
                if (value < -1 || value >= (ItemsSource != null ? ItemsSource.Cast<object>().Count() : Items.Count))
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                int old = SelectedIndex;
                SetProperty(value);
                if (old != value && SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs());
            }
        }
    }

    public class ListBox : Selector
    {
    }
}
