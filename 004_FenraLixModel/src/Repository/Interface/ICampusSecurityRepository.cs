/*
 * Fetches campus security data for the given device platform.
 */
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    public interface ICampusSecurityRepository
    {
        Task<CampusSecurityDataModel> GetCampusSecurityData(string devicePlatform);
    }
}
