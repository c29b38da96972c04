/*
 * Runs sign-in, sign-out, emulation and biometrics against a scripted console and a stub API. Each
 * session starts with the answers the console gives to the first prompts, and later answers are
 * queued with Console.Answer before the action that prompts. Assertions read the console output,
 * the stub API's recorded state, secure storage and the tab titles of the tabbed main page. The
 * private helpers wait for Home to finish loading before they open the More tab, so every test
 * that opens a More item depends on Home loading first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenraLix.Features;
using FenraLix.Features.Biometrics;
using FenraLix.NavigationContainers;
using FenraLix.Tests.Support;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace FenraLix.Tests
{
    public class SignInTests
    {
        [Fact]
        public async Task StartShowsSignInAndAnEmptyAnswerCancels()
        {
            // An empty answer to the user name prompt is expected to end sign-in. The login page
            // then reports it as cancelled.
            await using var session = await AppSession.Start("");

            var loginPage = await session.FrontPageOf<LoginPage>();
            var login = (LoginPageModel)loginPage.BindingContext;

            Assert.StartsWith("Sign-in was cancelled.", await AppSession.Eventually(() => login.ErrorMessage));
        }

        [Fact]
        public async Task SignInAsksToRememberAndTheOnCampusQuestionThenShowsTheStudentsTabs()
        {
            await using var session = await AppSession.SignedIn("smith01a", onCampus: true);

            // On-campus students get Bookings as the fourth tab; the off-campus session in the
            // next test gets Library there instead.
            Assert.Equal(new[] { "Home", "Assessments", "Need To", "Bookings", "More" }, Tabs(session));
            Assert.Contains("remember your password?", session.Console.Output);
            Assert.Contains("physically visiting a BralaLio campus", session.Console.Output);
            Assert.Equal("Alex Smith", App.GlobalInitData.LoggedInUser.DisplayName);
            // The stub API records a registration under the user name during sign-in.
            Assert.True(session.Api.State.Registrations.ContainsKey("smith01a"));
        }

        [Fact]
        public async Task RememberedSignInIsSilentOnTheNextStart()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            // Restart relaunches the app on the same device state. The user name prompt must still
            // appear only once across both starts.
            session.Restart();
            await session.FrontPageOf<HomePage>();

            Assert.Equal(1, Count(session.Console.Output, "Sign in: user name"));
            Assert.Equal("Alex Smith", App.GlobalInitData.LoggedInUser.DisplayName);
        }

        [Fact]
        public async Task TabsFollowTheCohortAndTheOnCampusAnswer()
        {
            // The first session is disposed at the end of its block before the second signs in, so
            // the two sessions never overlap.
            await using (var offCampus = await AppSession.SignedIn("smith01a", onCampus: false))
            {
                Assert.Equal(new[] { "Home", "Assessments", "Need To", "Library", "More" }, Tabs(offCampus));
            }

            await using var otherCohort = await AppSession.SignedIn("jones02b");
            Assert.Equal(new[] { "Home", "Calendar", "Assessments", "Bookings", "More" }, Tabs(otherCohort));
            // The other cohort is not asked the on-campus question at all.
            Assert.DoesNotContain("physically visiting", otherCohort.Console.Output);
        }

        [Fact]
        public async Task AnUnknownUserFailsAndTheButtonSignsInAgain()
        {
            await using var session = await AppSession.Start("nobody99");
            var login = await session.Front<LoginPageModel>();

            // Eventually keeps waiting while the lambda returns null, so an empty ErrorMessage is
            // mapped to null.
            Assert.Equal("Login failed. Please check username and password.", await AppSession.Eventually(() => login.ErrorMessage?.Length > 0 ? login.ErrorMessage : null));
            Assert.True(login.ShowLoginButton);

            // Answers for the retried sign-in: a known user name, then Yes twice. They must be
            // queued before the button command prompts.
            session.Console.Answer("smith01a", "Yes", "Yes");
            login.LoginBtnClickCmd.Execute(null);
            await session.FrontPageOf<HomePage>();
        }

        [Fact]
        public async Task TheOnCampusChoiceIsChangedOnTheSettingsPage()
        {
            await using var session = await AppSession.SignedIn("smith01a", onCampus: true);
            // The on-campus choice is stored as the text yes or no.
            Assert.Equal("yes", await SecureStorage.GetAsync("OnCampusStatus"));

            var settings = await OpenMoreItem<SettingsPageModel>(session, "ST");
            await AppSession.Eventually(() => settings.DisplayOnCampus);
            var onCampusSwitch = session.FrontPage.FindByName<Syncfusion.XForms.Buttons.SfSwitch>("onCampusSwitch");
            Assert.True(onCampusSwitch.IsToggled);

            // OK is queued first, for the confirmation that saving the toggled switch raises.
            session.Console.Answer("OK");
            // The view's switch is toggled rather than a page model property, so the binding from
            // the control to the save is covered.
            onCampusSwitch.IsToggled = false;

            await AppSession.Eventually(() => session.Console.Output.Contains("Selection Saved"));
            Assert.Equal("no", await SecureStorage.GetAsync("OnCampusStatus"));
            Assert.False(App.GlobalInitData.LoggedInUser.OnCampusStatus);
        }

        [Fact]
        public async Task AVersionTheApiDoesNotAllowSwitchesToTheVersionCheckPage()
        {
            // The app version is faked through an environment variable. The finally block clears
            // it, so later tests in the process see the normal version.
            Environment.SetEnvironmentVariable("FENRALIX_APP_VERSION", "0.9.0");
            try
            {
                await using var session = await AppSession.Start("smith01a", "Yes", "Yes");

                var versionCheck = await session.Front<VersionCheckPageModel>();
                versionCheck.OpenStoreCommand.Execute(null);
                Assert.Contains("[store]", session.Console.Output);
            }
            finally
            {
                Environment.SetEnvironmentVariable("FENRALIX_APP_VERSION", null);
            }
        }

        [Fact]
        public async Task LogOutClearsTheDeviceAndShowsTheLogoutPageWhichLeadsToSignIn()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            session.Console.Answer("Yes");
            var logout = await OpenMoreItem<LogoutPageModel>(session, "LO");

            Assert.Equal("You have logged out.", logout.LabelMessage);
            // Logout must switch biometrics off on the stub API and clear the stored credentials,
            // the account name, the local database values and the account file.
            Assert.Equal("off", session.Api.State.Biometrics["smith01a"]);
            Assert.Null(await SecureStorage.GetAsync("persistcredentials"));
            Assert.Null(await SecureStorage.GetAsync("graph_account_name"));
            Assert.Empty(FreshMvvm.FreshIOC.Container.Resolve<SharedServices.ILocalDbStorage>().GetAllValues());
            Assert.Empty(File.ReadAllLines(Path.Combine(Environment.GetEnvironmentVariable("FENRALIX_DEVICE_DIR"), "msal-accounts.txt")));

            // Signs in again as the other cohort. No answers its one follow-up question, and the
            // user name prompt count reaches 2.
            session.Console.Answer("jones02b", "No");
            logout.LoginExplicit.Execute(null);
            await session.FrontPageOf<HomePage>();
            Assert.Equal(2, Count(session.Console.Output, "Sign in: user name"));
        }

        [Fact]
        public async Task StaffEmulateAStudentAndSeeTheStudentsData()
        {
            await using var session = await AppSession.Start("staffsam", "Yes");
            var emulate = await session.Front<EmulatePageModel>();

            // No is queued before EmulateCommand runs, for the prompt that emulating raises.
            session.Console.Answer("No");
            emulate.StudentName = "smith01a";
            emulate.EmulateCommand.Execute(null);

            var home = await session.Front<HomePageModel>();
            // The tabs follow the emulated student, not the signed-in staff user.
            Assert.Equal(new[] { "Home", "Assessments", "Need To", "Library", "More" }, Tabs(session));
            Assert.Contains("Problem Solving and Programming", (await AppSession.Eventually(() => home.Courses)).Select(c => c.CourseName));
            var about = await OpenMoreItem<AboutPageModel>(session, "AB");
            var content = await AppSession.Eventually(() => about.AboutContent);
            Assert.Equal("Emulating: Sam Parker as smith01a", content.LoggedInAs);
            // About reports the endpoint from the current global settings.
            Assert.Equal(Core.Config.Settings.ApiEndpointPrefix, content.EndPoint);
        }

        [Fact]
        public async Task EmulateShowsTheCodesMessageForABadOrUnknownStudent()
        {
            await using var session = await AppSession.Start("staffsam", "Yes");
            var emulate = await session.Front<EmulatePageModel>();

            // The three cases are a malformed name, an unknown name and a student who cannot be
            // emulated. The emulate page must stay in front after all of them.
            Assert.True(await Emulate(emulate, "smith1", "Student Username smith1 is invalid"));
            Assert.True(await Emulate(emulate, "abcd1234", "Student Username is invalid"));
            Assert.True(await Emulate(emulate, "brown03c", "Student is not available to emulate."));
            Assert.Same(emulate, session.FrontPage.BindingContext);
        }

        [Fact]
        public async Task TheBiometricsSwitchStoresAndSendsTheSetting()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            // y answers the sensor check, so the page opens without ErrorText; the next test
            // answers n and gets the error.
            session.Console.Answer("y");
            var biometrics = await OpenMoreItem<BiometricsPageModel>(session, "BI");
            Assert.Null(biometrics.ErrorText);

            // The page has exactly one switch. Toggling it must send on to the stub API and store
            // Y locally.
            session.FrontPage.Descendants().OfType<Syncfusion.XForms.Buttons.SfSwitch>().Single().IsToggled = true;
            Assert.Equal("on", await AppSession.Eventually(() => session.Api.State.Biometrics.GetValueOrDefault("smith01a")));
            Assert.Equal("Y", await SecureStorage.GetAsync("enablebiometrics"));
        }

        [Fact]
        public async Task WhereTheSensorIsAbsentTheBiometricsPageShowsItsError()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            session.Console.Answer("n");
            var biometrics = await OpenMoreItem<BiometricsPageModel>(session, "BI");

            Assert.Equal("Biometrics is not availble on your platform", await AppSession.Eventually(() => biometrics.ErrorText));
            Assert.Contains(session.FrontPage.Descendants().OfType<Label>(), label => label.Text == biometrics.ErrorText);
        }

        [Fact]
        public async Task WithBiometricsOnTheNextStartAsksTheFingerprintThenSignsInSilently()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            // Biometrics is enabled in storage after the first sign-in, so it only takes effect on
            // the restart.
            await SecureStorage.SetAsync("enablebiometrics", "Y");

            // Both answers are used on restart. The fingerprint succeeds and sign-in finishes
            // without a second user name prompt.
            session.Restart("y", "y");

            await session.FrontPageOf<HomePage>();
            Assert.Equal(1, Count(session.Console.Output, "Sign in: user name"));
            Assert.Contains("Fingerprint: BralaLio App", session.Console.Output);
        }

        [Fact]
        public async Task AFingerprintThatFailsEndsOnTheLogoutPage()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            await SecureStorage.SetAsync("enablebiometrics", "Y");

            // The second answer is n, so the fingerprint fails, and OK dismisses the alert that
            // follows.
            session.Restart("y", "n", "OK");

            var logout = await session.Front<LogoutPageModel>();
            Assert.StartsWith("Your Biometrics did not work properly", logout.LabelMessage);
            Assert.Contains("Your bio-metrics did not work.", session.Console.Output);
            // After a failed fingerprint the logout page offers no button.
            Assert.False(logout.ShowButton);
        }

        [Fact]
        public async Task APageWhoseCallIsRefusedWith401RenewsTheTokenAndShowsItsData()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var more = await MoreMenu(session);

            // Tokens issued before now are refused by the stub API. The About call must therefore
            // renew the token and still show its data.
            session.Api.State.TokensValidAfter = DateTimeOffset.UtcNow;
            var about = await Tap<AboutPageModel>(session, more, "AB");

            Assert.Equal("Alex Smith (110000001)", (await AppSession.Eventually(() => about.AboutContent)).LoggedInAs);
            Assert.Contains("mobile/about", session.Console.Output);
        }

        /// <summary>
        /// Sets the name and runs the command, then returns true once ErrorMessage equals the
        /// expected text.
        /// </summary>
        private static Task<bool> Emulate(EmulatePageModel emulate, string studentName, string message)
        {
            emulate.StudentName = studentName;
            emulate.EmulateCommand.Execute(null);
            return AppSession.Eventually(() => emulate.ErrorMessage == message);
        }

        private static string[] Tabs(AppSession session) =>
            ((TabbedPage)session.App.MainPage).Children.Select(tab => tab.Title).ToArray();

        /// <summary>
        /// Split gives one more piece than there are occurrences. For example, two occurrences give
        /// three pieces and the method returns 2, and text without the part returns 0.
        /// </summary>
        private static int Count(string text, string part) => text.Split(part).Length - 1;

        /// <summary>
        /// Waits until Home has loaded, then shows the More tab once its menu has loaded.
        /// </summary>
        private static async Task<MorePageModel> MoreMenu(AppSession session)
        {
            var home = await session.Front<HomePageModel>();
            // Home must have courses and no longer be busy before the tab switch.
            await AppSession.Eventually(() => home.Courses?.Count > 0 && !home.IsBusy);
            var more = await session.SelectTab<MorePageModel>();
            // The More menu is ready once its tap command is set and it is not busy.
            await AppSession.Eventually(() => more.MenuItemTapCommand != null && !more.IsBusy);
            return more;
        }

        /// <summary>
        /// Taps the More menu's item with the given id, and returns the page model that comes to the front.
        /// </summary>
        private static async Task<TPageModel> Tap<TPageModel>(AppSession session, MorePageModel more, string id) where TPageModel : class
        {
            // First throws if no menu item has the given id.
            more.MenuItemTapCommand.Execute(more.MenuItems.First(i => i.Id == id));
            return await session.Front<TPageModel>();
        }

        private static async Task<TPageModel> OpenMoreItem<TPageModel>(AppSession session, string id) where TPageModel : class =>
            await Tap<TPageModel>(session, await MoreMenu(session), id);
    }
}
