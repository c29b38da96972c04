using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Emulation request; token defaults to null when not given.
    /// </summary>
    public interface IEmulateRepository
    {
        /// <summary>Emulate a user as a different user.</summary>
        /// <returns>Model EmulateModel</returns>
        Task<EmulateModel> EmulateUser(string loggedInUser, string emulateUser, string token = null);
    }
}
