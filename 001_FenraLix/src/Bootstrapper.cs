/*
 * Builds the app's page containers and runs the checks around sign-in. CreatePage gives the first
 * page: a login page in a blue-barred navigation container, handed the notification the app was
 * launched from. After sign-in, PromptForOnCampusStatus stores the student's on-campus choice in
 * secure storage and on App.GlobalInitData.LoggedInUser. CreateMainTabbedPage reads that flag to
 * pick one tab, so the prompt must run first for the choice to take effect. CheckIsValidAppVersion
 * asks the version repository whether this build may run and reports a refusal through
 * MessagingCenter, not through a return value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using FenraLix.Core.Util;
using FenraLix.Features;
using FenraLix.Features.InitData;
using FenraLix.Model.Repository.Interface;
using FenraLix.NavigationContainers;
using FenraLix.NavigationServices;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using FenraLix.Extensions;
using FenraLix.Models;
using FenraLix.SharedServices;
using Acr.UserDialogs;
using Xamarin.Essentials;
using FenraLix.Enums;

namespace FenraLix
{
    public class Bootstrapper
    {
        #region Public Methods
        public static Page CreatePage(
            MessageCenterTypes messageCenterTypes = null)
        {
            // The login page model gets the launch notification and is told to run the biometric
            // check; its container is named with the login stack's name.
            Page loginPage = FreshPageModelResolver.ResolvePageModel<LoginPageModel>(new LoginPageInitData { MessageCenterTypes = messageCenterTypes, ValidateBiometrics = true });
            FreshNavigationContainer loginNavigationPage = new FreshNavigationContainer(loginPage, FenraLix.NavigationContainers.NavigationStacks.LoginNavigationStack);
            loginNavigationPage.BarBackgroundColor = Color.FromHex("#0052A0");
            loginNavigationPage.BarTextColor = Color.White;

            Page versionCheckPage = FreshPageModelResolver.ResolvePageModel<VersionCheckPageModel>();
            FreshNavigationContainer versionCheckNavigationPage = new FreshNavigationContainer(versionCheckPage, FenraLix.NavigationContainers.NavigationStacks.VersionChkNavigationStack);

            return loginNavigationPage;
        }

        /// <summary>
        /// Check if current build is valid.
        /// </summary>
        /// <returns></returns>
        public async static Task CheckIsValidAppVersion()
        {
            // Any failure, from the connectivity read to the repository call, is sent to App
            // Center Crashes and swallowed, so the caller never sees an exception.
            try
            {

                NetworkAccess current = Connectivity.NetworkAccess;

                // Without internet access the check is skipped and nothing is sent, so an offline
                // start is always allowed.
                if (current == NetworkAccess.Internet)
                {


                    DevicePlatform deviceOS = DeviceInfo.Platform;

                    IAppVersionRepository repo = FreshIOC.Container.Resolve<IAppVersionRepository>();
                    // The platform name, such as "Android" or "iOS", and the app's version string
                    // go to the repository; a null model also lets the build run.
                    FenraLix.Model.Models.VersionModel model = await repo.GetVersionInfo(deviceOS.ToString(), AppInfo.VersionString);




                    if (model != null)
                    {
                        // Only "Y" allows the build. Any other flag, including null, publishes an
                        // "AppVersionCheck" message with body "N" for whichever subscriber handles
                        // the refusal.
                        if (model.AllowedFlag != "Y")
                        {
                            MessageCenterTypes messenge = new MessageCenterTypes
                            {
                                Typename = "AppVersionCheck",
                                MessageBody = "N"
                            };

                            MessagingCenter.Send(messenge, "AppVersionCheck");

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async static Task PromptForOnCampusStatus(string studentCohortFlag)
        {


            // When the emulate flag is "Y" the stored choice is removed first, so the question
            // below is asked again.
            string emuValue = await SecureStorage.GetAsync("isEmulate");
           
            if (emuValue == "Y")
            {
                SecureStorage.Remove("OnCampusStatus");
            }
            string storedValue = await SecureStorage.GetAsync("OnCampusStatus");
            // There are three cases. A U cohort student with no stored choice is asked; a U
            // student with a stored choice reuses it; any other cohort gets "yes" without being
            // asked.
            var strSelection = "yes";
            if (studentCohortFlag == StudentEnrolmentType.U.ToString() && string.IsNullOrEmpty(storedValue))
            {
                var result = await UserDialogs.Instance.ConfirmAsync(
                    "This app has been designed to be tailored to " +
                    "the needs of students both on and off campus. \n\n" +
                    "Please choose whether you intend to physically " +
                    "visit a BralaLio campus. \n\n" +
                    "I will be physically visiting a BralaLio campus.", "Welcome to the BralaLio Student App", "Yes", "No");

                strSelection = result ? "yes" : "no";
            }
            else if (studentCohortFlag == StudentEnrolmentType.U.ToString())
            {
                strSelection = storedValue;
            }

            // The choice is stored even when no question was asked. Example: a U student who
            // answers No stores "no", so OnCampusStatus becomes false and CreateMainTabbedPage
            // then shows Library instead of Bookings.
            await SecureStorage.SetAsync("OnCampusStatus", strSelection);

            if (App.GlobalInitData.LoggedInUser != null)
            {
                App.GlobalInitData.LoggedInUser.OnCampusStatus = strSelection.Equals("yes");
            }

        }

        public async static Task CreateMainTabbedPage(string studentCohortFlag, object data = null)
        {

            FreshTabbedNavigationContainer mainTabbedNavigationPage =
                           new FreshTabbedNavigationContainer(FenraLix.NavigationContainers.NavigationStacks.HomeNavigationStack);
            mainTabbedNavigationPage.BarBackgroundColor = Color.White;
            mainTabbedNavigationPage.BarTextColor = (Xamarin.Forms.Color)ColorConverters.FromHex("#0052A0");
            mainTabbedNavigationPage.SelectedTabColor = (Xamarin.Forms.Color)ColorConverters.FromHex("#0052A0");
            mainTabbedNavigationPage.UnselectedTabColor = (Xamarin.Forms.Color)ColorConverters.FromHex("#75A6D5");
            // On Android the tabs sit at the bottom and swiping between them is turned off, so the
            // tab changes only on a tap.
            mainTabbedNavigationPage.On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            mainTabbedNavigationPage.On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);
            mainTabbedNavigationPage.On<Xamarin.Forms.PlatformConfiguration.Android>().DisableSwipePaging();
            // U cohort students get Home, Assessments, Need To, a fourth tab chosen by on-campus
            // status, and More. Everyone else gets Home, Calendar, Assessments, Bookings and More.
            // Only Home and More receive data.
            if (studentCohortFlag == StudentEnrolmentType.U.ToString())
            {

                mainTabbedNavigationPage.AddTab<HomePageModel>("Home", "home_blue.png", data);
                mainTabbedNavigationPage.AddTab<AssessmentsPageModel>("Assessments", "assessment_blue.png", null);
                mainTabbedNavigationPage.AddTab<NeedToCoursesPageModel>("Need To", "needto_blue.png", null);
                // A null GlobalInitData or LoggedInUser counts as off campus and gives the Library
                // tab.
                if(App.GlobalInitData != null
                    && App.GlobalInitData.LoggedInUser != null
                    && App.GlobalInitData.LoggedInUser.OnCampusStatus)
                {
                    mainTabbedNavigationPage.AddTab<BookingsPageModel>("Bookings", "userclock_blue.png", null);
                } else
                {
                    mainTabbedNavigationPage.AddTab<LibraryPageModel>("Library", "book_blue.png", null);
                }
               
                mainTabbedNavigationPage.AddTab<MorePageModel>("More", "menu_blue.png", data);

            }
            else
            {
                mainTabbedNavigationPage.AddTab<HomePageModel>("Home", "home_blue.png", data);
                mainTabbedNavigationPage.AddTab<CalendarPageModel>("Calendar", "calendar_blue.png", null);
                mainTabbedNavigationPage.AddTab<AssessmentsPageModel>("Assessments", "assessment_blue.png", null);
                mainTabbedNavigationPage.AddTab<BookingsPageModel>("Bookings", "userclock_blue.png", null);
                mainTabbedNavigationPage.AddTab<MorePageModel>("More", "menu_blue.png", data);

            }

            return;
        }

        #endregion Public Methods
    }
}
