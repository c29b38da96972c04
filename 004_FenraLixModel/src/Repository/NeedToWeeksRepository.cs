/*
 * Reads a student's need-to weeks and marks single need-to-do or need-to-know items complete or
 * not complete. Each call sends a JSON body built from an anonymous object, and its property names
 * become the JSON keys, so renaming a property changes what the server receives. The request is
 * registered on the shared client through SetRequestUrlHeaders before the execute call, which is
 * given no request itself. Errors are logged and rethrown, and the update methods return the
 * service's boolean.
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
    public class NeedToWeeksRepository : INeedToWeeksRepository
    {
        private readonly FenraLixRestClient _client = null;
        private readonly IClientFactory _clientFactory = null;
        public NeedToWeeksRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            _client = _clientFactory.Create<FenraLixRestClient>()
                as FenraLixRestClient;
        }

		public async Task<List<NeedToWeeksDataModel>> GetNeedToWeeks(string studid, string studentName, string cid, string termCode, string otc)
        {
            // This is a POST with a JSON body instead of URL segments, so all five values travel
            // in the body; the parameter studid is sent under the key studId.
            RestRequest request = new RestRequest("needto/weeks", Method.POST) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(new
            {
                studentName = studentName,
                studId = studid,
                cid = cid,
                termCode = termCode,
                otc = otc
            });

            // This must finish before the execute call below, because in this method the request
            // reaches the client only through this call. It sits outside the try, so a failure
            // here is not logged by this method.
            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteResilienceAsync<List<NeedToWeeksDataModel>>(ResilienceStrategy.Default);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<List<NeedToWeeksDataModel>>(ex);
            }
        }

		public async Task<bool> UpdateNeedToDo(string studid, string studentName, bool iscompleteVal, string itemid)
        {
            // PUT to needto/update/ntd; UpdateNeedToKnow is identical except for the ntk path.
            RestRequest request = new RestRequest("needto/update/ntd", Method.PUT) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(new
            {
                studentName = studentName,
                studId = studid,
                isComplete = iscompleteVal,
                itemId = itemid
            });

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                bool response = await _client.ExecuteResilienceAsync<bool>(ResilienceStrategy.Default); 
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                // Awaiting the faulted task rethrows ex after it is logged, so the caller sees the
                // failure instead of a false result.
                return await Task.FromException<bool>(ex);
            }
        }

		public async Task<bool> UpdateNeedToKnow(string studid, string studentName, bool iscompleteVal, string itemid)
        {
            RestRequest request = new RestRequest("needto/update/ntk", Method.PUT) { RequestFormat = DataFormat.Json };
            request.AddJsonBody(new
            {
                studentName = studentName,
                studId = studid,
                isComplete = iscompleteVal,
                itemId = itemid
            });

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                bool response = await _client.ExecuteResilienceAsync<bool>(ResilienceStrategy.Default);
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<bool>(ex);
            }
        }
    }
}
