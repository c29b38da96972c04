/*
 * Sends REST calls to one base URL through RestSharp and turns failed responses into
 * AppHttpException. A caller first hands a request to SetRequestUrlHeaders, which stores it in
 * _request and adds the JSON, version, bearer-token and emulate headers. An execute method then
 * sends that stored request. ExecuteResilienceAsync runs the send inside a policy of the injected
 * IConnectionStrategy, and HandleErrorForResiliencePolicy throws from within that delegate, so the
 * policy receives each failed attempt.
 */
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FenraLix.Core.Exceptions;
using FenraLix.Core.JsonSerializers;
using Xamarin.Essentials;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace FenraLix.Core.Factory
{
    public class FenraLixRestClient : IApiClient
    {
        private readonly RestClient _restClient;
        /// <summary>
        /// The request shared by SetRequestUrlHeaders and every execute method. Until it is set,
        /// each execute method returns default(T) without sending anything.
        /// </summary>
        private RestRequest _request;
        /// <summary>
        /// Supplies the resilience policies, and on a 503 response it also supplies the
        /// AppException that gets rethrown.
        /// </summary>
        private readonly IConnectionStrategy _connectionStrategy;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="connectionStrategy"></param>
        public FenraLixRestClient(string baseUrl, IConnectionStrategy connectionStrategy)
        {
            _restClient = new RestClient(baseUrl);

            // JSON response bodies are deserialized by this Newtonsoft handler, so response.Data
            // for every execute method depends on it.
            _restClient.AddHandler("application/json", new NewtonsoftJsonDeserializer());
            _connectionStrategy = connectionStrategy;
        }

        /// <summary>
        /// Set the request URL header parameters
        /// </summary>
        /// <param name="req"></param>
        public async Task SetRequestUrlHeaders(RestRequest req, string apiversion = "1.0")
        {
            // This replaces the request for every later execute call on this instance.
            _request = req;
            _request.AddHeader("Content-Type", "application/json");
            _request.AddHeader("api-version", apiversion);

            // get token and set:
            var tokenResult = await AppData.AcquireTokenSilentAsync(Config.Settings.SMA_API_Scopes);

            // A null token result or an empty access token adds no Authorization header, and the
            // request is then sent without one.
            if (!string.IsNullOrEmpty(tokenResult?.AccessToken))
            {
                _request.AddHeader("Authorization", $"Bearer {tokenResult.AccessToken}");
            }

            //set the emulate
            if (await SecureStorage.GetAsync("isEmulate") == "Y")
            {
                // This header is added only when the stored value is exactly "Y". Any other value,
                // or no stored value, leaves it off.
                _request.AddHeader("Emulate", "yes");
            }

        }

        #region Execute Methods

        /// <summary>
        /// Req
        /// </summary>
        public async Task<T> ExecuteAsync<T>() where T : new()
        {
            if (_request != null)
            {

                var response = await _restClient.ExecuteTaskAsync<T>(_request);

                // An Error header takes priority over the status code, so even a 200 response with
                // this header throws.
                if (response.Headers.Any(x => x.Name == "Error"))
                {
                    var errorMsg = response.Headers.Where(x => x.Name == "Error")?.FirstOrDefault()?.Value;
                    // The header text goes only into Message. ExceptionMessage is copied from the
                    // bare inner Exception, so it holds that exception's default text.
                    throw new AppHttpException($"Error: {errorMsg}", new Exception()) { StatusCode = response.StatusCode, HttpHeaderList = response.Headers };
                }

                // Any status other than 200, including 204, throws here. The
                // HandleErrorForResiliencePolicy method, by contrast, lets 204 through.
                if (response.StatusCode != HttpStatusCode.OK)
                    throw new AppHttpException(
                        $"Error in processing url: /{_request.Resource}", new Exception(response.ErrorMessage)) { StatusCode = response.StatusCode, HttpHeaderList = response.Headers };

                return response.Data;
            }

            return default;
        }

        /// <summary>
        /// Req
        /// </summary>
        public async Task<T> ExecuteResilienceAsync<T>(ResilienceStrategy resilienceStrategy) where T : new()
        {
            if (_request != null)
            {

                // The lambdas assign this variable, so after the policy finishes it holds the
                // response from the last attempt.
                IRestResponse<T> finalResult = null;

                //#Catastrophic failure ,timeouts, user offline/connectivity issues.

                switch (resilienceStrategy)
                {
                    case ResilienceStrategy.CircuitBreaker:

                        await _connectionStrategy.ExecuteWithCircuitBreaker(async () =>
                        {
                            //get result:
                            finalResult = await _restClient.ExecuteTaskAsync<T>(_request);

                            // Throwing inside the delegate is what reports a failed attempt to the
                            // policy. A response that passes this check ends the action normally.
                            HandleErrorForResiliencePolicy(finalResult, _connectionStrategy);
                        });
                        break;

                    case ResilienceStrategy.WaitAndRetry:
                        await _connectionStrategy.ExecuteWithWaitRetryPolicy(async () =>
                        {
                            //get result:
                            finalResult = await _restClient.ExecuteTaskAsync<T>(_request);

                            HandleErrorForResiliencePolicy(finalResult, _connectionStrategy);
                        });
                        break;

                    case ResilienceStrategy.MultiplePolicies:
                        await _connectionStrategy.ExecuteWithPolicyWrap(async () =>
                        {
                            //get result:
                            finalResult = await _restClient.ExecuteTaskAsync<T>(_request);

                            HandleErrorForResiliencePolicy(finalResult, _connectionStrategy);
                        });
                        break;

                    default:
                        // The strategies not handled above are forwarded with their enum value, so
                        // the connection strategy picks the per-attempt time limit.
                        await _connectionStrategy.ExecuteWithRetryAndTimeout(resilienceStrategy, async () =>
                        {
                            finalResult = await _restClient.ExecuteTaskAsync<T>(_request);

                            HandleErrorForResiliencePolicy(finalResult, _connectionStrategy);
                        });
                        break;
                }

                // On a 204 response no exception is thrown, so this returns whatever the
                // deserializer produced for the empty body.
                return finalResult.Data;

            }

            return default;
        }


        /// <summary>
        /// Req
        /// </summary>
        public T ExecuteSync<T>() where T : new()
        {
            if (_request != null)
            {
                // The call is made synchronously, and no resilience policy is applied.
                var response = _restClient.Execute<T>(_request);

                // Only a transport or deserialization exception throws. A non-200 status without
                // ErrorException returns response.Data, and no headers are attached.
                if (response.ErrorException != null)
                    throw new AppHttpException(
                        $"Error in retrieving resource url: {_request.Resource}", response.ErrorException) { StatusCode = response.StatusCode };

                return response.Data;
            }

            return default;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the token unchanged unless emulation is switched on. When it is on, the token is
        /// rebuilt with the original header and its claims plus an isemulate claim set to "Y".
        /// </summary>
        private async Task<string> GenerateNewTokenString(string originalToken)
        {
            var isEmulate = await SecureStorage.GetAsync("isEmulate");

            //if we are not emulating, return as is
            if (isEmulate != "Y")
                return originalToken;

            var handler = new JwtSecurityTokenHandler();

            var tokenParsed = handler.ReadToken(originalToken) as JwtSecurityToken;

            var claims = tokenParsed.Claims.ToList();
            claims.Add(new Claim("isemulate", "Y"));

            var payload = new JwtPayload(claims);

            // Only the header and the payload are reused. WriteToken then produces the compact
            // serialized form of this new token.
            var newToken = new JwtSecurityToken(tokenParsed.Header, payload);

            //This header will be base64:
            var newTokenValue = handler.WriteToken(newToken);

            return newTokenValue;
        }

        /// <summary>
        /// Maps a response to the exception that callers see, in this order: Error header first,
        /// then status code. 200 and 204 return without throwing.
        /// </summary>
        private void HandleErrorForResiliencePolicy<T>(IRestResponse<T> finalResult, IConnectionStrategy conStrategy)
        {
            if (finalResult.Headers.Any(x => x.Name == "Error"))
            {
                // For example, an Error header of "Record+not+found" becomes "Record not found"
                // after the replace on the next line. That text ends up as the inner message, and
                // so as ExceptionMessage.
                var errorMsg = finalResult.Headers.Where(x => x.Name == "Error")?.FirstOrDefault()?.Value as string;

                //remove any '+' from the text that is returned from the API and replace with empty space instead:
                errorMsg = errorMsg.Replace("+", " ").Trim();

                throw new AppHttpException(StaticMessages.ApiErrorOccurred, new Exception(errorMsg)) { StatusCode = finalResult.StatusCode };
            }

            if (finalResult.StatusCode != HttpStatusCode.OK)
            {
                switch (finalResult.StatusCode)
                {
                    case HttpStatusCode.NoContent:
                        break;
                    case HttpStatusCode.Forbidden:
                        // A 403 is not retried, so a preset AppException on the strategy comes
                        // from an earlier call and is not reused.
                        throw new AppHttpException("You are not authorized to view this data.", new Exception(StaticMessages.ForbiddenError))
                        {
                            StatusCode = finalResult.StatusCode,
                            HttpHeaderList = finalResult.Headers
                        };
                    case HttpStatusCode.ServiceUnavailable:
                        // A preset strategy exception is reused. Its ExceptionMessage is
                        // overwritten, while its StatusCode and headers keep whatever they already
                        // held.
                        if (conStrategy.AppException != null)
                            conStrategy.AppException.ExceptionMessage = StaticMessages.ServiceUnavailable;

                        throw conStrategy.AppException ?? new AppHttpException("The server is currently unavailable. Please try again shortly.", new Exception(StaticMessages.ServiceUnavailable))
                        {
                            StatusCode = finalResult.StatusCode,
                            HttpHeaderList = finalResult.Headers
                        };
                    default:
                        // The resource path goes into Message, and ApiErrorOccurred becomes the
                        // ExceptionMessage.
                        throw new AppHttpException($"API error: URL: /{_request.Resource}", new Exception(StaticMessages.ApiErrorOccurred))
                        {
                            StatusCode = finalResult.StatusCode,
                            HttpHeaderList = finalResult.Headers
                        };
                }
            }
        }

        /// <summary>
        /// True when the JWT's exp claim is less than 4 minutes away or already past. An empty or
        /// null string returns false.
        /// </summary>
        private bool IsTokenGettingExpired(string tokenStr)
        {
            if (!string.IsNullOrEmpty(tokenStr))
            {
                var handler = new JwtSecurityTokenHandler();

                //parse jwt token and read expirary time:
                var tokenInString = handler.ReadJwtToken(tokenStr);

                // If exp does not parse, expTime stays 0, which is the Unix epoch, so the method
                // returns true.
                long.TryParse(tokenInString.Claims.Where(x => x.Type == "exp").FirstOrDefault().Value, out long expTime);

                //using timeoffset as we require total mins instead of just timespan.Minutes
                DateTimeOffset expiryDateTime = DateTimeOffset.FromUnixTimeSeconds(expTime);
                DateTimeOffset currentDateTime = DateTime.UtcNow;

                // For example, exp 3 minutes ahead gives 3 < 4, so true; 10 minutes ahead gives
                // false; an expired token gives a negative value, so true.
                return (expiryDateTime - currentDateTime).TotalMinutes < 4;
            }
            return false;
        }

        #endregion
    }
}
