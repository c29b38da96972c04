// Stand-in for Realm (not served here): the members FenraLix calls. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Realms
{
    /// <summary>
    /// The objects of one database file, shared by every Realm opened on that file. The file is a
    /// JSON object: class full name -> array of that class's objects. It is read when the store is
    /// first opened (and again when the file changed or vanished since), and written at each commit.
    /// </summary>
    internal class RealmStore
    {
        private static readonly Dictionary<string, RealmStore> Stores = new Dictionary<string, RealmStore>(StringComparer.Ordinal);

        private readonly object _gate = new object();
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);

        // Classes already turned into objects, and the JSON of the classes not asked for yet.
        private Dictionary<string, List<RealmObject>> _objects = new Dictionary<string, List<RealmObject>>();
        private Dictionary<string, JArray> _unread = new Dictionary<string, JArray>();
        private DateTime? _fileTime;
        private string _snapshot;

        private RealmStore(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Realm Writer { get; private set; }

        public static RealmStore Open(string path)
        {
            RealmStore store;
            lock (Stores)
            {
                if (!Stores.TryGetValue(path, out store))
                {
                    store = new RealmStore(path);
                    Stores[path] = store;
                }
            }
            store.ReloadIfFileChanged();
            return store;
        }

        public static void Delete(string path)
        {
            lock (Stores)
            {
                if (Stores.TryGetValue(path, out var store))
                {
                    Stores.Remove(path);
                    store.Forget();
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        public void BeginWrite(Realm realm)
        {
            if (Writer == realm)
            {
                throw new InvalidOperationException("The Realm is already in a write transaction");
            }
            if (!_writeLock.Wait(TimeSpan.FromSeconds(30)))
            {
                throw new TimeoutException("Another write transaction on this Realm file did not end.");
            }
            lock (_gate)
            {
                Writer = realm;
                _snapshot = ToJson();
            }
        }

        public void Commit(Realm realm)
        {
            lock (_gate)
            {
                CheckWriter(realm);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
                // Each commit writes the whole store as indented JSON text. A real Realm file uses
                // Realm's own binary format, so a file written here cannot be opened by Realm, and
                // a Realm file cannot be read here.
                File.WriteAllText(Path, ToJson());
                _fileTime = File.GetLastWriteTimeUtc(Path);
                EndWrite();
            }
        }

        /// <summary>
        /// Puts back the objects as they were when the transaction began (as new objects).
        /// </summary>
        public void Rollback(Realm realm)
        {
            lock (_gate)
            {
                CheckWriter(realm);
                Load(_snapshot);
                EndWrite();
            }
        }

        public void Add(RealmObject obj)
        {
            lock (_gate)
            {
                obj.Store = this;
                obj.Removed = false;
                Objects(obj.GetType()).Add(obj);
            }
        }

        public void RemoveAll()
        {
            lock (_gate)
            {
                Forget();
            }
        }

        /// <summary>
        /// The objects of class T as they are now.
        /// </summary>
        public List<T> Snapshot<T>() where T : RealmObject
        {
            lock (_gate)
            {
                return Objects(typeof(T)).Cast<T>().ToList();
            }
        }

        private void CheckWriter(Realm realm)
        {
            if (Writer != realm)
            {
                throw new InvalidOperationException("The transaction has already ended.");
            }
        }

        private void EndWrite()
        {
            _snapshot = null;
            Writer = null;
            _writeLock.Release();
        }

        private List<RealmObject> Objects(Type type)
        {
            var key = type.FullName;
            if (!_objects.TryGetValue(key, out var list))
            {
                list = new List<RealmObject>();
                if (_unread.TryGetValue(key, out var json))
                {
                    _unread.Remove(key);
                    foreach (var item in json)
                    {
                        var obj = (RealmObject)item.ToObject(type);
                        obj.Store = this;
                        list.Add(obj);
                    }
                }
                _objects[key] = list;
            }
            return list;
        }

        private void ReloadIfFileChanged()
        {
            lock (_gate)
            {
                if (Writer != null)
                {
                    return;
                }

                DateTime? fileTime = File.Exists(Path) ? File.GetLastWriteTimeUtc(Path) : (DateTime?)null;
                if (fileTime == _fileTime)
                {
                    return;
                }

                Forget();
                _fileTime = fileTime;
                if (fileTime != null)
                {
                    Load(File.ReadAllText(Path));
                }
            }
        }

        private void Load(string json)
        {
            _objects = new Dictionary<string, List<RealmObject>>();
            _unread = new Dictionary<string, JArray>();
            var root = JObject.Parse(json);
            foreach (var property in root.Properties())
            {
                _unread[property.Name] = (JArray)property.Value;
            }
        }

        /// <summary>
        /// Drops every object (they become invalid).
        /// </summary>
        private void Forget()
        {
            foreach (var obj in _objects.Values.SelectMany(l => l))
            {
                obj.Removed = true;
            }
            _objects = new Dictionary<string, List<RealmObject>>();
            _unread = new Dictionary<string, JArray>();
        }

        private string ToJson()
        {
            var root = new JObject();
            foreach (var pair in _unread)
            {
                root[pair.Key] = pair.Value.DeepClone();
            }
            foreach (var pair in _objects)
            {
                root[pair.Key] = JArray.FromObject(pair.Value);
            }
            return root.ToString(Formatting.Indented);
        }
    }
}
