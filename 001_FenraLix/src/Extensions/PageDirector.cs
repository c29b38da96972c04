/*
 * Static navigation helpers that act on behalf of a FreshMvvm page model. DirectToPage opens an
 * entry either as an external browser link or as a pushed page, choosing the page model type from
 * a fixed set of names. Logout optionally asks for confirmation and then clears the shared
 * session: App.GlobalInitData, AppData, the local database, secure storage keys and accounts. When
 * the logout is not caused by biometrics it also drops the stored credential and biometrics flags
 * and reports biometrics as "off" to the server. Finally it swaps the root navigation to a logout
 * page whose message depends on which path was taken.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using FenraLix.Core;
using FenraLix.Core.Util;
using FenraLix.Enums;
using FenraLix.Features;
using FenraLix.Features.Biometrics;
using FenraLix.Features.InitData;
using FenraLix.Model.Repository.Interface;
using FenraLix.Models;
using FenraLix.NavigationContainers;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using FreshIOC=FreshMvvm.FreshIOC;

namespace FenraLix.Extensions
{
    public static class PageDirector
    {
        /// <summary>
        /// Being async void, this cannot be awaited, so callers continue as soon as the first await
        /// yields, and any later exception is not returned to them.
        /// </summary>
        public static async void DirectToPage(AppPageModel appPage, FreshMvvm.FreshBasePageModel currentPage, IInitData pageInitData = null)
        {
            // The browser path applies only when PushPageModel is null or empty and DirectUrl is
            // not. For example, PushPageModel "" with a non-empty DirectUrl opens the browser,
            // while a set PushPageModel wins even when a URL is also present.
            if (string.IsNullOrEmpty(appPage.PushPageModel) && !string.IsNullOrEmpty(appPage.DirectUrl))
            {
                // RelativeOrAbsolute accepts both kinds of URI strings; if parsing fails the
                // method still returns, so nothing opens and nothing is pushed.
                if (System.Uri.TryCreate(appPage.DirectUrl, UriKind.RelativeOrAbsolute, out Uri loResult))
                {
                    await BrowserActions.TryOpenBrowser(loResult, BrowserLaunchMode.External);
                }

                return;
            }

            // Matching is exact and case-sensitive. A name outside these cases, or a null name
            // with no URL, matches nothing, and the method ends without navigating.
            switch (appPage.PushPageModel)
            {
                case "AboutPageModel":
                    await currentPage.CoreMethods.PushPageModel<AboutPageModel>();
                    break;
                case "AnnouncementsPageModel":
                    await currentPage.CoreMethods.PushPageModel<AnnouncementsPageModel>();
                    break;
                case "BarcodePageModel":
                    await currentPage.CoreMethods.PushPageModel<BarcodePageModel>();
                    break;
                case "CalendarPageModel":
                    await currentPage.CoreMethods.PushPageModel<CalendarPageModel>();
                    break;
                case "CoursesPageModel":
                    await currentPage.CoreMethods.PushPageModel<CoursesPageModel>();
                    break;
                case "CustomizationPageModel":
                    await currentPage.CoreMethods.PushPageModel<CustomizationPageModel>();
                    break;
                case "EmulatePageModel":
                    await currentPage.CoreMethods.PushPageModel<EmulatePageModel>();
                    break;
                case "HomeCampusPageModel":
                    await currentPage.CoreMethods.PushPageModel<HomeCampusPageModel>();
                    break;
                case "ItHelpDeskPageModel":
                    await currentPage.CoreMethods.PushPageModel<ItHelpDeskPageModel>();
                    break;
                case "LibraryPageModel":
                    await currentPage.CoreMethods.PushPageModel<LibraryPageModel>();
                    break;
                case "MapsPageModel":
                    await currentPage.CoreMethods.PushPageModel<MapsPageModel>();
                    break;
                case "MapSelectionPageModel":
                    await currentPage.CoreMethods.PushPageModel<Features.Maps.MapSelectionPageModel>();
                    break;
                case "PcFinderPageModel":
                    await currentPage.CoreMethods.PushPageModel<PcFinderPageModel>();
                    break;
                case "PrintPageModel":
                    await currentPage.CoreMethods.PushPageModel<PrintPageModel>();
                    break;
                case "SecurityPageModel":
                    // The key "SecurityPageModel" maps to CampusSecurityPageModel, so the names
                    // here are lookup keys and not always the type names.
                    await currentPage.CoreMethods.PushPageModel<CampusSecurityPageModel>();
                    break;
                case "SettingsPageModel":
                    // Only the Settings page receives pageInitData; every other case ignores it.
                    await currentPage.CoreMethods.PushPageModel<SettingsPageModel>(pageInitData);
                    break;
                case "ServiceStatusPageModel":
                    await currentPage.CoreMethods.PushPageModel<ServiceStatusPageModel>();
                    break;
                case "StaffDirectoryPageModel":
                    await currentPage.CoreMethods.PushPageModel<StaffDirectoryPageModel>();
                    break;
                case "SuggestionBoxPageModel":
                    await currentPage.CoreMethods.PushPageModel<SuggestionBoxPageModel>();
                    break;
                case "TimetablePageModel":
                    await currentPage.CoreMethods.PushPageModel<TimetablePageModel>();
                    break;
                case "UsefulAppsLinksPageModel":
                    await currentPage.CoreMethods.PushPageModel<UsefulAppsLinksPageModel>();
                    break;
                case "BiometricsPageModel":
                    await currentPage.CoreMethods.PushPageModel<BiometricsPageModel>();
                    break;
            }
        }
        
        /// <summary>
        /// alert controls whether a confirmation dialog is shown first. isFromBiometrics selects
        /// the biometric-failure path, which keeps the credential and biometrics flags and skips
        /// the server call.
        /// </summary>
        public static async Task Logout(FreshMvvm.FreshBasePageModel currentPage, ILocalDbStorage localDbStorage, bool alert=true, bool isFromBiometrics=false)
        {
            // These defaults describe the biometric-failure case; the non-biometric branch below
            // replaces both.
            string labelMessage = "Your Biometrics did not work properly.\nPlease login again.";
            bool isBioMetricsFailure = true;

            if (alert)
            {
                bool leave = await UserDialogs.Instance.ConfirmAsync("Are you sure you want to log off?", "BralaLio");
                // Declining returns before any state is touched, so the session stays fully
                // intact.
                if (!leave)
                    return;
            }

            // Read before "graph_account_name" is removed below, because SubmitBiometricState
            // needs it afterwards.
            var graphUserName = await SecureStorage.GetAsync("graph_account_name");
            
            App.GlobalInitData.SMA_API_Authresult = null;
            App.GlobalInitData.Graph_API_Authresult = null;
            App.GlobalInitData.EmulateStudentId = null;
            App.GlobalInitData.EmulateStaffUsername = null;
            App.GlobalInitData.LoggedInUser = null;
            // Reset to an Indeterminate result rather than null, so later code reading
            // FingerPrintStatus still gets an object.
            App.GlobalInitData.FingerprintAuthenticationResult =  new CustomFingerprintAuthenticationResult{ FingerPrintStatus = CustomFingerprintStatus.Indeterminate};
            AppData.LoggedInUsername = null;
            AppData.EmulatedUsername = null;

            await localDbStorage.RemoveDatabase();
            SecureStorage.Remove("graph_account_name");
            SecureStorage.Remove("isEmulate");
            SecureStorage.Remove("OnCampusStatus");
            SecureStorage.Remove("graph_display_name");
            SecureStorage.Remove("graph_given_name");
            SecureStorage.Remove("graph_surname");
            SecureStorage.Remove("graph_mail");
            SecureStorage.Remove("user_id");
            SecureStorage.Remove("emulatestudentid");
            SecureStorage.Remove("emulatestudentname");
            SecureStorage.Remove(StorageKeys.LocalNotificationsReset);
            SecureStorage.Remove(StorageKeys.LocalNotificationsInterval);
            
            // Only a user-initiated logout forgets "persistcredentials" and "enablebiometrics" and
            // tells the server biometrics are off.
            if (!isFromBiometrics)
            {
                labelMessage = "You have logged out.";
                SecureStorage.Remove("persistcredentials");
                SecureStorage.Remove("enablebiometrics");
                isBioMetricsFailure = false;
                
                var bioRepo = FreshIOC.Container.Resolve<IBiometricsRepository>() as IBiometricsRepository;

                try
                {
                    // Any exception from this call is logged through AppCenterLogging and caught,
                    // so a failed server call never stops the logout.
                    object response = await bioRepo?.SubmitBiometricState("off", graphUserName);
                }
                catch (Exception e)
                {
                    AppCenterLogging.TrackError(e);
                }
            }

            // The accounts go last: the "off" call above is sent with the signed-in user's token.
            await AppData.RemoveAllAccountsAsync();

            // Both the page model and the container are built here. FreshNavigationContainer
            // registers itself under LogoutNavigationStack when constructed, and
            // SwitchOutRootNavigation below finds it by that name.
            var logoutPage = FreshPageModelResolver.ResolvePageModel<LogoutPageModel>(new LogoutPageInitData {LabelMessage = labelMessage, IsBioMetricsFailure = isBioMetricsFailure});
            var logoutNavigationPage = new FreshNavigationContainer(logoutPage, NavigationStacks.LogoutNavigationStack) { BarBackgroundColor = Color.FromHex("#0052A0"), BarTextColor = Color.White };


            // If currentPage is null, all the state above is still cleared, but no switch to the
            // logout page happens.
            currentPage?.CoreMethods.SwitchOutRootNavigation(NavigationStacks.LogoutNavigationStack);
        }
    }
}
