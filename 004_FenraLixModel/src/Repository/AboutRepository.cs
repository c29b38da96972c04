/*
 * Fetches the mobile about data from the fixed "mobile/about" route through a REST client that the
 * constructor gets from the injected factory. GetAboutData builds a GET request, hands it to the
 * client's SetRequestUrlHeaders with the string "1.0", then awaits ExecuteResilienceAsync with the
 * Moderate strategy. Any exception from that execution is passed to AppCenterLogging.TrackError
 * and then rethrown to the caller.
 */
using FenraLix.Core.Util;
using System.Threading.Tasks;
using FenraLix.Model.Repository.Interface;
using FenraLix.Model.Models;
using FenraLix.Core.Factory;
using RestSharp;
using Xamarin.Essentials;

namespace FenraLix.Model.Repository
{
    public class AboutRepository : IAboutRepository
    {
        private readonly FenraLixRestClient _client;
        private readonly IClientFactory _clientFactory;

        public AboutRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            // The `as` cast leaves _client null if the factory returns another type, and the first
            // SetRequestUrlHeaders call would then throw outside the try block.
            var infoClient = _clientFactory.Create<FenraLixRestClient>();

            _client = infoClient as FenraLixRestClient;
        }

        /// <summary>
        /// Gets the about data.
        /// </summary>
        /// <returns>The about data.</returns>
        public async Task<AboutDataModel> GetAboutData()
        {
            #region Request Confiuration and Execution

            var uriString = $"mobile/about";
            var request = new RestRequest(uriString, RestSharp.Method.GET);
            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                return await _client.ExecuteResilienceAsync<AboutDataModel>(ResilienceStrategy.Moderate);
            }
            catch (System.Exception ex)
            {
                var username = await SecureStorage.GetAsync("graph_account_name");

                AppCenterLogging.TrackError(ex);

                // Awaiting a faulted task rethrows ex itself, so the caller sees the original
                // exception after it has been reported.
                return await Task.FromException<AboutDataModel>(ex);
            }

            #endregion Request Confiuration and Execution
        }
    }
}
