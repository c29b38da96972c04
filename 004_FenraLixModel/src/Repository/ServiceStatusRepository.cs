/*
 * Reads the service status from two endpoints, a summary and a detailed view, each returned as a
 * single model. Both methods register the GET request on the shared client with
 * SetRequestUrlHeaders. They then execute it with the default resilience strategy, passing no
 * request to the execute call. A failure is logged to AppCenterLogging and rethrown.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using FenraLix.Core.Factory;
using FenraLix.Core.Util;
using FenraLix.Model.Models;
using FenraLix.Model.Repository.Interface;

namespace FenraLix.Model.Repository
{
    public class ServiceStatusRepository : IServiceStatusRepository
    {
        private readonly FenraLixRestClient _client = null;
        private readonly IClientFactory _clientFactory = null;
        public ServiceStatusRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            // The cast yields null if the factory hands back a different type, so both methods
            // would then throw on their first use of _client, before any logging.
            _client = _clientFactory.Create<FenraLixRestClient>()
                as FenraLixRestClient;
        }
        public async Task<ServiceStatusSummaryDataModel> GetServiceStatus()
        {
			RestRequest request = new RestRequest("servicestatus/summary", Method.GET);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteResilienceAsync<ServiceStatusSummaryDataModel>(ResilienceStrategy.Default);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                // The exception is recorded first and then rethrown by awaiting the faulted task,
                // so callers still see it.
                return await Task.FromException<ServiceStatusSummaryDataModel>(ex);
            }             
        }

		public async Task<ServiceStatusDetailDataModel> GetServiceStatusDetail()
        {
            RestRequest request = new RestRequest("servicestatus/detail", Method.GET);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
				var response = await _client.ExecuteResilienceAsync<ServiceStatusDetailDataModel>(ResilienceStrategy.Default);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<ServiceStatusDetailDataModel>(ex);
            }        
        }
    }
}
