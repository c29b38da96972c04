/*
 * Fetches a library patron's details by username. The client is stored as an IApiClient straight
 * from the factory, without a cast. GetPatronDetailsAsync fills "library/patron/{username}" and
 * passes the request to SetRequestUrlHeaders with "1.0". It executes with the Moderate strategy,
 * reporting any execution failure to AppCenterLogging.TrackError and rethrowing it.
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
	public class LibraryPatronRepository : ILibraryPatronRepository
	{
		private readonly IApiClient _client;
		private readonly IClientFactory _clientFactory;

		public LibraryPatronRepository(IClientFactory clientFactory)
		{
			_clientFactory = clientFactory;
			_client = _clientFactory.Create<FenraLixRestClient>();
		}

		/// <summary>
		/// Gets the patron details.
		/// </summary>
		/// <returns>The patron details.</returns>
		/// <param name="username">Username.</param>
		public async Task<LibraryPatronDataModel> GetPatronDetailsAsync(string username)
		{
			#region Request Configuration and Execution

			var uriString = "library/patron/{username}";
			var request = new RestRequest(uriString, RestSharp.Method.GET);

			// For username "u1" the path becomes "library/patron/u1".
			request.AddUrlSegment("username", username);

			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				return await _client.ExecuteResilienceAsync<LibraryPatronDataModel>(ResilienceStrategy.Moderate);
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				// Rethrows ex after reporting it, so the caller does not get a null or empty
				// model.
				return await Task.FromException<LibraryPatronDataModel>(ex);
			}

			#endregion Request Configuration and Execution
		}
	}
}
