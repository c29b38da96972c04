/*
 * Searches the directory with free-text criteria. GetDirectorySearch puts the criteria into the
 * path of "directory/search/{searchcriteria}" and passes the request to SetRequestUrlHeaders with
 * "1.0". It executes with the Moderate strategy, reporting any execution failure to
 * AppCenterLogging.TrackError before rethrowing it.
 */
using FenraLix.Core.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Model.Repository.Interface;
using FenraLix.Model.Models;
using FenraLix.Core.Factory;
using RestSharp;

namespace FenraLix.Model.Repository
{
	public class DirectoryRepository : IDirectoryRepository
	{
		private readonly FenraLixRestClient _client;
		private readonly IClientFactory _clientFactory;

		public DirectoryRepository(IClientFactory clientFactory)
		{
			_clientFactory = clientFactory;
			var infoClient = _clientFactory.Create<FenraLixRestClient>();

			_client = infoClient as FenraLixRestClient;
		}

		/// <summary>
		/// Gets the directory search.
		/// </summary>
		/// <returns>The directory search.</returns>
		public async Task<List<DirectoryListingDataModel>> GetDirectorySearch(string searchCriteria)
		{
			#region Request Confiuration and Execution

			var uriString = "directory/search/{searchcriteria}";
			var request = new RestRequest(uriString, RestSharp.Method.GET);
			// The search text becomes a path segment rather than a query parameter; for example
			// "abc" gives "directory/search/abc".
			request.AddUrlSegment("searchcriteria", searchCriteria);
			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				return await _client.ExecuteResilienceAsync<List<DirectoryListingDataModel>>(ResilienceStrategy.Moderate);
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				return await Task.FromException<List<DirectoryListingDataModel>>(ex);
			}
			#endregion Request Confiuration and Execution
		}
	}
}
