// Stand-in for Silverlight's System.Windows.Application: see README.md.
using System.IO;
using System.Windows.Resources;

namespace System.Windows
{
    public class Application
    {
        /// <summary>
        /// Reads a content file that ships in the app's folder, as the phone reads it from the XAP.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = Path.Combine(AppContext.BaseDirectory, uriResource.OriginalString.TrimStart('/'));
            if (!File.Exists(path))
            {
                return null;
            }
            return new StreamResourceInfo(File.OpenRead(path), null);
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }

        public Stream Stream { get; private set; }

        public string ContentType { get; private set; }
    }
}
