// Stand-in for the phone's IsolatedStorageSettings: the application settings, kept as text lines
// (key, tab, value) in a file of the app's isolated storage, so they survive a restart.
using System.Collections.Generic;
using System.IO;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static readonly object fileLock = new object();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>Read from the file on each access, so it always shows the store as it is now.</summary>
        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                var settings = new IsolatedStorageSettings();
                lock (fileLock)
                {
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (store.FileExists(FileName))
                        {
                            using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                            {
                                string line;
                                while ((line = reader.ReadLine()) != null)
                                {
                                    var parts = line.Split('\t');
                                    settings.values[parts[0]] = parts[1];
                                }
                            }
                        }
                    }
                }
                return settings;
            }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public object this[string key]
        {
            get { return values[key]; }
            // Values are kept as their ToString text, so a read gives a string back where the
            // phone returns the stored object, and each set writes the file at once instead of
            // waiting for Save.
            set { values[key] = value.ToString(); Save(); }
        }

        public void Add(string key, object value)
        {
            values.Add(key, value.ToString());
            Save();
        }

        private void Save()
        {
            lock (fileLock)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create, FileAccess.Write)))
                {
                    foreach (var pair in values)
                    {
                        writer.WriteLine(pair.Key + "\t" + pair.Value);
                    }
                }
            }
        }
    }
}
