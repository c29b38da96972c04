/*
 * Drives a room-booking screen with two tabs: a search for bookable rooms, which can be simple or
 * advanced (date, time, duration and room), and a list of the signed-in user's reservations that
 * can be cancelled. Data comes from the injected cache helper, is mapped by AutoMapper into view
 * models, and is stored in bindable properties that raise change notifications. Init must run
 * before the view appears, because it sets the user id that GetData checks. Loading campuses then
 * selects one, and that setter starts either the simple search or the advanced-parameter load.
 * Each remote-calling method, on an HTTP 401, hands a retry callback to the token expiry service,
 * and IsBusy serves as both progress indicator and re-entry guard.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using AutoMapper;
using FreshMvvm;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenraLix.Features
{
    /// <summary>
    /// Page model bound by the bookings view. The view binds to its public properties and commands,
    /// and navigation to the booking page goes through CoreMethods.
    /// </summary>
    public class BookingsPageModel : FreshBasePageModel
    {
        private GlobalInitData _globalInitData;
        /// <summary>
        /// Set in Init from App.GlobalInitData. It supplies the current user id for StudentId and
        /// the logged-in user's email used to load reservations.
        /// </summary>
        public GlobalInitData GlobalInitData
        {
            get { return _globalInitData; }
            set
            {
                // Setters in this class return early on equal values, so bindings are only
                // notified of real changes.
                if (object.Equals(_globalInitData, value)) return;
                _globalInitData = value;
                this.RaisePropertyChanged("GlobalInitData");
            }
        }

        /// <summary>
        /// Copied from GlobalInitData in Init. GetData loads campuses only when this is non-empty
        /// and otherwise shows the search form error.
        /// </summary>
        private string StudentId;

        bool _isBusy;
        /// <summary>
        /// While true, the tap handlers, Search, OnAdvSearchTapped and DeleteBooking return
        /// immediately. Any path that sets it must clear it again, or later taps are ignored.
        /// </summary>
        public bool IsBusy
        {
            set
            {
                if (_isBusy == value) { return; }
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
            get
            {
                return _isBusy;
            }
        }

        int _selectedTab;
        /// <summary>
        /// Index 0 is the search tab and 1 is My Bookings, following the order of SegmentItems.
        /// </summary>
        public int SegmentSelectedTab
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                if (_selectedTab == value) { return; }
                _selectedTab = value;
                RaisePropertyChanged("SegmentSelectedTab");

                // Only tab 0 shows the search area. Moving to any other tab reloads reservations
                // every time, while returning to tab 0 does not rerun the search.
                ShowSearch = value == 0;

                if (!ShowSearch)
                {
                    // Not awaited, so the setter returns while reservations load; IsBusy reflects
                    // the load in progress.
                    GetMyBookings();
                }
            }
        }

        /// <summary>
        /// The order of these entries defines the tab indexes that SegmentSelectedTab reacts to.
        /// </summary>
        private List<string> _segmentItems = new List<string> { "New Booking", "My Bookings" };
        public List<string> SegmentItems
        {
            get { return _segmentItems; }
            set
            {
                if (object.Equals(_segmentItems, value)) return;
                _segmentItems = value;
                this.RaisePropertyChanged("SegmentItems");
            }
        }

        /// <summary>
        /// Starts at 2 to match the two SegmentItems entries. Nothing here keeps the two values in
        /// step if either changes.
        /// </summary>
        private int _segmentItemsCount = 2;
        public int SegmentItemsCount
        {
            get { return _segmentItemsCount; }
            set
            {
                if (_segmentItemsCount == value) { return; }
                _segmentItemsCount = value;
                this.RaisePropertyChanged("SegmentItemsCount");
            }
        }

        bool _showAdvancedSearch;
        /// <summary>
        /// Chooses what campus and restricted-room changes trigger: false reruns Search, true
        /// reloads the advanced parameters. OnAdvancedSearchDisplayTapped flips it.
        /// </summary>
        public bool ShowAdvancedSearch
        {
            set
            {
                if (_showAdvancedSearch == value) { return; }
                _showAdvancedSearch = value; ;
                RaisePropertyChanged("ShowAdvancedSearch");
            }
            get
            {
                return _showAdvancedSearch;
            }
        }

        /// <summary>
        /// Defaults to true because tab 0, the search tab, is selected initially.
        /// </summary>
        private bool _showSearch = true;
        public bool ShowSearch
        {
            get { return _showSearch; }
            set
            {
                if (_showSearch == value) { return; }
                _showSearch = value;
                this.RaisePropertyChanged("ShowSearch");
            }
        }

        private ICommand _advancedSearchDisplayCommand;
        public ICommand AdvancedSearchDisplayCommand
        {
            get { return _advancedSearchDisplayCommand; }
            private set
            {
                if (object.Equals(_advancedSearchDisplayCommand, value)) return;
                _advancedSearchDisplayCommand = value;
                this.RaisePropertyChanged("AdvancedSearchDisplayCommand");
            }
        }

        private ICommand _searchResultTapCommand;
        public ICommand SearchResultTapCommand
        {
            get { return _searchResultTapCommand; }
            private set
            {
                if (object.Equals(_searchResultTapCommand, value)) return;
                _searchResultTapCommand = value;
                this.RaisePropertyChanged("SearchResultTapCommand");
            }
        }

        private string _searchFormError;
        /// <summary>
        /// Message for failures to load campuses, shown through ShowSearchFormError. GetData clears
        /// both before each load.
        /// </summary>
        public string SearchFormError
        {
            get { return _searchFormError; }
            set
            {
                if (String.Equals(_searchFormError, value, StringComparison.Ordinal)) return;
                _searchFormError = value;
                this.RaisePropertyChanged("SearchFormError");
            }
        }

        private bool _showSearchFormError;
        public bool ShowSearchFormError
        {
            get { return _showSearchFormError; }
            set
            {
                if (_showSearchFormError == value) { return; }
                _showSearchFormError = value;
                this.RaisePropertyChanged("ShowSearchFormError");
            }
        }

        private string _advSearchFormError;
        public string AdvSearchFormError
        {
            get { return _advSearchFormError; }
            set
            {
                if (String.Equals(_advSearchFormError, value, StringComparison.Ordinal)) return;
                _advSearchFormError = value;
                this.RaisePropertyChanged("AdvSearchFormError");
            }
        }

        private bool _showAdvSearchFormError;
        public bool ShowAdvSearchFormError
        {
            get { return _showAdvSearchFormError; }
            set
            {
                if (_showAdvSearchFormError == value) { return; }
                _showAdvSearchFormError = value;
                this.RaisePropertyChanged("ShowAdvSearchFormError");
            }
        }

        private string _searchFunctionError = "";
        /// <summary>
        /// Shared by the simple and advanced searches. Each search clears it first, then sets it
        /// for empty results or errors, together with ShowSearchFunctionError.
        /// </summary>
        public string SearchFunctionError
        {
            get { return _searchFunctionError; }
            set
            {
                if (String.Equals(_searchFunctionError, value, StringComparison.Ordinal)) return;
                _searchFunctionError = value;
                this.RaisePropertyChanged("SearchFunctionError");
            }
        }

        private bool _showSearchFunctionError;
        public bool ShowSearchFunctionError
        {
            get { return _showSearchFunctionError; }
            set
            {
                if (_showSearchFunctionError == value) { return; }
                _showSearchFunctionError = value;
                this.RaisePropertyChanged("ShowSearchFunctionError");
            }
        }

        private string _reservationsError = "";
        /// <summary>
        /// Has no separate visibility flag; an empty string means no message. GetMyBookings resets
        /// it at the start of each load.
        /// </summary>
        public string ReservationsError
        {
            get { return _reservationsError; }
            set
            {
                if (String.Equals(_reservationsError, value, StringComparison.Ordinal)) return;
                _reservationsError = value;
                this.RaisePropertyChanged("ReservationsError");
            }
        }

        /// <summary>
        /// Computed, so it has no setter to raise its own notification; the Reservations setter
        /// raises it instead.
        /// </summary>
        public bool ReservationsAvailable => (Reservations != null && Reservations.Count > 0);

        private ICommand _myBookingTapCommand;
        public ICommand MyBookingTapCommand
        {
            get { return _myBookingTapCommand; }
            private set
            {
                if (object.Equals(_myBookingTapCommand, value)) return;
                _myBookingTapCommand = value;
                this.RaisePropertyChanged("MyBookingTapCommand");
            }
        }

        private ICommand _refreshMyBookingsCommand;
        public ICommand RefreshMyBookingsCommand
        {
            get { return _refreshMyBookingsCommand; }
            private set
            {
                if (object.Equals(_refreshMyBookingsCommand, value)) return;
                _refreshMyBookingsCommand = value;
                this.RaisePropertyChanged("RefreshMyBookingsCommand");
            }
        }

        private List<RoomBookingLocationModel> _campuses;
        public List<RoomBookingLocationModel> Campuses
        {
            get { return _campuses; }
            set
            {
                if (object.Equals(_campuses, value)) return;
                _campuses = value;
                this.RaisePropertyChanged("Campuses");
            }
        }

        RoomBookingLocationModel _selectedCampus;
        /// <summary>
        /// Picking a campus reloads whichever search mode is active, so the result lists always
        /// belong to the selected campus.
        /// </summary>
        public RoomBookingLocationModel SelectedCampus
        {
            get
            {
                return _selectedCampus;
            }
            set
            {
                if (object.Equals(_selectedCampus, value)) return;

                // Null values are ignored, so the selection can never be cleared. GetCampuses
                // relies on this when a previously chosen campus is missing from a reloaded list.
                if (value != null)
                {
                    _selectedCampus = value;
                    RaisePropertyChanged("SelectedCampus");
                    if (!ShowAdvancedSearch)
                    {
                        // Search returns at once while IsBusy is true. During GetData the flag is
                        // already set when GetCampuses assigns the first campus, so without this
                        // reset the initial search would be skipped.
                        IsBusy = false;
                        Search();
                    }
                    else
                    {
                        // GetAdvancedData has no IsBusy guard, so no reset is needed on this
                        // branch.
                        GetAdvancedData();
                    }
                }
            }
        }

        bool _incRestrictedRoomsValue;
        /// <summary>
        /// Private backing property that raises the public IncRestrictedRooms notification, so
        /// bindings update whichever of the two is assigned.
        /// </summary>
        private bool _incRestrictedRooms
        {
            set
            {
                if (_incRestrictedRoomsValue == value) { return; }
                _incRestrictedRoomsValue = value;
                RaisePropertyChanged("IncRestrictedRooms");
                RaisePropertyChanged("_incRestrictedRooms");
            }
            get
            {
                return _incRestrictedRoomsValue;
            }
        }
        /// <summary>
        /// Toggling whether restricted rooms are included reruns the active search mode with the
        /// new flag. This mirrors SelectedCampus.
        /// </summary>
        public bool IncRestrictedRooms
        {
            get
            {
                return _incRestrictedRooms;
            }
            set
            {
                if (IncRestrictedRooms == value) return;
                _incRestrictedRooms = value;
                if (!ShowAdvancedSearch)
                {
                    IsBusy = false;
                    Search();
                }
                else
                {
                    GetAdvancedData();
                }
                // Raised after the reload has started; the private setter has already raised it
                // once.
                RaisePropertyChanged("IncRestrictedRooms");
            }
        }

        private List<RoomBookingAllowedDurationModel> _advSearchDurations = new List<RoomBookingAllowedDurationModel>();
        /// <summary>
        /// Durations allowed by the advanced search parameters. The Minutes of the chosen entry are
        /// sent with an advanced search and passed to the booking page.
        /// </summary>
        public List<RoomBookingAllowedDurationModel> AdvSearchDurations
        {
            get { return _advSearchDurations; }
            set
            {
                if (object.Equals(_advSearchDurations, value)) return;
                _advSearchDurations = value;
                this.RaisePropertyChanged("AdvSearchDurations");
            }
        }

        RoomBookingAllowedDurationModel _advSearchSelectedDuration;
        /// <summary>
        /// Null means no duration was chosen. OnAdvSearchTapped then sends an empty string and the
        /// booking page receives a null Duration.
        /// </summary>
        public RoomBookingAllowedDurationModel AdvSearchSelectedDuration
        {
            get
            {
                return _advSearchSelectedDuration;
            }
            set
            {
                if (object.Equals(_advSearchSelectedDuration, value)) return;

                _advSearchSelectedDuration = value;
                RaisePropertyChanged("AdvSearchSelectedDuration");
            }
        }

        /// <summary>
        /// Defaults to today, with the maximum defaulting to tomorrow, until GetAdvancedData
        /// replaces both with the server's date bounds. Clearing the form resets the selected date
        /// to this minimum.
        /// </summary>
        DateTime _advSearchMinDate = DateTime.Now;
        public DateTime AdvSearchMinDate
        {
            set
            {
                if (DateTime.Equals(_advSearchMinDate, value)) { return; }
                _advSearchMinDate = value;
                RaisePropertyChanged("AdvSearchMinDate");
            }
            get
            {
                return _advSearchMinDate;
            }
        }

        DateTime _advSearchMaxDate = DateTime.Now.AddDays(1);
        public DateTime AdvSearchMaxDate
        {
            set
            {
                if (DateTime.Equals(_advSearchMaxDate, value)) { return; }
                _advSearchMaxDate = value;
                RaisePropertyChanged("AdvSearchMaxDate");
            }
            get
            {
                return _advSearchMaxDate;
            }
        }

        DateTime _advSearchSelectedDate = DateTime.Now;
        /// <summary>
        /// Also raises AdvSearchSelectedDateTime, because that property is computed from this date
        /// and the time string.
        /// </summary>
        public DateTime AdvSearchSelectedDate
        {
            set
            {
                if (DateTime.Equals(_advSearchSelectedDate, value)) { return; }
                _advSearchSelectedDate = value;
                RaisePropertyChanged("AdvSearchSelectedDateTime");
                RaisePropertyChanged("AdvSearchSelectedDate");
            }
            get
            {
                return _advSearchSelectedDate;
            }
        }

        /// <summary>
        /// Picker columns built by GenerateTimePickerData. These are plain fields, so they raise no
        /// change notifications of their own.
        /// </summary>
        public ObservableCollection<object> Minute;
        public ObservableCollection<object> Hour;
        public ObservableCollection<object> Format;

        private ObservableCollection<object> _advSelectTime;
        /// <summary>
        /// Holds the three picker columns in the order hour, minute, AM/PM.
        /// ResetTimePickerSelectedItem only works when exactly three are present and reads them in
        /// that order.
        /// </summary>
        public ObservableCollection<object> AdvSelectTime
        {
            get { return _advSelectTime; }
            set
            {
                if (object.Equals(_advSelectTime, value)) return;
                _advSelectTime = value;
                this.RaisePropertyChanged("AdvSelectTime");
            }
        }

        private ICommand _advSearchTimePkCommand;
        public ICommand AdvSearchTimePkCommand
        {
            get { return _advSearchTimePkCommand; }
            set
            {
                if (object.Equals(_advSearchTimePkCommand, value)) return;
                _advSearchTimePkCommand = value;
                this.RaisePropertyChanged("AdvSearchTimePkCommand");
            }
        }

        string _advSearchSelectedTimeStr;
        /// <summary>
        /// Time text in the form hh:mm tt, for example 03:30 PM. An advanced search requires it to
        /// be non-blank, AdvSearchSelectedDateTime parses it, and OnAdvSearchTapped reformats it
        /// for the request.
        /// </summary>
        public string AdvSearchSelectedTimeStr
        {
            set
            {
                if (String.Equals(_advSearchSelectedTimeStr, value, StringComparison.Ordinal)) { return; }
                _advSearchSelectedTimeStr = value;
                RaisePropertyChanged("AdvSearchSelectedDateTime");
                RaisePropertyChanged("AdvSearchSelectedTimeStr");
            }
            get
            {
                return _advSearchSelectedTimeStr;
            }
        }

        object _advSearchSelectedTime;
        /// <summary>
        /// The three selected picker items, one per column, set by ResetTimePickerSelectedItem so
        /// the picker shows the default time.
        /// </summary>
        public object AdvSearchSelectedTime
        {
            set
            {
                if (object.Equals(_advSearchSelectedTime, value)) { return; }
                _advSearchSelectedTime = value;
                RaisePropertyChanged("AdvSearchSelectedTime");
            }
            get
            {
                return _advSearchSelectedTime;
            }
        }

        ICommand _advSelectTimeOkButtonCommand;
        public ICommand AdvSelectTimeOkButtonCommand
        {
            get { return _advSelectTimeOkButtonCommand; }
            set
            {
                if (object.Equals(_advSelectTimeOkButtonCommand, value)) return;
                _advSelectTimeOkButtonCommand = value;
                this.RaisePropertyChanged("AdvSelectTimeOkButtonCommand");
            }
        }

        bool _advSearchTimePKOpen;
        /// <summary>
        /// Bound to whether the time picker is open. OnAdvSearchTimePkTapped sets it to true.
        /// </summary>
        public bool AdvSearchTimePKOpen
        {
            set
            {
                if (_advSearchTimePKOpen == value) { return; }
                _advSearchTimePKOpen = value;
                RaisePropertyChanged("AdvSearchTimePKOpen");
            }
            get
            {
                return _advSearchTimePKOpen;
            }
        }

        /// <summary>
        /// Joins the date as yyyy MM dd with the time string and parses the result exactly. For
        /// example, a date plus 03:30 PM gives a value at 15:30 that day. The picker's two-digit
        /// hours match the hh pattern. If the time is null or malformed, the parse fails and
        /// DateTime.MinValue is returned.
        /// </summary>
        public DateTime AdvSearchSelectedDateTime
        {
            get
            {
                DateTime advSearchSelectedDateTime = DateTime.MinValue;
                var formatedDateTime = String.Format("{0} {1}", AdvSearchSelectedDate.ToString("yyyy MM dd"), AdvSearchSelectedTimeStr);

                DateTime.TryParseExact(formatedDateTime, "yyyy MM dd hh:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out advSearchSelectedDateTime);

                return advSearchSelectedDateTime;
            }
        }

        private List<RoomBookingRoomModel> _advSearchRooms = new List<RoomBookingRoomModel>();
        /// <summary>
        /// Rooms allowed for advanced search. GetAdvancedData treats an empty list as a sign that
        /// the advanced controls have not been set up yet.
        /// </summary>
        public List<RoomBookingRoomModel> AdvSearchRooms
        {
            get { return _advSearchRooms; }
            set
            {
                if (object.Equals(_advSearchRooms, value)) return;
                _advSearchRooms = value;
                this.RaisePropertyChanged("AdvSearchRooms");
            }
        }

        RoomBookingRoomModel _advSearchSelectedRoomValue;
        /// <summary>
        /// Private backing property that raises both names, so a binding to either updates.
        /// </summary>
        private RoomBookingRoomModel _advSearchSelectedRoom
        {
            get
            {
                return _advSearchSelectedRoomValue;
            }
            set
            {
                if (object.Equals(_advSearchSelectedRoomValue, value)) return;

                _advSearchSelectedRoomValue = value;
                RaisePropertyChanged("AdvSearchSelectedRoom");
                RaisePropertyChanged("_advSearchSelectedRoom");
            }

        }
        /// <summary>
        /// Null means any room. When a room is set, its SpaceId and IsRestricted flag are sent with
        /// an advanced search.
        /// </summary>
        public RoomBookingRoomModel AdvSearchSelectedRoom
        {
            get
            {
                return _advSearchSelectedRoom;
            }
            set
            {
                if (object.Equals(AdvSearchSelectedRoom, value)) return;
                this._advSearchSelectedRoom = value;
                RaisePropertyChanged("AdvSearchSelectedRoom");
            }
        }

        private ICommand _clearAdvancedSearchCommand;
        public ICommand ClearAdvancedSearchCommand
        {
            get { return _clearAdvancedSearchCommand; }
            set
            {
                if (object.Equals(_clearAdvancedSearchCommand, value)) return;
                _clearAdvancedSearchCommand = value;
                this.RaisePropertyChanged("ClearAdvancedSearchCommand");
            }
        }

        private ICommand _advSearchCommand;
        public ICommand AdvSearchCommand
        {
            get { return _advSearchCommand; }
            set
            {
                if (object.Equals(_advSearchCommand, value)) return;
                _advSearchCommand = value;
                this.RaisePropertyChanged("AdvSearchCommand");
            }
        }

        private List<RoomBookingRoomModel> _searchResults = new List<RoomBookingRoomModel>();
        /// <summary>
        /// Every search assigns a new list instead of changing this one, so the setter raises the
        /// notification. The list is emptied before each request so stale results disappear.
        /// </summary>
        public List<RoomBookingRoomModel> SearchResults
        {
            get { return _searchResults; }
            set
            {
                if (object.Equals(_searchResults, value)) return;
                _searchResults = value;
                this.RaisePropertyChanged("SearchResults");
            }
        }

        private List<RoomBookingReservationModel> _reservations = new List<RoomBookingReservationModel>();
        /// <summary>
        /// DeleteBooking assigns a filtered copy rather than removing an item, so this setter runs
        /// and ReservationsAvailable is refreshed.
        /// </summary>
        public List<RoomBookingReservationModel> Reservations
        {
            get { return _reservations; }
            set
            {
                if (object.Equals(_reservations, value)) return;
                _reservations = value;
                this.RaisePropertyChanged("ReservationsAvailable");
                this.RaisePropertyChanged("Reservations");
            }
        }

        public bool ShowExtraPadding;

        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        /// <summary>
        /// Stores the injected services and wires each command to its handler. AdvSearchCommand
        /// wraps the Task-returning handler in an async lambda.
        /// </summary>
        public BookingsPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;

            AdvancedSearchDisplayCommand = new Command(OnAdvancedSearchDisplayTapped);
            ClearAdvancedSearchCommand = new Command(OnClearAdvancedSearchTapped);
            SearchResultTapCommand = new Command(OnSearchResultTapped);
            MyBookingTapCommand = new Command(OnMyBookingTapped);
            RefreshMyBookingsCommand = new Command(OnRefreshMyBookingsTapped);
            AdvSearchTimePkCommand = new Command(OnAdvSearchTimePkTapped);
            AdvSelectTimeOkButtonCommand = new Command(OnAdvSelectTimeOkTapped);
            AdvSearchCommand = new Command(async obj => await OnAdvSearchTapped(obj));
        }

        /// <summary>
        /// App.GlobalInitData must be set before this page model is initialised, because
        /// CurrentUserId is read from it directly.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            GlobalInitData = App.GlobalInitData;
            StudentId = this.GlobalInitData.CurrentUserId;
        }

        /// <summary>
        /// Runs each time the view appears, so campuses and the default selection are reloaded on
        /// every return to the page. GetData is started without being awaited.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            GetData();
        }

        /// <summary>
        /// Holds IsBusy for the whole campus load. Without a user id, it only reports the form
        /// error.
        /// </summary>
        private async Task GetData()
        {
            IsBusy = true;
            SearchFormError = "";
            ShowSearchFormError = false;
            if (!string.IsNullOrEmpty(StudentId))
            {
                await GetCampuses(false);
            }
            else
            {
                SearchFormError = "An error occured while loading Search controls";
                ShowSearchFormError = true;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Fetches the locations through the cache helper, maps them, and then chooses
        /// SelectedCampus. That setter starts the matching search.
        /// </summary>
        private async Task GetCampuses(bool refresh = false)
        {
            try
            {
                List<RoomBookingLocationDataModel> campuses = await _cacheHelper.GetRoomBookingLocations("roombooking_locations", true);
                Campuses = Mapper.Map<List<RoomBookingLocationModel>>(campuses);
            }
            catch (Exception ex)
            {
                // Errors other than a 401 that the service handles fall through silently. Campuses
                // keeps its previous value, so the check below shows an error only if no campus
                // list is available.
                if (ex is AppHttpException)
                {
                    AppHttpException ourEx = ex as AppHttpException;
                    if (ourEx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // After re-authentication the callback clears IsBusy and reruns the campus
                        // load with the same argument.
                        Action onReauthenticateComplete = new Action(async () => {
                            IsBusy = false;
                            await GetCampuses(refresh);
                        });
                        bool reauthenticating = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(ourEx.HttpHeaderList, this, onReauthenticateComplete);
                        // While the service is re-authenticating, campus selection is skipped; the
                        // callback performs it later.
                        if (reauthenticating)
                        {
                            return;
                        }
                    }
                }
            }

            if (Campuses != null && Campuses.Count > 0)
            {
                if (SelectedCampus == null)
                {
                    // Prefers the campus whose code is CWE and falls back to the first campus in
                    // the list.
                    if (Campuses.Any(x => x.CampusCode == "CWE"))
                    {
                        SelectedCampus = Campuses.Find(x => x.CampusCode == "CWE");
                    }
                    else
                    {
                        SelectedCampus = Campuses[0];
                    }
                }
                else
                {
                    // The newly mapped list holds new objects, so the previous campus is found
                    // again by CampusCode. If it is gone, Find returns null, the setter ignores
                    // it, and the old selection stays.
                    SelectedCampus = Campuses.Find(x => x.CampusCode == SelectedCampus.CampusCode);
                }
            }
            else
            {
                SearchFormError = "An error occured while loading Search controls";
                ShowSearchFormError = true;
            }
        }

        /// <summary>
        /// Loads the date range, durations and rooms for the selected campus's categories and the
        /// restricted-rooms flag. Unlike Search, it has no IsBusy guard, so it always runs.
        /// </summary>
        private async Task GetAdvancedData()
        {
            IsBusy = true;
            ShowAdvSearchFormError = false;
            AdvSearchFormError = "";
            RoomBookingAdvSearchParamModel advSearchParams = null;
            try
            {
                // Requires SelectedCampus to be set, since its CategoryIds are read directly.
                RoomBookingAdvSearchParamDataModel advSearchParamData = await _cacheHelper.GetAdvSearchParamaters(SelectedCampus.CategoryIds, IncRestrictedRooms);
                advSearchParams = Mapper.Map<RoomBookingAdvSearchParamModel>(advSearchParamData);
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    AppHttpException ourEx = ex as AppHttpException;
                    if (ourEx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        Action onReauthenticateComplete = new Action(async () => {
                            IsBusy = false;
                            await GetAdvancedData();
                        });
                        bool reauthenticating = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(ourEx.HttpHeaderList, this, onReauthenticateComplete);
                        if (reauthenticating)
                        {
                            return;
                        }
                    }
                }
            }

            // An empty room list marks the first load, which sets up every control. Later loads
            // only replace the rooms, so the chosen date, time and duration are kept.
            if (AdvSearchRooms == null || AdvSearchRooms.Count == 0)
            {
                // A MaxSearchDate later than DateTime.MinValue is taken as proof that dates were
                // returned. Durations and rooms must also be non-empty, or the error is shown
                // instead.
                if (advSearchParams != null &&
                    advSearchParams.MaxSearchDate.Date > DateTime.MinValue &&
                    advSearchParams.AllowedSearchDurations != null && advSearchParams.AllowedSearchDurations.Count > 0 &&
                    advSearchParams.AllowedSearchRooms != null && advSearchParams.AllowedSearchRooms.Count > 0)
                {
                    // Builds the time picker columns and its default selection before the date
                    // bounds are applied.
                    GenerateTimePickerData();

                    AdvSearchMinDate = advSearchParams.MinSearchDate.Date;
                    AdvSearchMaxDate = advSearchParams.MaxSearchDate.Date;
                    AdvSearchDurations = advSearchParams.AllowedSearchDurations;
                    AdvSearchRooms = advSearchParams.AllowedSearchRooms;
                    // The selected date starts at the earliest allowed date, not at today.
                    AdvSearchSelectedDate = AdvSearchMinDate.Date;
                }
                else
                {
                    AdvSearchFormError = "An error occured loading Advanced Search controls";
                    ShowAdvSearchFormError = true;
                }

            }
            else
            {
                // A change of campus or of the restricted flag can change the allowed rooms, so
                // only the room list is replaced here.
                if (advSearchParams != null && advSearchParams.AllowedSearchRooms != null && advSearchParams.AllowedSearchRooms.Count > 0)
                {
                    //the selected room is not kept otherwise
                    RoomBookingRoomModel tempSelectedRoom = AdvSearchSelectedRoom;
                    AdvSearchRooms = advSearchParams.AllowedSearchRooms;
                    // The new list contains new objects, so the room is matched again by SpaceId.
                    // A room that no longer appears in the new list is not re-selected.
                    if (tempSelectedRoom != null && AdvSearchRooms != null && AdvSearchRooms.Exists(x => x.SpaceId == tempSelectedRoom.SpaceId))
                    {
                        AdvSearchSelectedRoom = AdvSearchRooms.Find(x => x.SpaceId == tempSelectedRoom.SpaceId);
                    }
                }
                else
                {
                    AdvSearchFormError = "An error occured loading Advanced Search controls";
                    ShowAdvSearchFormError = true;
                }

            }

            IsBusy = false;
        }

        /// <summary>
        /// Ignored while busy. Turning advanced search off reruns the simple search for the current
        /// campus; turning it on loads the advanced parameters.
        /// </summary>
        public async void OnAdvancedSearchDisplayTapped(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            ShowAdvancedSearch = !ShowAdvancedSearch;
            if (!ShowAdvancedSearch)
            {
                await Search();
            }
            else
            {
                await GetAdvancedData();
            }
        }

        /// <summary>
        /// Resets the date to the minimum, the time to the next half-hour slot, and clears the
        /// duration and room. No search is rerun.
        /// </summary>
        public async void OnClearAdvancedSearchTapped(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            if (ShowAdvancedSearch)
            {
                AdvSearchSelectedDate = AdvSearchMinDate;
                ResetTimePickerSelectedItem();
                AdvSearchSelectedDuration = null;
                AdvSearchSelectedRoom = null;
            }
        }

        /// <summary>
        /// Simple search for the selected campus. Returns at once while busy. Without a campus that
        /// has LocationIds, it only clears the error message.
        /// </summary>
        private async Task Search()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            SearchFunctionError = "";
            ShowSearchFunctionError = false;
            if (SelectedCampus != null && !String.IsNullOrEmpty(SelectedCampus.LocationIds))
            {
                SearchResults = new List<RoomBookingRoomModel>();
                try
                {
                    List<RoomBookingRoomDataModel> searchResults = await _cacheHelper.GetRoomBookingSearchResults(SelectedCampus.LocationIds, IncRestrictedRooms);
                    SearchResults = Mapper.Map<List<RoomBookingRoomModel>>(searchResults);
                    // A null mapping result and an empty one are both reported as no rooms found.
                    if (SearchResults == null || SearchResults.Count == 0)
                    {
                        SearchFunctionError = "No Study Rooms Found";
                        ShowSearchFunctionError = true;
                    }
                }
                catch (Exception ex)
                {
                    if (ex is AppHttpException)
                    {
                        AppHttpException ourEx = ex as AppHttpException;
                        if (ourEx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            // The failed attempt leaves IsBusy true, which Search's own guard
                            // would reject. The callback therefore clears the flag before
                            // retrying.
                            Action onReauthenticateComplete = new Action(async () => {
                                IsBusy = false;
                                await Search();
                            });
                            bool reauthenticating = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(ourEx.HttpHeaderList, this, onReauthenticateComplete);
                            if (reauthenticating)
                            {
                                // Returns with IsBusy still true, which blocks guarded commands
                                // until the retry callback runs.
                                return;
                            }
                        }
                    }

                    // Reached for errors other than a 401, and for a 401 that the service does not
                    // take over.
                    SearchFunctionError = "An error occured while performing Search";
                    ShowSearchFunctionError = true;
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Restricted rooms open in the external browser; any other room opens the booking page.
        /// Ignored while busy.
        /// </summary>
        public async void OnSearchResultTapped(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            RoomBookingRoomModel room = (RoomBookingRoomModel)obj;
            if (room != null && room.IsRestricted)
            {
                Uri restrictedRoomUri;
                // The URL is the room's RestrictedRoomUrl followed directly by its SpaceId, with
                // no separator. If Uri.TryCreate fails, nothing happens.
                if (Uri.TryCreate(String.Format("{0}{1}", room.RestrictedRoomUrl, room.SpaceId), UriKind.RelativeOrAbsolute, out restrictedRoomUri))
                {
                    await BrowserActions.TryOpenBrowser(restrictedRoomUri, BrowserLaunchMode.External);
                }
            }
            else
            {
                // AdvSearch tells the booking page whether the DateTime and Duration fields below
                // were filled.
                RoomBookingSearchSelectModel selectResult = new RoomBookingSearchSelectModel { SpaceId = room.SpaceId, CampusName = SelectedCampus.CampusName, AdvSearch = ShowAdvancedSearch };
                if (ShowAdvancedSearch)
                {
                    // Takes the parsed picker date and time, which is DateTime.MinValue if parsing
                    // fails. Duration is null when no duration was chosen.
                    selectResult.DateTime = AdvSearchSelectedDateTime;
                    selectResult.Duration = AdvSearchSelectedDuration?.Minutes;
                }

                // Pushes the booking page non-modally, with animation, passing the selection as
                // its init data.
                await CoreMethods.PushPageModel<BookingsBookPageModel>(selectResult, false, true);
            }
        }

        /// <summary>
        /// Loads reservations for the logged-in user's email. It sets IsBusy but does not check it
        /// first.
        /// </summary>
        private async Task GetMyBookings()
        {
            IsBusy = true;

            ReservationsError = "";
            try
            {
                // Uses an empty email when there is no logged-in user.
                string loggedInUserPrimaryEmail = this.GlobalInitData.LoggedInUser != null ? this.GlobalInitData.LoggedInUser.Email : "";
                List<RoomBookingReservationDataModel> reservations = await _cacheHelper.GetRoomBookingReservations(loggedInUserPrimaryEmail);
                Reservations = Mapper.Map<List<RoomBookingReservationModel>>(reservations);
                // An empty or null result leaves ReservationsAvailable false and shows the
                // no-bookings message.
                if (Reservations == null || Reservations.Count == 0)
                {
                    ReservationsError = "No Bookings Found";
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    AppHttpException ourEx = ex as AppHttpException;
                    if (ourEx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // The callback clears IsBusy before reloading, because the early return
                        // below leaves the flag set.
                        Action onReauthenticateComplete = new Action(async () => {
                            IsBusy = false;
                            await GetMyBookings();
                        });
                        bool reauthenticating = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(ourEx.HttpHeaderList, this, onReauthenticateComplete);
                        if (reauthenticating)
                        {
                            return;
                        }
                    }
                }

                // Reached for errors other than a 401, and for a 401 that the service does not
                // take over.
                ReservationsError = "An error occured while loading MyBookings";
            }

            IsBusy = false;
        }

        /// <summary>
        /// Only reservations with a BookingId respond to a tap. Those marked in progress cannot be
        /// deleted; any other reservation asks for confirmation, with its ItemName as the dialog
        /// title.
        /// </summary>
        public async void OnMyBookingTapped(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            RoomBookingReservationModel selectedReservation = (RoomBookingReservationModel)obj;
            if (selectedReservation != null && !String.IsNullOrEmpty(selectedReservation.BookingId))
            {
                if (selectedReservation.BookingInProgress)
                {
                    await UserDialogs.Instance.AlertAsync("Booking already in progress, unable to delete", "Note", "OK");
                }
                else
                {
                    bool answer = await UserDialogs.Instance.ConfirmAsync("Do you wish to delete this booking?", selectedReservation.ItemName, "OK", "Cancel");
                    if (answer)
                    {
                        // DeleteBooking has its own IsBusy guard and shows the outcome dialog
                        // itself.
                        await DeleteBooking(selectedReservation);
                    }
                }
            }
        }

        /// <summary>
        /// Reloads My Bookings on request. Ignored while busy.
        /// </summary>
        public async void OnRefreshMyBookingsTapped(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            GetMyBookings();
        }

        /// <summary>
        /// Opens the time picker. The explicit notification fires even when the flag is already
        /// true, which the equality check in the setter would otherwise suppress.
        /// </summary>
        public async void OnAdvSearchTimePkTapped(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            AdvSearchTimePKOpen = true;
            RaisePropertyChanged("AdvSearchTimePKOpen");
        }

        /// <summary>
        /// Accepts Syncfusion picker selection arguments, whose NewValue holds the three chosen
        /// items in column order. For example, 03, 30 and PM become 03:30 PM. Any other argument is
        /// ignored, and busy state is not checked.
        /// </summary>
        public async void OnAdvSelectTimeOkTapped(object obj)
        {
            if (obj != null && obj is Syncfusion.SfPicker.XForms.SelectionChangedEventArgs)
            {
                Syncfusion.SfPicker.XForms.SelectionChangedEventArgs selectedArgs = obj as Syncfusion.SfPicker.XForms.SelectionChangedEventArgs;
                if (selectedArgs.NewValue != null && selectedArgs.NewValue is Collection<object>)
                {
                    Collection<object> stringCollection = selectedArgs.NewValue as Collection<object>;
                    AdvSearchSelectedTimeStr = string.Format("{0}:{1} {2}", stringCollection[0], stringCollection[1], stringCollection[2]);
                    RaisePropertyChanged("AdvSearchSelectedTimeStr");
                }
            }
        }

        /// <summary>
        /// Advanced search. It needs a campus with LocationIds, a non-blank time and a date later
        /// than DateTime.MinValue; otherwise it only clears the error message. Returns at once
        /// while busy.
        /// </summary>
        public async Task OnAdvSearchTapped(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            SearchFunctionError = "";
            ShowSearchFunctionError = false;
            if (SelectedCampus != null && !String.IsNullOrEmpty(SelectedCampus.LocationIds) && !String.IsNullOrWhiteSpace(AdvSearchSelectedTimeStr))
            {
                if (AdvSearchSelectedDate.Date > DateTime.MinValue)
                {
                    SearchResults = new List<RoomBookingRoomModel>();

                    try
                    {
                        // Turns 03:30 PM into 03-30-PM. The request string is then the date as
                        // yyyy-MM-dd, a dash, and that text.
                        String timeStr = AdvSearchSelectedTimeStr.Replace(":", "-");
                        timeStr = timeStr.Replace(" ", "-");
                        String dateTimeStr = AdvSearchSelectedDate.ToString("yyyy-MM-dd") + "-" + timeStr;
                        // Filters that were not chosen are sent as empty strings. With no room
                        // selected, the restricted flag for the room is sent as false.
                        List<RoomBookingRoomDataModel> searchResults = await _cacheHelper.GetRoomBookingAdvSearchResults(SelectedCampus.LocationIds, IncRestrictedRooms,
                                                                                                                            dateTimeStr,
                                                                                                                            AdvSearchSelectedDuration != null ? AdvSearchSelectedDuration.Minutes.ToString() : "",
                                                                                                                             AdvSearchSelectedRoom != null ? AdvSearchSelectedRoom.SpaceId : "",
                                                                                                                              AdvSearchSelectedRoom != null ? AdvSearchSelectedRoom.IsRestricted : false
                                                                                                                             );
                        SearchResults = Mapper.Map<List<RoomBookingRoomModel>>(searchResults);
                        if (SearchResults == null || SearchResults.Count == 0)
                        {
                            SearchFunctionError = "No Study Rooms Found";
                            ShowSearchFunctionError = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex is AppHttpException)
                        {
                            AppHttpException ourEx = ex as AppHttpException;
                            if (ourEx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                // The retry reuses the same command argument, after clearing the
                                // IsBusy that the early return leaves set.
                                Action onReauthenticateComplete = new Action(async () => {
                                    IsBusy = false;
                                    await OnAdvSearchTapped(obj);
                                });
                                bool reauthenticating = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(ourEx.HttpHeaderList, this, onReauthenticateComplete);
                                if (reauthenticating)
                                {
                                    return;
                                }
                            }
                        }

                        // Reached for errors other than a 401, and for a 401 that the service does
                        // not take over.
                        SearchFunctionError = "An error occured while performing Search";
                        ShowSearchFunctionError = true;
                    }
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Cancels one booking and reports the result in a dialog. The three outcomes are:
        /// cancelled, an error message from the service, or a generic failure.
        /// </summary>
        private async Task DeleteBooking(RoomBookingReservationModel booking)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                RoomBookingCancellationDataModel cancellationResult = await _cacheHelper.CancelRoomBooking(booking.BookingId);
                RoomBookingCancellationModel model = Mapper.Map<RoomBookingCancellationModel>(cancellationResult);
                if (model != null && model.Cancelled)
                {
                    await UserDialogs.Instance.AlertAsync("Booking deleted successfully", "Success", "OK");
                    // Drops every reservation with this BookingId and assigns the result as a new
                    // list, so the list and ReservationsAvailable refresh.
                    Reservations = Reservations.Where(x => x.BookingId != booking.BookingId).ToList();
                }
                else if (model != null && !string.IsNullOrEmpty(model.Error))
                {
                    await UserDialogs.Instance.AlertAsync(model.Error, "Error", "OK");
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("Booking deletion failed", "Error", "OK");
                }
            }
            catch (Exception ex)
            {
                // The 401 test is folded into one condition here, but the retry pattern matches
                // the other loaders.
                if (ex is AppHttpException && ((AppHttpException)ex).StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    AppHttpException ourEx = ex as AppHttpException;
                    Action onReauthenticateComplete = new Action(async () => {
                        IsBusy = false;
                        await DeleteBooking(booking);
                    });
                    bool reauthenticating = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(ourEx.HttpHeaderList, this, onReauthenticateComplete);
                    if (reauthenticating)
                    {
                        return;
                    }
                }

                // Shown for any failure the token service does not take over.
                await UserDialogs.Instance.AlertAsync("Booking deletion failed", "Error", "OK");
            }

            IsBusy = false;
        }

        /// <summary>
        /// Builds the picker columns: hours 01 to 12, minutes 00 and 30, and AM and PM. It then
        /// selects the default time.
        /// </summary>
        private async Task GenerateTimePickerData()
        {
            AdvSelectTime = new ObservableCollection<object>();

            Hour = new ObservableCollection<object>();
            Minute = new ObservableCollection<object>();
            Format = new ObservableCollection<object>();
            for (int i = 1; i <= 12; i++)
            {
                // Zero-padding, for example 9 becoming 09, makes the entries match the hh output
                // that ResetTimePickerSelectedItem looks up.
                if (i < 10)
                {
                    Hour.Add("0" + i.ToString());
                }
                else
                {
                    Hour.Add(i.ToString());
                }
            }

            // Only half-hour steps can be picked, which is why the default time is rounded to a
            // half hour.
            Minute.Add("00");
            Minute.Add("30");

            Format.Add("AM");
            Format.Add("PM");

            AdvSelectTime.Add(Hour);
            AdvSelectTime.Add(Minute);
            AdvSelectTime.Add(Format);
            // The column collections are added themselves as items, so AdvSelectTime[0] to [2] can
            // be read back as lists.
            RaisePropertyChanged("Time");

            ResetTimePickerSelectedItem();
        }

        /// <summary>
        /// Selects the next half-hour slot in the picker and time string. At 14:10 this gives 02:30
        /// PM. At 14:45, or at exactly 14:00 or 14:30, the hour is advanced, giving 03:00 PM. At
        /// 23:40 it becomes 12:00 AM without changing the selected date.
        /// </summary>
        private async Task ResetTimePickerSelectedItem()
        {
            if (AdvSelectTime.Count == 3)
            {
                DateTime now = DateTime.Now;
                String defaultHr = "";
                String defaultMin = "00";
                String defaultFmt = "";

                // A minute of 1 to 29 rounds up to half past the current hour. Any other minute,
                // including 0 and 30, rounds to the start of the next hour.
                if (DateTime.Now.Minute > 0 && DateTime.Now.Minute < 30)
                {
                    defaultMin = "30";
                }
                else
                {
                    now = now.AddHours(1);
                }

                // Formats a 12-hour, two-digit hour and the AM/PM designator, so they can be
                // matched against the column items.
                defaultHr = now.ToString("hh");
                defaultFmt = now.ToString("tt");

                ObservableCollection<object> advSelectTime = new ObservableCollection<object>();

                var col1 = AdvSelectTime[0] as System.Collections.IList;
                var col2 = AdvSelectTime[1] as System.Collections.IList;
                var col3 = AdvSelectTime[2] as System.Collections.IList;

                // IndexOf compares strings by value, so the freshly formatted text finds the
                // matching column item.
                int hourIndex = ((AdvSelectTime[0] as System.Collections.IList).IndexOf(defaultHr));
                int minIndex = ((AdvSelectTime[1] as System.Collections.IList).IndexOf(defaultMin));
                int fmtIndex = ((AdvSelectTime[2] as System.Collections.IList).IndexOf(defaultFmt));

                // Any value not found in its column falls back to the first item of that column.
                if (hourIndex >= 0)
                {
                    advSelectTime.Add(col1[hourIndex]);
                }
                else
                {
                    advSelectTime.Add(col1[0]);
                }

                if (minIndex >= 0)
                {
                    advSelectTime.Add(col2[minIndex]);
                }
                else
                {
                    advSelectTime.Add(col2[0]);
                }

                if (fmtIndex >= 0)
                {
                    advSelectTime.Add(col3[fmtIndex]);
                }
                else
                {
                    advSelectTime.Add(col3[0]);
                }

                // Sets both the picker selection and the time string, so an advanced search has a
                // time even if the picker is never opened.
                AdvSearchSelectedTime = advSelectTime;
                AdvSearchSelectedTimeStr = string.Format("{0}:{1} {2}", advSelectTime[0], advSelectTime[1], advSelectTime[2]);
            }
        }
    }
}
