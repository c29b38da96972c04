/*
 * Backs a month calendar screen: it fixes a minimum date from the current Australia/Adelaide time,
 * then loads the events for the month on show and exposes them as coloured calendar events. Month
 * changes and the refresh command both go through GetSchedule. GetSchedule asks the cache helper
 * for the user's items in a date range, builds a new event collection and sets MonthEvents only if
 * that month is still showing. CurrentDateSelected records the visible month, while MinDate,
 * MoveToDate and SelectedDate steer the control. Init must run before any load, since GetSchedule
 * reads GlobalInitData and MinDate.
 */
using FreshMvvm;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Forms;
using Xamarin.Essentials;
using FenraLix.Core.Exceptions;
using System.Net;
using Syncfusion.SfCalendar.XForms;
using System.Globalization;

namespace FenraLix.Features
{
	public class CalendarPageModel : FreshBasePageModel
	{
		private GlobalInitData globalInitData;
		/// <summary>
		/// Every setter here returns early on an equal value, so no change notification is raised;
		/// this one compares with object Equals rather than by reference.
		/// </summary>
		public GlobalInitData GlobalInitData
		{
			get { return globalInitData; }
			set
			{
				if (Equals(globalInitData, value))
				{
					return;
				}

				globalInitData = value;
				this.RaisePropertyChanged(() => GlobalInitData);
			}
		}

		private bool _isBusy;

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				if (_isBusy == value)
				{
					return;
				}

