// Stand-in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings: a dictionary kept in
// the application's isolated store (the framework's IsolatedStorageFile), so that a new process
// reads back what an earlier one saved.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// Values stay the same objects in memory; Save writes each with XmlSerializer under its type's
    /// name, and the first use in a process reads them back.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (FileName)
                {
                    if (applicationSettings == null)
                    {
                        applicationSettings = new IsolatedStorageSettings();
                        applicationSettings.Load();
                    }
                    return applicationSettings;
                }
            }
        }

        public object this[string key]
        {
            get { lock (values) { return values[key]; } }
            set { lock (values) { values[key] = value; } }
        }

        public bool Contains(string key)
        {
            lock (values) { return values.ContainsKey(key); }
        }

        public bool Remove(string key)
        {
            lock (values) { return values.Remove(key); }
        }

        public void Clear()
        {
            lock (values) { values.Clear(); }
        }

        /// <summary>
        /// Values reach the store only through this call; the phone also saves these settings when
        /// the app closes.
        /// </summary>
        public void Save()
        {
            XElement root = new XElement("Settings");
            lock (values)
            {
                foreach (KeyValuePair<string, object> pair in values)
                {
                    if (pair.Value == null) continue;
                    Type type = pair.Value.GetType();
                    XDocument value = new XDocument();
                    using (XmlWriter writer = value.CreateWriter())
                    {
                        // XmlSerializer needs a public parameterless constructor and writes public
                        // members only; the phone's settings use DataContractSerializer, so a type
                        // that saves there may fail or lose data here.
                        new XmlSerializer(type).Serialize(writer, pair.Value);
                    }
                    root.Add(new XElement("Setting", new XAttribute("Key", pair.Key), new XAttribute("Type", type.AssemblyQualifiedName), value.Root));
                }
            }
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
            {
                root.Save(stream);
            }
        }

        private void Load()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return;
                XElement root;
                using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                {
                    root = XElement.Load(stream);
                }
                foreach (XElement setting in root.Elements("Setting"))
                {
                    Type type = Type.GetType((string)setting.Attribute("Type"));
                    XElement value = setting.Elements().FirstOrDefault();
                    if (type != null && value != null)
                    {
                        using (XmlReader reader = value.CreateReader())
                        {
                            values[(string)setting.Attribute("Key")] = new XmlSerializer(type).Deserialize(reader);
                        }
                    }
                }
            }
        }
    }
}
