/*
 * Drives a room booking page: it takes a selected space from navigation, loads booking settings
 * and one day's time slots through the cache helper, lets the user pick a run of adjacent
 * 30-minute slots, and submits them as one reservation. Init checks the passed space and signed-in
 * user. ViewIsAppearing then sets the earliest date from Adelaide time, awaits the settings, and
 * only after that marks settings as loaded, so that assigning SelectedDate fetches availability.
 * The selection rules, the per-day minute cap and booking submission all work on
 * SelectedTimeCells. Each of the three server calls retries through the token expiry service after
 * an unauthorized response.
 */
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using FenraLix.Core.Exceptions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class BookingsBookPageModel : FreshBasePageModel
    {
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        /// <summary>
        /// Set in Init from the navigation data. Its SpaceId, AdvSearch, DateTime and Duration
        /// drive the availability fetches and the auto-selection.
        /// </summary>
        private RoomBookingSearchSelectModel _passedData;

        public RoomBookingSearchSelectModel PassedData
        {
            get { return _passedData; }
            set
            {
                if (object.Equals(_passedData, value))
                {
                    return;
                }

                _passedData = value;
                RaisePropertyChanged("PassedData");
            }
        }

        private GlobalInitData _globalInitData;

        public GlobalInitData GlobalInitData
        {
            get { return _globalInitData; }
            set
            {
                if (object.Equals(_globalInitData, value))
                {
                    return;
                }

                _globalInitData = value;
                RaisePropertyChanged("GlobalInitData");
            }
        }

        /// <summary>
        /// Shows the busy state while the page loads and also acts as a guard: OnBookTapped returns
        /// at once while it is true, so each retry action clears it before calling back in.
        /// </summary>
        private bool _isBusy;

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private ICommand _bookCommand;

        public ICommand BookCommand
        {
            get { return _bookCommand; }
            set
            {
                if (object.Equals(_bookCommand, value))
                {
                    return;
                }

                _bookCommand = value;
                RaisePropertyChanged("BookCommand");
            }
        }

        private RoomBookingRoomModel _room;

        public RoomBookingRoomModel Room
        {
            get { return _room; }
            set
            {
                if (object.Equals(_room, value))
                {
                    return;
                }

                _room = value;
                RaisePropertyChanged("Room");
            }
        }

        /// <summary>
        /// An empty note hides the note area through DisplayMaxDurationNote, which is why the
        /// setter raises that property too.
        /// </summary>
        private string _maxDurationNote = "";

        public string MaxDurationNote
        {
            get
            {
                return _maxDurationNote;
            }
            set
            {
                if (string.Equals(_maxDurationNote, value, StringComparison.Ordinal))
                {
                    return;
                }
                _maxDurationNote = value;
                RaisePropertyChanged(nameof(DisplayMaxDurationNote));
                RaisePropertyChanged(nameof(MaxDurationNote));
            }
        }

        public bool DisplayMaxDurationNote
        {
            get
            {
                return !string.IsNullOrEmpty(MaxDurationNote);
            }
        }

        /// <summary>
        /// Cap on the total selection in minutes. Each selected cell counts as 30 minutes, so the
        /// default of 240 allows 8 cells.
        /// </summary>
        private int _maxBookingMinutes;

        public int MaxBookingMinutes
        {
            get
            {
                return _maxBookingMinutes;
            }
            set
            {
                if (_maxBookingMinutes == value)
                {
                    return;
                }
                _maxBookingMinutes = value;
                RaisePropertyChanged(nameof(MaxBookingMinutes));
            }
        }

        /// <summary>
        /// Earliest bookable day. It is replaced in ViewIsAppearing by the current Adelaide time
        /// and is also the base that MaxDate is computed from.
        /// </summary>
        private DateTime _minDate = DateTime.Now;

        public DateTime MinDate
        {
            get
            {
                return _minDate;
            }
            set
            {
                if (object.Equals(_minDate, value))
                {
                    return;
                }
                _minDate = value;
                RaisePropertyChanged("MinDate");
            }
        }

        /// <summary>
        /// Latest bookable day. It stays a week ahead of device time until the settings set it
        /// relative to MinDate.
        /// </summary>
        private DateTime _maxDate = DateTime.Now.AddDays(7);

        public DateTime MaxDate
        {
            get
            {
                return _maxDate;
            }
            set
            {
                if (object.Equals(_maxDate, value))
                {
                    return;
                }
                _maxDate = value;
                RaisePropertyChanged("MaxDate");
            }
        }

        private bool _showDateLeft;

        public bool ShowDateLeft
        {
            get
            {
                return _showDateLeft;
            }
            set
            {
                if (_showDateLeft == value)
                {
                    return;
                }

                _showDateLeft = value;
                RaisePropertyChanged(nameof(ShowDateLeft));
            }
        }

        private bool _showDateRight;

        public bool ShowDateRight
        {
            get
            {
                return _showDateRight;
            }
            set
            {
                if (_showDateRight == value)
                {
                    return;
                }

                _showDateRight = value;
                RaisePropertyChanged(nameof(ShowDateRight));
            }
        }

        private DateTime _selectedDate;

        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                if (object.Equals(_selectedDate, value))
                {
                    return;
                }
                // A year of 1900 or earlier, such as an unset DateTime, is ignored, so the stored
                // date, the arrows and the slots stay as they were.
                if (value.Year > 1900)
                {
                    _selectedDate = value;
                    // The arrow commands build a new Command on each read, so raising their names
                    // makes bound buttons fetch fresh instances.
                    RaisePropertyChanged("DateLeftButtonCommand");
                    RaisePropertyChanged("DateRightButtonCommand");
                    RaisePropertyChanged("SelectedDate");
                    RaisePropertyChanged(nameof(StrSelectedDate));
                    // An arrow shows only while a step stays inside the range. If MinDate and
                    // MaxDate are seven days apart, the first day hides the left arrow and the
                    // seventh day hides the right one.
                    ShowDateLeft = (value.Date > MinDate.Date);
                    ShowDateRight = (value.Date < MaxDate.Date);
                    // No fetch runs before the settings load. The fetch is started here without
                    // being awaited.
                    if (SettingsLoaded)
                    {
                        // The date is sent as year-month-day-hour-minute text with a 12-hour hour
                        // and an AM/PM marker from the current culture.
                        GetRoomAvailability(value.ToString("yyyy-MM-dd-hh-mm-tt"));
                    }
                }
            }
        }

        bool _settingsLoaded;

        private bool SettingsLoaded
        {
            get
            {
                return _settingsLoaded;
            }
            set
            {
                if (_settingsLoaded == value)
                {
                    return;
                }

                _settingsLoaded = value;
                RaisePropertyChanged(nameof(SettingsLoaded));
            }
        }

        /// <summary>
        /// Formatted with the invariant culture, so the month abbreviation is English on any
        /// device.
        /// </summary>
        public string StrSelectedDate
        {
            get
            {
                return SelectedDate.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Bound to the list view's selection-changing event and assigned in ViewIsAppearing. It
        /// lets OnSelectionSlotChanging cancel a selection before it takes effect.
        /// </summary>
        private Command<Syncfusion.ListView.XForms.ItemSelectionChangingEventArgs> _selectedSlotItem;

        public Command<Syncfusion.ListView.XForms.ItemSelectionChangingEventArgs> SelectedSlotItem
        {
            get
            {
                return _selectedSlotItem;
            }
            set
            {
                if (object.Equals(_selectedSlotItem, value))
                {
                    return;
                }

                _selectedSlotItem = value;
                RaisePropertyChanged("SelectedSlotItem");
            }
        }

        /// <summary>
        /// Replaced with a new collection on each fetch. Because of that, the setter is where
        /// TimeSlotsExist gets its change notice.
        /// </summary>
        private ObservableCollection<RoomBookingTimeSlotModel> _timeSlots = new ObservableCollection<RoomBookingTimeSlotModel>();

        public ObservableCollection<RoomBookingTimeSlotModel> TimeSlots
        {
            get
            {
                return _timeSlots;
            }
            set
            {
                if (object.Equals(_timeSlots, value))
                {
                    return;
                }

                _timeSlots = value;
                RaisePropertyChanged("TimeSlotsExist");
                RaisePropertyChanged("TimeSlots");
            }
        }

        public bool TimeSlotsExist
        {
            get
            {
                return TimeSlots != null && TimeSlots.Count > 0;
            }
        }

        /// <summary>
        /// Holds the list view's selected items as objects. The selection and booking code cast
        /// them to RoomBookingTimeSlotModel.
        /// </summary>
        private ObservableCollection<object> _selectedTimeCells = new ObservableCollection<object>();

        public ObservableCollection<object> SelectedTimeCells
        {
            get
            {
                return _selectedTimeCells;
            }
            set
            {
                if (object.Equals(_selectedTimeCells, value))
                {
                    return;
                }

                _selectedTimeCells = value;
                RaisePropertyChanged(nameof(BookingAllowed));
                RaisePropertyChanged("SelectedTimeCells");
            }
        }

        public bool BookingAllowed
        {
            get
            {
                return SelectedTimeCells != null && SelectedTimeCells.Count > 0;
            }
        }

        private string _errorTxt = "";

        public string ErrorTxt
        {
            get
            {
                return _errorTxt;
            }
            set
            {
                if (string.Equals(_errorTxt, value, StringComparison.Ordinal))
                {
                    return;
                }


                _errorTxt = value;
                RaisePropertyChanged("ErrorTxt");
            }
        }

        /// <summary>
        /// Starts as true and is cleared only once a fetch returns a slot list.
        /// </summary>
        private bool _showError = true;

        public bool ShowError
        {
            get
            {
                return _showError;
            }
            set
            {
                if (_showError == value)
                {
                    return;
                }

                _showError = value;
                RaisePropertyChanged("ShowError");
            }
        }

        bool _showExtraPadding;

        public bool ShowExtraPadding
        {
            get
            {
                return _showExtraPadding;
            }
            set
            {
                if (_showExtraPadding == value)
                {
                    return;
                }

                _showExtraPadding = value;
                RaisePropertyChanged(nameof(ShowExtraPadding));
            }
        }

        public BookingsBookPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;

        }

        /// <summary>
        /// Any navigation data other than a RoomBookingSearchSelectModel becomes null here and
        /// closes the page.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            // Taken from the app-wide instance. Its LoggedInUser supplies the name and email used
            // when booking.
            GlobalInitData = App.GlobalInitData;

            try
            {
                var passedObject = initData as RoomBookingSearchSelectModel;
                // A missing space ID or signed-in user closes the page and skips the assignment
                // below.
                if ((passedObject == null) || (string.IsNullOrEmpty(passedObject.SpaceId)) || (GlobalInitData.LoggedInUser == null))
                {
                    await CoreMethods.PopPageModel(false, false);
                    return;
                }

                PassedData = passedObject;

            }
            catch (Exception)
            {
                // Any failure while reading the navigation data also closes the page.
                await CoreMethods.PopPageModel(false, false);
            }
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            // Set before anything is loaded so that the whole appearance sequence, including the
            // delays below, shows as busy.
            IsBusy = true;

            base.ViewIsAppearing(sender, e);

            ShowError = true;

            // The earliest date is the current time in Adelaide, whatever the device time zone. It
            // is the default selected date and the base for MaxDate.
            var utc = DateTime.UtcNow;
            TimeZoneInfo tzAus = TimeZoneInfo.FindSystemTimeZoneById("Australia/Adelaide");
            MinDate = TimeZoneInfo.ConvertTimeFromUtc(utc, tzAus);

            // Awaited first so that MaxDate and MaxBookingMinutes are in place before the arrows
            // are worked out for the first selected date.
            await GetRoomBookingSettings();

            SettingsLoaded = true;

            // An advanced search opens on its requested date and time. Otherwise the page opens on
            // the current Adelaide time.
            SelectedDate = PassedData.AdvSearch ? PassedData.DateTime : MinDate;

            BookCommand = new Command(
                async (obj) =>
                {
                    await OnBookTapped(obj);
                });

            SelectedSlotItem = new Command<Syncfusion.ListView.XForms.ItemSelectionChangingEventArgs>(OnSelectionSlotChanging);


            // Auto-selection applies only when the requested date is still the selected date.
            if (PassedData.AdvSearch)
            {
                if (PassedData.DateTime.Date == SelectedDate.Date)
                {
                    // The setter started the slot fetch without awaiting it, so when no slots have
                    // arrived yet the code waits one second before matching them.
                    if ((TimeSlots == null) || (TimeSlots.Count == 0))
                    {
                        await Task.Delay(1000);
                    }

                    AutoSelectCells();

                    // Keeps the busy state for another second after the cells are selected.
                    await Task.Delay(1000);
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Moves back one day. Assigning SelectedDate runs the setter's arrow and fetch logic, and
        /// then availability is requested for the new date.
        /// </summary>
        public Command DateLeftButtonCommand => new Command(() =>
        {
            SelectedDate = SelectedDate.AddDays(-1);
            GetRoomAvailability(SelectedDate.ToString("yyyy-MM-dd-hh-mm-tt"));
        });

        /// <summary>
        /// Moves forward one day, in the same way as the left arrow.
        /// </summary>
        public Command DateRightButtonCommand => new Command(() =>
        {
            SelectedDate = SelectedDate.AddDays(1);
            GetRoomAvailability(SelectedDate.ToString("yyyy-MM-dd-hh-mm-tt"));
        });

        /// <summary>
        /// Empties the bound collection in place rather than replacing it.
        /// </summary>
        public Command ClearAllCommand => new Command(() => SelectedTimeCells.Clear());

        /// <summary>
        /// Loads the day range and the per-day minute cap, and builds the note that shows the cap
        /// in hours.
        /// </summary>
        private async Task GetRoomBookingSettings()
        {
            try
            {
                RoomBookingSettingsDataModel dataModel = new RoomBookingSettingsDataModel();

                dataModel = await _cacheHelper.GetRoomBookingSettings();
                var model = AutoMapper.Mapper.Map<RoomBookingSettingsModel>(dataModel);

                if (model != null)
                {
                    // A day count of zero or less falls back to 7, so MaxDate becomes a week after
                    // MinDate.
                    MaxDate = MinDate.AddDays(model.NumberDaysInFutureAllowed > 0 ? model.NumberDaysInFutureAllowed : 7);
                    // MaxBookingMinutes and the note below both substitute 240 when the setting
                    // is not positive.
                    MaxBookingMinutes = model.DefaultMaxBookingMinutes > 0 ? model.DefaultMaxBookingMinutes : 240;
                    TimeSpan t = TimeSpan.FromMinutes(model.DefaultMaxBookingMinutes > 0 ? model.DefaultMaxBookingMinutes : 240);
                    // The cap is shown as whole hours or as hours and minutes. For example, 240
                    // minutes gives 4 and 90 minutes gives 1:30.
                    MaxDurationNote = String.Format("*A booking limit of {0} hours per day across all locations is currently enforced.",
                        t.Minutes > 0 ? String.Format("{0:0}:{1:00}", (int)t.TotalHours, t.Minutes) : String.Format("{0:0}", (int)t.TotalHours));
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var httpEx = ex as AppHttpException;

                    if (httpEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Once the token service reports success, this clears the busy flag and
                        // loads the settings again.
                        Action actionSucceeded = async () =>
                        {
                            IsBusy = false;
                            await GetRoomBookingSettings();
                        };

                        bool tokenHandled = await _tokenExpiryHandlingService
                            .HandleChallengeFromWebApi(httpEx.HttpHeaderList,
                                                       this, actionSucceeded);
                        // If the token is not handled, an alert is shown and the settings keep
                        // their defaults: 7 days ahead and no duration note.
                        if (tokenHandled)
                        {
                            return;
                        }
                    }
                }
                // Shown for any other failure, and also when an unauthorized response could not be
                // handled.
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Error occured retrieving booking settings", null, "OK");
            }
        }

        /// <summary>
        /// Fetches the room and its slots for one date string, then updates Room, TimeSlots and the
        /// error fields. The retry path reuses the same string.
        /// </summary>
        private async Task GetRoomAvailability(string SelectedDateTime)
        {
            // Clears any earlier error before each fetch, so a successful result shows no leftover
            // message.
            ErrorTxt = "";

            try
            {
                RoomBookingRoomDataModel dataModel = new RoomBookingRoomDataModel();

                dataModel = await _cacheHelper.GetRoomBookingRoomData(PassedData.SpaceId, SelectedDateTime);
                var model = AutoMapper.Mapper.Map<RoomBookingRoomModel>(dataModel);

                if (model != null)
                {
                    // Only the first loaded room is kept. Later fetches replace only the slots,
                    // and booking uses this room's SpaceId.
                    if (Room == null)
                    {
                        Room = model;
                    }

                    if (model.BookingTimeSlots != null)
                    {
                        TimeSlots = new ObservableCollection<RoomBookingTimeSlotModel>(model.BookingTimeSlots);
                        ShowError = false;
                    }
                    else
                    {
                        // A null slot list becomes an empty collection and ShowError is left as it
                        // was.
                        TimeSlots = new ObservableCollection<RoomBookingTimeSlotModel>();
                    }
                }
                else
                {
                    // A null mapped model means no room data, so the error is shown.
                    ErrorTxt = "Error occured retrieving room data";
                    ShowError = true;
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var httpEx = ex as AppHttpException;
                    if (httpEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry repeats the fetch for the same date string after the token is
                        // refreshed.
                        Action actionSucceeded = async () =>
                        {
                            IsBusy = false;
                            await GetRoomAvailability(SelectedDateTime);
                        };

                        bool tokenHandled = await _tokenExpiryHandlingService
                            .HandleChallengeFromWebApi(httpEx.HttpHeaderList,
                                                       this, actionSucceeded);
                        if (tokenHandled)
                        {
                            return;
                        }
                    }
                }
                // A generic message covers all other failures, including an unauthorized response
                // that was not handled.
                ErrorTxt = "An error has occured";
                ShowError = true;
            }
        }

        /// <summary>
        /// Preselects slots for an advanced search by walking TimeSlots in collection order and
        /// chaining 30-minute steps from the requested start. With a start of 09:00 and a Duration
        /// of 60, the 09:00 slot is added (total 30, start moves to 09:30), then the 09:30 slot is
        /// added (total 60, start stays 09:30). A missing Duration adds only the start slot. An
        /// unavailable slot at the current start time stops the chain, because the start then never
        /// advances.
        /// </summary>
        private void AutoSelectCells()
        {
            if ((PassedData.AdvSearch) && (PassedData.DateTime.Date == SelectedDate.Date))
            {
                var startTime = PassedData.DateTime;

                int iTotal = 0;
                foreach (var tSlot in TimeSlots)
                {
                    // Only the hour and minute are compared, so the slot's date plays no part in
                    // the match.
                    if ((tSlot.CellStartDateTime.ToString("HH:mm").Equals(startTime.ToString("HH:mm"))) && (tSlot.IsAvailable))
                    {
                        SelectedTimeCells.Add(tSlot);
                        if ((PassedData.Duration != null) && (PassedData.Duration > 0))
                        {
                            iTotal += 30;
                            if (iTotal < PassedData.Duration)
                            {
                                startTime = startTime.AddMinutes(30);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels a selection that would break the booking rules. Only added items are checked, so
        /// deselecting a slot always goes through.
        /// </summary>
        public async void OnSelectionSlotChanging(Syncfusion.ListView.XForms.ItemSelectionChangingEventArgs eventArgs)
        {
            if ((eventArgs.AddedItems != null) && (eventArgs.AddedItems.Count > 0) && (eventArgs.AddedItems[0] is RoomBookingTimeSlotModel))
            {
                var timeSlot = eventArgs.AddedItems[0] as RoomBookingTimeSlotModel;
                // Unavailable slots can never be selected.
                if (!timeSlot.IsAvailable)
                {
                    eventArgs.Cancel = true;
                }
                else
                {
                    // The cap counts cells already selected. With MaxBookingMinutes at 240, a
                    // ninth cell is refused once eight are selected.
                    if ((SelectedTimeCells != null) && (SelectedTimeCells.Count * 30) >= MaxBookingMinutes)
                    {
                        eventArgs.Cancel = true;
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Max booking duration reached", null, "OK");
                        return;
                    }

                    // After the first cell, a new slot must start exactly 30 minutes before or
                    // after some selected slot. For example, with 10:00 and 10:30 selected, 11:00
                    // is allowed and 11:30 is refused.
                    if ((SelectedTimeCells != null) && (SelectedTimeCells.Count > 0))
                    {
                        var timeBefore = timeSlot.CellStartDateTime.AddMinutes(-30).TimeOfDay;
                        var timeAfter = timeSlot.CellStartDateTime.AddMinutes(30).TimeOfDay;
                        var isValid = false;
                        foreach (var slot in SelectedTimeCells)
                        {
                            var slot2 = slot as RoomBookingTimeSlotModel;
                            // Only the time of day is compared, so slots from different dates can
                            // count as neighbours.
                            if (slot2.CellStartDateTime.TimeOfDay == timeBefore || slot2.CellStartDateTime.TimeOfDay == timeAfter)
                                isValid = true;
                        }

                        if (!isValid)
                        {
                            eventArgs.Cancel = true;
                            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Only times directly above and below selected slots can be picked", null, "OK");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one reservation covering the selected cells for the signed-in user, then goes
        /// back to the root page on success.
        /// </summary>
        public async Task OnBookTapped(object obj)
        {
            // Ignores taps while loading or while a booking is already running.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            if (SelectedTimeCells != null && SelectedTimeCells.Count > 0)
            {

                RoomBookingReserveDataModel dataModel = new RoomBookingReserveDataModel();

                dataModel.FirstName = GlobalInitData.LoggedInUser.GivenName;
                dataModel.LastName = GlobalInitData.LoggedInUser.Surname;
                dataModel.Email = GlobalInitData.LoggedInUser.Email;
                // Start and end are sent in sortable ISO form. Cells at 10:00 and 10:30 give a
                // start of 10:00 and an end of 11:00, since the end is the last cell's start plus
                // 30 minutes.
                dataModel.StartDateTime = SelectedTimeCells.Min(x => (x as RoomBookingTimeSlotModel).CellStartDateTime).ToString("s");
                dataModel.Bookings = new List<RoomBookingReserveBookingDataModel>();
                var strDateTimeEnd = SelectedTimeCells.Max(x => (x as RoomBookingTimeSlotModel).CellStartDateTime).AddMinutes(30);

                dataModel.Bookings.Add(new RoomBookingReserveBookingDataModel()
                {
                    SpaceId = Room.SpaceId,
                    EndDateTime = strDateTimeEnd.ToString("s")
                });

                try
                {
                    var result = await _cacheHelper.MakeBooking(dataModel);
                    var resultModel = AutoMapper.Mapper.Map<RoomBookingReserveResponseModel>(result);
                    // A non-blank BookingId counts as success. Errors are looked at only when
                    // there is no BookingId.
                    if ((resultModel != null) && (!String.IsNullOrWhiteSpace(resultModel.BookingId)))
                    {
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Booking Successful", null, "OK");
                        IsBusy = false;
                        await CoreMethods.PopToRoot(false);
                    }
                    else if ((resultModel != null) && (!String.IsNullOrWhiteSpace(resultModel.Errors)))
                    {
                        var strMess = "";
                        // Paragraph tags from the server text are removed, so <p>A</p><p>B</p>
                        // becomes "A B ".
                        strMess = resultModel.Errors.Replace("<p>", "");
                        strMess = strMess.Replace("</p>", " ");

                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(strMess, null, "OK");
                    }
                    else
                    {
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("An error occured while attempting to book room", null, "OK");
                    }
                }
                catch (Exception ex)
                {
                    if (ex is AppHttpException)
                    {
                        var httpEx = ex as AppHttpException;

                        if (httpEx.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // The retry clears IsBusy first so that the guard at the top does not
                            // drop the repeated booking.
                            Action actionSucceeded = async () =>
                            {
                                IsBusy = false;
                                await OnBookTapped(obj);
                            };

                            bool tokenHandled = await _tokenExpiryHandlingService
                                .HandleChallengeFromWebApi(httpEx.HttpHeaderList,
                                                           this, actionSucceeded);
                            if (tokenHandled)
                            {
                                // Returning here leaves IsBusy set until the retry action clears
                                // it.
                                return;
                            }
                        }
                    }
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("An error occured while attempting to book room", null, "OK");
                }
            }
            else
            {
                // Shown when no cells are selected, even though the busy guard passed.
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Please ensure at least 1 available timeslot is selected", null, "OK");
            }

            IsBusy = false;
        }
    }
}
