/*
 * Static helpers that store objects as XML in isolated-storage files, read them back by type,
 * append timestamped lines to a log file, and delete a file or the files in a directory. Each
 * method opens and releases its own store, so the calls need no set order.
 */
using System.IO;
using System.IO.IsolatedStorage;

namespace TaoWPCode
{
    public class IsolatedStorageHelper
    {
        public static void Save(object objForSerialization, string path)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            using (var isoStream = new IsolatedStorageFileStream(path, FileMode.Create, iso))
            {
                XMLSerializerHelper.Serialize(isoStream, objForSerialization);

                // Closing the writer also closes isoStream, so the serialized data is flushed
                // before the outer usings end.
                using (var sw = new StreamWriter(isoStream))
                {
                    sw.Close();
                }
            }
        }

        public static object Read(string path, System.Type t)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A missing file yields null rather than an exception.
                if (iso.FileExists(path))
                {
                    using (var file = new IsolatedStorageFileStream(path, FileMode.Open, iso))
                    {
                        return XMLSerializerHelper.Deserialize(file,t);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public static void AppendLog(Log log, string path)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            using (var isoStream = new IsolatedStorageFileStream(path, FileMode.Append, iso))
            {
                using (var sw = new StreamWriter(isoStream))
                {
                    // Each call adds one line: the time in 24-hour form, a space, then Dec. The
                    // Append mode above creates the file when it is absent.
                    sw.WriteLine(log.Time.ToString("yyyy-MM-dd HH:mm:ss") + " " + log.Dec);
                    sw.Close();
                }
            }
        } 

        public static void Delete(string path)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (iso.FileExists(path))
                {
                    iso.DeleteFile(path);
                }

                if (iso.DirectoryExists(path))
                {
                    string[] fileNames = iso.GetFileNames(path + "*");

                    // The directory is listed again after each pass, and the loop repeats until it
                    // holds no files.
                    while (fileNames.Length>0)
                    {
                        for (int i = 0; i < fileNames.Length; i++)
                        {
                            iso.DeleteFile(path + fileNames[i]);
                        }
                        fileNames = iso.GetFileNames(path+"*");
                    }
                }
            }
        }

    }
}
