/*
 * Signs a user in, taps items in the More tab by their id, and checks either the page model that
 * comes to the front or the outside action the tap starts. Browser, dialer and mail launches are
 * checked as lines printed to the session's console, so no device is needed. Each test opens its
 * own session with await using, and the session is disposed when the test ends. Eventually is used
 * to wait for data or commands that a page only sets up after it reaches the front.
 */
using System.Linq;
using System.Threading.Tasks;
using FenraLix.Features;
using FenraLix.Models;
using FenraLix.NavigationContainers;
using FenraLix.Tests.Support;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xunit;

namespace FenraLix.Tests
{
    public class MoreMenuTests
    {
        [Fact]
        public async Task MoreMenuGroupsThePagesWithoutHiddenAndOpensDirectUrlsInTheBrowser()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            // Tapping EM is expected to open the browser. The list view is then read from the
            // front page, which shows that the More page was not replaced by a new page.
            var more = await session.TapMore("EM");

            await session.Printed("Browser: https://mail.uni.example");
            var listView = session.FrontPage.FindByName<SfListView>("listView");
            // Group keys are expected in alphabetical order. The Hidden group must be absent both
            // from the grouped list view and from MenuItems.
            Assert.Equal(new[] { "Account", "Campus", "Help", "Study" }, listView.DataSource.Groups.Select(g => (string)g.Key));
            // The expected ids inside Help are not in alphabetical order. The assertion therefore
            // fails if the list view sorts the items of a group by id.
            Assert.Equal(new[] { "SD", "IT", "SS", "UL", "SB", "AS", "EM" },
                listView.DataSource.Groups.Single(g => (string)g.Key == "Help").Items.Cast<AppPageModel>().Select(x => x.Id));
            Assert.DoesNotContain(more.MenuItems, x => x.GroupName == "Hidden");
        }

        [Fact]
        public async Task OtherCohortsSeeNoStudentAccessItemNorOnCampusSetting()
        {
            await using var session = await AppSession.SignedIn("jones02b");

            var more = await session.TapMore("ST");

            // SettingsAvail is awaited before DisplayOnCampus is read. This way the false value
            // comes from the loaded settings and not from the state before loading.
            var settings = await session.Front<SettingsPageModel>();
            await AppSession.Eventually(() => settings.SettingsAvail);
            Assert.False(settings.DisplayOnCampus);
            // The other cohort must not see the AS item either, which matches the hidden on-campus
            // setting above.
            Assert.DoesNotContain(more.MenuItems, x => x.Id == "AS");
        }

        [Fact]
        public async Task AnnouncementsListByPriorityThenDateAndOpenTheirHtml()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            await session.TapMore("AN");

