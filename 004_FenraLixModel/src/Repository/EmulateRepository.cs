/*
 * Asks the server to switch the session to another user. EmulateUser posts a JSON body naming the
 * logged-in user and the user to emulate, and passes the request to SetRequestUrlHeaders with
 * "1.0". It executes with the Touch strategy; an execution failure is reported to
 * AppCenterLogging.TrackError and rethrown.
 */
using System.Threading.Tasks;
using RestSharp;
using FenraLix.Core.Factory;
using FenraLix.Core.Util;
using FenraLix.Model.Models;
using FenraLix.Model.Repository.Interface;

namespace FenraLix.Model.Repository
{
	public class EmulateRepository : IEmulateRepository
	{
		private readonly FenraLixRestClient _client;

		private readonly IClientFactory _clientFactory;

		public EmulateRepository(IClientFactory clientFactory)
		{
			_clientFactory = clientFactory;
			var infoClient = _clientFactory.Create<FenraLixRestClient>();

			_client = infoClient as FenraLixRestClient;
		}

		/// <summary>
		/// Changes the session to the emulateUser
		/// </summary>
		/// <returns>The emulate.</returns>
		/// <param name="loggedInUser">Logged in user.</param>
		/// <param name="emulateUser">User to emulate.</param>
		/// <param name="token">Token.</param>
		public async Task<EmulateModel> EmulateUser(string loggedInUser, string emulateUser, string token = null)
		{
			#region Request Confiuration and Execution

			var uriString = "emulate/emulateuser";
			// RequestFormat Json matches the AddJsonBody call below, which sends the anonymous
			// object as a JSON body.
			var request = new RestRequest(uriString, RestSharp.Method.POST)
			{
				RequestFormat = RestSharp.DataFormat.Json,
			};

			// Maps emulateUser to sidToEmulate and loggedInUser to sid; swapping the arguments
			// would swap these fields.
			request.AddJsonBody(new { sidToEmulate = emulateUser, sid = loggedInUser });

			await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                return await _client.ExecuteResilienceAsync<EmulateModel>(ResilienceStrategy.Touch);
            }
            catch (System.Exception ex)
            {
				AppCenterLogging.TrackError(ex);

                return await Task.FromException<EmulateModel>(ex);
            }

			#endregion Request Confiuration and Execution

		}
	}
}
