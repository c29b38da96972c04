/*
 * Fetches a student's class sessions, either the next ones or those inside a date range. Both
 * methods build a GET request from a route template filled by AddUrlSegment, pass it to
 * SetRequestUrlHeaders with "1.0", and run ExecuteResilienceAsync. GetNextClasses uses the Long
 * strategy and GetClassesInDateRange the Moderate one. Execution failures are reported to
 * AppCenterLogging.TrackError and rethrown to the caller.
 */
using FenraLix.Core.Util;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using FenraLix.Model.Repository.Interface;
using FenraLix.Model.Models;
using FenraLix.Core.Factory;

namespace FenraLix.Model.Repository
{
	public class ClassDataRepository : IClassDataRepository
	{
		private readonly FenraLixRestClient _client;
		private readonly IClientFactory _clientFactory;

		public ClassDataRepository(IClientFactory clientFactory)
		{
			_clientFactory = clientFactory;
			var infoClient = _clientFactory.Create<FenraLixRestClient>();

			_client = infoClient as FenraLixRestClient;
		}

		/// <summary>
		/// Uses the route "classes/next/{studentid}", so student "S100" gives "classes/next/S100".
		/// </summary>
		public async Task<List<ClassDataModel>> GetNextClasses(string studentId)
		{
			#region Request Confiuration and Execution

			var uriString = "classes/next/{studentid}";
			var request = new RestRequest(uriString, RestSharp.Method.GET);
			request.AddUrlSegment("studentid", studentId);
			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				return await _client.ExecuteResilienceAsync<List<ClassDataModel>>(ResilienceStrategy.Long);
			}
			catch (System.Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				return await Task.FromException<List<ClassDataModel>>(ex);
			}

			#endregion Request Confiuration and Execution
		}

		/// <summary>
		/// Gets the classes.
		/// </summary>
		/// <returns>The classes.</returns>
		public async Task<List<ClassDataModel>> GetClassesInDateRange(string studentId, string startDate, string endDate)
		{
			#region Request Confiuration and Execution

			var uriString = "classes/{studentid}/{startdate}/{enddate}";
			var request = new RestRequest(uriString, RestSharp.Method.GET);

			// Segment order here does not matter since each call replaces its named placeholder;
			// "S1", "d1" and "d2" give "classes/S1/d1/d2".
			request.AddUrlSegment("studentid", studentId);
			request.AddUrlSegment("startdate", startDate);
			request.AddUrlSegment("enddate", endDate);

			await _client.SetRequestUrlHeaders(request, "1.0");

			try
			{
				return await _client.ExecuteResilienceAsync<List<ClassDataModel>>(ResilienceStrategy.Moderate);
			}
			catch (System.Exception ex)
			{
				AppCenterLogging.TrackError(ex);

				return await Task.FromException<List<ClassDataModel>>(ex);
			}

			#endregion Request Confiuration and Execution
		}
	}
}
