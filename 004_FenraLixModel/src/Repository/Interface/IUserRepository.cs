/*
 * Extends IRepository with three user operations: resolving a user type, registering a channel and
 * device type, and logging device details.
 */
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    public interface IUserRepository : IRepository
    {
        Task<UserTypeModel> GetUserType(string userPricipalName, string token = null);

        Task<bool> RegisterUser(string channelId, string username, string devicetype);

        /// <summary>
        /// Both push tokens default to null, so a caller may pass either, both or neither.
        /// </summary>
        Task LogDeviceInfo(string username, string appVersion, string operatingSystem, string deviceModel, string firebaseToken = null, string apnsToken = null);
    }
}
