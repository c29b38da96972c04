/*
 * Posts a user's biometric opt-in state to the server, with both the state and the username
 * carried in the URL path rather than in a body. The client comes from the factory as an
 * IApiClient, with no cast. A failed execution is reported to AppCenterLogging.TrackError and
 * rethrown.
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
	public class BiometricsRepository : IBiometricsRepository
	{
		private readonly IApiClient _client;

		public BiometricsRepository(IClientFactory clientFactory)
		{
			_client = clientFactory.Create<FenraLixRestClient>();
		}

		/// <summary>
		/// Submits the optin state.
		/// </summary>
		/// <returns>The optin state.</returns>
		/// <param name="state">State.</param>
		/// <param name="username">Username.</param>
		public async Task<object> SubmitBiometricState(string state, string username)
		{
			#region Request Configuration and Execution

			var uriString = "biometrics/{state}/{username}";
			var request = new RestRequest(uriString, Method.POST);

			request.AddUrlSegment("state", state);
			request.AddUrlSegment("username", username);

			await _client.SetRequestUrlHeaders(request, "1.0");

			#endregion Request Configuration and Execution

			try
			{
				// The BiometricsModel result is returned through the Task<object> signature, so
				// callers receive it typed as object.
				return await _client.ExecuteResilienceAsync<BiometricsModel>(ResilienceStrategy.Moderate);
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				return await Task.FromException<BiometricsModel>(ex);
			}
		}
	}
}
