/*
 * Handles user calls: looking up a user's type by principal name, posting device details, and
 * registering a channel id for a user. Requests are attached to the shared client by
 * SetRequestUrlHeaders and then executed with a resilience strategy. The lookup uses HighLatency
 * and the two posts use Default. The lookup and the registration log and rethrow errors, while
 * LogDeviceInfo logs them and does not rethrow.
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
    public class UserRepository : IRepository, IUserRepository
    {
        private readonly IClientFactory _clientFactory = null;

        private readonly FenraLixRestClient _client = null;
        public UserRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            _client = _clientFactory.Create<FenraLixRestClient>()
                as FenraLixRestClient;
        }
		
		public async Task<UserTypeModel> GetUserType(string userPricipalName, string token = null)
        {
            RestRequest request = new RestRequest("user/{username}", Method.GET);
            // The principal name fills {username}; "u1" gives user/u1.
            request.AddUrlSegment("username", userPricipalName);

            await _client.SetRequestUrlHeaders(request, "1.0");            

            try
            {
                var response = await _client.ExecuteResilienceAsync<UserTypeModel>(ResilienceStrategy.HighLatency);
				return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<UserTypeModel>(ex);
            }
        }

		public async Task LogDeviceInfo(string username,
                                                   string appVersion,
                                                   string operatingSystem,
                                                   string deviceModel,
                                                   string firebaseToken = null,
                                                   string apnsToken = null)
        {
            // The interpolated string has no holes, so the path is just user/deviceinfo.
            RestRequest request = new RestRequest($"user/deviceinfo", Method.POST);

            // The optional token fields default to null when the caller omits them, and the
            // property names here are the JSON keys the server receives.
            request.AddJsonBody(new
            {
                username = username,
                appVersion = appVersion,
                operatingSystem = operatingSystem,
                deviceModel = deviceModel,
                firebaseToken = firebaseToken,
                apnsToken = apnsToken
            });

            await _client.SetRequestUrlHeaders(request, "1.0");
            
            try
            {
                // The AirshipOKModel result is discarded and any exception is only logged, so the
                // caller's await completes normally even when the post fails.
                await _client.ExecuteResilienceAsync<AirshipOKModel>(ResilienceStrategy.Default);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
            }      
        }

		public async Task<bool> RegisterUser(string channelId, 
                                                  string username,
                                                  string devicetype)
        {
			RestRequest request = new RestRequest ($"user/register", Method.POST);
			request.AddJsonBody(new
			{
				channelId = channelId,
				deviceType = devicetype,
				username = username
			});

            await _client.SetRequestUrlHeaders(request, "1.0");
           
            try
			{
				var response = await _client.ExecuteResilienceAsync<AirshipOKModel>(ResilienceStrategy.Default);
				// Only the Ok flag is returned. If the execute call yields null, reading Ok throws
				// inside this try, and that exception is logged and rethrown like any other
				// failure.
				return response.Ok;
			}
			catch (Exception ex)
			{
				AppCenterLogging.TrackError(ex);
				return await Task.FromException<bool>(ex);
			}   
        }
    }
}
