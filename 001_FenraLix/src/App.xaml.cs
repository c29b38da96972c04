using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using FreshMvvm;
using Newtonsoft.Json;
using FenraLix.Features;
using FenraLix.Configuration;
using FenraLix.Core;
using FenraLix.NavigationContainers;
using FenraLix.NavigationServices;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraLix.Features.InitData;
using System.Resources;
using Xamarin.Essentials;

namespace FenraLix
{
    public partial class App : Application
    {
        /// <summary>
        /// The signed-in user and the session's state, shared by the page models.
        /// </summary>
        public static GlobalInitData GlobalInitData { get; set; } = new GlobalInitData();

        /// <summary>
        /// The parent window for the sign-in page; the platform head sets it.
        /// </summary>
        public static object UIParent { get; set; }

        /// <summary>
        /// The screen's width; the platform head sets it.
        /// </summary>
        public static int ScreenWidth { get; set; } = 360;

        /// <summary>
        /// launchMessage is the notification the app was started from, if any.
        /// </summary>
        public App(MessageCenterTypes launchMessage = null)
        {
            InitializeComponent();

            IoCConfiguration.Register();
            ModelMapping.SetUp();
            AppData.InitAuthClient();

            MainPage = Bootstrapper.CreatePage(launchMessage);
        }

#pragma warning disable RCS1213 // Remove unused member declaration.

        #region Public Methods

        /// <summary>
        /// Signs the user out with stacks cleared, then shows a logout page flagged as a biometrics
        /// failure so the user is sent back to a username login.
        /// </summary>
        public async Task TryPageResue(ILocalDbStorage localDbStorage)
        {
            // Logout must finish before MainPage is replaced, otherwise it could act on the new
            // page's navigation stacks.
            await FenraLix.Extensions.PageDirector.Logout(null, localDbStorage, alert: false, isFromBiometrics: true);

            Page logoutPage = FreshPageModelResolver.ResolvePageModel<FenraLix.Features.LogoutPageModel>(new FenraLix.Features.InitData.LogoutPageInitData() { LabelMessage = "Your Biometrics did not work properly.\nPlease login again.", IsBioMetricsFailure = true });
            FreshNavigationContainer logoutNavigationPage = new FreshNavigationContainer(logoutPage, FenraLix.NavigationContainers.NavigationStacks.LogoutNavigationStack);
            logoutNavigationPage.BarBackgroundColor = Color.FromHex("#0052A0");
            logoutNavigationPage.BarTextColor = Color.White;

            // The navigation container built above becomes MainPage, so this page
            // shows a navigation bar.
            this.MainPage = logoutNavigationPage;

        }
        #endregion Public Methods
    }

#pragma warning restore RCS1213 // Remove unused member declaration.
}
