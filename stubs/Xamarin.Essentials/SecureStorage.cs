// Stand-in for Xamarin.Essentials.SecureStorage: keys kept as JSON in the device folder (DeviceFolder).
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keeps string values by key in one JSON file, securestorage.json, under DeviceFolder.Path:
    /// every call reads the whole file, and each set or remove rewrites it, all under one lock.
    /// Values are stored unencrypted, unlike Xamarin.Essentials, which keeps them in the platform's
    /// keystore-backed storage.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(DeviceFolder.Path, "securestorage.json");

        /// <summary>
        /// A whitespace key is looked up like any other in this stub, while Xamarin.Essentials
        /// throws ArgumentNullException for a null or whitespace key.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
            {
                Load().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        /// <summary>
        /// A null value is stored as it is in this stub, whereas Xamarin.Essentials throws
        /// ArgumentNullException for it.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (Gate)
            {
                var values = Load();
                var removed = values.Remove(key);
                Save(values);
                return removed;
            }
        }

        private static readonly DataContractJsonSerializer Serializer = new DataContractJsonSerializer(
            typeof(Dictionary<string, string>), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

        private static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            using (var stream = File.OpenRead(FilePath))
                return (Dictionary<string, string>)Serializer.ReadObject(stream);
        }

        private static void Save(Dictionary<string, string> values)
        {
            using (var stream = File.Create(FilePath))
                Serializer.WriteObject(stream, values);
        }
    }
}
