/*
 * Fetches link lists from two routes: links selected by a keys string, and useful app links for a
 * platform. Both methods fill one placeholder, pass the request to SetRequestUrlHeaders with
 * "1.0", and execute with the Moderate strategy. On failure they report to
 * AppCenterLogging.TrackError and rethrow, so the caller sees the original exception.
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
	public class LinksRepository : ILinksRepository
	{
		private readonly FenraLixRestClient _client;
		private readonly IClientFactory _clientFactory;

		public LinksRepository(IClientFactory clientFactory)
		{
			_clientFactory = clientFactory;
			var infoClient = _clientFactory.Create<FenraLixRestClient>();

			_client = infoClient as FenraLixRestClient;
		}

		/// <summary>
		/// Gets the links by keys.
		/// </summary>
		/// <returns>The links by keys.</returns>
		/// <param name="keys">Keys.</param>
		public async Task<List<LinksDataModel>> GetLinksByKeys(string keys)
		{
			#region Request Confiuration and Execution

			var uriString = "links/{keys}";
			var request = new RestRequest(uriString, RestSharp.Method.GET);

			// keys is inserted as a single path segment exactly as passed; the method does not
			// split or join multiple keys itself.
			request.AddUrlSegment("keys", keys);

			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				return await _client.ExecuteResilienceAsync<List<LinksDataModel>>(ResilienceStrategy.Moderate);
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				return await Task.FromException<List<LinksDataModel>>(ex);
			}

			#endregion Request Confiuration and Execution
		}

		/// <summary>
		/// Gets the useful applinks.
		/// </summary>
		/// <returns>The useful applinks.</returns>
		public async Task<List<LinksDataModel>> GetUsefulAppsLinks(string platform)
		{
			#region Request Confiuration and Execution

			var uriString = "links/useful/{platform}";
			var request = new RestRequest(uriString, RestSharp.Method.GET);

			// Platform "ios" gives the path "links/useful/ios".
			request.AddUrlSegment("platform", platform);

			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				return await _client.ExecuteResilienceAsync<List<LinksDataModel>>(ResilienceStrategy.Moderate);
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				// Same error path as GetLinksByKeys: the exception is reported first, then
				// rethrown.
				return await Task.FromException<List<LinksDataModel>>(ex);
			}

			#endregion Request Confiuration and Execution
		}
	}
}
