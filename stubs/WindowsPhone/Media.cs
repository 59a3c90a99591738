// Stand-in for Silverlight's pictures: nothing is decoded or drawn.
using System.IO;
using System.Windows;

namespace System.Windows.Media
{
    public class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        /// <summary>
        /// Takes the picture's data; nothing is decoded, since nothing is drawn.
        /// </summary>
        public void SetSource(Stream streamSource)
        {
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}
