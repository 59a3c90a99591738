/*
 * Subclasses Button to add two string dependency properties, Sign and Text, that markup can set,
 * bind or style. The CLR wrappers only pass values through GetValue and SetValue, and nothing in
 * the class reads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace TaoWP
{
    public class AddSignButton : System.Windows.Controls.Button
    {
        /// <summary>
        /// Registered with null metadata, so Sign and Text both default to null and have no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty SignProperty = DependencyProperty.Register("Sign", typeof(string), typeof(AddSignButton), null);

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AddSignButton), null);

        public string Sign
        {
            get
            {
                return (string)GetValue(SignProperty);
            }
            set
            {
                SetValue(SignProperty, value);
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
    }
}
