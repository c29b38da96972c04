/*
 * Drives the Courses, Assessments, Timetable, Calendar and Maps screens of a signed-in AppSession
 * as a user would, reaching most of them from Home or the More tab. It checks what each screen
 * shows and what each tap opens. Links, dialling, email and directions appear as lines the app
 * prints to the session console, awaited with session.Printed, while loads are awaited with
 * AppSession.Eventually on the page models' flags and collections. Some tests first edit
 * session.Api.State under a lock (day offsets, rooms, weekdays, map flags) so the data fits the
 * case whatever day the test runs. Course popups live on the shared PopupNavigation stack, so a
 * test that leaves one open clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraLix.Features;
using FenraLix.Features.Maps;
using FenraLix.Models;
using FenraLix.NavigationContainers;
using FenraLix.Tests.Support;
using static FenraLix.Tests.Support.Screen;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xunit;

namespace FenraLix.Tests
{
    /// <summary>Courses and the course popup, contacts, recordings, assessments, timetable, calendar and maps.</summary>
    public class CoursesTests
    {
        /// <summary>
        /// Picks the list bound to this very collection object, so two lists on one page are told
        /// apart by their data. Single throws if none or several match.
        /// </summary>
        private static SfListView ListOf(AppSession session, object items) =>
            All(session.FrontPage).OfType<SfListView>().Single(x => x.ItemsSource == items);

        /// <summary>Once Home has loaded, opens the More tab and taps the item with this Id.</summary>
        private static async Task<TPageModel> FromMore<TPageModel>(AppSession session, string id) where TPageModel : class
        {
            // The Ids used here are CO for Courses, TT for the timetable and MP for the map
            // selection.
            await session.TapMore(id);
            return await session.Front<TPageModel>();
        }

        /// <summary>Taps the course in the Courses page and returns the popup it opens.</summary>
        private static async Task<PopupPage> OpenPopup(AppSession session, CoursesPageModel courses, string name)
        {
            // The course list must be loaded and idle before one of its items can be tapped.
            await AppSession.Eventually(() => courses.CoursesAvail && !courses.IsBusy);
            ListOf(session, courses.Courses).TapItem(courses.Courses.Single(x => x.CourseName == name));
            // The popup opened by the tap is the last one on PopupNavigation's stack, and
            // Eventually waits until one is there.
            return await AppSession.Eventually(() => PopupNavigation.Instance.PopupStack.LastOrDefault());
        }

        /// <summary>
        /// Single throws when the text names no button, or several.
        /// </summary>
        private static Button ButtonOf(Element page, string text) => All(page).OfType<Button>().Single(x => x.Text == text);

        [Fact]
        public async Task CoursesShowCurrentAndPreviousByYearAndTheCoursePopupOpensItsLinksInTheBrowser()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var courses = await FromMore<CoursesPageModel>(session, "CO");
            await AppSession.Eventually(() => courses.CoursesAvail);
            Assert.Contains("Database Design Concepts", Shown(session.FrontPage));

            // Segment 1 shows previous courses, grouped by study period.
            All(session.FrontPage).OfType<SfSegmentedControl>().Single().SelectedIndex = 1;
            await AppSession.Eventually(() => courses.PrevCoursesAvail && !courses.IsBusy);
            // A group key starts with the period's name, before its first comma. The later period,
            // Study Period 3, comes first.
            Assert.Equal(new[] { "Study Period 3", "Study Period 1" },
                ListOf(session, courses.PrevCourses).DataSource.Groups.Select(g => ((string)g.Key).Split(',')[0]));
            Assert.Contains("Grade: C", Shown(session.FrontPage));
            // Switches back to current courses, where the popup's course is listed.
            All(session.FrontPage).OfType<SfSegmentedControl>().Single().SelectedIndex = 0;

            var popup = await OpenPopup(session, courses, "Database Design Concepts");
            Assert.Contains("Database Design Concepts", Shown(popup));
            // This course has every link except MCE, whose button is disabled.
            Assert.Equal(new[] { true, true, true, true, true, false },
                new[] { "Moodle", "Recordings", "eReadings", "Course Outline", "Contacts", "MCE" }.Select(x => ButtonOf(popup, x).IsEnabled));
            ButtonOf(popup, "Moodle").SendClicked();

            await session.Printed("Browser: https://learn.uni.example/course/view.php?idnumber=011113-2530");
            // Clicking a link button also closes the popup, so the loop below reopens it for each
            // button.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            foreach (var (course, button, url) in new[]
            {
                ("Database Design Concepts", "eReadings", "https://library.uni.example/ereadings/INFS1025"),
                ("Database Design Concepts", "Course Outline", "https://www.uni.example/course-outlines/INFS1025-2530"),
                ("Mathematics 1A", "MCE", "https://mce.uni.example/course/011112")
            })
            {
                // Mathematics 1A is the course here that has an MCE link.
                ButtonOf(await OpenPopup(session, courses, course), button).SendClicked();
                await session.Printed("Browser: " + url);
            }
        }

        [Fact]
        public async Task ACourseWithoutAMoodleUrlHasItsMoodleAndRecordingsButtonsDisabled()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var courses = await FromMore<CoursesPageModel>(session, "CO");

            var popup = await OpenPopup(session, courses, "Marketing Principles");

            // Without a Moodle URL, Recordings is disabled too, while Course Outline stays
            // enabled.
            Assert.False(ButtonOf(popup, "Moodle").IsEnabled);
            Assert.False(ButtonOf(popup, "Recordings").IsEnabled);
            Assert.True(ButtonOf(popup, "Course Outline").IsEnabled);
            // The popup is still open, and PopupNavigation.Instance is shared by every test, so it
            // is closed here.
            await PopupNavigation.Instance.PopAllAsync();
        }

        [Fact]
        public async Task CourseContactsAreGroupedAndDialOneNumberOrTheOneChosenOrEmail()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var courses = await FromMore<CoursesPageModel>(session, "CO");
            var popup = await OpenPopup(session, courses, "Problem Solving and Programming");
            ButtonOf(popup, "Contacts").SendClicked();

            var contacts = await session.Front<CourseContactsPageModel>();
            // Eventually waits until the page has set its phone command.
            await AppSession.Eventually(() => contacts.PhoneStaffCommand);
            // Opening contacts closes the popup.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // Class contacts are grouped before course contacts.
            Assert.Equal(new[] { "Class Contacts", "Course Contacts" }, ListOf(session, contacts.CourseContacts).DataSource.Groups.Select(g => (string)g.Key));
            Assert.Contains("Class: 12345", Shown(session.FrontPage));

            // Dr Kim Lowe has one number, so it is dialled without asking.
            contacts.PhoneStaffCommand.Execute(contacts.CourseContacts.Single(x => x.EmployeeName == "Dr Kim Lowe"));
            await session.Printed("PhoneDialer: +61 8 5550 1001");
            // Pat Nguyen has more than one number: the answer queued here is the one picked from
            // the action sheet, and that number is dialled.
            session.Console.Answer("+61 8 5550 2002");
            contacts.PhoneStaffCommand.Execute(contacts.CourseContacts.Single(x => x.EmployeeName == "Pat Nguyen"));
            await session.Printed("PhoneDialer: +61 8 5550 2002");
            Assert.Contains("[action sheet] Select Phone Number:", session.Console.Output);
            contacts.EmailStaffCommand.Execute(contacts.CourseContacts.Single(x => x.EmployeeName == "Pat Nguyen"));
            // Emailing prints the staff member's address.
            await session.Printed("pat.nguyen@uni.example");
            await session.FrontPage.Navigation.PopAsync();
            // Going back from contacts lands on Courses.
            await session.Front<CoursesPageModel>();
        }

        [Fact]
        public async Task CourseRecordingsAreGroupedByClassAndATappedOneOpensInTheBrowser()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            lock (session.Api.State)
            {
                // Week 2 on the first of last month, Week 1 a week before it: the day-of-month text alone would put Week 1 first.
                var today = session.Api.State.Today;
                // Counts the days from today back to the first of last month, as a negative
                // number. On the 20th of a month that follows a 30-day month it is -49, and Week 1
                // goes seven days further back.
                var week2 = (new DateTime(today.Year, today.Month, 1).AddMonths(-1) - today).Days;
                session.Api.State.Data.Recordings.Single(x => x.SessionName == "Week 2 Lecture: Relationships").DayOffset = week2;
                session.Api.State.Data.Recordings.Single(x => x.SessionName == "Week 1 Lecture: Entities").DayOffset = week2 - 7;
            }
            var courses = await FromMore<CoursesPageModel>(session, "CO");
            var popup = await OpenPopup(session, courses, "Database Design Concepts");
            ButtonOf(popup, "Recordings").SendClicked();

            var recordings = await session.Front<CourseRecordingsPageModel>();
            // Eventually waits until the page has set its tap command.
            await AppSession.Eventually(() => recordings.RecordingTapCommand);
            var list = ListOf(session, recordings.Recordings);
            // Recordings are grouped by class first, then Media.
            Assert.Equal(new[] { "Class: 23001 - CWE (Workshop)", "Media" }, list.DataSource.Groups.Select(g => (string)g.Key));
            list.TapItem(list.DataSource.Groups[0]);
            // Newest first: Week 2, dated a week after Week 1, leads the group.
            Assert.Equal(new[] { "Week 2 Lecture: Relationships", "Week 1 Lecture: Entities" }, list.DataSource.DisplayItems.OfType<RecordingModel>().Select(x => x.SessionName));

            list.TapItem(recordings.Recordings.Single(x => x.SessionName == "Normalisation walkthrough"));

            await session.Printed("Browser: https://video.uni.example/viewer?course=011113&session=");
        }

        [Fact]
        public async Task AssessmentsTabShowsUpcomingAndPastAndItsCardsOpenSubmitAndExtension()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var home = await session.Front<HomePageModel>();
            await AppSession.Eventually(() => home.Button1 != null && !home.IsBusy);
            var assessments = await session.SelectTab<AssessmentsPageModel>();
            await AppSession.Eventually(() => assessments.AssessmentsAvail && !assessments.IsBusy);
            // The card is the item view directly inside the list whose BindingContext is Problem
            // Set 2.
            var card = All(session.FrontPage).OfType<View>().First(x => x.BindingContext is AssessmentModel a && a.AssessmentName == "Problem Set 2" && x.Parent is SfListView);

            // Runs every tap gesture in the card, which opens both the submit link and the
            // extension link.
            foreach (var tap in All(card).SelectMany(x => (x as View)?.GestureRecognizers ?? new List<IGestureRecognizer>()).OfType<TapGestureRecognizer>())
                tap.Command.Execute(tap.CommandParameter);

            await session.Printed("Browser: https://learn.uni.example/mod/assign/view.php?id=50201");
            await session.Printed("Browser: https://learn.uni.example/extension/request?cmid=50201");
            // Segment 1 lists past assessments.
            All(session.FrontPage).OfType<SfSegmentedControl>().Single().SelectedIndex = 1;
            await AppSession.Eventually(() => assessments.PrevAssessmentsAvail && !assessments.IsBusy);
            Assert.Contains("Assignment 1: Algorithms", Shown(session.FrontPage));
            // A past assessment opens only its submit page.
            ListOf(session, assessments.PrevAssessments).TapItem(assessments.PrevAssessments.Single(x => x.AssessmentName == "Final Report"));
            await session.Printed("Browser: https://learn.uni.example/mod/assign/view.php?id=40001");
        }

        [Fact]
        public async Task AnAssessmentFromHomeShowsItselfAndOpensSubmitAndExtension()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var home = await session.Front<HomePageModel>();
            await AppSession.Eventually(() => home.Button1 != null && !home.IsBusy);

            // A tap from Home opens the single-assessment page.
            home.AssessmentTapCommand.Execute(home.Assessments.Single(x => x.AssessmentName == "Problem Set 2"));

            await session.Front<AssessmentPageModel>();
            Assert.Contains("Individual extension granted", Shown(session.FrontPage));
            // Problem Set 2 shows its extension but no submission.
            Assert.DoesNotContain("Submitted", Shown(session.FrontPage));
            ButtonOf(session.FrontPage, "Submit").SendClicked();
            await session.Printed("Browser: https://learn.uni.example/mod/assign/view.php?id=50201");
            ButtonOf(session.FrontPage, "Request extension").SendClicked();
            await session.Printed("Browser: https://learn.uni.example/extension/request?cmid=50201");
        }

        [Fact]
        public async Task TimetableShowsTheDaysClassesNotBeforeThisWeekAndATappedClassOpensItsMap()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var timetable = await FromMore<TimetablePageModel>(session, "TT");
            // Chip 0 is the Monday of the week shown. Its Date changes when the week changes, so
            // it is read again after each move.
            var monday = timetable.TimetableDayChips[0];
            var thisWeek = monday.Date.Date;

            // Moving left from this week does nothing: the date stays and the arrow is hidden.
            timetable.WeekLeftButtonCommand.Execute(null);
            Assert.Equal(thisWeek, monday.Date.Date);
            Assert.False(timetable.ShowWeekLeft);
            // Selecting the chip loads that day's classes.
            All(session.FrontPage).OfType<SfChipGroup>().Single().SelectedItem = monday;
            await AppSession.Eventually(() => timetable.SearchResultsAvail && !timetable.IsBusy);
            Assert.Contains("B2-01 City (Lecture)", Shown(session.FrontPage));
            timetable.WeekRightButtonCommand.Execute(null);
            // Moving right goes one week on: Monday's chip date becomes this week's plus seven,
            // and the day's classes reload.
            await AppSession.Eventually(() => monday.Date.Date == thisWeek.AddDays(7) && timetable.SearchResultsAvail && !timetable.IsBusy);

            // The first class opens its location on the map page.
            ListOf(session, timetable.SearchResults).TapItem(timetable.SearchResults[0]);

            var map = await session.Front<MapsPageModel>();
            Assert.Equal("Building B", (await AppSession.Eventually(() => map.MapMarker)).Label);
            map.GetDirectionsCommand.Execute(null);
            // Directions print the building's coordinates and name.
            await session.Printed("Map: -31.9503,115.8602 Building B");
        }

        [Fact]
        public async Task AClassWhoseLocationTheServerDoesNotHaveShowsNoMap()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            lock (session.Api.State)
                session.Api.State.Data.Classes.Single(x => x.User == "jones02b" && x.Weekday == 1).Room = "CWE/Z9-01";
            var timetable = await FromMore<TimetablePageModel>(session, "TT");
            All(session.FrontPage).OfType<SfChipGroup>().Single().SelectedItem = timetable.TimetableDayChips[0];
            await AppSession.Eventually(() => timetable.SearchResultsAvail && !timetable.IsBusy);

            ListOf(session, timetable.SearchResults).TapItem(timetable.SearchResults[0]);

            var map = await session.Front<MapsPageModel>();
            // The map page reports the missing location in text and hides the map.
            await AppSession.Eventually(() => map.MapError);
            Assert.Contains("Map Unavailable - this class has no location available", Shown(session.FrontPage));
            Assert.False(map.IsMapVisible);
        }

        [Fact]
        public async Task CalendarShowsTheMonthsEventsColouredByTypeAndTodayComesBackFromAnotherMonth()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var home = await session.Front<HomePageModel>();
            await AppSession.Eventually(() => home.Button1 != null && !home.IsBusy);
            var calendar = await session.SelectTab<CalendarPageModel>();
            await AppSession.Eventually(() => calendar.MonthEvents);
            // The calendar starts at today in Adelaide; the API counts its days from this machine's today.
            var offset = (calendar.MinDate.Date - DateTime.Today).Days;
            // Adds the machine's days since Monday, ((int)DayOfWeek + 6) % 7, which is 0 on Monday
            // and 6 on Sunday. For example, a Wednesday with offset 0 gives 2, and a Seminar
            // Weekday of 3 puts it on the calendar's first day, counting Monday as 1.
            var fromMonday = offset + ((int)DateTime.Today.DayOfWeek + 6) % 7;
            lock (session.Api.State)
            {
                // The exam, the assessment, the seminar and the census date are all moved onto the
                // calendar's starting day.
                session.Api.State.Data.Assessments.Single(x => x.User == "jones02b" && x.Name == "Final Exam").DueOffset = offset;
                session.Api.State.Data.Assessments.Single(x => x.User == "jones02b" && x.Name == "Case Study").DueOffset = offset;
                session.Api.State.Data.Classes.Single(x => x.User == "jones02b" && x.ClassType == "Seminar").Weekday = fromMonday + 1;
                session.Api.State.Data.Calendar.Single(x => x.User == "jones02b" && x.Title == "Census date").DayOffset = offset;
            }

            // Refresh reloads the month from the edited data.
            calendar.RefreshCommand.Execute(null);

            var events = await AppSession.Eventually(() => calendar.MonthEvents.Any(x => x.Subject == "Final Exam") && !calendar.IsBusy ? calendar.MonthEvents : null);
            // Each event type gets its colour from the app's resources.
            Assert.Equal((Color)Application.Current.Resources["Exam"], events.Single(x => x.Subject == "Final Exam").Color);
            Assert.Equal((Color)Application.Current.Resources["Assessment"], events.Single(x => x.Subject == "Case Study").Color);
            Assert.Equal((Color)Application.Current.Resources["Class"], events.First(x => x.Subject == "MKTG 1001 Seminar").Color);
            // The selected day's entries: each type in its template; another event in none, shown with its time.
            var sfCalendar = All(session.FrontPage).OfType<SfCalendar>().Single();
            // Waits for at least four entries, one per event moved to today, before the selected
            // day's views are read.
            var entries = await AppSession.Eventually(() => ((Layout<View>)sfCalendar.Content).Children.Count >= 4 ? ((Layout<View>)sfCalendar.Content).Children : null);
            // The entries are keyed by subject; ToDictionary throws if two entries share one.
            var views = entries.ToDictionary(x => ((CalendarInlineEvent)x.BindingContext).Subject);
            Assert.IsType<Features.Calendar.ExamTemplate>(views["Final Exam"]);
            Assert.IsType<AssessmentTemplate>(views["Case Study"]);
            Assert.IsType<ClassTemplate>(views["MKTG 1001 Seminar"]);
            // An event with no template is a plain Label giving its title and that it lasts all
            // day.
            Assert.Equal("Census date, all day", Assert.IsType<Label>(views["Census date"]).Text);
            // Forward moves to the next month, which must reload without the exam.
            sfCalendar.Forward();
            await AppSession.Eventually(() => calendar.MonthEvents != events && !calendar.IsBusy);
            Assert.DoesNotContain(calendar.MonthEvents, x => x.Subject == "Final Exam");

            // Today returns to the current month, and its events load again.
            calendar.TodayCommand.Execute(null);

            await AppSession.Eventually(() => calendar.MonthEvents.Any(x => x.Subject == "Final Exam"));
        }

        [Fact]
        public async Task MapSelectionListsCampusesAndOpensTheirMapAccessMapPdfAndFloorPlans()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var maps = await FromMore<MapSelectionPageModel>(session, "MP");
            // Eventually waits until the campus list is set.
            await AppSession.Eventually(() => maps.Campuses);
            var city = maps.Campuses.Single(x => x.Name == "City");
            Assert.Contains("Lakeside", Shown(session.FrontPage));

            // Floor plans open in the browser. The map opens in the app and is popped before the
            // access map is opened.
            maps.OpenFloorPlansCommand.Execute(city);
            await session.Printed("Browser: https://www.uni.example/maps/city-floorplans");
            maps.OpenMapCommand.Execute(city);
            var map = await session.Front<MapsPageModel>();
            Assert.Equal("City", (await AppSession.Eventually(() => map.MapMarker)).Label);
            await session.FrontPage.Navigation.PopAsync();
            maps.OpenAccessMapCommand.Execute(city);

            await session.Front<MapsPdfPageModel>();
            // Waits until the PDF viewer has received a stream.
            var stream = await AppSession.Eventually(() => All(session.FrontPage).OfType<SfPdfViewer>().Single().InputFileStream);
            var head = new byte[5];
            // The first five bytes must be the %PDF- header that every PDF file starts with.
            await stream.ReadExactlyAsync(head, 0, 5);
            Assert.Equal("%PDF-", System.Text.Encoding.ASCII.GetString(head));

            // The server no longer has the map: a pull to refresh shows the error, not the 404's body.
            lock (session.Api.State)
                session.Api.State.Data.Locations.Single(l => l.Name == "City" && l.HasAccessMap).HasAccessMap = false;
            // Starting a refresh reloads the PDF from the server state just changed.
            All(session.FrontPage).OfType<SfPullToRefresh>().Single().StartRefreshing();
            await AppSession.Eventually(() => Shown(session.FrontPage).Contains("An error occured obtaining map PDF file"));
        }
    }
}
