// Replacement of the Aero library's stores: one instance per type, the app's isolated store,
// data contracts kept there, and the localization source.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Runtime.Serialization;

namespace Aero
{
    public static class Store
    {
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        /// <summary>
        /// A [DataContract] type is restored from its snapshot, any other made new; the instance is kept
        /// before it is exposed, so a Get during its Expose returns it.
        /// </summary>
        public static T Get<T>() where T : new()
        {
            object instance;
            if (Instances.TryGetValue(typeof(T), out instance)) return (T)instance;
            var created = typeof(T).IsDefined(typeof(DataContractAttribute), false) ? ContractFactory.Produce<T>() : new T();
            Instances[typeof(T)] = created;
            if (created is IExposable) ((IExposable)created).Expose();
            return created;
        }
    }

    public class AppStorage
    {
        public IsolatedStorageFile Files { get; } = IsolatedStorageFile.GetUserStoreForApplication();
    }

    /// <summary>Objects kept in the app's storage with DataContractSerializer, one at a time.</summary>
    public static class ContractFactory
    {
        static readonly object Gate = new object();

        public static void Snapshot(object value, string key = null)
        {
            lock (Gate)
                using (var stream = Unity.AppStorage.Files.CreateFile(key ?? value.GetType().Name))
                    new DataContractSerializer(value.GetType()).WriteObject(stream, value);
        }

        public static T Produce<T>(string key = null) where T : new()
        {
            lock (Gate)
            {
                var files = Unity.AppStorage.Files;
                if (!files.FileExists(key ?? typeof(T).Name)) return new T();
                using (var stream = files.OpenFile(key ?? typeof(T).Name, FileMode.Open))
                    return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }

    public static class Unity
    {
        public static AppAssistent App { get; set; }
        public static AppStorage AppStorage { get; set; }

        public abstract class AResourceWrap<TKey, TCulture, TManager>
        {
            public TManager ActiveManager { get; set; }
        }
    }

    public static class LocalizationSource
    {
        public static object Wrap { get; } = new ResourceWrap();

        class ResourceWrap : Unity.AResourceWrap<string, CultureInfo, ResourceManager> { }
    }

    public class AppAssistent
    {
        /// <summary>The text of the key in the active language and the current UI culture, put into the format if one is given.</summary>
        public string Localize(string key, string format = null)
        {
            var text = ((Unity.AResourceWrap<string, CultureInfo, ResourceManager>)LocalizationSource.Wrap).ActiveManager.GetString(key, CultureInfo.CurrentUICulture);
            return format == null ? text : string.Format(format, text);
        }
    }
}
