/*
 * Queries the server about app versions for a device type. GetVersionInfo asks about one specific
 * version, and GetAllowedVersions returns the list for the device type. Both build a GET request
 * from a route template, pass it to SetRequestUrlHeaders with "1.0", and run
 * ExecuteResilienceAsync. GetVersionInfo uses the Touch strategy while GetAllowedVersions uses
 * Moderate. Execution failures are reported to AppCenterLogging.TrackError and rethrown to the
 * caller.
 */
using FenraLix.Core.Util;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Model.Repository.Interface;
using FenraLix.Model.Models;
using FenraLix.Core.Factory;

using RestSharp;
using System;

namespace FenraLix.Model.Repository
{
    public class AppVersionRepository : IAppVersionRepository
    {
        private readonly FenraLixRestClient _client;
        private readonly IClientFactory _clientFactory;

        public AppVersionRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            var infoClient = _clientFactory.Create<FenraLixRestClient>();

            _client = infoClient as FenraLixRestClient;
        }

        /// <summary>
        /// Checks to see if this is the expected version
        /// </summary>
        /// <returns>The version info.</returns>
        /// <param name="deviceType">Device type.</param>
        /// <param name="version">Version.</param>
        public async Task<VersionModel> GetVersionInfo(string deviceType, string version)
        {
            #region Request Confiuration and Execution

            // Each placeholder is filled by the AddUrlSegment call of the same name; for example
            // deviceType "ios" and version "2.3" give "version/ios/2.3".
            var uriString = "version/{deviceType}/{version}";
            var request = new RestRequest(uriString, RestSharp.Method.GET);
            request.AddUrlSegment("deviceType", deviceType);
            request.AddUrlSegment("version", version);
            await _client.SetRequestUrlHeaders(request, "1.0");

            #endregion Request Confiuration and Execution

            try
            {
                // Touch is used here, unlike the Moderate strategy of GetAllowedVersions and most
                // other calls in these repositories.
                return await _client.ExecuteResilienceAsync<VersionModel>(ResilienceStrategy.Touch);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);

                return await Task.FromException<VersionModel>(ex);
            }
        }

        /// <summary>
        /// Fetches the allowed versions.
        /// </summary>
        /// <returns>The allowed versions.</returns>

        public async Task<List<VersionModel>> GetAllowedVersions(string devicetype)
        {
            #region Request Confiuration and Execution

            // The placeholder is lowercase devicetype here, matching its own AddUrlSegment key; a
            // device type "android" gives "version/android".
            var uriString = "version/{devicetype}";
            var request = new RestRequest(uriString, RestSharp.Method.GET);
            request.AddUrlSegment("devicetype", devicetype);
            await _client.SetRequestUrlHeaders(request, "1.0");

            #endregion Request Confiuration and Execution

            try
            {
                return await _client.ExecuteResilienceAsync<List<VersionModel>>(ResilienceStrategy.Moderate);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);

                return await Task.FromException<List<VersionModel>>(ex);
            }
        }
    }
}
