/*
 * Loads the list of app pages for a user, filtered by whether the device is on campus. GetAppPages
 * puts the on-campus flag into the path and the username into a request parameter, and passes the
 * request to SetRequestUrlHeaders with "1.0". It then executes with the Moderate strategy,
 * reporting any execution failure to AppCenterLogging.TrackError before rethrowing it.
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
    public class AppPageRepository : IAppPageRepository
    {
        private readonly FenraLixRestClient _client;
        private readonly IClientFactory _clientFactory;

        public AppPageRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            var infoClient = _clientFactory.Create<FenraLixRestClient>();
            _client = infoClient as FenraLixRestClient;
        }

        public async Task<List<AppPageDataModel>> GetAppPages(bool onCampus, string username)
        {
            #region Request Configuration and Execution

            var uriString = "apppage/pages/{oncampus}";
            var request = new RestRequest(uriString, Method.GET);

            // The bool is written into the path as text in place of {oncampus}.
            request.AddUrlSegment("oncampus", onCampus);
            // Not a URL segment: on a GET request RestSharp sends this parameter in the query
            // string rather than the path.
            request.AddParameter("username", username);

            await _client.SetRequestUrlHeaders(request, "1.0");

            #endregion Request Configuration and Execution

            try
            {
                return await _client.ExecuteResilienceAsync<List<AppPageDataModel>>(ResilienceStrategy.Moderate);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);

                return await Task.FromException<List<AppPageDataModel>>(ex);
            }
        }
    }
}
