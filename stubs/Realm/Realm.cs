// Stand-in for Realm (not served here): the members FenraLix calls. See README.md.
using System;
using System.Linq;
using Realms.Schema;

namespace Realms
{
    /// <summary>
    /// One open database. Every Realm on the same file sees the same objects; changes are kept in
    /// the file when a write transaction commits.
    /// </summary>
    public class Realm : IDisposable
    {
        private readonly RealmStore _store;

        private Realm(RealmStore store)
        {
            _store = store;
        }

        public bool IsClosed { get; private set; }

        internal bool IsInTransaction => _store.Writer == this;

        public static Realm GetInstance(RealmConfiguration config = null)
        {
            config = config ?? new RealmConfiguration();
            return new Realm(RealmStore.Open(config.DatabasePath));
        }

        /// <summary>
        /// Deletes the database file and forgets its objects.
        /// </summary>
        public static void DeleteRealm(RealmConfiguration configuration)
        {
            RealmStore.Delete(configuration.DatabasePath);
        }

        /// <summary>
        /// Starts a write transaction (one at a time per file): Commit keeps the changes, Dispose
        /// without Commit undoes them.
        /// </summary>
        public Transaction BeginWrite()
        {
            CheckOpen();
            _store.BeginWrite(this);
            return new Transaction(this, _store);
        }

        /// <summary>
        /// Runs action in a write transaction and commits it; if action throws, the changes are
        /// undone and the exception passes on.
        /// </summary>
        public void Write(Action action)
        {
            using (var transaction = BeginWrite())
            {
                action();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Stores obj (in a write transaction) and returns it; it is then the stored object.
        /// Without primary keys, update makes no difference: obj is added.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            CheckWriting();
            RealmSchema.CheckInSchema(obj.GetType());

            if (obj.Store == _store && obj.IsValid)
            {
                return obj;
            }
            if (obj.Store != null && obj.IsValid)
            {
                throw new InvalidOperationException("Cannot add an object that is already in another Realm.");
            }
            _store.Add(obj);
            return obj;
        }

        /// <summary>
        /// The stored objects of class T, as they are at this call.
        /// </summary>
        public IQueryable<T> All<T>() where T : RealmObject
        {
            CheckOpen();
            RealmSchema.CheckInSchema(typeof(T));
            return _store.Snapshot<T>().AsQueryable();
        }

        /// <summary>
        /// Removes every object of every class.
        /// </summary>
        public void RemoveAll()
        {
            CheckWriting();
            _store.RemoveAll();
        }

        /// <summary>
        /// Closes this Realm (an open transaction of it is undone); the stored objects stay.
        /// </summary>
        public void Dispose()
        {
            if (IsClosed)
            {
                return;
            }
            if (IsInTransaction)
            {
                _store.Rollback(this);
            }
            IsClosed = true;
        }

        private void CheckOpen()
        {
            if (IsClosed)
            {
                throw new ObjectDisposedException(nameof(Realm), "This Realm is closed.");
            }
        }

        private void CheckWriting()
        {
            CheckOpen();
            if (!IsInTransaction)
            {
                throw new InvalidOperationException("Cannot modify managed objects outside of a write transaction.");
            }
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Realm _realm;
        private readonly RealmStore _store;
        private bool _ended;

        internal Transaction(Realm realm, RealmStore store)
        {
            _realm = realm;
            _store = store;
        }

        public void Commit()
        {
            End();
            _store.Commit(_realm);
        }

        public void Rollback()
        {
            End();
            _store.Rollback(_realm);
        }

        /// <summary>
        /// Undoes the changes unless Commit or Rollback was called (or the Realm was closed).
        /// </summary>
        public void Dispose()
        {
            if (!_ended && _realm.IsInTransaction)
            {
                Rollback();
            }
            _ended = true;
        }

        private void End()
        {
            if (_ended)
            {
                throw new InvalidOperationException("The transaction has already ended.");
            }
            _ended = true;
        }
    }
}
