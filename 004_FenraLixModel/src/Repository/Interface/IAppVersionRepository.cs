/*
 * Looks up app versions for a device type: either the list of allowed versions or the details of
 * one given version.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    public interface IAppVersionRepository
    {
        Task<List<VersionModel>> GetAllowedVersions(string devicetype);

        Task<VersionModel> GetVersionInfo(string deviceType, string version);
    }
}
