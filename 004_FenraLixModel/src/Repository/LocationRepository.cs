/*
 * Fetches location data from the REST service: either one location chosen by campus and building,
 * or the list of all campuses. Each method builds a RestRequest and hands it to the shared client
 * through SetRequestUrlHeaders. Only then does it run the typed execute call, which takes no
 * request of its own. Any failure in that call is logged and then rethrown to the caller.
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
    public class LocationRepository : ILocationRepository
    {
        private readonly FenraLixRestClient _client = null;
        private readonly IClientFactory _clientFactory = null;
        public LocationRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            // The as cast leaves _client null if the factory returns an object of another type,
            // and every later call would then fail on first use.
            _client = _clientFactory.Create<FenraLixRestClient>()
                as FenraLixRestClient;
        }
        
        public async Task<LocationDataModel> GetLocationAsync(string campus, string building)
        {
            RestRequest request = new RestRequest("location/{campus}/{building}", Method.GET);
            // Fills the {campus} placeholder; campus "north" with building "b2" gives the path
            // location/north/b2.
            request.AddUrlSegment("campus", campus);
            request.AddUrlSegment("building", building);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteResilienceAsync<LocationDataModel>(ResilienceStrategy.HighLatency);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<LocationDataModel>(ex);
            }
        }

		public async Task<List<LocationDataModel>> GetAllCampusesAsync()
		{
			RestRequest request = new RestRequest("location/type/campus", Method.GET);

            await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
                var response = await _client.ExecuteResilienceAsync<List<LocationDataModel>>(ResilienceStrategy.HighLatency);
				return response;
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);
				return await Task.FromException<List<LocationDataModel>>(ex);
			}
		}
	}
}
