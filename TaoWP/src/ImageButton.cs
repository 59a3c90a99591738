/*
 * A Button subclass whose only addition is an ImageSource dependency property, so that XAML
 * styles, templates and bindings can set the picture the button shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TaoWP
{
    public class ImageButton : Button
    {
        /// <summary>
        /// Registered with null metadata, so the property defaults to null and has no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton), null);

        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        public ImageButton()
        {

        }

    }
}
