using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using FreshMvvm;
using Newtonsoft.Json;
using FenraLix.Features;
using FenraLix.Managers;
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
            await FenraLix.Extensions.PageDirector.Logout(null, localDbStorage, isForcedLogout: false, clearNavStacks: true);

            Page logoutPage = FreshPageModelResolver.ResolvePageModel<FenraLix.Features.LogoutPageModel>(new FenraLix.Features.InitData.LogoutPageInitData() { LabelMessage = "Your Biometrics did not work properly.\nPlease login again.", IsBioMetricsFailure = true });
            FreshNavigationContainer logoutNavigationPage = new FreshNavigationContainer(logoutPage, FenraLix.NavigationContainers.NavigationStacks.LogoutNavigationStack);
            logoutNavigationPage.BarBackgroundColor = Color.FromHex("#0052A0");
            logoutNavigationPage.BarTextColor = Color.White;

            // The bare logout page becomes MainPage, not the container built above, so this page
            // shows no navigation bar.
            this.MainPage = logoutPage;

        }
        #endregion Public Methods
    }

#pragma warning restore RCS1213 // Remove unused member declaration.
}
