// Stand-in for the Android host (MainActivity): what it does before and around LoadApplication(new App()),
// here in a console process. See README.md.
using System;
using FenraLix.Core;
using FenraLix.SharedServices;
using FenraLix.Stubs.FormsPlatform;
using Xamarin.Forms;

namespace FenraLix.Stubs.Host
{
    /// <summary>
    /// Settings that point the app at this machine: the API and Graph stand-in at <c>apiBase</c>.
    /// </summary>
    public class HostSettings : LiveSettings
    {
        private readonly string _apiBase;

        public HostSettings(string apiBase)
        {
            _apiBase = apiBase.TrimEnd('/');
        }

        public override string ApiEndpointPrefix => _apiBase + "/smav4";

        public override string GraphApiEndpoint => _apiBase + "/v1.0/me";
    }

    /// <summary>
    /// The store page the Android head opens for the version check: printed.
    /// </summary>
    public class ConsoleAppStorePage : IAppStorePage
    {
        public void OpenStorePage()
        {
            Console.WriteLine("[store] the app's page in the store");
        }
    }

    public static class HostStart
    {
        /// <summary>
        /// Forms.Init, the settings, the platform's services, then the app: created, shown and started.
        /// Runs on the main thread (MainLoop), as the Android host does.
        /// </summary>
        public static App Start(string apiBase)
        {
            ConsolePlatform.Init();
            Config.Settings = new HostSettings(apiBase);
            DependencyService.Register<IAppStorePage, ConsoleAppStorePage>();

            var app = new App();
            Application.Current = app;
            ConsolePlatform.Show(app);
            app.SendStart();
            return app;
        }
    }
}
