using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Campus and building locations.
    /// </summary>
    public interface ILocationRepository
    {
        /// <summary>Get location details by campus and building.</summary>
        /// <returns>LocationDataModel</returns>
        Task<LocationDataModel> GetLocationAsync(string campus, string building);

        /// <summary>Get all campus details.</summary>
        /// <returns>Model list of LocationDataModel</returns>
        Task<List<LocationDataModel>> GetAllCampusesAsync();
    }
}