				_isBusy = value;
				base.RaisePropertyChanged(() => IsBusy);
			}
		}

		private ICommand _RefreshCommandValue;

		private ICommand _TodayCommmand;

		private ICommand _MonthChanged;

		private CalendarEventCollection _monthEvents;

		private DateTime _minDate;
		private DateTime _CurrentDateSelected;
		private DateTime _MoveToDate;
		private DateTime _SelectedDate;

		private string _CalendarError;

		private readonly ILocalDbStorage _localDatabase;
		private readonly ICacheHelper _cacheHelper;
		private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;
		public CalendarPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
		{
			_localDatabase = localDb;
			_cacheHelper = cacheHelper;
			_tokenExpiryHandlingService = tknExprHdlr;
			// The month-changed command hands the control's MonthChangedEventArgs straight to
			// MonthChanged.
			OnMonthChanged = new Command<MonthChangedEventArgs>(args => MonthChanged(args));
			TodayCommand = new Command(() => OnTodayTapped());
		}

		public override void Init(object initData)
		{
			base.Init(initData);
			GlobalInitData = App.GlobalInitData;
			// Current UTC time converted to the Australia/Adelaide zone, time of day included; it
			// becomes the earliest date, the starting position and the selection.
			var aest = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Australia/Adelaide"));
			MinDate = aest;
			MoveToDate = MinDate;
			SelectedDate = MinDate;
		}

		protected override async void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
		}

		private async Task GetSchedule(DateTime date, bool refresh=false)
		{
			IsBusy = true;
			CalendarError = "";
			// Within MinDate's own month the range starts at MinDate's day, otherwise on the 1st,
			// and it ends on the month's last day. With MinDate 14 Mar 2024, March gives 14/03 to
			// 31/03 and April gives 01/04 to 30/04; the time of day is dropped.
			int _month = date.Month, _year = date.Year;
			if (_month == MinDate.Month && _year == MinDate.Year)
			{
				date = new DateTime(_year, _month, MinDate.Day);
			} else
			{
				date = new DateTime(_year, _month, 1);
			}
			var last = new DateTime(_year, _month, DateTime.DaysInMonth(_year, _month));
			try
			{
				var userId = GlobalInitData.CurrentUserId;
				if (!string.IsNullOrEmpty(userId))
				{
					// The key holds the user id and both range ends, so each range per user is its
					// own cache entry; the helper gets the ends as ddMMyyyy, e.g. 14032024.
					var key = string.Format("{0}_{1}_{2}_{3}", "calendar_items", userId, date, last);

					// The await resumes on the captured context, so the property setters below run
					// on the UI thread.
					var allEvents = await _cacheHelper.GetCalendarItems(key, userId, date.Date.ToString("ddMMyyyy"), last.Date.ToString("ddMMyyyy"), refresh);
					// A null or empty result leaves this collection empty, and it still replaces
					// the old events, clearing the month.
					CalendarEventCollection MonthEventsCollection = new CalendarEventCollection();
					if (allEvents != null && allEvents.Count > 0)
					{
						foreach (var sessionEvent in allEvents)
						{
								// CLASS, ASSESSMENT and EXAM each map to their own colour
								// resource; any other type, null included, falls back to
								// UOTealColor.
								MonthEventsCollection.Add(new CalendarInlineEvent()
								{
									StartTime = sessionEvent.StartTime,
									EndTime = sessionEvent.EndTime,
									Subject = sessionEvent.Title,
									IsAllDay = sessionEvent.AllDay,
									Color = sessionEvent.Type == "CLASS" ? (Color)Application.Current.Resources["Class"] : sessionEvent.Type == "ASSESSMENT" ? (Color)Application.Current.Resources["Assessment"] : sessionEvent.Type == "EXAM" ? (Color)Application.Current.Resources["Exam"] : (Color)Application.Current.Resources["UOTealColor"],
								});
						}
					}
					// MonthEvents is replaced only when a user id is present and the loaded month is
					// still the one showing; otherwise the old events stay on screen.
					if (_month == CurrentDateSelected.Month && _year == CurrentDateSelected.Year)
						MonthEvents = MonthEventsCollection;
				}
			}
			catch (Exception ex)
			{
				// Only a 401 from AppHttpException goes to the token handler; any other exception
				// just sets the error text.
				if (ex is AppHttpException && (ex as AppHttpException).StatusCode == HttpStatusCode.Unauthorized)
				{
					// The retry callback clears IsBusy and reruns the load with the already
					// adjusted start date, which stays in the same month and so gives the same
					// range. Returning on true skips the IsBusy reset below.
					if (await _tokenExpiryHandlingService.HandleChallengeFromWebApi((ex as AppHttpException).HttpHeaderList, this, async () => { IsBusy = false; await GetSchedule(date, refresh); }))
						return;
				}
				// Also reached when the token handler returns false, so the message shows and
				// IsBusy is still cleared.
				CalendarError = "An error occured whilst obtaining Calendar Events";
			}
			IsBusy = false;
		}

		private async void MonthChanged(MonthChangedEventArgs args)
		{
			// Run this first to ensure that there is no noticeable lag while we are switching months
			CurrentDateSelected = args.CurrentValue;
			// No busy check here, so a quick month switch can leave two loads running; only the
			// load for the month now showing sets MonthEvents.
			await GetSchedule(args.CurrentValue);
		}

		//Today Button Command Function
		public async void OnTodayTapped()
		{
			if (CurrentDateSelected.Month != MinDate.Month)
			{
				// MoveToDate still holds MinDate from Init, so it first follows the month on show;
				// setting MinDate then is a change the calendar moves on.
				MoveToDate = CurrentDateSelected;
				// Setting this directly means a refresh straight afterwards loads MinDate's month.
				CurrentDateSelected = MinDate;
				MoveToDate = MinDate;
				SelectedDate = MinDate;
			} else
            {
				SelectedDate = MinDate;
			}
		}

		private ICommand _RefreshCommand
		{
			get { return _RefreshCommandValue; }
			set
			{
				if (_RefreshCommandValue == value)
				{
					return;
				}

				_RefreshCommandValue = value;
				base.RaisePropertyChanged(() => RefreshCommand);
				base.RaisePropertyChanged(() => _RefreshCommand);
			}
		}

		/// <summary>
		/// Created on first read and stored through _RefreshCommand, whose setter raises change for
		/// both names.
		/// </summary>
		public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async () => {
			await ExecuteRefreshCommand();
		}));

		/// <summary>
		/// A refresh is dropped while a load is running; otherwise it reloads the visible month and
		/// passes refresh as true to the cache helper.
		/// </summary>
		public async Task ExecuteRefreshCommand()
		{
			if (IsBusy)
			{
				return;
			}
			await GetSchedule(CurrentDateSelected, true);
		}

		public ICommand TodayCommand
		{
			get { return _TodayCommmand; }
			set
			{
				if (_TodayCommmand == value)
				{
					return;
				}

				_TodayCommmand = value;
				base.RaisePropertyChanged(() => TodayCommand);
			}
		}

		public ICommand OnMonthChanged
		{
			get { return _MonthChanged; }
			set
			{
				if (_MonthChanged == value)
				{
					return;
				}

				_MonthChanged = value;
				base.RaisePropertyChanged(() => OnMonthChanged);
			}
		}

		public CalendarEventCollection MonthEvents
		{
			get { return _monthEvents; }
			set
			{
				if (_monthEvents == value)
				{
					return;
				}

				_monthEvents = value;
				base.RaisePropertyChanged(() => MonthEvents);
			}
		}

		public DateTime MinDate
		{
			get { return _minDate; }
			set
			{
				if (_minDate == value)
				{
					return;
				}

				_minDate = value;
				base.RaisePropertyChanged(() => MinDate);
			}
		}

		public DateTime CurrentDateSelected
		{
			get { return _CurrentDateSelected; }
			set
			{
				if (_CurrentDateSelected == value)
				{
					return;
				}

				_CurrentDateSelected = value;
				base.RaisePropertyChanged(() => CurrentDateSelected);
			}
		}

		public DateTime MoveToDate
		{
			get { return _MoveToDate; }
			set
			{
				if (_MoveToDate == value)
				{
					return;
				}

				_MoveToDate = value;
				base.RaisePropertyChanged(() => MoveToDate);
			}
		}

		public DateTime SelectedDate
		{
			get { return _SelectedDate; }
			set
			{
				if (_SelectedDate == value)
				{
					return;
				}

				_SelectedDate = value;
				base.RaisePropertyChanged(() => SelectedDate);
			}
		}

		/// <summary>
		/// Compared ordinally; GetSchedule sets this to an empty string at the start of each load,
		/// so an earlier error disappears when a retry begins.
		/// </summary>
		public string CalendarError
		{
			get { return _CalendarError; }
			set
			{
				if (string.Equals(_CalendarError, value, StringComparison.Ordinal))
				{
					return;
				}

				_CalendarError = value;
				base.RaisePropertyChanged(() => CalendarError);
			}
		}

	}
}
