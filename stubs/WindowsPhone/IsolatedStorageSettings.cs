// Stand-in for the phone's IsolatedStorageSettings: the app's settings, kept in its isolated store.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        IsolatedStorageSettings()
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(FileName))
                using (var stream = store.OpenFile(FileName, FileMode.Open))
                    values = (Dictionary<string, object>)serializer.ReadObject(stream);
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = new IsolatedStorageSettings()); }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>Each value set is saved at once.</summary>
        public object this[string key]
        {
            get { return values[key]; }
            // The settings are written to the store on every set; the phone's settings are written
            // only by Save or when the app closes.
            set
            {
                values[key] = value;
                using (var stream = IsolatedStorageFile.GetUserStoreForApplication().CreateFile(FileName))
                    serializer.WriteObject(stream, values);
            }
        }
    }
}
