/*
 * Fetches course data for a student: current courses, previous courses, and the contacts for one
 * course offering. Every method builds a GET request from a route template, fills its placeholders
 * with AddUrlSegment, passes the request to SetRequestUrlHeaders with "1.0", and awaits
 * ExecuteResilienceAsync. Any exception from execution is reported to AppCenterLogging.TrackError
 * and rethrown. The class implements IRepository alongside ICourseRepository. Current courses use
 * the Long strategy and the other two calls use Moderate.
 */
using FenraLix.Core.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using FenraLix.Model.Repository.Interface;
using FenraLix.Model.Models;
using FenraLix.Core.Factory;

namespace FenraLix.Model.Repository
{
    public class CourseRepository : ICourseRepository, IRepository
    {
        /// <summary>
        /// Kept after construction but only used in the constructor to create _client.
        /// </summary>
        private readonly IClientFactory _clientFactory;

        /// <summary>
        /// Null if the factory's result is not a FenraLixRestClient, since the constructor assigns
        /// it with an `as` cast.
        /// </summary>
        private readonly FenraLixRestClient _client;

        public CourseRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            var infoClient = _clientFactory.Create<FenraLixRestClient>();

            _client = infoClient as FenraLixRestClient;
        }
        /// <summary>
        /// Gets the current courses.
        /// </summary>
        /// <returns>The current courses.</returns>
        public async Task<List<CourseDataModel>> GetCurrentCourses(string studentId)
        {
            #region Request Confiuration and Execution

            var uriString = "courses/current/{studentid}";
            var request = new RestRequest(uriString, RestSharp.Method.GET);
            request.AddUrlSegment("studentid", studentId);
            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                // Long strategy here, while GetPreviousCourses and GetCourseContacts use Moderate.
                return await _client.ExecuteResilienceAsync<List<CourseDataModel>>(ResilienceStrategy.Long);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);

                return await Task.FromException<List<CourseDataModel>>(ex);
            }

            #endregion Request Confiuration and Execution
        }

        /// <summary>
        /// Gets the previous courses.
        /// </summary>
        /// <returns>The previous courses.</returns>
        public async Task<List<CourseDataModel>> GetPreviousCourses(string studentId)
        {
            #region Request Confiuration and Execution

            var uriString = "courses/previous/{studentid}";
            var request = new RestRequest(uriString, RestSharp.Method.GET);
            request.AddUrlSegment("studentid", studentId);
            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                return await _client.ExecuteResilienceAsync<List<CourseDataModel>>(ResilienceStrategy.Moderate);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);

                return await Task.FromException<List<CourseDataModel>>(ex);
            }

            #endregion Request Confiuration and Execution
        }

        /// <summary>
        /// Gets the course contacts.
        /// </summary>
        /// <returns>The course contacts.</returns>
        /// <param name="studentId">Student identifier.</param>
        /// <param name="courseId">Course identifier.</param>
        /// <param name="termCode">Term code.</param>
        /// <param name="offerTypeCode">Offer type code.</param>
        public async Task<List<CourseContactDataModel>> GetCourseContacts(string studentId, string courseId, string termCode, string offerTypeCode)
        {
            #region Request Confiuration and Execution

            // Placeholders appear in a different order from the method's parameters, with
            // studentId last in the path. For course "C1", term "T1", offer type "O1" and student
            // "S1" the path is "courses/contacts/C1/T1/O1/S1".
            var uriString = "courses/contacts/{courseid}/{termcode}/{offertypecode}/{studentid}";
            var request = new RestRequest(uriString, RestSharp.Method.GET);
            request.AddUrlSegment("courseid", courseId);
            request.AddUrlSegment("termcode", termCode);
            request.AddUrlSegment("offertypecode", offerTypeCode);
            // Segment calls can come in any order because each one replaces its placeholder by
            // name.
            request.AddUrlSegment("studentid", studentId);
            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                return await _client.ExecuteResilienceAsync<List<CourseContactDataModel>>(ResilienceStrategy.Moderate);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);

                // Awaiting the faulted task rethrows ex, so callers receive the original exception
                // once AppCenterLogging has recorded it.
                return await Task.FromException<List<CourseContactDataModel>>(ex);
            }

            #endregion Request Confiuration and Execution
        }
    }
}