            var announcements = await session.Front<AnnouncementsPageModel>();
            await AppSession.Eventually(() => announcements.AnnouncementTapCommand);
            // The expected ids are out of numeric order. The assertion fails if the list falls
            // back to id order instead of sorting by priority and then by date.
            Assert.Equal(new[] { "1002", "1001", "1003" }, announcements.Announcements.Select(x => x.AnnounceId));
            // Running the tap command with the first announcement pushes the detail page. That
            // page is then awaited as the new front page.
            announcements.AnnouncementTapCommand.Execute(announcements.Announcements[0]);
            var detail = await session.Front<AnnouncementDetailPageModel>();
            await AppSession.Eventually(() => detail.AnnouncementDetailAvail);
            Assert.Equal("Network maintenance", detail.AnnouncementDetail.HeadingStr);
            // The cast throws if the single WebView was given a URL source instead of inline HTML.
            // The announcement body must therefore arrive as an HtmlWebViewSource.
            Assert.Contains("6am to 9am", ((HtmlWebViewSource)session.FrontPage.Descendants().OfType<WebView>().Single().Source).Html);
        }

        [Fact]
        public async Task StaffDirectorySearchesAndCallsOrEmailsStaff()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            await session.TapMore("SD");

            var directory = await session.Front<StaffDirectoryPageModel>();
            // Setting SearchCriteria alone does not search; SearchCommand runs the search. The
            // wait needs both the single result and IsBusy to be cleared before the results are
            // read.
            directory.SearchCriteria = "nguyen";
            directory.SearchCommand.Execute(null);
            await AppSession.Eventually(() => directory.SearchResults.Count == 1 && !directory.IsBusy);
            var pat = directory.SearchResults[0];
            Assert.Equal("Nguyen, Pat", pat.LabelName);
            // The answer is queued before PhoneStaffCommand runs, so that a console prompt raised
            // by the dial step receives this number. The printed dialer line must then echo it.
            session.Console.Answer("+61 8 5550 2002");
            directory.PhoneStaffCommand.Execute(pat);
            await session.Printed("PhoneDialer: +61 8 5550 2002");
            directory.EmailStaffCommand.Execute(pat);
            await session.Printed("Email: to=pat.nguyen@uni.example");
        }

        [Fact]
        public async Task StaffDirectoryPullToRefreshRepeatsTheSearchAndSaysWhenNothingIsFound()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            await session.TapMore("SD");

            var directory = await session.Front<StaffDirectoryPageModel>();
            directory.SearchCriteria = "nobody";
            // Starts the refresh on the pull-to-refresh control itself rather than through a
            // command. This covers the path from the control to the repeated search.
            session.FrontPage.Descendants().OfType<SfPullToRefresh>().Single().StartRefreshing();
            // A search with no match is expected to turn SearchResultsAvail false and to set
            // SearchError to the message that is shown.
            await AppSession.Eventually(() => !directory.SearchResultsAvail);
            Assert.Equal("No Directory Listings Found", directory.SearchError);
        }

        [Fact]
        public async Task ItHelpDeskButtonsOpenTheBrowserDialAndCompose()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            await session.TapMore("IT");

            var helpDesk = await session.Front<ItHelpDeskPageModel>();
            // Eventually with a value lambda waits until the command is not null. Executing it
            // earlier would fail.
            await AppSession.Eventually(() => helpDesk.ButtonTapCommand);
            Assert.Contains(session.FrontPage.Descendants().OfType<Label>(), l => l.Text == "The IT help desk is open 8am to 8pm weekdays and 10am to 4pm weekends.");
            // Each button key is expected to produce one of the four console lines checked below:
            // two browser launches, one dial and one email.
            foreach (var button in new[] { "ASKIT", "ONLINE", "PHONE", "EMAIL" })
                helpDesk.ButtonTapCommand.Execute(button);
            await session.Printed("Browser: https://ask.uni.example/it\n");
            await session.Printed("Browser: https://ask.uni.example/it/log-a-call");
            await session.Printed("PhoneDialer: +61 8 5550 5000");
            await session.Printed("Email: to=ithelp@uni.example");
        }

        [Fact]
        public async Task CampusSecurityDialsOpensLinksAndMapsAnOffice()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            await session.TapMore("CS");

            var security = await session.Front<CampusSecurityPageModel>();
            await AppSession.Eventually(() => security.SecurityLocationCommand);
            foreach (var button in new[] { "PHONE", "APP", "UNISAFE" })
                security.ButtonTapCommand.Execute(button);
            await session.Printed("PhoneDialer: 0800 000 000");
            await session.Printed("Browser: https://apps.example/android/safezone");
            await session.Printed("Browser: https://www.uni.example/security/escort");
            // Passes the second security location. The map page must centre on its coordinates and
            // label its marker with the location's name.
            security.SecurityLocationCommand.Execute(security.CampusSecurityData.Locations[1]);
            var map = await session.Front<MapsPageModel>();
            await AppSession.Eventually(() => map.IsMapVisible);
            Assert.Equal(new Point(-31.901, 115.801), map.MapCentreCoordinates);
            Assert.Equal("Security office, Building F", map.MapMarker.Label);
        }

        [Fact]
        public async Task ServiceStatusListsSystemsWorstFirstAndOpensThePublicPage()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            await session.TapMore("SS");

            var status = await session.Front<ServiceStatusPageModel>();
            // Waits for the data to be available and for IsBusy to clear, so the summary text and
            // the list are read after loading has finished.
            await AppSession.Eventually(() => status.ServiceStatusDataAvail && !status.IsBusy);
            Assert.Equal("Some systems have minor issues.", status.ServiceStatusText);
            // The first system is the one expected to have the worst status. The assertion fails
            // if the list is not ordered worst first.
            Assert.Equal("Campus Wi-Fi", status.Systems[0].Name);
            status.OpenStatusTapCommand.Execute(null);
            await session.Printed("Browser: https://status.uni.example\n");
        }

        [Fact]
        public async Task UsefulLinksShowThisPlatformsLinksAndOpenThem()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            await session.TapMore("UL");

            var links = await session.Front<UsefulAppsLinksPageModel>();
            await AppSession.Eventually(() => links.ItemsAvail);
            // AppsLinks is expected to hold only this platform's keys, in this order. Index 2 is
            // the authenticator link whose browser line is checked below.
            Assert.Equal(new[] { "EMAIL", "LMS", "APP_AUTH_A", "FEEDBACK" }, links.AppsLinks.Select(x => x.Key));
            links.ItemTapCommand.Execute(links.AppsLinks[2]);
            await session.Printed("Browser: https://apps.example/android/authenticator");
        }

        [Fact]
        public async Task AboutShowsTheUserAndVersionAndOpensItsLinks()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            await session.TapMore("AB");

            var about = await session.Front<AboutPageModel>();
            await AppSession.Eventually(() => about.LinkCommand);
            Assert.Equal("Alex Smith (110000001)", about.AboutContent.LoggedInAs);
            // StartsWith is used because AppVersion may carry more than the plain version number.
            Assert.StartsWith("1.0.0", about.AboutContent.AppVersion);
            about.LinkCommand.Execute(about.AboutContent.UsageUrl);
            await session.Printed("Browser: https://www.uni.example/policies/acceptable-use");
        }

        [Fact]
        public async Task SuggestionBoxOpensFromTheMenu()
        {
            await using var session = await AppSession.SignedIn("smith01a");

            await session.TapMore("SB");

            // Front only waits for the page model to be in front. The title is then read from the
            // front page itself.
            await session.Front<SuggestionBoxPageModel>();
            Assert.Equal("Suggestion Box", session.FrontPage.Title);
        }
    }
}
