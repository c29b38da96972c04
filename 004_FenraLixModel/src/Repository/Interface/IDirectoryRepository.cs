using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Directory search by free text.
    /// </summary>
    public interface IDirectoryRepository
    {
        /// <summary>Get the directory list.</summary>
        /// <returns>Model list of DirectoryListingDataModel fulfilling criteria.</returns>
        Task<List<DirectoryListingDataModel>> GetDirectorySearch(string searchCriteria);
    }
}
