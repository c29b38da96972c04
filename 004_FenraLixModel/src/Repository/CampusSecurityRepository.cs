/*
 * Fetches campus security data for a given device platform. GetCampusSecurityData puts the
 * platform into "campussecurity/{deviceplatform}" and passes the request to SetRequestUrlHeaders
 * with "1.0". It executes with the Moderate strategy; execution errors are reported to
 * AppCenterLogging.TrackError and rethrown.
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
	public class CampusSecurityRepository : ICampusSecurityRepository
	{
		private readonly FenraLixRestClient _client;
		private readonly IClientFactory _clientFactory;

		public CampusSecurityRepository(IClientFactory clientFactory)
		{
			_clientFactory = clientFactory;
			var infoClient = _clientFactory.Create<FenraLixRestClient>();

			_client = infoClient as FenraLixRestClient;
		}

		/// <summary>
		/// Gets the campus security data.
		/// </summary>
		/// <returns>The campus security data.</returns>
		/// <param name="devicePlatform">Device platform.</param>
		public async Task<CampusSecurityDataModel> GetCampusSecurityData(string devicePlatform)
		{
			#region Request Confiuration and Execution

			var uriString = "campussecurity/{deviceplatform}";
			var request = new RestRequest(uriString, RestSharp.Method.GET);
			// The platform string is used as given; for example "android" gives
			// "campussecurity/android".
			request.AddUrlSegment("deviceplatform", devicePlatform);
			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				return await _client.ExecuteResilienceAsync<CampusSecurityDataModel>(ResilienceStrategy.Moderate);
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				// Rethrows the caught exception after reporting it, so the caller's await faults
				// the same way as a direct failure.
				return await Task.FromException<CampusSecurityDataModel>(ex);
			}

			#endregion Request Confiuration and Execution
		}
	}
}
