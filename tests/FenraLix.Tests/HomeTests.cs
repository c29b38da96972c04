/*
 * Tests that sign in to the app against the test API and drive Home's page model, checking the
 * texts on screen and the pages each tap opens. LoadedHome waits for Home's first load to finish.
 * BackToHome pops back to Home and waits for the reload Home runs on appearing. FirstCard finds a
 * carousel by the collection it shows and reads the texts on its first card. The tests share the
 * app's static state, which is why the assembly turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraLix.Features;
using FenraLix.Models;
using FenraLix.Tests.Support;
using static FenraLix.Tests.Support.Screen;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfCarousel.XForms;
using Xamarin.Forms;
using Xunit;

namespace FenraLix.Tests
{
    public class HomeTests
    {
        /// <summary>The texts shown on the first card of the carousel that shows these items.</summary>
        private static List<string> FirstCard(Page page, object items) =>
            Shown(((Layout<View>)All(page).OfType<SfCarousel>().Single(x => x.ItemsSource == items).Content).Children[0]);

        /// <summary>Home in front, with its load done.</summary>
        private static async Task<HomePageModel> LoadedHome(AppSession session)
        {
            var home = await session.Front<HomePageModel>();
            // The front page can be shown before its load starts, so IsBusy being false alone is
            // not enough. Button1 and Courses being set show that the load has finished.
            await AppSession.Eventually(() => home.Button1 != null && home.Courses != null && !home.IsBusy);
            return home;
        }

        /// <summary>Goes back to Home (the back button) and waits for the load Home runs on appearing.</summary>
        private static async Task BackToHome(AppSession session, HomePageModel home)
        {
            // Only the change of IsBusy to false counts. TrySetResult lets later IsBusy changes on
            // the same Home fire the handler again without throwing.
            var loaded = new TaskCompletionSource<bool>();
            // The handler is added before PopAsync so a reload that finishes quickly is not
            // missed.
            home.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(HomePageModel.IsBusy) && !home.IsBusy)
                    loaded.TrySetResult(true);
            };
            await session.FrontPage.Navigation.PopAsync();
            // If Home never finishes reloading, this throws a TimeoutException after 20 seconds
            // instead of hanging the test.
            await loaded.Task.WaitAsync(TimeSpan.FromSeconds(20));
        }

        [Fact]
        public async Task HomeShowsCoursesAssessmentsNeedTosAlertAndFillerButtons()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            var home = await LoadedHome(session);

            var shown = Shown(session.FrontPage);
            Assert.Contains("Problem Solving and Programming", shown);
            Assert.Contains("Database Design Concepts", shown);
            var firstAssessment = FirstCard(session.FrontPage, home.Assessments);
            Assert.Contains("NEXT ASSESSMENT", firstAssessment);
            Assert.Contains("Practical Quiz 3", firstAssessment);
            Assert.Equal(new[] { "COMP", "MATH" }, home.NeedToSeriesData.Select(x => x.SubjectArea));
            Assert.False(home.DisplayClassCarousel);
            Assert.DoesNotContain("No Upcoming Classes Found", shown);
            Assert.True(home.ShowServiceStatusAlert);
            // With no saved choice, the three buttons share one Id and each shows "Customise", so
            // that text appears exactly three times.
            Assert.Equal(new[] { "XX", "XX", "XX" }, new[] { home.Button1.Id, home.Button2.Id, home.Button3.Id });
            Assert.Equal(3, shown.Count(x => x == "Customise"));
        }

        [Fact]
        public async Task OtherCohortsSeeTheirNextClassesWithoutNeedTosAndATappedClassShowsItsLocation()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var home = await LoadedHome(session);
            // The API's clock is set to 07:00 of the coming Monday, so the Monday lecture is next whatever the day.
            var monday = DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 6) % 7);
            session.Api.State.Clock = () => monday.AddHours(7);
            // The clock changes after the first load, so a refresh is needed to fetch classes as
            // of that Monday.
            home.RefreshCommand.Execute(null);
            // Matching the first class's date to Monday shows that the refreshed data has arrived,
            // not just that IsBusy has dropped.
            await AppSession.Eventually(() => !home.IsBusy && home.ClassesAvailable && home.Classes?.FirstOrDefault()?.ClassDate == monday);

            var firstClass = FirstCard(session.FrontPage, home.Classes);
            Assert.Contains("NEXT CLASS", firstClass);
            Assert.Contains("B2-01 City (Lecture)", firstClass);
            Assert.False(home.DisplayNeedTo);
            Assert.Empty(home.NeedToSeriesData);

            // Tapping a class opens the map page, whose marker is labelled with the building.
            home.ClassTapCommand.Execute(home.Classes[0]);

            var map = await session.Front<MapsPageModel>();
            Assert.Equal("Building B", (await AppSession.Eventually(() => map.MapMarker)).Label);
            Assert.Contains("B2-01 City (Lecture)", Shown(session.FrontPage));
        }

        [Fact]
        public async Task HomeTapsOpenTheAssessmentTheNeedToTheCoursePopupTheServiceStatusAndCustomisation()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var home = await LoadedHome(session);

            home.AssessmentTapCommand.Execute(home.Assessments[0]);
            await session.Front<AssessmentPageModel>();
            Assert.Contains("Practical Quiz 3", Shown(session.FrontPage));
            await BackToHome(session, home);

            home.NeedToTapCommand.Execute(home.NeedToSeriesData[1]);
            var needTo = await session.Front<NeedToPageModel>();
            Assert.Equal("Mathematics 1A", needTo.CurrentCourseName);
            await BackToHome(session, home);

            home.CourseTapCommand.Execute(home.Courses[1]);
            var popup = await AppSession.Eventually(() => PopupNavigation.Instance.PopupStack.LastOrDefault());
            Assert.Contains("Mathematics 1A", Shown(popup));
            // The popup is closed through PopupNavigation, the same stack it was read from.
            await PopupNavigation.Instance.PopAsync();

            home.ServiceStatusCommand.Execute(null);
            var status = await session.Front<ServiceStatusPageModel>();
            await AppSession.Eventually(() => status.ServiceStatusText);
            Assert.Contains("Campus Wi-Fi", Shown(session.FrontPage));
            await BackToHome(session, home);

            home.ButtonTapCommand.Execute(home.Button3);
            var customise = await session.Front<CustomizationPageModel>();
            await AppSession.Eventually(() => customise.ButtonsAvail);
            // Cancel brings Home back, which the next line waits for.
            customise.CancelCommand.Execute(null);
            await session.Front<HomePageModel>();
        }

        [Fact]
        public async Task ThreeChosenButtonsShowOnHomeAndOpenTheirPagesDialSecurityOrLogOut()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var home = await LoadedHome(session);
            home.ButtonTapCommand.Execute(home.Button1);
            var customise = await session.Front<CustomizationPageModel>();
            await AppSession.Eventually(() => customise.ButtonsAvail);
            var list = (SfListView)All(session.FrontPage).Single(x => x is SfListView);

            // Four buttons are picked in this order. The assertion below checks that only the
            // first three are kept.
            foreach (var id in new[] { "CO", "CS", "LO", "TT" })
                list.SelectItem(customise.Buttons.Cast<AppPageModel>().Single(x => x.Id == id));
            Assert.Equal(new[] { "CO", "CS", "LO" }, customise.SelectedButtons.Cast<AppPageModel>().Select(x => x.Id));
            // An empty answer is queued before the save runs.
            session.Console.Answer("");
            customise.SaveCommand.Execute(null);

            await session.Front<HomePageModel>();
            // Home's Button3 carrying "LO" shows that the saved choice reached Home.
            await AppSession.Eventually(() => home.Button3.Id == "LO" && !home.IsBusy);
            var shown = Shown(session.FrontPage);
            Assert.Contains("Call Security", shown);
            Assert.DoesNotContain("Customise", shown);

            home.ButtonTapCommand.Execute(home.Button1);
            await session.Front<CoursesPageModel>();
            await BackToHome(session, home);
            home.ButtonTapCommand.Execute(home.Button2);
            await AppSession.Eventually(() => session.Console.Output.Contains("PhoneDialer: 0800 000 000"));
            // "Yes" is queued before the third button is tapped; the test then expects the logout
            // page.
            session.Console.Answer("Yes");
            home.ButtonTapCommand.Execute(home.Button3);
            await session.Front<LogoutPageModel>();
        }

        [Theory]
        [InlineData("smith01a", "No Current Courses Found|No Upcoming Assessments Found|No Current Courses Found")]
        [InlineData("jones02b", "No Upcoming Classes Found|No Upcoming Assessments Found|No Current Courses Found")]
        public async Task EachListShowsItsNoDataTextWhenTheServerHasNone(string user, string texts)
        {
            // The session starts without signing in, so the user's rows can be removed before
            // Home's first load reads them.
            await using var session = await AppSession.Start();
            // The API state is locked while its lists are changed.
            lock (session.Api.State)
            {
                session.Api.State.Data.Enrolments.RemoveAll(x => x.User == user);
                session.Api.State.Data.Classes.RemoveAll(x => x.User == user);
                session.Api.State.Data.Assessments.RemoveAll(x => x.User == user);
            }
            // The user name comes first, followed by two "Yes" answers, given in sign-in order.
            session.Console.Answer(user, "Yes", "Yes");

            var home = await LoadedHome(session);

            var shown = Shown(session.FrontPage);
            // Only texts starting with "No " are compared, in screen order. smith01a sees the
            // no-courses text twice, while jones02b gets the no-classes text in the first slot.
            Assert.Equal(texts.Split('|'), shown.Where(x => x != null && x.StartsWith("No ")));
        }
    }
}
