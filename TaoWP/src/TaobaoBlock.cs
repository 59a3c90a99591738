/*
 * A Button subclass adding two dependency properties, ImageSource and Title. Each has a CLR
 * wrapper that reads and writes through GetValue and SetValue, so XAML styles, templates and
 * bindings can supply the picture and caption the button shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TaoWP
{
    public class TaobaoBlock:Button
    {
        /// <summary>
        /// The names passed to Register match the wrapper properties, which XAML binding needs.
        /// Null metadata gives both properties a null default and no change callback.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty=
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(TaobaoBlock),null);

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(TaobaoBlock), null);

        public ImageSource ImageSource
        {
            get {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set {
                SetValue(ImageSourceProperty, value);
            }
        }


        public string Title 
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public TaobaoBlock()
        {

        }
    }
}
