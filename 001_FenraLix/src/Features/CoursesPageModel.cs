/*
 * Backs a courses page that shows either the signed-in user's current courses or their previous
 * courses, with a two-item segment control to switch between them. Switching tabs, the view first
 * appearing while the current list is empty, or the refresh command all go through GetCourses.
 * GetCourses asks the cache helper for the user's course data, maps it into CourseModel lists and
 * then sets the availability flags and a single message for the view to bind to. If the web API
 * answers Unauthorized, the token expiry service is given a retry action that runs the same load
 * again. Tapping a list item opens a popup page model for that course, and on iOS a display-change
 * handler decides whether extra padding is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FreshMvvm;
using FenraLix.Core.Exceptions;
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
    /// Binds to the page through property-change notifications, and every setter returns early when
    /// the value is unchanged, so no redundant notifications or reloads happen.
    /// </summary>
    public class CoursesPageModel : FreshBasePageModel
    {
        GlobalInitData _globalInitData;
        public GlobalInitData GlobalInitData
        {
            get { return _globalInitData; }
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

        bool _showExtraPadding;
        public bool ShowExtraPadding
        {
            get { return _showExtraPadding; }
            private set
            {
                if (_showExtraPadding == value)
                {
                    return;
                }

                _showExtraPadding = value;
                RaisePropertyChanged(nameof(ShowExtraPadding));
            }
        }

        readonly ILocalDbStorage _localDatabase;
        readonly ICacheHelper _cacheHelper;
        readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        bool _isBusy;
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
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        ICommand _refreshCommandValue;
        ICommand _refreshCommand
        {
            get { return _refreshCommandValue; }
            set
            {
                if (Equals(_refreshCommandValue, value))
                {
                    return;
                }

                _refreshCommandValue = value;
                RaisePropertyChanged(nameof(_refreshCommand));
            }
        }

        /// <summary>
        /// A new Command is built each time this property is read, so a binding gets a fresh
        /// instance rather than a stored one.
        /// </summary>
        public Command RefreshCommand => new Command(async () => await ExecuteRefreshCommand());

        #region Segment Control

        /// <summary>
        /// Index 0 ("Current") and index 1 ("Previous") match the tab numbers SegmentSelectedTab
        /// checks, where 0 means current and any other value means previous.
        /// </summary>
        List<string> _segmentItems = new List<string> { "Current", "Previous" };
        /// <summary>
        /// Stored separately from the list rather than derived from it, so it must be kept equal to
        /// the number of segment items by hand.
        /// </summary>
        int _segmentItemsCount = 2;

        int _selectedTab;

        public int SegmentSelectedTab
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                if (_selectedTab == value)
                {
                    return;
                }
                _selectedTab = value;
                RaisePropertyChanged(nameof(SegmentSelectedTab));

                // ShowCurrent is set before the load starts because GetCourses reads it when it
                // picks the empty-list message.
                this.ShowCurrent = value == 0;
                // The returned task is not awaited, so the setter returns while the load is still
                // running; IsBusy is what shows that work is in progress.
                this.GetCourses(value == 0);
            }
        }

        public List<string> SegmentItems
        {
            get { return _segmentItems; }
            set
            {
                if (Equals(_segmentItems, value))
                {
                    return;
                }
                _segmentItems = value;
                RaisePropertyChanged(nameof(SegmentItems));
            }
        }

        public int SegmentItemsCount
        {
            get { return _segmentItemsCount; }
            set
            {
                if (_segmentItemsCount == value)
                {
                    return;
                }
                _segmentItemsCount = value;
                RaisePropertyChanged(nameof(SegmentItemsCount));
            }
        }
        #endregion

        bool _showCurrent = true;
        public bool ShowCurrent
        {
            get
            {
                return _showCurrent;
            }
            set
            {
                if (_showCurrent == value)
                {
                    return;
                }
                _showCurrent = value;
                RaisePropertyChanged(nameof(ShowCurrent));
            }
        }

        bool _showInBFS;
        public bool ShowInBFS
        {
            get
            {
                return _showInBFS;
            }
            set
            {
                if (_showInBFS == value)
                {
                    return;
                }
                _showInBFS = value;
                RaisePropertyChanged(nameof(ShowInBFS));
            }
        }

        //------------
        // Courses
        //------------
        List<CourseModel> _courses = new List<CourseModel>();
        public List<CourseModel> Courses
        {
            get { return _courses; }
            set
            {
                if (Equals(_courses, value))
                {
                    return;
                }

                _courses = value;
                RaisePropertyChanged(nameof(Courses));
            }
        }

        bool _coursesAvail;
        public bool CoursesAvail
        {
            get
            {
                return _coursesAvail;
            }
            set
            {
                if (_coursesAvail == value)
                {
                    return;
                }
                _coursesAvail = value;
                RaisePropertyChanged(nameof(CoursesAvail));
            }
        }

        List<CourseModel> _prevCourses = new List<CourseModel>();
        public List<CourseModel> PrevCourses
        {
            get { return _prevCourses; }
            set
            {
                if (Equals(_prevCourses, value))
                {
                    return;
                }

                _prevCourses = value;
                RaisePropertyChanged(nameof(PrevCourses));
            }
        }

        bool _prevCoursesAvail;
        public bool PrevCoursesAvail
        {
            get
            {
                return _prevCoursesAvail;
            }
            set
            {
                if (_prevCoursesAvail == value)
                {
                    return;
                }
                _prevCoursesAvail = value;
                RaisePropertyChanged(nameof(PrevCoursesAvail));
            }
        }

        bool _showCurCourseList = true;
        public bool ShowCurCourseList
        {
            get
            {
                return _showCurCourseList;
            }
            set
            {
                if (_showCurCourseList == value)
                {
                    return;
                }
                _showCurCourseList = value;
                RaisePropertyChanged(nameof(ShowCurCourseList));
            }
        }

        bool _isError;
        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                if (_isError == value)
                {
                    return;
                }
                _isError = value;
                RaisePropertyChanged(nameof(IsError));
            }
        }

        string _courseError;
        public string CourseError
        {
            get
            {
                return _courseError;
            }
            set
            {
                if (String.Equals(_courseError, value, StringComparison.Ordinal))
                {
                    return;
                }
                _courseError = value;
                RaisePropertyChanged(nameof(CourseError));
            }
        }

        /// <summary>
        /// Subscribes to display changes as soon as the page model is built, so the padding flag
        /// follows rotation from then on.
        /// </summary>
        public CoursesPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Because of XF navigation bug on an iPad pro
            // We only need to add padding on versions of iPads that do not have the setting to always show the Back link in the navigation bar.
            // We also only need the padding in landscape orientation
            // This can be removed when the XF bug is fixed
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'DeviceInfo.VersionString' is unsupported on: 'ios' 10.0 and later
                // Keeps only the major part of the OS version, so "14.2" gives "14", and a string
                // with no dot is used as it is.
                var versionString = DeviceInfo.VersionString.Contains('.') ? DeviceInfo.VersionString.Split('.')[0] : DeviceInfo.VersionString;
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'DeviceInfo.VersionString' is unsupported on: 'ios' 10.0 and later
                // If parsing fails, versionNumber stays 0 and no padding is added.
                int.TryParse(versionString, out int versionNumber);
                // For example, major version 13 in landscape turns padding on, and the same device
                // in portrait turns it off.
                ShowExtraPadding = versionNumber >= 11 && e.DisplayInfo.Orientation == DisplayOrientation.Landscape;
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // Takes the shared init data from App rather than from the initData argument, so the
            // current user id comes from the app-wide state.
            GlobalInitData = App.GlobalInitData;
        }

        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Checks only the current list, so a page last left on the Previous tab reloads the
            // previous courses each time it appears while Courses is still empty.
            if (!this.Courses.Any())
            {
                await this.GetCourses(this.ShowCurrent);
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
        }

        /// <summary>
        /// The current parameter picks which list to load, and refresh is passed straight to the
        /// cache helper. Only the chosen list is replaced, and the availability flags and message
        /// are recomputed afterwards from both lists.
        /// </summary>
        async Task GetCourses(bool current = true, bool refresh = false)
        {
            this.IsError = false;
            IsBusy = true;
            this.CourseError = "";
            // Previous courses are cleared on every call, current courses are not, so after
            // loading the current list PrevCoursesAvail ends up false.
            this.PrevCourses = new List<CourseModel>();

            try
            {
                string uid = this.GlobalInitData.CurrentUserId;
                // With no user id nothing is fetched and no error is set, so the run falls through
                // to the empty-list message for the selected tab.
                if (!String.IsNullOrEmpty(uid))
                {
                    List<CourseDataModel> dataList = new List<CourseDataModel>();
                    if (current)
                    {
                        // The cache key is the prefix plus the user id, so each user's current and
                        // previous lists are cached under separate keys.
                        dataList = await this._cacheHelper.GetCurrentCourses("curr_courses_" + uid, uid, refresh);
                        // A null result is mapped as an empty list, so Courses is never set to
                        // null here.
                        this.Courses = Mapper.Map<List<CourseModel>>(dataList ?? new List<CourseDataModel>());
                    }
                    else
                    {
                        dataList = await this._cacheHelper.GetPreviousCourses("prev_courses_" + uid, uid, refresh);
                        this.PrevCourses = Mapper.Map<List<CourseModel>>(dataList ?? new List<CourseDataModel>());

                        if (this.PrevCourses != null && this.PrevCourses.Count > 0)
                        {
                            // The BFS setting comes only from the first previous course and is
                            // true only for the exact string "1"; it is left unchanged when the
                            // list is empty.
                            this.ShowInBFS = this.PrevCourses[0].BFS == "1";
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // Any exception marks the load as failed, which later makes the error message take
                // priority over the empty-list messages.
                this.IsError = true;
                if (ex is AppHttpException aex && aex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // The retry clears IsBusy first because GetCourses sets it again on entry and
                    // ExecuteRefreshCommand and the tap command refuse to run while it is set. It
                    // reuses the same current and refresh values.
                    Action retryAction =
                        async () =>
                        {
                            IsBusy = false;
                            await GetCourses(current, refresh);
                        };
                    var isExpired = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(aex.HttpHeaderList, this, retryAction);
                    // Returning here skips the final block, so IsBusy stays true and the flags and
                    // message are left as they were until the retry runs GetCourses again.
                    if (isExpired)
                    {
                        return;
                    }
                }
            }

            // Availability is recalculated from both lists after every load, whichever list was
            // fetched.
            this.IsBusy = false;
            this.CoursesAvail = this.Courses != null && this.Courses.Any();
            this.PrevCoursesAvail = this.PrevCourses != null && this.PrevCourses.Any();
            // Error wins over everything; otherwise the message depends on the selected tab. For
            // example, ShowCurrent false with no previous courses and no error gives "No Previous
            // Courses Available", and a non-empty list for the shown tab gives "".
            this.CourseError = IsError ? "An error occured while obtaining courses" : this.ShowCurrent && !this.CoursesAvail ? "No Current Courses Available" :
                !this.ShowCurrent && !this.PrevCoursesAvail ? "No Previous Courses Available" : "";
        }

        /// <summary>
        /// The IsBusy check keeps a refresh from overlapping a load already in progress. Tab 0
        /// reloads current courses and any other tab reloads previous courses, both with refresh
        /// set to true.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            if (IsBusy)
            {
                return;
            }

            if (this.SegmentSelectedTab == 0)
            {
                await this.GetCourses(true, true);
            }
            else
            {
                await this.GetCourses(false, true);
            }
        }

        /// <summary>
        /// Built anew on each read, like RefreshCommand, and ignored while a load is in progress.
        /// </summary>
        public Command OnCourseTappedCommand => new Command<object>(async (course) =>
        {
            if (IsBusy)
            {
                return;
            }

            // The parameter is expected to be the list view's tap event args. Anything else, or an
            // item that is not a CourseModel, ends in a null and no popup is shown.
            var args = course as Syncfusion.ListView.XForms.ItemTappedEventArgs;
            var courseModel = args?.ItemData as CourseModel;

            if (courseModel != null)
            {
                // Passes the tapped course together with this page model, so the popup has both
                // the selected item and the page that opened it.
                await base.CoreMethods.PushPopupPageModel<CoursePopupPageModel>(
                            new InitData.CoursePopUpInitData
                            {
                                SelectedCourse = courseModel,
                                PreviousPageModel = this
                            }, true);
            }
        });
    }
}
