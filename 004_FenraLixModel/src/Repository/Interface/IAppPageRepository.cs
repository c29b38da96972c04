using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Menu items depend on whether the user is on campus.
    /// </summary>
    public interface IAppPageRepository
    {
        /// <summary>Get all the apps menu items for the logged in user.</summary>
        /// <returns>Model list of AppPageDataModel fulfilling criteria.</returns>
        Task<List<AppPageDataModel>> GetAppPages(bool onCampus, string username);
    }
}
