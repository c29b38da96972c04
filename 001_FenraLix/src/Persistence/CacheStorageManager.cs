/*
 * Caches objects as JSON in local key-value storage, with a companion "timestamp" key per entry,
 * and serves them while they are younger than an expiry given in minutes. GetData returns the
 * cached copy when it is fresh, otherwise calls the supplied loader and caches its non-null
 * result.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using FenraLix.SharedServices;

namespace FenraLix.Persistence
{
    public class CacheStorageManager : ICacheStorageManager
    {
        private readonly ILocalDbStorage _localDbStorage;

        public CacheStorageManager(ILocalDbStorage localDbStorage)
        {
            _localDbStorage = localDbStorage;
        }

        public async Task<T> GetData<T>(string key, float expiry, Func<object[], Task<T>> action, params object[] args) where T : class
        {
            if (IsDataValidInCache(key, expiry))
            {
                return GetDataFromCache<T>(key);
            }

            var data = await action(args);

            AddToCache(key, data);

            return data;
        }

        public async Task<T> GetData<T>(string key) where T : class
        {
            return GetDataFromCache<T>(key);
        }

        public bool IsDataValidInCache(string key, float expiry)
        {
            var timestamp = _localDbStorage.GetValue($"{key}timestamp");

            if (timestamp != null && timestamp.IsValid)
            {
                var timeString = timestamp.GetDeserialied<string>();

                DateTime time = DateTime.UtcNow;
                // If parsing fails, TryParse sets time to DateTime.MinValue, so the entry counts
                // as expired for any realistic expiry.
                DateTime.TryParse(timeString, out time);

                // Example: an expiry of 30 and a timestamp 10 minutes old gives 10 <= 30, so the
                // cached copy is used.
                return (DateTime.UtcNow - time).TotalMinutes <= expiry;
            }

            return false;
        }

        private T GetDataFromCache<T>(string key)
        {

            var dataRealm = _localDbStorage.GetValue(key);
            if (dataRealm != null && dataRealm.IsValid)
            {
                // LocalDbStorage.Add serializes the JSON again as a string, so escapes are
                // stripped here: "{\"a\":1}" loses the backslashes before its quotes and, once the
                // outer quotes are trimmed, becomes {"a":1}.
                var pattern1 = @"\\(?![\\])";
                var pattern2 = @"\\(?![r,n,t,\\])";
                var temp1 = System.Text.RegularExpressions.Regex.Replace(dataRealm.JsonData, pattern1, @"");
                var temp2 = System.Text.RegularExpressions.Regex.Replace(temp1, pattern2, @"");
                var res = JsonConvert.DeserializeObject<T>(temp2.Trim('"'));
                return res;
            }

            return default(T);
        }

        public void AddToCache(string key, object value)
        {
            // A null value leaves the existing data and its timestamp untouched.
            if (value != null)
            {
                var data = JsonConvert.SerializeObject(value);

                var timestampKey = $"{key}timestamp";
                var timestampJson = DateTime.UtcNow.ToString();

                // Data is written before its timestamp; each Add rewrites the key's row.
                _localDbStorage.Add(key, data);
                _localDbStorage.Add(timestampKey, timestampJson);
            }
        }
    }
}
