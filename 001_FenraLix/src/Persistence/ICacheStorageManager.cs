/*
 * Declares a keyed cache whose first GetData overload takes an expiry and a factory delegate with
 * its arguments, alongside plain read, validity-check and insert calls.
 */
using System;
using System.Threading.Tasks;

namespace FenraLix.Persistence
{
    public interface ICacheStorageManager
    {
        Task<T> GetData<T>(string key, float expiry, Func<object[], Task<T>> action, params object[] args)
            where T : class;

        Task<T> GetData<T>(string key) where T : class;

        bool IsDataValidInCache(string key, float expiry);

        void AddToCache(string key, object value);
    }
}
