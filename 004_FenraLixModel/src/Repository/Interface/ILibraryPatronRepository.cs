/*
 * Asynchronously looks up library patron details, keyed by username.
 */
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    public interface ILibraryPatronRepository
    {
        /// <summary>Get library patron details</summary>
        /// <returns>Model LibraryPatronDataModel</returns>
        Task<LibraryPatronDataModel> GetPatronDetailsAsync(string username);
    }
}
