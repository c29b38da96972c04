// Stand-in for the university's API and Microsoft Graph /me (not reachable here): builds and starts the server. See README.md.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenraLix.Stubs.Api
{
    /// <summary>Builds the API stand-in, from the command line (Program) or in-process (tests).</summary>
    public static class ApiServer
    {
        /// <summary>
        /// Builds the app with the given command-line arguments (e.g. --urls) over <paramref name="state"/>
        /// (a fresh load of data.json when null).
        /// </summary>
        public static WebApplication Build(string[] args, ApiState state = null, bool quiet = false, bool logRequests = false)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? Array.Empty<string>(),
                ContentRootPath = AppContext.BaseDirectory
            });
            if (quiet)
            {
                builder.Logging.ClearProviders();
            }
            else
            {
                builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            }

            var app = builder.Build();
            if (logRequests)
            {
                app.Use(async (HttpContext context, Func<Task> next) =>
                {
                    await next();
                    Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
                });
            }

            Routes.Map(app, state ?? ApiState.Load());
            return app;
        }

        /// <summary>
        /// Starts the API in-process on <paramref name="url"/> (port 0 picks a free port) with a fresh copy of the
        /// data, and returns its base address, state and a way to stop it.
        /// </summary>
        public static async Task<RunningApi> StartAsync(string url = "http://127.0.0.1:0", string dataPath = null)
        {
            var state = ApiState.Load(dataPath);
            var app = Build(new[] { "--urls", url, "--hostBuilder:reloadConfigOnChange=false" }, state, quiet: true);
            await app.StartAsync();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new RunningApi(app, state, address.TrimEnd('/'));
        }
    }

    /// <summary>A running API stand-in.</summary>
    public sealed class RunningApi : IAsyncDisposable, IDisposable
    {
        private bool _stopped;

        internal RunningApi(WebApplication app, ApiState state, string baseAddress)
        {
            App = app;
            State = state;
            BaseAddress = baseAddress;
        }

        /// <summary>e.g. "http://127.0.0.1:54321".</summary>
        public string BaseAddress { get; }

        /// <summary>The university API's prefix: BaseAddress + "/smav4".</summary>
        public string ApiPrefix => BaseAddress + "/smav4";

        /// <summary>The Graph /me URL: BaseAddress + "/v1.0/me".</summary>
        public string GraphMeUrl => BaseAddress + "/v1.0/me";

        /// <summary>The loaded data and what callers stored (bookings, need-to ticks, biometric state...).</summary>
        public ApiState State { get; }

        public WebApplication App { get; }

        public async Task StopAsync()
        {
            if (_stopped)
            {
                return;
            }

            _stopped = true;
            await App.StopAsync();
            await App.DisposeAsync();
        }

        public ValueTask DisposeAsync() => new ValueTask(StopAsync());

        public void Dispose() => StopAsync().GetAwaiter().GetResult();
    }
}
