/*
 * Fetches a student's upcoming and past assessments from two REST routes keyed by student id. Each
 * method fills the {studentid} placeholder, passes the request to SetRequestUrlHeaders with "1.0",
 * then awaits ExecuteResilienceAsync. Upcoming assessments use the Long strategy and previous ones
 * the Moderate strategy. A failed execution is reported to AppCenterLogging.TrackError and the
 * same exception is rethrown, so callers must still handle it.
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
    public class AssessmentDataRepository : IAssessmentDataRepository
    {
        /// <summary>
        /// Held as the concrete client type; the `as` cast in the constructor yields null if the
        /// factory returns a different type.
        /// </summary>
        private readonly FenraLixRestClient _client;

        private readonly IClientFactory _clientFactory;

        public AssessmentDataRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            var infoClient = _clientFactory.Create<FenraLixRestClient>();

            _client = infoClient as FenraLixRestClient;
        }

        /// <summary>
        /// Gets the next assessments.
        /// </summary>
        /// <returns>The next assessments.</returns>
        public async Task<List<AssessmentDataModel>> GetNextAssessments(string studentId)
        {
            #region Request Configuration and Execution

            // Student "S100" produces the path "assessments/next/S100".
            var uriString = "assessments/next/{studentid}";
            var request = new RestRequest(uriString, Method.GET);
            request.AddUrlSegment("studentid", studentId);
            await _client.SetRequestUrlHeaders(request, "1.0");

            #endregion Request Configuration and Execution

            try
            {
                // Long strategy for upcoming assessments, in contrast to the Moderate strategy
                // used by GetPreviousAssessments.
                return await _client.ExecuteResilienceAsync<List<AssessmentDataModel>>(ResilienceStrategy.Long);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);

                // Task.FromException plus await rethrows ex after reporting it, instead of
                // returning an empty list.
                return await Task.FromException<List<AssessmentDataModel>>(ex);
            }
        }

        /// <summary>
        /// Gets the previous assessments.
        /// </summary>
        /// <returns>The previous assessments.</returns>
        public async Task<List<AssessmentDataModel>> GetPreviousAssessments(string studentId)
        {
            #region Request Configuration and Execution

            var uriString = "assessments/previous/{studentid}";
            var request = new RestRequest(uriString, Method.GET);

            request.AddUrlSegment("studentid", studentId);

            await _client.SetRequestUrlHeaders(request, "1.0");

            #endregion Request Configuration and Execution

            try
            {
                return await _client.ExecuteResilienceAsync<List<AssessmentDataModel>>(ResilienceStrategy.Moderate);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);

                return await Task.FromException<List<AssessmentDataModel>>(ex);
            }
        }
    }
}
