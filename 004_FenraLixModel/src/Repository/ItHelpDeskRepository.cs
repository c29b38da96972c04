/*
 * Fetches IT help desk data from the fixed "ithelpdesk" route, which has no placeholders or
 * parameters. GetItHelpDeskData passes the request to SetRequestUrlHeaders with "1.0" and executes
 * with the Moderate strategy. On an execution failure it reports to AppCenterLogging.TrackError
 * and rethrows the exception.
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
	public class ItHelpDeskRepository : IItHelpDeskRepository
	{
		private readonly FenraLixRestClient _client;
		private readonly IClientFactory _clientFactory;

		public ItHelpDeskRepository(IClientFactory clientFactory)
		{
			_clientFactory = clientFactory;
			var infoClient = _clientFactory.Create<FenraLixRestClient>();

			_client = infoClient as FenraLixRestClient;
		}

		/// <summary>
		/// Gets the ithelpdesk.
		/// </summary>
		/// <returns>The ithelpdesk.</returns>
		public async Task<ItHelpDeskDataModel> GetItHelpDeskData()
		{
			#region Request Confiuration and Execution

			var uriString = "ithelpdesk";
			var request = new RestRequest(uriString, RestSharp.Method.GET);
			// Outside the try block, so a failure while setting headers is not reported here.
			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				return await _client.ExecuteResilienceAsync<ItHelpDeskDataModel>(ResilienceStrategy.Moderate);
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				return await Task.FromException<ItHelpDeskDataModel>(ex);
			}

			#endregion Request Confiuration and Execution
		}
	}
}
