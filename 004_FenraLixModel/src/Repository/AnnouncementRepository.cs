/*
 * Retrieves announcements for a student over REST, either the whole list or the entries for one
 * announcement id. Both methods fill a route template by name with AddUrlSegment, pass the request
 * to SetRequestUrlHeaders with "1.0", and run ExecuteResilienceAsync with the Moderate strategy.
 * Exceptions during execution are reported to AppCenterLogging.TrackError and rethrown unchanged.
 * Exceptions from header setup happen outside the try, so they reach the caller unreported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using FenraLix.Core.Factory;
using FenraLix.Core.Util;
using FenraLix.Model.Models;
using FenraLix.Model.Repository.Interface;
using Xamarin.Essentials;

namespace FenraLix.Model.Repository
{
	public class AnnouncementRepository : IAnnouncementRepository
	{
		private readonly FenraLixRestClient _client;
		private readonly IClientFactory _clientFactory;

		public AnnouncementRepository(IClientFactory clientFactory)
		{
			_clientFactory = clientFactory;
			var infoClient = _clientFactory.Create<FenraLixRestClient>();

			_client = infoClient as FenraLixRestClient;
		}

		/// <summary>
		/// Gets the announcements.
		/// </summary>
		/// <returns>The announcements.</returns>
		public async Task<List<AnnouncementDataModel>> GetAnnouncements(string studentId)
		{
			#region Request Confiuration and Execution

			var uriString = "announcement/{studentid}";
			var request = new RestRequest(uriString, RestSharp.Method.GET);
			// Replaces the {studentid} placeholder; for example studentId "42" yields the path
			// "announcement/42".
			request.AddUrlSegment("studentid", studentId);
			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				return await _client.ExecuteResilienceAsync<List<AnnouncementDataModel>>(ResilienceStrategy.Moderate);
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				return await Task.FromException<List<AnnouncementDataModel>>(ex);
			}

			#endregion Request Confiuration and Execution
		}

		/// <summary>
		/// Gets the announcement detail.
		/// </summary>
		/// <returns>The announcement detail.</returns>
		/// <param name="announceId">Announce identifier.</param>
		public async Task<List<AnnouncementDataModel>> GetAnnouncementDetail(string studentId, string announceId)
		{
			#region Request Confiuration and Execution

			var uriString = "announcement/{studentid}/{announceid}";
			var request = new RestRequest(uriString, RestSharp.Method.GET);
			request.AddUrlSegment("studentid", studentId);
			// Segments are matched by name, not position, so "s1" and "a7" give
			// "announcement/s1/a7" whatever the order of these two calls.
			request.AddUrlSegment("announceid", announceId);
			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				// The detail call returns the same list type as GetAnnouncements rather than a
				// single model.
				return await _client.ExecuteResilienceAsync<List<AnnouncementDataModel>>(ResilienceStrategy.Moderate);
			}
			catch (Exception ex)
			{
				var username = await SecureStorage.GetAsync("graph_account_name");

				AppCenterLogging.TrackError(ex);

				return await Task.FromException<List<AnnouncementDataModel>>(ex);
			}

			#endregion Request Confiuration and Execution
		}
	}
}
