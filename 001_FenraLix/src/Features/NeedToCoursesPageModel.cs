/*
 * Shows the current user's courses and opens a detail page when one is tapped. Each time the view
 * appears, LoadData fetches courses through the cache helper and keeps only the "UO" environment
 * entries. It maps them to CourseModel and sets Courses, CoursesAvail and CourseNTKError for
 * binding. IsBusy makes refreshes and taps do nothing while a load is running. An Unauthorized
 * HTTP error goes to the token-expiry service with a callback that reruns the load. A
 * display-change handler turns on ShowExtraPadding for landscape on iOS 11 and later.
 */
using AutoMapper;
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using FenraLix.Core.Exceptions;
using FenraLix.Features.InitData;
using FenraLix.Model;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class NeedToCoursesPageModel : FreshBasePageModel
    {
        private GlobalInitData _globalInitData;
        private List<CourseModel> _courses;
        public GlobalInitData GlobalInitData
        {
            get => _globalInitData;
            set
            {
                if (Equals(_globalInitData, value)) return;
                _globalInitData = value;

                RaisePropertyChanged(nameof(GlobalInitData));
            }
        }

        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public List<CourseModel> Courses
        {
            get => _courses;
            set
            {
                if (Equals(_courses, value)) return;
                _courses = value;

                RaisePropertyChanged(nameof(Courses));
            }
        }

        public NeedToCoursesPageModel(
            ICacheHelper cacheHelper,
            ITokenExpiryHandlingService tknExprHdlr)
        {
            _cacheHelper = cacheHelper;
            this._tokenExpiryHandlingService = tknExprHdlr;
            // The handler is subscribed here and runs only when the main display changes, so
            // ShowExtraPadding stays false until the first rotation or other display change.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Takes the text before the first dot as the major version, so "14.5" gives "14"
                // and "10.3" gives "10". If parsing fails, major stays 0 and padding is off. On
                // other platforms the value is left unchanged.
                var versionNo = DeviceInfo.VersionString.Contains('.') ? DeviceInfo.VersionString.Split('.')[0] : DeviceInfo.VersionString;
                int.TryParse(versionNo, out var major);
                ShowExtraPadding = major >= 11 && e.DisplayInfo.Orientation == DisplayOrientation.Landscape;
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // LoadData reads CurrentUserId from this, so Init must run before the view appears.
            GlobalInitData = App.GlobalInitData;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await LoadData();
            // The tap command is created only after the first load finishes, so taps have no
            // command until then. It is replaced on every appearance.
            CourseTapCommand = new Command(OnCourseTapped);
        }

        public async Task LoadData(bool refresh = false)
        {
            IsBusy = true;
            CourseNTKError = "";
            try
            {
                // The cache key is the prefix plus the user id, so id 42 gives "curr_courses_42".
                // refresh is passed through so the refresh command can ask for fresh data.
                List<FenraLix.Model.Models.CourseDataModel> _achievements = await _cacheHelper.GetCurrentCourses("curr_courses_" + GlobalInitData.CurrentUserId, GlobalInitData.CurrentUserId, refresh);
                // A null result leaves Courses, CoursesAvail and the cleared error text as they
                // were.
                if (_achievements != null)
                {
                    // Keeps only entries whose environment is "UO", ignoring case. Entries with a
                    // null environment are removed too.
                    _achievements.RemoveAll(x => x.MoodleEnvironment == null || x.MoodleEnvironment.ToUpper() != "UO");
                    Courses = Mapper.Map<List<CourseModel>>(_achievements);
                    if (Courses != null && Courses.Count > 0)
                        CoursesAvail = true;
                    else
                    {
                        CourseNTKError = "You have no current courses with Learning Progress items";
                        CoursesAvail = false;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var ex1 = ex as AppHttpException;
                    if (ex1.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Clears IsBusy before reloading, because LoadData sets IsBusy itself. The
                        // same refresh flag is passed on to the new load.
                        async void retryAction()
                        {
                            IsBusy = false;
                            await LoadData(refresh);
                        }

                        bool errorHandled = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(ex1.HttpHeaderList, this, retryAction);

                        if (errorHandled)
                        {
                            // Returns without clearing IsBusy, so the page stays busy until the
                            // retry callback clears it.
                            return;
                        }
                    }
                }
                // Reached for any other exception, and for an Unauthorized error the service did
                // not handle.
                CourseNTKError = "An error occured while obtaining available courses";
                CoursesAvail = false;
            }
            IsBusy = false;
        }

        private bool _isBusy = false;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (_isBusy == value)
                    return;
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        private ICommand _refreshCommand;
        /// <summary>
        /// Private backing property used by RefreshCommand to create the command once and then
        /// reuse it. Its setter raises change for both names so bindings on the public property
        /// update.
        /// </summary>
        private ICommand _RefreshCommand
        {
            get
            {
                return _refreshCommand;
            }
            set
            {
                if (Equals(_refreshCommand, value)) return;
                _refreshCommand = value;

                RaisePropertyChanged(nameof(RefreshCommand));
                RaisePropertyChanged(nameof(_RefreshCommand));
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }

        private string _courseNTKError;

        public string CourseNTKError
        {
            get
            {
                return _courseNTKError;
            }
            set
            {
                if (string.Equals(_courseNTKError, value)) return;
                _courseNTKError = value;
                RaisePropertyChanged(nameof(CourseNTKError));
            }
        }

        private bool _coursesAvail;
        public bool CoursesAvail
        {
            get { return _coursesAvail; }
            set
            {
                if (_coursesAvail == value)
                    return;

                _coursesAvail = value;
                RaisePropertyChanged(nameof(CoursesAvail));
            }
        }

        private Command _courseTapCommand;
        public Command CourseTapCommand
        {
            get
            {
                return _courseTapCommand;
            }
            protected set
            {
                if (Equals(_courseTapCommand, value)) return;
                _courseTapCommand = value;
                RaisePropertyChanged(nameof(CourseTapCommand));
            }
        }

        private bool _showExtraPadding;
        public bool ShowExtraPadding
        {
            get { return _showExtraPadding; }
            private set
            {
                if (_showExtraPadding == value)
                    return;
                _showExtraPadding = value;
                RaisePropertyChanged(nameof(ShowExtraPadding));
            }
        }

        public async Task ExecuteRefreshCommand()
        {
            // Ignores a pull-to-refresh while a load is running, so two loads never overlap from
            // this path.
            if (IsBusy)
                return;
            await LoadData(true);
        }

        public void OnCourseTapped(object obj)
        {
            // Taps are ignored while a load is running.
            if (IsBusy) return;

            // The item's tap gesture passes the CourseModel, the list's TapCommand its ItemTappedEventArgs.
            CourseModel tappedItem = obj as CourseModel ?? (CourseModel)((Syncfusion.ListView.XForms.ItemTappedEventArgs)obj).ItemData;

            // Pushes the detail page model with the tapped course as its init data, not modal and
            // with animation.
            this.CoreMethods.PushPageModel<NeedToPageModel>(tappedItem, false, true);
        }

    }
}
