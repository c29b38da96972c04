/*
 * Retrieves a student's printing figures from three endpoints keyed by username: a single summary,
 * a list of usage entries and a list of allowance entries. Every method follows the same order. It
 * builds the GET request with the username as a URL segment, attaches it to the shared client with
 * SetRequestUrlHeaders, and then executes it with the default resilience strategy. A failure is
 * reported to AppCenterLogging and rethrown, so callers still need their own handling.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using FenraLix.Core.Factory;
using FenraLix.Core.Util;
using FenraLix.Model.Models;
using FenraLix.Model.Repository.Interface;

namespace FenraLix.Model.Repository
{
    public class PrintDataRepository : IPrintDataRepository
    {
        private readonly FenraLixRestClient _client = null;
        private readonly IClientFactory _clientFactory = null;
        public PrintDataRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            _client = _clientFactory.Create<FenraLixRestClient>()
                as FenraLixRestClient;
        }


		public async Task<PrintDataModel> GetPrintSummaryData(string studentUsername)
        {
            RestRequest request = new RestRequest("print/summary/{studentusername}", Method.GET);
            // The username is placed into the path; "u1" gives print/summary/u1.
            request.AddUrlSegment("studentusername", studentUsername);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteResilienceAsync<PrintDataModel>(ResilienceStrategy.Default);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<PrintDataModel>(ex);
            }
        }

		public async Task<List<PrintUsageDataModel>> GetPrintUsageData(string studentUsername)
		{
			RestRequest request = new RestRequest("print/usage/{studentusername}", Method.GET);
			request.AddUrlSegment("studentusername", studentUsername);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                // The same studentusername segment key is used by all three endpoints, so a change
                // in how the server names that segment has to be made in each method.
                var response = await _client.ExecuteResilienceAsync<List<PrintUsageDataModel>>(ResilienceStrategy.Default);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<List<PrintUsageDataModel>>(ex);
            }
		}

		public async Task<List<PrintAllowanceDataModel>> GetPrintAllowanceData(string studentUsername)
        {
            RestRequest request = new RestRequest("print/allowance/{studentusername}", Method.GET);
            request.AddUrlSegment("studentusername", studentUsername);

            // SetRequestUrlHeaders is awaited outside the try, so an exception it throws reaches
            // the caller without being logged here.
            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteResilienceAsync<List<PrintAllowanceDataModel>>(ResilienceStrategy.Default);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<List<PrintAllowanceDataModel>>(ex);
            }
        }
    }
}
