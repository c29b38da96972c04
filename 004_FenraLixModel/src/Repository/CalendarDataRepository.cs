/*
 * Fetches a student's calendar items between two dates. GetCalendarItems fills the student id and
 * both dates into the path and sets headers on the request. It then executes with the Long
 * strategy, reporting any failure from execution to AppCenterLogging.TrackError and rethrowing it.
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
	public class CalendarDataRepository : ICalendarDataRepository
	{
		private readonly FenraLixRestClient _client;
		private readonly IClientFactory _clientFactory;

		public CalendarDataRepository(IClientFactory clientFactory)
		{
			_clientFactory = clientFactory;
			var infoClient = _clientFactory.Create<FenraLixRestClient>();

			_client = infoClient as FenraLixRestClient;
		}

		/// <summary>
		/// Gets the calendar items.
		/// </summary>
		/// <returns>The calendar items.</returns>
		public async Task<List<CalendarDataModel>> GetCalendarItems(string studentId, string startDate, string endDate)
		{
			#region Request Configuration and Execution

			var uriString = "calendar/{studentid}/{startdate}/{enddate}";
			var request = new RestRequest(uriString, Method.GET);

			// The dates go into the path as the given strings with no parsing or formatting, so
			// the caller decides their format.
			request.AddUrlSegment("studentid", studentId);
			request.AddUrlSegment("startdate", startDate);
			request.AddUrlSegment("enddate", endDate);

			// Passes "1.1" to SetRequestUrlHeaders, where the other repositories pass "1.0".
			await _client.SetRequestUrlHeaders(request, "1.1");

			try
			{
				return await _client.ExecuteResilienceAsync<List<CalendarDataModel>>(ResilienceStrategy.Long);
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				return await Task.FromException<List<CalendarDataModel>>(ex);
			}

			#endregion Request Configuration and Execution
		}
	}
}
