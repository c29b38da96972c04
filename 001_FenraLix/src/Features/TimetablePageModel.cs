/*
 * Drives a Monday-to-Friday timetable screen made of five day chips, week navigation buttons and a
 * list of classes for the selected day, loaded through the cache helper. The SelectedDay and
 * SelectedDate setters keep each other in step and move the chips to another week when needed, and
 * each change that settles ends in a call to GetSchedule. GetSchedule fetches a whole week at once
 * and keeps it in TimetableDays, so moving between days of that week reuses the list. A 401 from
 * the web API goes to the token expiry service along with an action that reruns the load.
 * ViewIsAppearing has to run first, because it creates the chips, makes the first selection and
 * builds the tap command.
 */
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FenraLix.Features.InitData;
using FenraLix.Models;
using Xamarin.Forms;
using AutoMapper;
using System.Net;
using FenraLix.Core.Exceptions;
using FenraLix.SharedServices;
using FenraLix.Persistence;

namespace FenraLix.Features
{
    public class TimetablePageModel : FreshBasePageModel
    {
        GlobalInitData _globalInitData;
        /// <summary>
        /// Copied from App in Init; its CurrentUserId is the student id GetSchedule fetches for,
        /// and with no id nothing is fetched.
        /// </summary>
        public GlobalInitData GlobalInitData
        {
            get => _globalInitData;
            set
            {
                if (Equals(_globalInitData, value))
                {
                    return;
                }

                _globalInitData = value;
                RaisePropertyChanged(nameof(GlobalInitData));
            }
        }
        #region IsBusy Property
        bool _isBusy;
        /// <summary>
        /// Set true while GetSchedule runs; the refresh command and timetable taps do nothing while
        /// it is true.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                RaisePropertyChanged();
            }
        }
        #endregion
        #region RefreshCommand
        ICommand _refreshCommand;
        /// <summary>
        /// Private cache behind RefreshCommand; its setter raises both names so a binding to the
        /// public property also sees the new command.
        /// </summary>
        ICommand _RefreshCommand
        {
            get => _refreshCommand;
            set
            {
                if (Equals(_refreshCommand, value))
                {
                    return;
                }

                _refreshCommand = value;
                RaisePropertyChanged(nameof(RefreshCommand));
                RaisePropertyChanged();
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Built on first read and reused afterwards.
                return _RefreshCommand ?? (_RefreshCommand = new Xamarin.Forms.Command(async () => await ExecuteRefreshCommand()));
            }
        }

        public async Task ExecuteRefreshCommand()
        {
            if (IsBusy)
                return;

            // Passing true makes GetSchedule ignore the cached week and passes the refresh flag on
            // to the cache helper.
            await GetSchedule(true);
        }
        #endregion

        string noClassesText;
        public string NoClassesText
        {
            get => noClassesText;
            set
            {
                if (string.Equals(noClassesText, value, StringComparison.Ordinal))
                {
                    return;
                }

                noClassesText = value;
                RaisePropertyChanged();
            }
        }

        List<TimetableDayModel> _timetableDays;
        /// <summary>
        /// Five TimetableDayModel entries, Monday to Friday, for the week GetSchedule last loaded.
        /// </summary>
        List<TimetableDayModel> TimetableDays
        {
            get => _timetableDays;
            set
            {
                if (Equals(_timetableDays, value))
                {
                    return;
                }

                _timetableDays = value;
                RaisePropertyChanged();
            }
        }

        #region SearchResults
        List<ClassModel> _searchResults;
        public List<ClassModel> SearchResults
        {
            get => _searchResults;
            set
            {
                if (Equals(_searchResults, value))
                {
                    return;
                }

                _searchResults = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region SearchResultsAvail
        bool _searchResultsAvail;
        /// <summary>
        /// True only when the selected day has at least one class; otherwise NoClassesText explains
        /// why the list is empty.
        /// </summary>
        public bool SearchResultsAvail
        {
            get => _searchResultsAvail;
            set
            {
                if (_searchResultsAvail == value)
                {
                    return;
                }

                _searchResultsAvail = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        List<DayChip> _timetableDayChips;
        /// <summary>
        /// Always the five chips built in ViewIsAppearing; SetChips changes their dates in place
        /// instead of replacing the list.
        /// </summary>
        public List<DayChip> TimetableDayChips
        {
            get => _timetableDayChips;
            set
            {
                if (Equals(_timetableDayChips, value))
                {
                    return;
                }

                _timetableDayChips = value;
                RaisePropertyChanged();
            }
        }

        DayChip _selectedDay;
        public DayChip SelectedDay
        {
            get => _selectedDay;
            set
            {
                if (Equals(_selectedDay, value))
                {
                    return;
                }

                _selectedDay = value;
                RaisePropertyChanged();

                // Picking a chip from another date moves SelectedDate, and that setter finds this
                // chip already selected and loads the schedule; picking the chip for the current
                // date reloads it directly. GetSchedule is not awaited here or in the other
                // setters.
                if (SelectedDate.Date != value.Date.Date)
                {
                    SelectedDate = value.Date;
                    RaisePropertyChanged(nameof(SelectedDate));
                }
                else
                {
                    GetSchedule();
                }
            }
        }

        DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (DateTime.Equals(_selectedDate, value))
                {
                    return;
                }

                _selectedDate = value;
                // The week button getters create a new Command on each read, so raising their
                // names makes the view fetch fresh ones.
                RaisePropertyChanged(nameof(WeekLeftButtonCommand));
                RaisePropertyChanged(nameof(WeekRightButtonCommand));
                RaisePropertyChanged();

                if (TimetableDayChips != null)
                {
                    DateTime findDate = value;
                    // Weekend dates map back to the Monday of the same week, e.g. a Saturday or
                    // Sunday selects the Monday five or six days before.
                    if (value.DayOfWeek == DayOfWeek.Saturday || value.DayOfWeek == DayOfWeek.Sunday)
                    {
                        findDate = FindMonday(value);
                    }

                    if (findDate.Date != SelectedDay.Date.Date)
                    {
                        // If the date falls outside the week the chips show, SetChips moves all
                        // five chips to that week before the matching chip is looked up.
                        if (!TimetableDayChips.Any(x => x.Date.Date == findDate.Date))
                        {
                            SetChips(findDate);
                        }
                        // Setting SelectedDay runs its setter, which either moves SelectedDate to
                        // the chip's date (a weekend becomes Monday) or loads the schedule.
                        SelectedDay = TimetableDayChips.FirstOrDefault(x => x.Date.Date == findDate.Date);
                        RaisePropertyChanged(nameof(SelectedDay));
                    }
                    else
                    {
                        GetSchedule();
                    }
                }
                
                RaisePropertyChanged(nameof(StrSelectedDate));
                // The left arrow shows only when the selected week starts after today's date in
                // MinDate, so in the current week it is hidden and from next week on it is shown.
                ShowWeekLeft = FindMonday(SelectedDate.Date) > MinDate.Date;
            }
        }

        public string StrSelectedDate
        => SelectedDate.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);

        DateTime _minDate;
        /// <summary>
        /// The current date and time in Adelaide, reset each time the view appears; earlier weeks
        /// than the one holding this date cannot be reached with the left button.
        /// </summary>
        public DateTime MinDate
        {
            get => _minDate;
            set
            {
                if (DateTime.Equals(_minDate, value))
                {
                    return;
                }

                _minDate = value;
                RaisePropertyChanged(nameof(WeekLeftButtonCommand));
                RaisePropertyChanged();
            }
        }

        bool _showWeekLeft;
        public bool ShowWeekLeft
        {
            get => _showWeekLeft;
            set
            {
                if (_showWeekLeft == value)
                {
                    return;
                }

                _showWeekLeft = value;
                RaisePropertyChanged();
            }
        }

        Xamarin.Forms.Command _timetableTapCommand;
        public Xamarin.Forms.Command TimetableTapCommand
        {
            get => _timetableTapCommand;
            protected set
            {
                if (Equals(_timetableTapCommand, value))
                {
                    return;
                }

                _timetableTapCommand = value;
                RaisePropertyChanged();
            }
        }

        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public TimetablePageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            this._localDatabase = localDb;
            this._cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            GlobalInitData = App.GlobalInitData;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            var utc = DateTime.UtcNow;
            // Looked up by its IANA name, "Australia/Adelaide".
            var australiaTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Australia/Adelaide");
            MinDate = TimeZoneInfo.ConvertTimeFromUtc(utc, australiaTimeZone);
            
            // Chips are created only on the first appearance, so returning to the page keeps the
            // week and day already selected.
            if (TimetableDayChips == null || TimetableDayChips.Count <= 0)
            {
                TimetableDayChips = new List<DayChip>
                {
                    new DayChip { Text = "Mon" },
                    new DayChip { Text = "Tue" },
                    new DayChip { Text = "Wed" },
                    new DayChip { Text = "Thu" },
                    new DayChip { Text = "Fri" },
                };

                SetChips(DateTime.Now);

                if (DateTime.Now.DayOfWeek >= DayOfWeek.Monday && DateTime.Now.DayOfWeek <= DayOfWeek.Friday)
                {
                    // DayOfWeek counts Sunday as 0, so Monday (1) gives index 0 and Friday (5)
                    // gives index 4.
                    SelectedDay = TimetableDayChips[(int)DateTime.Now.DayOfWeek - 1];
                }
                else
                {
                    // On a weekend SetChips has placed the chips on the week just ending, and its
                    // Monday is selected.
                    SelectedDay = TimetableDayChips[0];
                }
                RaisePropertyChanged(nameof(SelectedDay));
            }

            // Replaced with a new command on every appearance.
            TimetableTapCommand = new Xamarin.Forms.Command(OnTimetableTapped);
            
        }

        void SetChips(DateTime date)
        {
            // Needs at least five chips; gives them Monday to Friday of the week holding date,
            // keeping date's time of day.
            DateTime day = FindMonday(date);

            for (int i = 0; i < 5; ++i)
            {
                TimetableDayChips[i].Date = day;
                day = day.AddDays(1);
            }
        }

        DateTime FindMonday(DateTime date)
        {
            // Steps back one day at a time, at most six steps; a Monday is returned unchanged with
            // its time of day.
            var day = date;

            while (day.DayOfWeek != DayOfWeek.Monday)
            {
                day = day.AddDays(-1);
            }

            return day;
        }

        async Task GetSchedule(bool refresh = false)
        {
            IsBusy = true;
            NoClassesText = "";

            try
            {
                // Fetches only when no week is cached, the cached week lacks the selected date, or
                // a refresh was asked for.
                if (TimetableDays == null || !TimetableDays.Exists(x => x.DayDate.Date == SelectedDate.Date) || refresh)
                {
                    var studentId = GlobalInitData.CurrentUserId;

                    if (!string.IsNullOrEmpty(studentId))
                    {
                        DateTime startDate = SelectedDate;

                        // Finds the week's Monday the same way FindMonday does; endDate is then
                        // that week's Friday.
                        while(startDate.DayOfWeek != DayOfWeek.Monday)
                        {
                            startDate = startDate.AddDays(-1);
                        }
                        DateTime endDate = startDate.AddDays(4);
                        // The cache key includes startDate in the default string form, time of day
                        // included, so the same week can be cached under more than one key.
                        var key = "classes" + "_" + studentId + "_" + startDate;
                        // The range is sent as day, month and four-digit year with no separators,
                        // Monday to Friday inclusive.
                        var response = await _cacheHelper.GetClassesInDateRange(key, studentId, startDate.Date.ToString("ddMMyyyy"), endDate.Date.ToString("ddMMyyyy"), refresh);

                        // Five empty days are built even when the response is null, so the week
                        // still counts as cached.
                        TimetableDays = new List<TimetableDayModel>();

                        for (int i = 0; i < 5; i++)
                        {
                            TimetableDays.Add(new TimetableDayModel
                            {
                                DayDate = startDate.AddDays(i)
                            }); ;
                        }

                        if (response != null)
                        {
                            // Classes are mapped with AutoMapper and given to each day by calendar
                            // date, ignoring time of day.
                            var classModels = Mapper.Map<List<ClassModel>>(response);

                            foreach (var day in TimetableDays)
                            {
                                day.Classes = classModels.Where(x => x.ClassDate.Date == day.DayDate.Date).ToList();
                            }
                        }
                    }
                }

                // Picks the selected day's classes out of the cached week.
                SearchResults = TimetableDays?.FirstOrDefault(x => x.DayDate.Date == SelectedDate.Date).Classes;

                if (SearchResults != null && SearchResults.Count > 0)
                {
                    SearchResultsAvail = true;
                }
                else
                {
                    NoClassesText = "No Classes Today";
                    SearchResultsAvail = false;
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var httpEx = ex as Core.Exceptions.AppHttpException;
                    // Only a 401 goes to the token expiry service; any other failure falls through
                    // to the error text.
                    if (httpEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry clears IsBusy first so the rerun of GetSchedule starts from a
                        // free state, and it keeps the same refresh flag.
                        Action retryAction = new Action(async () =>
                        {
                            IsBusy = false;
                            await GetSchedule(refresh);

                        });

                        var abandonTokenRefresh = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(httpEx.HttpHeaderList, this, retryAction);
                        // On true the method returns before IsBusy is reset below; on false the
                        // error text is shown.
                        if (abandonTokenRefresh) return;
                    }
                }

                NoClassesText = "An error occured while obtaining timetable";
                SearchResultsAvail = false;
            }
            // Reached after a normal load or after the error text is set.
            IsBusy = false;
        }

        public Xamarin.Forms.Command WeekLeftButtonCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    // Moves to the Monday a week before the selected date.
                    var date = FindMonday(SelectedDate.AddDays(-7));

                    // Allowed only back to the Monday of the week holding MinDate; a Wednesday
                    // MinDate still allows that week's Monday.
                    if (date.Date >= FindMonday(MinDate.Date))
                    {
                        SelectedDate = date;
                        RaisePropertyChanged(nameof(SelectedDate));
                        GetSchedule();
                    }
                });
            }

        }
        public Xamarin.Forms.Command WeekRightButtonCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    // Moves to the next week's Monday; no upper limit is checked.
                    var date = FindMonday(SelectedDate.AddDays(7));

                    SelectedDate = date;
                    RaisePropertyChanged(nameof(SelectedDate));
                    GetSchedule();
                });
            }
        }

        public void OnTimetableTapped(object obj)
        {
            if (IsBusy)
                return;
            // Expects the Syncfusion list view's ItemTapped arguments with a ClassModel as item
            // data; anything else throws on the cast.
            var itemTapped = (Syncfusion.ListView.XForms.ItemTappedEventArgs)obj;
            var tappedClass = (ClassModel)itemTapped.ItemData;

            // Opens the maps page with the tapped class as its init data.
            CoreMethods.PushPageModel<MapsPageModel>(tappedClass, false, true);
        }
    }

    /// <summary>
    /// One button in the Monday-to-Friday row: Text is the fixed day label, and Date is set by
    /// SetChips whenever the shown week changes.
    /// </summary>
    public class DayChip
    {
        public string Text { get; set; }
        public DateTime Date { get; set; }
    }
}
