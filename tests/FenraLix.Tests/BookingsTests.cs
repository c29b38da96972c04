/*
 * Drives the Bookings tab of a signed-in AppSession through its page models and bound views, the
 * way a user would: it toggles switches, sets pickers, taps cards and runs toolbar commands. Tests
 * shape the fake API by editing session.Api.State (its clock, bookings, room settings or token
 * cut-off), then check both the page models and what the API recorded. The app answers on another
 * thread, so each check that depends on a load goes through AppSession.Eventually, and view reads
 * go through Drawn so that a list changing mid-read gives null instead of an exception. Dialog
 * answers are queued on session.Console before the step that raises them, and printed lines such
 * as "Browser: ..." show what was opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using FenraLix.Features;
using FenraLix.Features.Bookings;
using FenraLix.Models;
using FenraLix.Stubs.Api;
using FenraLix.Tests.Support;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xunit;

namespace FenraLix.Tests
{
    public class BookingsTests
    {
        /// <summary>
        /// The signed-in student's address, which the fake API stores on bookings the app makes.
        /// AddBooking defaults to another address, so filtering on this one separates the app's
        /// bookings from those made outside it.
        /// </summary>
        private const string Mail = "bree.jones@student.uni.example";

        [Fact]
        public async Task SearchListsTheCampusRoomsAndTheSwitchAddsRestrictedOnes()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var bookings = await session.SelectTab<BookingsPageModel>();
            var search = Views<UC_BookingsSearch>(session.FrontPage).Single();

            // With the switch off, only the two unrestricted rooms are listed. Shown waits until
            // the drawn cards match SearchResults, so each assertion sees the finished search and
            // not the one before it.
            Assert.Equal(new[] { "City Library Study Room 1", "City Library Study Room 2" }, await Shown(bookings, search));
            // Turning the switch on reruns the search; the restricted room is listed after the
            // other two.
            Views<Switch>(search).Single().IsToggled = true;
            Assert.Equal(new[] { "City Library Study Room 1", "City Library Study Room 2", "Building B Postgraduate Room" }, await Shown(bookings, search));
            // The first picker holds the campuses, and choosing Lakeside narrows the list to that
            // campus's single room.
            Views<Picker>(search).First().SelectedItem = bookings.Campuses.Single(c => c.CampusName == "Lakeside");
            Assert.Equal(new[] { "Lakeside Library Pod A" }, await Shown(bookings, search));
        }

        [Fact]
        public async Task ARestrictedRoomOpensItsPageInTheBrowser()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var bookings = await session.SelectTab<BookingsPageModel>();
            var search = Views<UC_BookingsSearch>(session.FrontPage).Single();
            Views<Switch>(search).Single().IsToggled = true;
            // Three rooms confirm that the restricted room is listed before its card is tapped.
            Assert.Equal(3, (await Shown(bookings, search)).Length);

            Tap(Card(search, "Building B Postgraduate Room"));

            // A restricted room is not booked in the app: the tap opens its web page, seen as the
            // Browser line printed to the session console.
            await AppSession.Eventually(() => session.Console.Output.Contains("Browser: https://rooms.uni.example/space/5003"));
            // Assert.Same shows that no book page was pushed, because the same Bookings page model
            // is still in front.
            Assert.Same(bookings, await session.Front<BookingsPageModel>());
        }

        [Fact]
        public async Task AdvancedSearchFindsFreeRoomsAndARoomsNextFreeTime()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            // Fixing the API clock at 07:00 Adelaide time keeps every slot of today in the future,
            // so the 09:00 search below is valid at whatever hour the test runs.
            var today = AdelaideDayFromSevenAm(session);
            var bookings = await session.SelectTab<BookingsPageModel>();
            var search = Views<UC_BookingsSearch>(session.FrontPage).Single();
            await Shown(bookings, search);

            Click(search, "Advanced Search");
            // The form is ready once its room list has loaded and IsBusy is off. Its date range
            // then runs from today to seven days ahead.
            await AppSession.Eventually(() => !bookings.IsBusy && bookings.AdvSearchRooms.Count > 0);
            Assert.Equal(today, bookings.AdvSearchSelectedDate);
            Assert.Equal(today.AddDays(7), bookings.AdvSearchMaxDate);
            Assert.Equal(new[] { "30 minutes", "1 hour", "1.5 hours", "2 hours" }, bookings.AdvSearchDurations.Select(d => d.Text));

            // The time label is found by the model's current time text, so the same Label can be
            // checked after OK to see the picked time written back.
            var time = Views<Label>(search).Single(l => l.Text == bookings.AdvSearchSelectedTimeStr);
            Tap(time);
            Assert.True(bookings.AdvSearchTimePKOpen);
            // The three pickers in timePickerColumns hold hour, minute and AM/PM, in that order.
            var columns = Views<Picker>(search.FindByName<StackLayout>("timePickerColumns")).ToList();
            columns[0].SelectedItem = "09";
            columns[1].SelectedItem = "00";
            columns[2].SelectedItem = "AM";
            Click(search, "OK");
            Assert.Equal("09:00 AM", time.Text);
            var pickers = Views<Picker>(search).ToList();
            pickers.Single(p => p.Title == "Any duration").SelectedItem = bookings.AdvSearchDurations.Single(d => d.Minutes == 60);
            // Room 5002 is taken by someone else from 09:00 to 10:00, so a one-hour search at
            // 09:00 finds only room 5001, City Library Study Room 1, free at 9:00.
            AddBooking(session, "5002", today.AddHours(9));

            Click(search, "Search");
            Assert.Equal(new[] { "City Library Study Room 1" }, await Shown(bookings, search));
            Assert.Equal("Today 9:00 AM", bookings.SearchResults.Single().NextAvailable);

            // Choosing 5002 itself still returns it, with NextAvailable moved past the outside
            // booking: 09:00 plus one hour gives 10:00.
            pickers.Single(p => p.Title == "Any room").SelectedItem = bookings.AdvSearchRooms.Single(r => r.SpaceId == "5002");
            Click(search, "Search");
            Assert.Equal(new[] { "City Library Study Room 2" }, await Shown(bookings, search));
            Assert.Equal("Today 10:00 AM", bookings.SearchResults.Single().NextAvailable);

            // Clear empties both optional choices, and the room picker's SelectedIndex of -1 shows
            // that the view followed the model.
            Click(search, "Clear");
            Assert.Null(bookings.AdvSearchSelectedRoom);
            Assert.Null(bookings.AdvSearchSelectedDuration);
            Assert.Equal(-1, pickers.Single(p => p.Title == "Any room").SelectedIndex);
        }

        [Fact]
        public async Task ARoomIsBookedForContiguousSlotsAndThePageReturnsToTheSearch()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var today = AdelaideDayFromSevenAm(session);
            var bookings = await session.SelectTab<BookingsPageModel>();
            var (book, slots) = await OpenRoom(session, "City Library Study Room 1");
            // The current results list is kept so the end of the test can tell that returning from
            // a booking reran the search, which produces a new list object.
            var rooms = bookings.SearchResults;
            Assert.Equal("City Library Study Room 1", session.FrontPage.Title);
            Assert.Equal(today.ToString("dd MMM yyyy"), book.StrSelectedDate);
            // The day has 24 slots. As the booking below shows, slot 0 starts at 08:00 and each
            // slot is half an hour long.
            Assert.Equal(24, book.TimeSlots.Count);

            slots.SelectItem(book.TimeSlots[0]);
            slots.SelectItem(book.TimeSlots[1]);
            // Clear All must empty the selection, which NothingPickedWhenBooked checks by tapping
            // Book and expecting the please-select prompt.
            session.FrontPage.ToolbarItems.Single(t => t.Text == "Clear All").Command.Execute(null);
            await NothingPickedWhenBooked(session, book);
            slots.SelectItem(book.TimeSlots[0]);
            slots.SelectItem(book.TimeSlots[1]);
            // The empty answer dismisses the success alert that follows Book.
            session.Console.Answer("");
            session.FrontPage.ToolbarItems.Single(t => t.Text == "Book").Command.Execute(null);

            await session.Front<BookingsPageModel>();
            Assert.Contains("Booking Successful", session.Console.Output);
            // Slots 0 and 1 (08:00 and 08:30) become one booking from 08:00 to 09:00, found in the
            // API's own list for this student and room 5001.
            var booked = session.Api.State.Bookings.Single(b => b.Email == Mail && b.RoomId == "5001");
            Assert.Equal((today.AddHours(8), today.AddHours(9)), (booked.From, booked.To));
            await AppSession.Eventually(() => bookings.SearchResults != rooms && bookings.SearchResults.Count > 0);
        }

        [Fact]
        public async Task TheDateArrowsStopAtTheAllowedDaysAndSlotsMustBeContiguousWithinTheMaximum()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var today = AdelaideDayFromSevenAm(session);
            var (book, slots) = await OpenRoom(session, "City Library Study Room 2");
            // The two day arrows are found by their fixed label text. On the first allowed day,
            // today, the left arrow is hidden.
            var left = Views<Label>(session.FrontPage).First(l => l.Text == "\uf053");
            var right = Views<Label>(session.FrontPage).First(l => l.Text == "\uf054");
            Assert.False(left.IsVisible);

            var answers = 0;
            // Counts TimeSlots replacements, one per answered day request, so the loop can wait on
            // a number instead of a fixed delay.
            book.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(book.TimeSlots)) Interlocked.Increment(ref answers); };
            // A slot is picked before the first move so that, at day 1, NothingPickedWhenBooked
            // can check that changing the day dropped the selection.
            slots.SelectItem(book.TimeSlots[0]);
            for (var day = 1; day <= 7; day++)
            {
                Tap(right);
                // An arrow asks for the day twice (the SelectedDate setter and the command itself): both answers come.
                await AppSession.Eventually(() => answers == 2 * day);
                if (day == 1)
                    await NothingPickedWhenBooked(session, book);
            }
            Assert.Equal(today.AddDays(7), book.TimeSlots[0].CellStartDateTime.Date);
            Assert.Equal(today.AddDays(7).ToString("dd MMM yyyy"), book.StrSelectedDate);
            // Seven taps reach today plus seven, the last allowed day, where the right arrow hides
            // and the left one shows.
            Assert.False(right.IsVisible);
            Assert.True(left.IsVisible);

            // Two empty answers, one for each refusal alert the next steps raise.
            session.Console.Answer("", "");
            slots.SelectItem(book.TimeSlots[0]);
            // Slot 2 is not next to slot 0, so it is refused.
            slots.SelectItem(book.TimeSlots[2]);
            Assert.Contains("Only times directly above and below selected slots can be picked", session.Console.Output);
            // Slots 1 to 4 are picked in turn: 1, 2 and 3 join slot 0 to make four half-hour
            // slots, and slot 4, a fifth, is refused as over the maximum.
            foreach (var slot in book.TimeSlots.Skip(1).Take(4))
                slots.SelectItem(slot);
            Assert.Contains("Max booking duration reached", session.Console.Output);
            // The selection is left as the first four slots in time order.
            Assert.Equal(book.TimeSlots.Take(4), book.SelectedTimeCells.Cast<RoomBookingTimeSlotModel>().OrderBy(s => s.CellStartDateTime));
        }

        [Fact]
        public async Task WithNoMaximumSetTheFourHoursTheNoteStatesCanBePicked()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            AdelaideDayFromSevenAm(session);
            // The API state is locked while its settings are replaced, because the app may read it
            // from another thread. Default_MaxBookingMinutes of 0 is the case of no room maximum.
            lock (session.Api.State)
                session.Api.State.Data.RoomBooking.Settings = JsonDocument.Parse("{\"NumberDaysInFutureAllowed\": 7, \"Default_MaxBookingMinutes\": 0}").RootElement;
            var (book, slots) = await OpenRoom(session, "City Library Study Room 1");
            // With no room maximum, the page's note gives the four-hour daily limit instead.
            Assert.Equal("*A booking limit of 4 hours per day across all locations is currently enforced.", book.MaxDurationNote);

            slots.SelectItem(book.TimeSlots[0]);
            slots.SelectItem(book.TimeSlots[1]);
            // Two adjacent slots raise no maximum warning, and both stay picked.
            Assert.DoesNotContain("Max booking duration reached", session.Console.Output);
            Assert.Equal(book.TimeSlots.Take(2), book.SelectedTimeCells.Cast<RoomBookingTimeSlotModel>().OrderBy(s => s.CellStartDateTime));
        }

        [Fact]
        public async Task ABookingTheServerRefusesShowsItsReasonAndLeavesThePageOpen()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var today = AdelaideDayFromSevenAm(session);
            var (book, slots) = await OpenRoom(session, "City Library Study Room 1");
            slots.SelectItem(book.TimeSlots[0]);
            // The slot's 08:00 hour is taken by another student after it was picked, so the
            // server, not the page, refuses the booking.
            AddBooking(session, "5001", today.AddHours(8));

            // Answers the alert that carries the server's reason.
            session.Console.Answer("");
            session.FrontPage.ToolbarItems.Single(t => t.Text == "Book").Command.Execute(null);

            await AppSession.Eventually(() => session.Console.Output.Contains("City Library Study Room 1 is already booked for part of the selected time."));
            // The book page stays in front with the same model, and no booking is recorded for
            // this student in room 5001.
            Assert.Same(book, await session.Front<BookingsBookPageModel>());
            Assert.DoesNotContain(session.Api.State.Bookings, b => b.Email == Mail && b.RoomId == "5001");
        }

        [Fact]
        public async Task TheBookingsTabRenewsARefusedTokenAndShowsTheRooms()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var home = await session.Front<HomePageModel>();
            // Home must finish loading first, so the app has already used its token before the API
            // starts refusing it.
            await AppSession.Eventually(() => home.Button1 != null && !home.IsBusy);
            // From now on the fake API refuses tokens issued before this instant, so the Bookings
            // tab's first requests fail until it renews its token.
            session.Api.State.TokensValidAfter = DateTimeOffset.UtcNow;

            var bookings = await session.SelectTab<BookingsPageModel>();

            await Shown(bookings, Views<UC_BookingsSearch>(session.FrontPage).Single());
            // Rooms shown with no form error means the renewal happened without the user seeing a
            // failure.
            Assert.False(bookings.ShowSearchFormError);
        }

        [Fact]
        public async Task MyBookingsListsTheReservationsAndATapCancelsOne()
        {
            await using var session = await AppSession.SignedIn("jones02b");
            var bookings = await session.SelectTab<BookingsPageModel>();
            await Shown(bookings, Views<UC_BookingsSearch>(session.FrontPage).Single());
            var mine = Views<UC_MyBookings>(session.FrontPage).Single();

            // Segment 1 switches the tab to My Bookings.
            Views<SfSegmentedControl>(session.FrontPage).Single().SelectedIndex = 1;
            // Label texts are re-read until the Lakeside reservation is drawn. Drawn gives null
            // while the list changes, and that null keeps Eventually polling.
            var texts = await AppSession.Eventually(() => Drawn(() => Views<Label>(mine).Select(l => l.Text).ToList()) is var t && t?.Contains("Lakeside Library Pod A") == true ? t : null);
            // The reservation's time range, as the card prints it.
            Assert.Contains("01.00 PM - 03.00 PM", texts);

            // OK confirms the cancel question, and the empty answer dismisses the success alert.
            session.Console.Answer("OK", "");
            // The first Grid with a gesture is the card of the single reservation.
            Tap(Views<Grid>(mine).First(g => g.GestureRecognizers.Count > 0));
            await AppSession.Eventually(() => bookings.Reservations.Count == 0 && !bookings.IsBusy);
            Assert.Contains("Booking deleted successfully", session.Console.Output);
            Assert.DoesNotContain(session.Api.State.Bookings, b => b.Id == "B-901");

            // A booking for this student is added outside the app, two days ahead at 10:00. It
            // shows only after the refresh button reloads the list.
            AddBooking(session, "5002", DateTime.Today.AddDays(2).AddHours(10), Mail);
            ((IButtonController)Views<SfButton>(mine).Single()).SendClicked();
            await AppSession.Eventually(() => bookings.Reservations.Count == 1);
            Assert.Equal("City Library Study Room 2", bookings.Reservations.Single().ItemName);
        }

        /// <summary>
        /// The book page counts its days in Adelaide time: the API's clock is set to 07:00 of that day, so every
        /// slot of it is still to come whenever the test runs. Returns the day.
        /// </summary>
        private static DateTime AdelaideDayFromSevenAm(AppSession session)
        {
            // Today's date in Adelaide can differ from the machine's date and from UTC's: at 20:00
            // UTC Adelaide is already into the next day, so that next date is returned.
            var today = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Australia/Adelaide")).Date;
            // The clock returns the same instant on every call, so API time does not move during
            // the test.
            session.Api.State.Clock = () => today.AddHours(7);
            return today;
        }

        /// <summary>Taps Book with no slot picked: the page asks for one and books nothing.</summary>
        private static async Task NothingPickedWhenBooked(AppSession session, BookingsBookPageModel book)
        {
            await AppSession.Eventually(() => !book.IsBusy);
            Assert.Empty(book.SelectedTimeCells);
            // Split gives one more piece than there are prompts so far, for example 2 after one
            // prompt. A larger count later proves that a new prompt appeared.
            var asked = session.Console.Output.Split("Please ensure at least 1 available timeslot is selected").Length;
            // Dismisses the prompt that the Book tap raises.
            session.Console.Answer("");
            session.FrontPage.ToolbarItems.Single(t => t.Text == "Book").Command.Execute(null);
            await AppSession.Eventually(() => session.Console.Output.Split("Please ensure at least 1 available timeslot is selected").Length > asked && !book.IsBusy);
        }

        /// <summary>A booking of the room for an hour from the given time, made outside the app.</summary>
        private static void AddBooking(AppSession session, string room, DateTime from, string email = "chris.other@student.uni.example")
        {
            lock (session.Api.State)
                session.Api.State.Bookings.Add(new Booking { Id = "B-" + room + from.Hour, RoomId = room, From = from, To = from.AddHours(1), Email = email });
        }

        /// <summary>Taps the room's search result on the Bookings tab; returns the book page once its slots show.</summary>
        private static async Task<(BookingsBookPageModel, SfListView)> OpenRoom(AppSession session, string room)
        {
            var bookings = await session.SelectTab<BookingsPageModel>();
            var search = Views<UC_BookingsSearch>(session.FrontPage).Single();
            await Shown(bookings, search);
            Tap(Card(search, room));
            var book = await session.Front<BookingsBookPageModel>();
            // The page is ready once slots exist, it is idle and it shows no error; only then is
            // the slot list fetched by name.
            await AppSession.Eventually(() => book.TimeSlots.Count > 0 && !book.IsBusy && !book.ShowError);
            return (book, session.FrontPage.FindByName<SfListView>("cellsListView"));
        }

        /// <summary>The rooms the search shows once it has finished and its cards are drawn: the names on the cards.</summary>
        private static Task<string[]> Shown(BookingsPageModel bookings, UC_BookingsSearch search) =>
            AppSession.Eventually(() =>
            {
                // Each card's first label is the room name.
                var names = Drawn(() => Cards(search).Select(card => Views<Label>(card).First().Text).ToArray());
                // Names are returned only once the search is idle and the cards match
                // SearchResults in count and order. Any other case gives null, which keeps
                // Eventually waiting.
                return !bookings.IsBusy && names?.Length > 0 && names.SequenceEqual(bookings.SearchResults.Select(r => r.Name)) ? names : null;
            });

        private static View[] Cards(UC_BookingsSearch search) => search.FindByName<StackLayout>("searchResultsLayout").Children.ToArray();

        /// <summary>
        /// Single throws when no card, or more than one, carries the room's name.
        /// </summary>
        private static View Card(UC_BookingsSearch search, string room) => Cards(search).Single(card => Views<Label>(card).First().Text == room);

        /// <summary>Reads the views, or gives null while the app (on another thread) is still changing them.</summary>
        private static T Drawn<T>(Func<T> read) where T : class
        {
            // InvalidOperationException comes from a collection changed while it is enumerated.
            // ArgumentException also covers ArgumentOutOfRangeException from an index that
            // vanished mid-read.
            try
            {
                return read();
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// SendClicked fires the first button with this text as a user click would, running its
        /// Clicked handlers and Command.
        /// </summary>
        private static void Click(Element root, string text) => ((IButtonController)Views<Button>(root).First(b => b.Text == text)).SendClicked();

        /// <summary>Runs the tap gesture of the view or of the first view inside it that has one.</summary>
        private static void Tap(View view)
        {
            // The view itself is searched before its descendants, in Views order. First throws if
            // none of them has a tap gesture.
            var tap = new[] { view }.Concat(Views<View>(view)).SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>()).First();
            tap.Command.Execute(tap.CommandParameter);
        }

        /// <summary>
        /// Walks LogicalChildren depth-first, each parent before its children, and never yields the
        /// root itself.
        /// </summary>
        private static IEnumerable<T> Views<T>(Element root) where T : Element =>
            ((IElementController)root).LogicalChildren.SelectMany(child => (child is T t ? new[] { t } : new T[0]).Concat(Views<T>(child)));
    }
}
