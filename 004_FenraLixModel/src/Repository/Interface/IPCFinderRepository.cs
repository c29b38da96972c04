using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// PC finder lookups; every call returns the shared PCFinderDataModel.
    /// </summary>
    public interface IPCFinderRepository
    {
        /// <summary>Gets list of campuses where students can find the PC pools</summary>
        /// <returns>A list of campus with the information required to navigate to the PC Pool info endpoint </returns>
        Task<PCFinderDataModel> GetPCFinderCampuses();

        /// <summary>
        /// Pass a campus Code from GetPCFinderCampuses.
        /// </summary>
        Task<PCFinderDataModel> GetPCFinderPools(string CampusId);

        /// <summary>Gets detail about a pc pool</summary>
        Task<PCFinderDataModel> GetPCFinderPoolInfo(string PoolId);
    }
}
