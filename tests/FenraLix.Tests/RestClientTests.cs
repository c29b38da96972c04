/*
 * Points FenraLixRestClient at a LoopbackServer whose handler returns a chosen status, body and
 * headers. It then checks how the resilient and plain execute paths turn each response into a
 * result or an AppHttpException. The last test goes through UserRepository and ApiClientFactory,
 * with the settings redirected to the loopback URL, and inspects the captured request. xUnit
 * builds a new instance for each test, so the constructor resets the device and signs in before
 * every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FenraLix.Core;
using FenraLix.Core.Exceptions;
using FenraLix.Core.Factory;
using FenraLix.Model.Repository;
using FenraLix.Tests.Support;
using RestSharp;
using Xamarin.Essentials;
using Xunit;

namespace FenraLix.Tests
{
    public class RestClientTests
    {
        private class Item
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Overrides only the API prefix. Repository calls then reach the loopback server, while
        /// the other live settings stay in effect.
        /// </summary>
        private class LoopbackSettings : LiveSettings
        {
            private readonly string _url;

            public LoopbackSettings(string url) => _url = url;

            public override string ApiEndpointPrefix => _url;
        }

        public RestClientTests()
        {
            TestDevice.Reset();
            // Wait blocks on the sign-in because a constructor cannot await.
            TestDevice.SignIn("s1").Wait();
        }

        private static async Task<FenraLixRestClient> Prepare(LoopbackServer server)
        {
            var client = new FenraLixRestClient(server.Url, new ResilienceConnectionStrategy());
            // The client is prepared with a GET request for items. The execute calls in the tests
            // pass no request of their own.
            await client.SetRequestUrlHeaders(new RestRequest("items", Method.GET));
            return client;
        }

        [Fact]
        public async Task ErrorHeaderWinsOverOk()
        {
            // The status is 200 but an Error header is present. Both paths must throw, and the
            // resilient path turns the plus signs in the header into spaces in ExceptionMessage.
            using var server = new LoopbackServer(_ => (200, "{\"name\":\"x\"}", new[] { ("Error", "Room+already+booked") }));
            var client = await Prepare(server);

            var resilient = await Assert.ThrowsAsync<AppHttpException>(() => client.ExecuteResilienceAsync<Item>(ResilienceStrategy.Default));
            Assert.Equal("Room already booked", resilient.ExceptionMessage);
            await Assert.ThrowsAsync<AppHttpException>(() => client.ExecuteAsync<Item>());
        }

        [Fact]
        public async Task NoContentIsSuccessOnlyOnTheResilientPath()
        {
            using var server = new LoopbackServer(_ => (204, null, null));
            var client = await Prepare(server);

            // The same 204 response gives null on the resilient path but throws with NoContent on
            // the plain ExecuteAsync path.
            Assert.Null(await client.ExecuteResilienceAsync<Item>(ResilienceStrategy.Moderate));
            var ex = await Assert.ThrowsAsync<AppHttpException>(() => client.ExecuteAsync<Item>());
            Assert.Equal(HttpStatusCode.NoContent, ex.StatusCode);
        }

        [Fact]
        public async Task ServiceUnavailableIsRetriedUnderWaitAndRetry()
        {
            var calls = 0;
            // The first call gets 503 and every later call gets 200 with a body. A call count of 2
            // proves exactly one retry under WaitAndRetry.
            using var server = new LoopbackServer(_ => ++calls == 1 ? (503, null, null) : (200, "{\"name\":\"second\"}", null));
            var client = await Prepare(server);

            var item = await client.ExecuteResilienceAsync<Item>(ResilienceStrategy.WaitAndRetry);

            Assert.Equal("second", item.Name);
            Assert.Equal(2, calls);
        }

        [Fact]
        public async Task UnauthorizedCarriesTheResponseHeaders()
        {
            using var server = new LoopbackServer(_ => (401, null, new[] { ("WWW-Authenticate", "Bearer claims=\"abc\"") }));
            var client = await Prepare(server);

            // The Touch strategy still throws on 401. The exception exposes the response headers
            // in HttpHeaderList, including the WWW-Authenticate challenge.
            var ex = await Assert.ThrowsAsync<AppHttpException>(() => client.ExecuteResilienceAsync<Item>(ResilienceStrategy.Touch));

            Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
            Assert.Contains(ex.HttpHeaderList, x => x.Name == "WWW-Authenticate" && x.Value.ToString().Contains("claims"));
        }

        [Fact]
        public async Task RepositorySendsTheSignedInTokenAndTheEmulateHeader()
        {
            using var server = new LoopbackServer(_ => (200, "{\"username\":\"s1\",\"type\":\"STUDENT\",\"studentcohort\":\"U\"}", null));
            // Settings are replaced globally. The stored isEmulate flag of Y is expected to show
            // up as an Emulate header with the value yes.
            Config.Settings = new LoopbackSettings(server.Url.TrimEnd('/'));
            await SecureStorage.SetAsync("isEmulate", "Y");

            var user = await new UserRepository(new ApiClientFactory()).GetUserType("s1");

            Assert.Equal("U", user.StudentCohortFlag);
            var request = server.Requests.Single();
            Assert.Equal("/user/s1", request.Url.AbsolutePath);
            Assert.Equal("yes", request.Headers["Emulate"]);
            // The token follows the Bearer prefix. Its payload is the middle dot-separated part,
            // encoded as base64url.
            var token = request.Headers["Authorization"].Substring("Bearer ".Length);
            var payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Swapping the URL-safe characters back and padding with = up to a multiple of four
            // lets Convert.FromBase64String decode it. For example, a 10-character payload gets (4
            // - 10 % 4) % 4 = 2 padding characters, and a 12-character payload gets 0.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            Assert.Contains("\"upn\":\"s1\"", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        }
    }
}
