/*
 * Walks a three-level lookup of PC availability: the campus list, the pools for one campus, and
 * the details of one pool. All three are returned as the same PCFinderDataModel type. Each method
 * registers its request with the shared client through SetRequestUrlHeaders and then executes it
 * with the default resilience strategy. Exceptions are logged and rethrown.
 */
using System;
using RestSharp;
using System.Threading.Tasks;
using FenraLix.Core.Factory;
using FenraLix.Core.Util;
using FenraLix.Model.Models;
using FenraLix.Model.Repository.Interface;

namespace FenraLix.Model.Repository
{
    public class PCFinderRepository : IPCFinderRepository
    {
        private readonly FenraLixRestClient _client = null;
        private readonly IClientFactory _clientFactory = null;
		public PCFinderRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            _client = _clientFactory.Create<FenraLixRestClient>()
                as FenraLixRestClient;
        }

		public async Task<PCFinderDataModel> GetPCFinderCampuses()
        {
            RestRequest request = new RestRequest("pcfinder/campus", Method.GET);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                // The execute call takes no request argument; it works on what
                // SetRequestUrlHeaders attached to the client just before.
                var response = await _client.ExecuteResilienceAsync<PCFinderDataModel>(ResilienceStrategy.Default); 
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                // Logging happens before the rethrow, so each failure is recorded once here and
                // still reaches the caller.
                return await Task.FromException<PCFinderDataModel>(ex);
            }
        }

		public async Task<PCFinderDataModel> GetPCFinderPools(string CampusId)
        {
            RestRequest request = new RestRequest ("pcfinder/campus/{campusid}", Method.GET);
            // CampusId fills the {campusid} placeholder, whose name must match the segment key
            // exactly; "c7" gives pcfinder/campus/c7.
            request.AddUrlSegment("campusid", CampusId);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
				var response = await _client.ExecuteResilienceAsync<PCFinderDataModel>(ResilienceStrategy.Default); 
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<PCFinderDataModel>(ex);
            }
        }

		public async Task<PCFinderDataModel> GetPCFinderPoolInfo(string PoolId)
        {
            RestRequest request = new RestRequest ("pcfinder/pool/{poolId}", Method.GET);
            // Same pattern, keyed by pool; PoolId "p3" gives pcfinder/pool/p3.
            request.AddUrlSegment("poolId", PoolId);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteResilienceAsync<PCFinderDataModel>(ResilienceStrategy.Default);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<PCFinderDataModel>(ex);
            }                
        }

    }
}
