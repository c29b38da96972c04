/*
 * Fetches the recordings of one course in one term as a list. The course id and the term code
 * become path segments, and the request is attached to the shared client with
 * SetRequestUrlHeaders. The default-strategy execute call then runs it, and any error is logged
 * and rethrown.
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
    public class RecordingRepository : IRecordingRepository
    {
		private readonly FenraLixRestClient _client = null;
        private readonly IClientFactory _clientFactory = null;
        public RecordingRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            _client = _clientFactory.Create<FenraLixRestClient>()
                as FenraLixRestClient;
        }

		public async Task<List<RecordingDataModel>> GetRecordings(string courseId, string termCode)
        {
            RestRequest request = new RestRequest("courses/recordings/{courseid}/{termcode}", Method.GET);
            request.AddUrlSegment("courseid", courseId);
            // Both segments are needed to form the path; courseId "C100" with termCode "T1" gives
            // courses/recordings/C100/T1.
            request.AddUrlSegment("termcode", termCode);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteResilienceAsync<List<RecordingDataModel>>(ResilienceStrategy.Default);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<List<RecordingDataModel>>(ex);
            }
        }

    }
}
