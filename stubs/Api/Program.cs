// Stand-in for the university's API and Microsoft Graph /me (not reachable here): command-line start. See README.md.
using System;
using System.Linq;

namespace FenraLix.Stubs.Api
{
    public static class Program
    {
        /// <summary>dotnet run --project stubs/Api -- --urls http://127.0.0.1:5080</summary>
        public static void Main(string[] args)
        {
            if (!args.Any(a => a.StartsWith("--urls", StringComparison.OrdinalIgnoreCase))
                && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ASPNETCORE_URLS")))
            {
                args = args.Concat(new[] { "--urls", "http://127.0.0.1:5080" }).ToArray();
            }

            var app = ApiServer.Build(args, logRequests: true);
            app.Run();
        }
    }
}
