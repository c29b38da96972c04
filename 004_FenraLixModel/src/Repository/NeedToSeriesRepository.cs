/*
 * Fetches a student's need-to series counts as a list. It uses the build, set-headers, execute and
 * log-then-rethrow order that the other repositories also follow.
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
    public class NeedToSeriesRepository : INeedToSeriesRepository
    {
        private readonly IApiClient _client = null;
        private readonly IClientFactory _clientFactory = null;
        public NeedToSeriesRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            // There is no cast here: the field is typed IApiClient, so the factory's result is
            // kept whatever its concrete type.
            _client = _clientFactory.Create<FenraLixRestClient>();
        }

		public async Task<List<NeedToSeriesModel>> GetNeedToSeriesData(string studid)
		{
			// The doubled braces in the interpolated string produce a literal {studId}, which
			// AddUrlSegment then fills; studid "s42" gives needto/counts/s42.
			RestRequest request = new RestRequest($"needto/counts/{{studId}}", Method.GET);
            request.AddUrlSegment("studId", studid);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
			{
                var response = await _client.ExecuteResilienceAsync<List<NeedToSeriesModel>>(ResilienceStrategy.Default);
				return response;
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);
				return await Task.FromException<List<NeedToSeriesModel>>(ex);
			}
        }

    }
}
