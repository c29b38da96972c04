using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Link lookups.
    /// </summary>
    public interface ILinksRepository
    {
        /// <summary>Get useful links by category.</summary>
        /// <returns>Model list of LinksDataModel fulfilling criteria.</returns>
        Task<List<LinksDataModel>> GetLinksByKeys(string keys);

        /// <summary>
        /// Links filtered by platform.
        /// </summary>
        Task<List<LinksDataModel>> GetUsefulAppsLinks(string platform);
    }
}
