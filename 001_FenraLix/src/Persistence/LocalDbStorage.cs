using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Realms;
using FenraLix.Core;
using FenraLix.SharedServices;

namespace FenraLix.Persistence
{
    public class LocalDbStorage : ILocalDbStorage
    {
        private static Settings Settings => Config.Settings;

        public LocalDbStorage()
        {
        }

        /// <summary>
        /// Add the specified key and data.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="data">Data.</param>
        public void Add(string key, string data)
        {
            // A new Realm instance is opened per call and never disposed here.
            var realm = GetRealmInstance();

            if (realm is null)
            {
                return;
            }

            var dataItem = new DataItem
            {
                Key = key,
                JsonData = data
            };

            // Insert and rewrite happen in one transaction so the row is never visible with
            // unencoded data.
            realm.Write(() =>
            {
                // An existing row with this key is rewritten; a new row is added only for a new key.
                var res = realm.All<DataItem>().Where(k => k.Key == key).FirstOrDefault() ?? realm.Add(dataItem, false);

                // Looks up the first row with this key, the one GetValue reads.
                var storedItem = realm.All<DataItem>().Where(k => k.Key == res.Key).FirstOrDefault();
                storedItem.Key = key;
                // Serializing the already-serialized string wraps it in quotes and escapes it;
                // GetDataFromCache undoes this on read.
                storedItem.JsonData = JsonConvert.SerializeObject(data);
            });
        }

        /// <summary>
        /// Clears every object first, then tries to delete the database file; any exception is
        /// returned as a faulted task instead of thrown.
        /// </summary>
        public Task RemoveDatabase()
        {
            try
            {
                ClearAllItems();
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }

            var instance = GetRealmInstance();
            if (instance != null)
            {
                instance.Dispose();
            }

            try
            {
                var realmConfiguration = GetRealmConfiguration();

                if (instance != null && instance.IsClosed && realmConfiguration != null)
                {
                    Realm.DeleteRealm(realmConfiguration);
                }
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Gets RealmConfiguration.
        /// </summary>
        /// <returns>The realm configuration.</returns>
        public RealmConfiguration GetRealmConfiguration()
        {
            var config = new RealmConfiguration(Settings.AppLocalDbName);

            return config;
        }

        /// <summary>
        /// Gets Realm Instance.
        /// </summary>
        /// <returns>The realm instance.</returns>
        public Realm GetRealmInstance()
        {
            var config = GetRealmConfiguration();

            if (config is null)
            {
                return null;
            }

            var realm = Realm.GetInstance(config);

            return realm;
        }

        /// <summary>
        /// Gets the value based on key.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="key">Key.</param>
        public DataItem GetValue(string key)
        {
            var realm = GetRealmInstance();

            // Returns the first row with the key, or null if none exists.
            return realm.All<DataItem>().Where(x => x.Key == key).FirstOrDefault();
        }

        /// <summary>
        /// Return object of type derived from T by key.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="key">Key.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetValue<T>(string key) where T : class
        {
            var dataItem = GetValue(key);

            // Returns null when the key is absent, because GetValue returns null.
            return dataItem?.GetDeserialied<T>();
        }

        /// <summary>
        /// Clears all items.
        /// </summary>
        private void ClearAllItems()
        {
            var instance = GetRealmInstance();

            if (instance != null)
            {
                using (var trans = instance.BeginWrite())
                {
                    // Deletes every object in the database, not only DataItem rows.
                    instance.RemoveAll();
                    trans.Commit();
                }
            }
        }

        public List<DataItem> GetAllValues()
        {
            var realm = GetRealmInstance();

            return realm.All<DataItem>().ToList();
        }
    }
}
