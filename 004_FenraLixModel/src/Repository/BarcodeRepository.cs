/*
 * Retrieves the barcode data for one student. GetBarcode places the student id into
 * "barcode/{studentid}" and passes the request to SetRequestUrlHeaders with "1.0". It then
 * executes with the Moderate strategy, reporting any execution failure to
 * AppCenterLogging.TrackError before rethrowing it.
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
    public class BarcodeRepository : IBarcodeRepository
    {
        private readonly FenraLixRestClient _client;
        private readonly IClientFactory _clientFactory;

        public BarcodeRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            var infoClient = _clientFactory.Create<FenraLixRestClient>();

            _client = infoClient as FenraLixRestClient;
        }

        /// <summary>
        /// Get the barcode for the given student
        /// </summary>
        /// <returns>The barcode.</returns>
        /// <param name="studentId">Student identifier.</param>
        public async Task<BarcodeDataModel> GetBarcode(string studentId)
        {
            #region Request Configuration and Execution

            var uriString = "barcode/{studentid}";
            var request = new RestRequest(uriString, Method.GET);

            request.AddUrlSegment("studentid", studentId);

            // Awaited outside the try block, so an exception from header setup reaches the caller
            // without being reported.
            await _client.SetRequestUrlHeaders(request, "1.0");

            #endregion Request Configuration and Execution

            try
            {
                // Yields a single BarcodeDataModel rather than a list; for studentId "S100" the
                // path is "barcode/S100".
                return await _client.ExecuteResilienceAsync<BarcodeDataModel>(ResilienceStrategy.Moderate);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);

                return await Task.FromException<BarcodeDataModel>(ex);
            }
        }
    }
}
