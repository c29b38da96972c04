/*
 * String-keyed local store where Add writes string data, reads return typed values or DataItem
 * records, and RemoveDatabase runs asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Persistence;

namespace FenraLix.SharedServices
{
    public interface ILocalDbStorage
    {
        void Add(string key, string data);

        Task RemoveDatabase();

        T GetValue<T>(string key) where T : class;
        DataItem GetValue(string key);
        List<DataItem> GetAllValues();
    }
}
