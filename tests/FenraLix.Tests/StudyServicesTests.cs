/*
 * Drives the signed-in app through its study features the way a student's taps would, using
 * AppSession to start the app against the local API and to run every probe on the main thread. It
 * then checks page models, the text of visible labels and the state the API has recorded. Each
 * test opens a page by selecting a tab, by executing the More menu's command or by tapping a list
 * item. It then awaits the new front page model before touching it. Find walks the logical element
 * tree, Shown drops anything under an invisible ancestor, and Shows polls until the joined visible
 * text contains a string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FenraLix.Features;
using FenraLix.Features.NeedTo;
using FenraLix.Models;
using FenraLix.NavigationContainers;
using FenraLix.Tests.Support;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace FenraLix.Tests
{
    /// <summary>Need-to lists, print quota, PC finder, library and student card, reached as a student does.</summary>
    public class StudyServicesTests
    {
        [Fact]
        public async Task NeedToCourseOpensItsWeeksAndATickIsSentAndCountedOnHome()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var home = await session.Front<HomePageModel>();
            // Home's series for course 011111 starts at 33 percent; Eventually waits for that
            // course to appear, since the list fills only after loading.
            Assert.Equal(33, (await AppSession.Eventually(() => home.NeedToSeriesData.FirstOrDefault(n => n.CourseId == "011111"))).PercentageCompletedNTDs);

            var courses = await session.SelectTab<NeedToCoursesPageModel>();
            // Waiting for the tap command means the page model has finished initialising before
            // its courses are read and one is tapped.
            await AppSession.Eventually(() => courses.CourseTapCommand);
            Assert.Equal(new[] { "Problem Solving and Programming", "Mathematics 1A" }, courses.Courses.Select(c => c.CourseName));
            // TapItem on the page's only list view picks the first course, which pushes the weeks
            // page.
            Find<SfListView>(session.FrontPage).Single().TapItem(courses.Courses[0]);

            var weeks = await session.Front<NeedToPageModel>();
            // A non-null item list on the last week shows that the weeks have been filled, not
            // just created.
            await AppSession.Eventually(() => weeks.NeedToWeeks?.LastOrDefault()?.WeekNTDList);
            Assert.Equal("Problem Solving and Programming", weeks.CurrentCourseName);
            Assert.Equal(new[] { "Week 1", "Week 2", "Week 3" }, weeks.NeedToWeeks.Select(w => w.Name));
            Find<SfListView>(session.FrontPage).Single().TapItem(weeks.NeedToWeeks[1]);

            var detail = await session.Front<NeedToDetailPageModel>();
            await Shows(session, "Variables and types");
            // Switches the segmented control to the need-to-do segment so that its checkbox items
            // become visible.
            Tap(session.FrontPage, "Need To Do");
            await Shows(session, "Watch lecture 2");
            // Checking the box bound to this item is what sends the tick; CheckBoxOf only takes a
            // visible box, so a hidden box in another segment cannot match.
            CheckBoxOf(session.FrontPage, detail.WeekNTDList.Single(i => i.Title == "Watch lecture 2")).IsChecked = true;
            // Waits until the API has stored this key's tick as complete, so the request really
            // reached the server.
            await AppSession.Eventually(() => session.Api.State.NeedToTicks.TryGetValue("110000001|ntd|9004", out var tick) && tick.IsComplete);

            await session.SelectTab<HomePageModel>();
            // After the one tick, the same course's percentage on Home must move from 33 to 50, so
            // Home has to re-read its series.
            await AppSession.Eventually(() => home.NeedToSeriesData.FirstOrDefault(n => n.CourseId == "011111")?.PercentageCompletedNTDs == 50);
        }

        [Fact]
        public async Task PrintQuotaShowsSummaryUsageAndAllowance()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            // The string is matched exactly once against the menu items' PushPageModel.
            var print = await OpenFromMore<PrintPageModel>(session, "PrintPageModel");

            await Shows(session, "CWE-B1-Colour (4 pages)");
            await Shows(session, "Top-up");
            // The summary segment is the one shown first, so these checks need no tap.
            Assert.Equal("87%", print.PercentageRemaining);

            // Each segment switch waits for the page's previous load to finish before tapping.
            await AppSession.Eventually(() => !print.IsBusy);
            Tap(session.FrontPage, "Usage");
            await Shows(session, "Library-L1-Mono (12 pages)");
            // Top-up appears only in the summary, so its absence shows that the usage segment
            // replaced it.
            Assert.DoesNotContain("Top-up", ShownText(session.FrontPage));

            await AppSession.Eventually(() => !print.IsBusy);
            Tap(session.FrontPage, "Allowance");
            await Shows(session, "Semester print allowance");
        }

        [Fact]
        public async Task PcFinderLeadsFromACampusToItsSortedPoolsAndAPoolsInfo()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var finder = await OpenFromMore<PcFinderPageModel>(session, "PcFinderPageModel");
            await AppSession.Eventually(() => finder.CampusTapCommand);
            Find<SfListView>(session.FrontPage).Single().TapItem(finder.PCFinderCampuses.Single(c => c.Title == "Lakeside"));

            var campus = await session.Front<PcFinderCampusPageModel>();
            await AppSession.Eventually(() => campus.PoolTapCommand);
            // Pools must arrive sorted by label in ascending order.
            Assert.Equal(new[] { "Building F, level 2, room 10", "Building G, level 1, room 5", "Lakeside Library, level 1" }, campus.PCFinderPools.Select(p => p.Label));
            Find<SfListView>(session.FrontPage).Single().TapItem(campus.PCFinderPools[0]);

            var pool = await session.Front<PcFinderPoolPageModel>();
            await Shows(session, "8am - 6pm");
            await Shows(session, "3D printer");
            await Shows(session, "CAD suite");
            var marker = await AppSession.Eventually(() => pool.PoolMapMarker);
            // The coordinates and the label are compared as strings in one tuple, so a format
            // change in any of the three fails the test.
            Assert.Equal(("-31.9007", "115.8014", "ML-F2-10"), (marker.Latitude, marker.Longitude, marker.Label));

            // Back on the campus, a pool the API has no info for shows the no-info text.
            await session.FrontPage.Navigation.PopAsync();
            // Lets the campus page finish any reload after the pop before its list is tapped
            // again.
            await AppSession.Eventually(() => !campus.IsBusy);
            // FrontPageOf waits until the campus page itself is in front again, so the list
            // searched is the campus list and not the pool page's.
            Find<SfListView>(await session.FrontPageOf<PcFinderCampusPage>()).Single().TapItem(campus.PCFinderPools[1]);
            // A different pool page model shows that a new page was pushed rather than the old one
            // reused.
            Assert.NotSame(pool, await session.Front<PcFinderPoolPageModel>());
            // The whole visible text must equal the message, so nothing from the first pool may
            // remain.
            await AppSession.Eventually(() => ShownText(session.FrontPage) == "No pool info available");
        }

        [Fact]
        public async Task LibraryTabShowsLoansRequestsAndFeesAndAPullReloads()
        {
            // Signs in with No to the on-campus question; SelectTab then finds Library among the
            // main tabs.
            await using var session = await AppSession.SignedIn("smith01a", onCampus: false);
            await session.SelectTab<LibraryPageModel>();

            await Shows(session, "Python Crash Course");
            Tap(session.FrontPage, "Requests");
            await Shows(session, "City Library");
            Tap(session.FrontPage, "Fees");
            await Shows(session, "2.50");

            // Emptying this user's fees in the server state makes the next load return none.
            session.Api.State.Data.Library.Single(l => l.User == "smith01a").Fees.Clear();
            // The pull-to-refresh reloads from the API while the Fees segment is still selected,
            // so that segment must switch to its empty text.
            Find<SfPullToRefresh>(session.FrontPage).Single().StartRefreshing();
            await Shows(session, "No Loan Fees Available");
            // After the reload, keys in the local database must be unique, so a refresh has to
            // replace cached entries rather than add copies.
            var keys = FreshMvvm.FreshIOC.Container.Resolve<SharedServices.ILocalDbStorage>().GetAllValues().Select(v => v.Key).ToList();
            Assert.Equal(keys.Distinct(), keys);
        }

        [Fact]
        public async Task LibraryFeesReadTheServersDecimalPointInACommaDecimalLocale()
        {
            var culture = CultureInfo.CurrentCulture;
            // Sets both the current culture and the default for new threads, so code running
            // elsewhere also formats with a comma decimal separator.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                await using var session = await AppSession.SignedIn("smith01a", onCampus: false);
                await session.SelectTab<LibraryPageModel>();
                Tap(session.FrontPage, "Fees");
                // The server's 2.50 must be read as two and a half and shown with a comma and the
                // euro sign, not read as 250.
                await Shows(session, "Amount:\n2,50 €");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                // Null returns new threads to the system culture, undoing the assignment above.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public async Task LibraryFromMoreShowsTheEmptyTextOfAnEmptySegment()
        {
            // Any user other than smith01a is signed in with only the remember-me answer.
            await using var session = await AppSession.SignedIn("jones02b");
            await OpenFromMore<LibraryPageModel>(session, "LibraryPageModel");

            await Shows(session, "Principles of Marketing");
            Tap(session.FrontPage, "Requests");
            // This user has loans but no requests, so the Requests segment shows its empty text.
            await Shows(session, "No Loan Requests Available");
        }

        [Fact]
        public async Task StudentCardShowsNameIdAndTheCardNumberAsABarcode()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var card = await OpenFromMore<BarcodePageModel>(session, "BarcodePageModel");

            await Shows(session, "Alex Smith");
            await Shows(session, "Student ID: 110000001");
            await Shows(session, "2100000001");
            var barcode = Find<ZXingBarcodeImageView>(session.FrontPage).Single();
            Assert.True(barcode.IsVisible);
            Assert.Equal(ZXing.BarcodeFormat.CODE_128, barcode.BarcodeFormat);
            Assert.Equal("2100000001", barcode.BarcodeValue);
            // The width must be positive and equal the rendered matrix width, so the page model's
            // options reach the barcode view.
            Assert.True(card.BarcodeOptions.Width > 0);
            Assert.Equal(card.BarcodeOptions.Width, barcode.Matrix.Width);
        }

        private static async Task<TPageModel> OpenFromMore<TPageModel>(AppSession session, string pushPageModel) where TPageModel : class
        {
            var more = await session.SelectTab<MorePageModel>();
            // Both the items flag and the command must be ready; otherwise Single could run
            // against a menu that is not filled yet.
            await AppSession.Eventually(() => more.MenuItemsAvail && more.MenuItemTapCommand != null);
            more.MenuItemTapCommand.Execute(more.MenuItems.Single(i => i.PushPageModel == pushPageModel));
            return await session.Front<TPageModel>();
        }

        private static IEnumerable<T> Find<T>(Element root) =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Find<Element>)).OfType<T>();

        private static bool Shown(Element element) =>
            element == null || element is Page || (!(element is VisualElement v) || v.IsVisible) && Shown(element.Parent);

        /// <summary>
        /// Yields true once the text is found; otherwise Eventually throws a TimeoutException after
        /// its 20 seconds.
        /// </summary>
        private static Task<bool> Shows(AppSession session, string text) =>
            AppSession.Eventually(() => ShownText(session.FrontPage).Contains(text));

        /// <summary>The text of the visible labels of the page ("" while the app is changing its views on another thread).</summary>
        private static string ShownText(Page page)
        {
            try
            {
                // Labels are joined with newlines, which is why some expected texts contain "\n".
                return string.Join("\n", Find<Label>(page).Where(Shown).Select(l => l.Text));
            }
            catch (InvalidOperationException)
            {
                // Returning "" makes the Shows and Eventually probes just try again on their next
                // poll.
                return "";
            }
        }

        /// <summary>Taps the segment with this text in the page's segmented control.</summary>
        private static void Tap(Page page, string segment)
        {
            // Segments are found as labels inside the control; Single throws if the text is
            // missing or appears twice.
            var label = Find<SfSegmentedControl>(page).SelectMany(Find<Label>).Single(l => l.Text == segment);
            var tap = label.GestureRecognizers.OfType<TapGestureRecognizer>().Single();
            // Executing the recognizer's own command with its own parameter does what a real tap
            // would.
            tap.Command.Execute(tap.CommandParameter);
        }

        private static CheckBox CheckBoxOf(Page page, WeekNeedToModel item) =>
            Find<SfCheckBox>(page).Where(Shown).Single(c => c.BindingContext == item);
    }
}
