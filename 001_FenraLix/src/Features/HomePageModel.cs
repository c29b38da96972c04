/*
 * Drives the home screen: it loads current courses, upcoming classes and assessments, progress
 * series, service status and three custom buttons, and exposes each as bindable state. When the
 * view appears, the model subscribes once to the "HandleNotifications" channel, runs
 * RefreshCommand without a reset, then builds the tap commands. RefreshCommand uses IsBusy as a
 * guard and starts every section loader through LoadData, which awaits them together. Each loader
 * reads through ICacheHelper with a key built from the current user id, maps the result with
 * AutoMapper and sets its own loading, available and message properties. On an Unauthorized
 * AppHttpException, a loader passes a re-run delegate to the token expiry service and returns
 * early if that service handled the challenge. Assessment reminders are rescheduled at most once
 * per instance, and only after assessments have loaded.
 */
using AutoMapper;
using FreshMvvm;
using Plugin.LocalNotification;
using Polly;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using FenraLix.AppResources;
using FenraLix.Core;
using FenraLix.Core.Exceptions;
using FenraLix.Enums;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Models;
using FenraLix.NavigationServices;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenraLix.Features
{
    /// <summary>
    /// Inherits from FreshMvvm's FreshBasePageModel, which supplies CoreMethods navigation and the
    /// Init, ViewIsAppearing and ViewIsDisappearing lifecycle hooks used below.
    /// </summary>
    public class HomePageModel : FreshBasePageModel
    {
        #region "Private Variables"

        /// <summary>
        /// Set only in GetCurrentCourses, when the cache call is rejected with Polly's
        /// ExecutionRejectedException.
        /// </summary>
        private string _errorMessage;

        private GlobalInitData _globalInitData;

        private ICommand _courseTapCommand;

        private ICommand _classTapCommand;

        private ICommand _assessmentTapCommand;

        private ICommand _needToTapCommand;

        private ICommand _buttonTapCommand;

        private ICommand _feedbackCommand;

        private ICommand _serviceStatusCommand;

        /// <summary>
        /// Starts null, so GetAllUpcomingClasses does not return early the first time. It is
        /// replaced only by assigning a newly mapped list.
        /// </summary>
        private List<ClassModel> _classes;

        private bool _classDataIsLoading;

        /// <summary>
        /// Starts true, so the classes section does not show as empty before the first load
        /// finishes. GetAllUpcomingClasses sets it from the list count.
        /// </summary>
        private bool _classesAvailable = true;

        private string _noClassesText;

        /// <summary>
        /// Starts as an empty list rather than null, so the early-return check and the reminder
        /// comparison in CheckForLocalNotifications can read Count before any load.
        /// </summary>
        private List<AssessmentModel> _assessments = new List<AssessmentModel>();

        private bool _assessmentDataIsLoading;

        private bool _assessmentsAvailable;

        private string _noAssessmentsText;

        /// <summary>
        /// Starts empty so the foreach in GetAllNeedTos can run even when the cache returns null on
        /// the first call.
        /// </summary>
        private List<NeedToModel> _needToSeriesData = new List<NeedToModel>();

        /// <summary>
        /// Starts true, so the progress section begins in its loading state. LoadData sets it to
        /// true and then back to false.
        /// </summary>
        private bool _needToDataIsLoading = true;

        private bool _needTosAvailable;

        private bool _displayClassCarousel;

        private bool _displayNeedTo;

        private bool _displayMapBtn;

        private AppPageModel _button1;

        private AppPageModel _button2;

        private AppPageModel _button3;

        private ICommand _buttonCommand;

        private bool _buttonDataIsLoading;

        private string _buttonsError;

        private bool _buttonsAvail;

        private bool _displayCustomizeMe;

        /// <summary>
        /// Backs ShowHeaderButton and OnFeedbackTapped. Both require a non-null value with a
        /// non-empty Url.
        /// </summary>
        private LinkModel _headerButton;

        private bool _showServiceStatusAlert;

        private List<CourseModel> _courses;

        private bool _courseDataIsLoading;

        private bool _coursesAvailable;

        private string _noCoursesText;

        private bool _showExtraPaddingCourses;

        private bool _isBusy;

        private bool _showExtraPaddingBtnZone;

        /// <summary>
        /// Used only for the logout special button in OnButtonTapped.
        /// </summary>
        private readonly ILocalDbStorage _localDatabase;

        private readonly ICacheHelper _cacheHelper;

        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        /// <summary>
        /// Set the first time SubscribeForMessages runs. This stops later appearances of the view
        /// from adding a second subscription for this instance.
        /// </summary>
        private bool _isMessagingCenterSubscribed;
        private IClassReminderService _reminderService;
        /// <summary>
        /// Set once CheckForLocalNotifications decides to reschedule, so later refreshes in this
        /// instance leave reminders untouched.
        /// </summary>
        private bool _assessmentRemindersAlreadyScheduled = false;
        /// <summary>
        /// Defaults to true. Only LoadData on Android changes this and the classes flag, so on
        /// other platforms both stay true.
        /// </summary>
        private bool _enableAssessmentsLoadMore = true;
        private bool _enableClassesLoadMore = true;

        /// <summary>
        /// Bound load-more switch for the assessments list. The setter raises a change only when
        /// the value actually changes.
        /// </summary>
        public bool EnableAssessmentsLoadMore
        {
            get { return _enableAssessmentsLoadMore; }
            set
            {
                if (_enableAssessmentsLoadMore == value)
                {
                    return;
                }

                _enableAssessmentsLoadMore = value;
                RaisePropertyChanged(nameof(EnableAssessmentsLoadMore));
            }
        }

        public bool EnableClassesLoadMore
        {
            get { return _enableClassesLoadMore; }
            set
            {
                if (_enableClassesLoadMore == value)
                {
                    return;
                }

                _enableClassesLoadMore = value;
                RaisePropertyChanged(nameof(EnableClassesLoadMore));
            }
        }

        #endregion "Private Variables"

        #region "Public Properties"

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            set
            {
                // Ordinal comparison means a change in case alone counts as a change. Setting the
                // same text raises no PropertyChanged, which is the pattern every setter in this
                // class follows.
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

               _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public GlobalInitData GlobalInitData
        {
            get
            {
                return _globalInitData;
            }

            set
            {
                // For reference types without their own Equals override, this is reference
                // equality, so only assigning a different instance raises a change.
                if (Equals(_globalInitData, value))
                {
                    return;
                }

                _globalInitData = value;
                RaisePropertyChanged(nameof(GlobalInitData));
            }
        }

        /// <summary>
        /// The tap command setters are private, because ViewIsAppearing builds a fresh Command for
        /// each one every time the view appears, and each new instance raises a change.
        /// </summary>
        public ICommand CourseTapCommand
        {
            get
            {
                return _courseTapCommand;
            }

            private set
            {
                if (Equals(_courseTapCommand, value))
                {
                    return;
                }

                _courseTapCommand = value;
                RaisePropertyChanged(nameof(CourseTapCommand));
            }
        }

        public ICommand ClassTapCommand
        {
            get
            {
                return _classTapCommand;
            }

            private set
            {
                if (Equals(_classTapCommand, value))
                {
                    return;
                }

                _classTapCommand = value;
                RaisePropertyChanged(nameof(ClassTapCommand));
            }
        }

        public ICommand AssessmentTapCommand
        {
            get
            {
                return _assessmentTapCommand;
            }

            private set
            {
                if (Equals(_assessmentTapCommand, value))
                {
                    return;
                }

                _assessmentTapCommand = value;
                RaisePropertyChanged(nameof(AssessmentTapCommand));
            }
        }

        public ICommand NeedToTapCommand
        {
            get
            {
                return _needToTapCommand;
            }

            private set
            {
                if (Equals(_needToTapCommand, value))
                {
                    return;
                }

                _needToTapCommand = value;
                RaisePropertyChanged(nameof(NeedToTapCommand));
            }
        }

        public ICommand ButtonTapCommand
        {
            get
            {
                return _buttonTapCommand;
            }

            private set
            {
                if (Equals(_buttonTapCommand, value))
                {
                    return;
                }

                _buttonTapCommand = value;
                RaisePropertyChanged(nameof(ButtonTapCommand));
            }
        }

        public ICommand FeedbackCommand
        {
            get
            {
                return _feedbackCommand;
            }

            private set
            {
                if (Equals(_feedbackCommand, value))
                {
                    return;
                }

                _feedbackCommand = value;
                RaisePropertyChanged(nameof(FeedbackCommand));
            }
        }

        public ICommand ServiceStatusCommand
        {
            get
            {
                return _serviceStatusCommand;
            }

            private set
            {
                if (Equals(_serviceStatusCommand, value))
                {
                    return;
                }

                _serviceStatusCommand = value;
                RaisePropertyChanged(nameof(ServiceStatusCommand));
            }
        }

        /// <summary>
        /// List of upcoming classes. GetAllUpcomingClasses replaces it and marks the first item
        /// "NEXT CLASS".
        /// </summary>
        public List<ClassModel> Classes
        {
            get
            {
                return _classes;
            }

            set
            {
                // Lists compare by reference. Changing the existing list in place (adding,
                // removing) raises no PropertyChanged, and the view only sees a new list when a
                // new instance is assigned here.
                if (Equals(_classes, value))
                {
                    return;
                }

                _classes = value;
                RaisePropertyChanged(nameof(Classes));
            }
        }

        public bool ClassDataIsLoading
        {
            get
            {
                return _classDataIsLoading;
            }

            set
            {
                if (_classDataIsLoading == value)
                {
                    return;
                }

                _classDataIsLoading = value;
                RaisePropertyChanged(nameof(ClassDataIsLoading));
            }
        }

        /// <summary>
        /// Value to determine if upcoming classes are available
        /// </summary>
        public bool ClassesAvailable
        {
            get
            {
                return _classesAvailable;
            }

            set
            {
                if (_classesAvailable == value)
                {
                    return;
                }

                _classesAvailable = value;
                RaisePropertyChanged(nameof(ClassesAvailable));
            }
        }

        /// <summary>
        /// Message text value to display when lessons are unavailable
        /// </summary>
        public string NoClassesText
        {
            get
            {
                return _noClassesText;
            }

            set
            {
                if (string.Equals(_noClassesText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _noClassesText = value;
                RaisePropertyChanged(nameof(NoClassesText));
            }
        }

        /// <summary>
        /// List of upcoming assessments
        /// </summary>
        public List<AssessmentModel> Assessments
        {
            get
            {
                return _assessments;
            }

            set
            {
                if (Equals(_assessments, value))
                {
                    return;
                }

                _assessments = value;
                RaisePropertyChanged(nameof(Assessments));
            }
        }

        public bool AssessmentDataIsLoading
        {
            get
            {
                return _assessmentDataIsLoading;
            }

            set
            {
                if (_assessmentDataIsLoading == value)
                {
                    return;
                }

                _assessmentDataIsLoading = value;
                RaisePropertyChanged(nameof(AssessmentDataIsLoading));
            }
        }

        /// <summary>
        /// Value to determine if upcoming assessments are available
        /// </summary>
        public bool AssessmentsAvailable
        {
            get
            {
                return _assessmentsAvailable;
            }

            set
            {
                if (_assessmentsAvailable == value)
                {
                    return;
                }

                _assessmentsAvailable = value;
                RaisePropertyChanged(nameof(AssessmentsAvailable));
            }
        }

        /// <summary>
        /// Message text value to display when assessments are unavailable
        /// </summary>
        public string NoAssessmentsText
        {
            get
            {
                return _noAssessmentsText;
            }

            set
            {
                if (string.Equals(_noAssessmentsText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _noAssessmentsText = value;
                RaisePropertyChanged(nameof(NoAssessmentsText));
            }
        }

        /// <summary>
        /// One entry per course progress item. GetAllNeedTos fills SeriesData1 and SeriesData2 on
        /// each entry after mapping.
        /// </summary>
        public List<NeedToModel> NeedToSeriesData
        {
            get
            {
                return _needToSeriesData;
            }

            set
            {
                if (Equals(_needToSeriesData, value))
                {
                    return;
                }

                _needToSeriesData = value;
                RaisePropertyChanged(nameof(NeedToSeriesData));
            }
        }

        public bool NeedToDataIsLoading
        {
            get
            {
                return _needToDataIsLoading;
            }

            set
            {
                if (_needToDataIsLoading == value)
                {
                    return;
                }

                _needToDataIsLoading = value;
                RaisePropertyChanged(nameof(NeedToDataIsLoading));
            }
        }

        /// <summary>
        /// Value to determine if upcoming NeedTos are available
        /// </summary>
        public bool NeedTosAvailable
        {
            get
            {
                return _needTosAvailable;
            }

            set
            {
                if (_needTosAvailable == value)
                {
                    return;
                }

                // ShowNeedTosNoDataMsg is computed from this value and has no setter, so its
                // change must be raised here as well.
                _needTosAvailable = value;
                RaisePropertyChanged(nameof(ShowNeedTosNoDataMsg));
                RaisePropertyChanged(nameof(NeedTosAvailable));
            }
        }

        /// <summary>
        /// Message text value to display when NeedTos are unavailable
        /// </summary>
        public string NoNeedTosText => "No Current Courses Found";

        /// <summary>
        /// Value to determine the display of NeedTos are unavailable
        /// </summary>
        public bool ShowNeedTosNoDataMsg
        {
            get
            {
                return !NeedTosAvailable;
            }
        }

        /// <summary>
        /// Set in Init from the cohort flag. LoadData checks it to decide whether to load upcoming
        /// classes at all.
        /// </summary>
        public bool DisplayClassCarousel
        {
            get
            {
                return _displayClassCarousel;
            }

            set
            {
                if (_displayClassCarousel == value)
                {
                    return;
                }

                _displayClassCarousel = value;
                RaisePropertyChanged(nameof(DisplayClassCarousel));
            }
        }

        /// <summary>
        /// Set in Init from the cohort flag. LoadData checks it to decide whether to load the
        /// progress series.
        /// </summary>
        public bool DisplayNeedTo
        {
            get
            {
                return _displayNeedTo;
            }

            set
            {
                if (_displayNeedTo == value)
                {
                    return;
                }

                _displayNeedTo = value;
                RaisePropertyChanged(nameof(DisplayNeedTo));
            }
        }

        /// <summary>
        /// Value to determine if map button should be showing
        /// </summary>
        public bool DisplayMapBtn
        {
            get
            {
                return _displayMapBtn;
            }

            set
            {
                if (_displayMapBtn == value)
                {
                    return;
                }

                _displayMapBtn = value;
                RaisePropertyChanged(nameof(DisplayMapBtn));
            }
        }

        /// <summary>
        /// Button1 to Button3 are filled together from a three-item result in GetCustomButtons.
        /// They keep their previous values when a later result has a different count.
        /// </summary>
        public AppPageModel Button1
        {
            get
            {
                return _button1;
            }

            set
            {
                if (Equals(_button1, value))
                {
                    return;
                }

                _button1 = value;
                RaisePropertyChanged(nameof(Button1));
            }
        }

        public AppPageModel Button2
        {
            get
            {
                return _button2;
            }

            set
            {
                if (Equals(_button2, value))
                {
                    return;
                }

                _button2 = value;
                RaisePropertyChanged(nameof(Button2));
            }
        }

        public AppPageModel Button3
        {
            get
            {
                return _button3;
            }

            set
            {
                if (Equals(_button3, value))
                {
                    return;
                }

                _button3 = value;
                RaisePropertyChanged(nameof(Button3));
            }
        }

        /// <summary>
        /// Not assigned anywhere in this class. The tap commands in use are the ones created in
        /// ViewIsAppearing.
        /// </summary>
        public ICommand ButtonCommand
        {
            get
            {
                return _buttonCommand;
            }

            private set
            {
                if (Equals(_buttonCommand, value))
                {
                    return;
                }

                _buttonCommand = value;
                RaisePropertyChanged(nameof(ButtonCommand));
            }
        }

        /// <summary>
        /// Value to determine if buttons are being loaded
        /// </summary>
        public bool ButtonDataIsLoading
        {
            get
            {
                return _buttonDataIsLoading;
            }

            set
            {
                if (_buttonDataIsLoading == value)
                {
                    return;
                }

                _buttonDataIsLoading = value;
                RaisePropertyChanged(nameof(ButtonDataIsLoading));
            }
        }

        /// <summary>
        /// Value to hold any error messages to display about buttons
        /// </summary>
        public string ButtonsError
        {
            get
            {
                return _buttonsError;
            }

            set
            {
                if (string.Equals(_buttonsError, value, StringComparison.Ordinal))
                {
                    return;
                }

                _buttonsError = value;
                RaisePropertyChanged(nameof(ButtonsError));
            }
        }

        /// <summary>
        /// Value to determine if buttons are available
        /// </summary>
        public bool ButtonsAvail
        {
            get
            {
                return _buttonsAvail;
            }

            set
            {
                if (_buttonsAvail == value)
                {
                    return;
                }

                _buttonsAvail = value;
                RaisePropertyChanged(nameof(ButtonsAvail));
            }
        }

        /// <summary>
        /// Value to determine if customize me is the third button
        /// </summary>
        public bool DisplayCustomizeMe
        {
            get
            {
                return _displayCustomizeMe;
            }

            set
            {
                if (_displayCustomizeMe == value)
                {
                    return;
                }

                _displayCustomizeMe = value;
                RaisePropertyChanged(nameof(DisplayCustomizeMe));
            }
        }

        public LinkModel HeaderButton
        {
            get
            {
                return _headerButton;
            }

            set
            {
                if (Equals(_headerButton, value))
                {
                    return;
                }

                _headerButton = value;
                // ShowHeaderButton is derived from HeaderButton, so its change is raised together
                // with this one.
                RaisePropertyChanged(nameof(ShowHeaderButton));
                RaisePropertyChanged(nameof(HeaderButton));
            }
        }

        public bool ShowHeaderButton
        {
            get
            {
                // Example: a HeaderButton with Url "" gives false, so the header button stays
                // hidden even though an object is set.
                return HeaderButton != null && !string.IsNullOrEmpty(HeaderButton.Url);
            }
        }

        /// <summary>
        /// Set from the service status result, which must have Status equal to 1. It is cleared
        /// whenever the status call throws.
        /// </summary>
        public bool ShowServiceStatusAlert
        {
            get
            {
                return _showServiceStatusAlert;
            }

            set
            {
                if (_showServiceStatusAlert == value)
                {
                    return;
                }

                _showServiceStatusAlert = value;
                RaisePropertyChanged(nameof(ShowServiceStatusAlert));
            }
        }

        /// <summary>
        /// List of current courses
        /// </summary>
        public List<CourseModel> Courses
        {
            get
            {
                return _courses;
            }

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

        public bool CourseDataIsLoading
        {
            get
            {
                return _courseDataIsLoading;
            }

            set
            {
                if (_courseDataIsLoading == value)
                {
                    return;
                }

                _courseDataIsLoading = value;
                RaisePropertyChanged(nameof(CourseDataIsLoading));
            }
        }

        /// <summary>
        /// Value to determine if current courses are available
        /// </summary>
        public bool CoursesAvailable
        {
            get
            {
                return _coursesAvailable;
            }

            set
            {
                if (_coursesAvailable == value)
                {
                    return;
                }

                _coursesAvailable = value;
                RaisePropertyChanged(nameof(CoursesAvailable));
            }
        }

        /// <summary>
        /// Message text value to display when courses are unavailable
        /// </summary>
        public string NoCoursesText
        {
            get
            {
                return _noCoursesText;
            }

            set
            {
                if (string.Equals(_noCoursesText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _noCoursesText = value;
                RaisePropertyChanged(nameof(NoCoursesText));
            }
        }

        /// <summary>
        /// This and ShwXtraPaddngBtnZone are written only by the display-change handler, and only
        /// on iOS.
        /// </summary>
        public bool ShowExtraPaddingCourses
        {
            get
            {
                return _showExtraPaddingCourses;
            }

            set
            {
                if (_showExtraPaddingCourses == value)
                {
                    return;
                }

                _showExtraPaddingCourses = value;
                RaisePropertyChanged(nameof(ShowExtraPaddingCourses));
            }
        }

        /// <summary>
        /// Determine if there is a current web request occurring for this page model
        /// </summary>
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

        public bool ShwXtraPaddngBtnZone
        {
            get
            {
                return _showExtraPaddingBtnZone;
            }

            set
            {
                if (_showExtraPaddingBtnZone == value)
                {
                    return;
                }

                _showExtraPaddingBtnZone = value;
                RaisePropertyChanged(nameof(ShwXtraPaddngBtnZone));
            }
        }

        #endregion "Public Properties"

        #region Constructor

        /// <summary>
        /// Stores the services the loaders use and subscribes to display changes, so the padding
        /// flags follow the device's orientation.
        /// </summary>
        public HomePageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr, IClassReminderService reminderService) : base()
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
            _reminderService = reminderService;
            // add event handlers 
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // iOS
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Takes the major part of the OS version. For example, "14.2" becomes "14", and
                // "15" is used as is because it has no dot.
                var appleIOSVersion = DeviceInfo.VersionString.Contains('.') ? DeviceInfo.VersionString.Split('.')[0] : DeviceInfo.VersionString;
                // If parsing fails, majorVersion stays 0, so both padding flags end up false.
                int.TryParse(appleIOSVersion, out int majorVersion);

                // Example: major version 14 in landscape gives true, 14 in portrait gives false,
                // and 10 in landscape gives false.
                ShowExtraPaddingCourses = majorVersion >= 11 && e.DisplayInfo.Orientation == DisplayOrientation.Landscape;
                ShwXtraPaddngBtnZone = majorVersion >= 11 && e.DisplayInfo.Orientation == DisplayOrientation.Landscape;
            }
        }

        #endregion Constructor

        /// <summary>
        /// A new Command is built on every read of this property. This does not matter for the
        /// guard, because the guard lives in the shared IsBusy flag rather than in the command.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async (obj) =>
                {
                    // Waits 100 ms before checking IsBusy. A trigger that arrives while a load is
                    // already running is dropped, not queued.
                    await Task.Delay(100);
                    if (!IsBusy)
                    {
                        IsBusy = true;
                        // A bool parameter chooses the mode. Any other parameter, including null,
                        // means a full refresh. ViewIsAppearing passes false, so the loaders may
                        // serve cached data and keep the lists they already hold.
                        var refresh = (obj is bool) ? (bool)obj : true;
                        if (refresh)
                            ResetData();
                        try
                        {
                            // LoadData awaits all loaders together, so IsBusy stays true until the
                            // slowest section finishes.
                            await LoadData(refresh);
                        }
                        catch (Exception)
                        {
                            // Each load sets its own state; a failure must not stop later loads.
                        }
                        finally
                        {
                            IsBusy = false;
                        }
                    }
                });
            }
        }

        public override void Init(object initData)
        {
            // Casting requires initData to be a GlobalInitData or null. Null falls back to the
            // app-wide App.GlobalInitData, and any other type throws InvalidCastException.
            base.Init(initData);

            GlobalInitData = (GlobalInitData)(initData ?? App.GlobalInitData);

            if (GlobalInitData != null && GlobalInitData.LoggedInUser != null)
            {
                // This and the next two lines expect StudentCohortFlag to be set, since Equals is
                // called on it. Example: flag "U" hides the class carousel and the map button, and
                // flag "L" hides the progress section.
                DisplayClassCarousel = !GlobalInitData.LoggedInUser.StudentCohortFlag.Equals(StudentEnrolmentType.U.ToString());
                DisplayNeedTo = !GlobalInitData.LoggedInUser.StudentCohortFlag.Equals(StudentEnrolmentType.L.ToString());
                // The map button also requires the user not to be on campus, so a "U" student
                // never sees it whatever their campus status.
                DisplayMapBtn = !GlobalInitData.LoggedInUser.StudentCohortFlag.Equals(StudentEnrolmentType.U.ToString()) && !GlobalInitData.LoggedInUser.OnCampusStatus;
            }
        }

        /// <summary>
        /// Runs on every appearance of the view. The order matters: the subscription comes first so
        /// this instance is already listening before the pending message data is sent below.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            //  subscribe to messages here
            SubscribeForMessages();

            // load here
            RefreshCommand.Execute(false);
            // Execute above only starts the async lambda, which yields at its first await. The
            // commands are therefore rebuilt here while the load is still running.
            CourseTapCommand = new Command(OnCourseTapped);
            ClassTapCommand = new Command(OnClassTapped);
            AssessmentTapCommand = new Command(OnAssessmentTapped);
            NeedToTapCommand = new Command(OnNeedToTapped);
            ButtonTapCommand = new Command(OnButtonTapped);
            FeedbackCommand = new Command(OnFeedbackTapped);
            ServiceStatusCommand = new Command(OnServiceStatusTapped);

            if (GlobalInitData?.MessageCenterData != null)
            {
                // Pending message data left on the init data is sent once. It is then cleared on
                // App.GlobalInitData and re-read, so the next appearance does not send it again.
                MessagingCenter.Send(GlobalInitData?.MessageCenterData, "HandleNotifications");
                App.GlobalInitData.MessageCenterData = null;
                GlobalInitData = App.GlobalInitData;
            }
        }

        /// <summary>
        /// Only calls the base method, so the message subscription stays active. That is why the
        /// flag in SubscribeForMessages stops a second subscription when the view reappears.
        /// </summary>
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
        }

        private void ResetData()
        {
            // Empties the existing Courses list in place, so no PropertyChanged is raised for
            // Courses. The predicate keeps any null entries. No other section is cleared here.
            Courses?.RemoveAll(obj => obj != null);
        }

        /// <summary>
        /// Each call to an async loader runs until that loader's first await and returns its task,
        /// so the sections load at the same time on the calling context.
        /// </summary>
        private async Task LoadData(bool refresh = false)
        {
            NeedToDataIsLoading = true;

            var tasks = new List<Task>();

            // The app version check runs with the sections. Its failure would surface through
            // WhenAll to RefreshCommand, like any loader's failure.
            tasks.Add(Bootstrapper.CheckIsValidAppVersion());

            // get the courses
            tasks.Add(GetCurrentCourses(refresh));

            // Get upcoming classes and assessments
            if (DisplayClassCarousel)
            {
                tasks.Add(GetAllUpcomingClasses(refresh));
            }

            // Reminders depend on the assessment list, so the two steps run in sequence inside one
            // task rather than as separate tasks.
            tasks.Add(LoadAssessmentsAndReminders(refresh));

            tasks.Add(GetServiceStatus(refresh));

            if (DisplayNeedTo)
            {
                // get the NeedTo series data
                tasks.Add(GetAllNeedTos(refresh));
            }
            // Cleared as soon as the tasks have been started, not when GetAllNeedTos finishes.
            NeedToDataIsLoading = false;

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Computed from the lists as they stand when this line runs, before WhenAll.
                // Example: 6 assessments gives true, 5 gives false and null gives false.
                EnableAssessmentsLoadMore = Assessments != null && Assessments.Count > 5;
                EnableClassesLoadMore = Classes != null && Classes.Count > 5;
            }

            // Added last, but it still runs at the same time as the others because it starts when
            // called.
            tasks.Add(GetCustomButtons());

            // wait for all tasks to complete
            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        private async Task LoadAssessmentsAndReminders(bool refresh)
        {
            // Assessments must be loaded first, because the rescheduling below compares
            // notifications against this list.
            await GetAllUpcomingAssessments(refresh);
            await CheckForLocalNotifications();
        }

        public async Task CheckForLocalNotifications()
        {
            // Runs only when the stored value for StorageKeys.LocalNotificationsReset is "Y" and
            // this instance has not already scheduled reminders.
            if (_assessmentRemindersAlreadyScheduled == false && await SecureStorage.GetAsync(StorageKeys.LocalNotificationsReset) == "Y")
            {

                _assessmentRemindersAlreadyScheduled = true;
                // All existing reminders are cancelled before anything is scheduled, so the
                // schedule below replaces them instead of adding to them.
                _reminderService.CancellAllNotifications();

                var messagesDB = new SMAPushMessageInbox(_cacheHelper, "pushmessages");
                // Reads the cached push message inbox stored under "pushmessages" and orders it by
                // Index, highest first.
                var notifications = messagesDB.InboxMessages.Value.Select(x => x).OrderByDescending(x => x.Index).ToList();

                // If there are no messages, or the message count differs from the assessment
                // count, every assessment gets a reminder. Example: 0 messages, or 2 messages for
                // 3 assessments, schedules all 3.
                if (notifications?.Count == 0 || notifications?.Count != Assessments?.Count)
                {
                    await _reminderService.ScheduleNotifications(Assessments);
                }
                else
                {
                    // Reached only when the counts match. In that case only assessments that still
                    // have an unread matching message are scheduled again.
                    List<AssessmentModel> remindersToBeSet = new List<AssessmentModel>(); // store the reminders that can be set again
                    foreach (var item in Assessments)
                    {
                        // Requires StudentsDueDateTime to have a value. The date is matched
                        // against each message's AssessmentStartDate by exact ticks.
                        DateTime assessmentStartDate = new DateTime(item.StudentsDueDateTime.Value.Ticks);

                        // Example: 3 messages and 3 assessments, where two unread messages share
                        // due dates with two assessments, reschedules those 2 and leaves the third
                        // without a reminder.
                        if (notifications.Where(x => x.IsRead == false).Any(y => y.AssessmentStartDate == assessmentStartDate))
                        {
                            remindersToBeSet.Add(item);
                        }
                    }

                    await _reminderService.ScheduleNotifications(remindersToBeSet);
                }
            }
        }

        /// <summary>
        /// Get all upcoming lessons
        /// </summary>
        /// <param name="refresh"></param>
        /// <returns></returns>
        public async Task GetAllUpcomingClasses(bool refresh)
        {
            // Without a refresh, an already loaded list is kept and the cache is not called, so
            // reappearing the view does not reload classes.
            if (!refresh && Classes != null && Classes.Any())
                return;

            ClassDataIsLoading = true;
            NoClassesText = "";

            if (Device.RuntimePlatform == "Android")
            {
                // unbind these as talking is causing a crash
                refresh = true;
            }

            //find data in cache
            try
            {
                if (!string.IsNullOrEmpty(GlobalInitData.CurrentUserId))
                {
                    // The cache key includes the user id. For example, user id "123" gives
                    // "next_classes_123". The refresh flag is passed to the cache helper.
                    var result = await _cacheHelper.GetNextClasses($"next_classes_{GlobalInitData.CurrentUserId}", GlobalInitData.CurrentUserId, refresh);
                    if (result != null)
                    {
                        // A null result leaves the previous Classes list in place. A null mapping
                        // result becomes an empty list.
                        Classes = Mapper.Map<List<ClassModel>>(result) ?? new List<ClassModel>();
                    }


                    if (Classes != null && Classes.Count > 0)
                    {
                        Classes[0].NextClass = "NEXT CLASS";
                    }
                }

                if (Classes != null && Classes.Count > 0)
                {
                    Classes[0].NextClass = "NEXT CLASS";
                }
            }
            catch (Exception ex)
            {
                // Any exception lands here. A null GlobalInitData throws inside the try and falls
                // through to the final lines, so the section shows "No Upcoming Classes Found".
                if (ex is AppHttpException)
                {
                    var appEx = ex as AppHttpException;

                    if (appEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The re-run delegate captures the current refresh value, which is already
                        // forced to true on Android.
                        Action methodToReTriggerCall = async () =>
                        {
                            await GetAllUpcomingClasses(refresh);
                        };

                        if (await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appEx.HttpHeaderList, this, methodToReTriggerCall))
                        {
                            // Returns without clearing ClassDataIsLoading, because the re-run
                            // triggered by the token service finishes the section. A false result
                            // falls through to the final lines instead.
                            return;
                        }
                    }
                }
            }

            // A null list makes the lifted comparison false. For example, null or 0 classes gives
            // false, and 2 classes gives true with an empty message.
            ClassesAvailable = Classes?.Count > 0;
            NoClassesText = (Classes?.Count > 0) ? "" : "No Upcoming Classes Found";
            ClassDataIsLoading = false;
        }

        public async Task GetAllUpcomingAssessments(bool refresh)
        {
            // Assessments starts as an empty list, so the first call always loads. Later calls
            // without a refresh keep a non-empty list.
            if (!refresh && Assessments != null && Assessments.Any())
                return;

            AssessmentDataIsLoading = true;

            if (Device.RuntimePlatform == "Android")
            {
                // unbind these as talking is causing a crash
                refresh = true;
            }

            //find data in cache
            try
            {
                if (!string.IsNullOrEmpty(GlobalInitData.CurrentUserId))
                {
                    // Uses the key "next_assessments_" followed by the user id. A null result
                    // keeps the current list.
                    var result = await _cacheHelper.GetNextAssessments($"next_assessments_{GlobalInitData.CurrentUserId}", GlobalInitData.CurrentUserId, refresh);
                    if (result != null)
                    {
                        Assessments = Mapper.Map<List<AssessmentModel>>(result) ?? new List<AssessmentModel>();
                    }

                    if (Assessments != null && Assessments.Count > 0)
                    {
                        // Only the first assessment in the returned order is labelled. The rest
                        // keep whatever NextAssessment value the mapping produced.
                        Assessments[0].NextAssessment = "NEXT ASSESSMENT";
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var appEx = ex as AppHttpException;

                    if (appEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Action methodToReTriggerCall = async () =>
                        {
                            await GetAllUpcomingAssessments(refresh);
                        };

                        if (await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appEx.HttpHeaderList, this, methodToReTriggerCall))
                        {
                            // Returns early, leaving AssessmentDataIsLoading true until the re-run
                            // completes.
                            return;
                        }
                    }
                }
            }

            // Example: 0 assessments sets AssessmentsAvailable to false and shows "No Upcoming
            // Assessments Found".
            AssessmentsAvailable = Assessments?.Count > 0;
            NoAssessmentsText = (Assessments?.Count > 0) ? "" : "No Upcoming Assessments Found";
            AssessmentDataIsLoading = false;
        }

        /// <summary>
        /// Has no early return, so it calls the cache on every load, unlike the class and
        /// assessment loaders.
        /// </summary>
        public async Task GetAllNeedTos(bool refresh)
        {
            if (Device.RuntimePlatform == "Android")
            {
                // unbind these as talking is causing a crash
                refresh = true;
            }

            //find data in cache
            try
            {
                if (!string.IsNullOrEmpty(GlobalInitData.CurrentUserId))
                {
                    // Uses the key "needtos_" followed by the user id. A null result keeps the
                    // current list, and the series below are rebuilt for it anyway.
                    var result = await _cacheHelper.GetNeedToSeriesData($"needtos_{GlobalInitData.CurrentUserId}", GlobalInitData.CurrentUserId, refresh);
                    if (result != null)
                    {
                        NeedToSeriesData = Mapper.Map<List<NeedToModel>>(result) ?? new List<NeedToModel>();
                    }

                    foreach (var item in NeedToSeriesData)
                    {
                        // The first series holds the completed percentages, each with one colour
                        // string when the value is below 1 and "#FFFFFF" otherwise. Example: NTK
                        // 40 and NTD 0 give (40, "#FFFFFF") and (0, "#0052A0").
                        item.SeriesData1 = new ObservableCollection<NeedToSeriesData>
                        {
                            new NeedToSeriesData("Need To Know", item.PercentageCompletedNTKs, item.PercentageCompletedNTKs < 1 ? "#0052A0" : "#FFFFFF"),
                            new NeedToSeriesData("Need To Do", item.PercentageCompletedNTDs, item.PercentageCompletedNTDs < 1 ? "#0052A0" : "#FFFFFF"),
                        };
                        // The second series holds the remainder to 100 for each value. With the
                        // same example it gives 60 and 100.
                        item.SeriesData2 = new ObservableCollection<NeedToSeriesData>
                        {
                            new NeedToSeriesData("Need To Know", 100 - item.PercentageCompletedNTKs, "#FFFFFF"),
                            new NeedToSeriesData("Need To Do", 100 - item.PercentageCompletedNTDs, "#FFFFFF"),
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var appEx = ex as AppHttpException;

                    if (appEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Action methodToReTriggerCall = async () =>
                        {
                            await GetAllNeedTos(refresh);
                        };

                        if (await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appEx.HttpHeaderList, this, methodToReTriggerCall))
                        {
                            return;
                        }
                    }
                }
            }
            // Only availability is set here. NeedToDataIsLoading is handled in LoadData.
            NeedTosAvailable = NeedToSeriesData?.Count > 0;
        }

        /// <summary>
        /// Get all user's current courses
        /// </summary>
        /// <param name="refresh"></param>
        /// <returns></returns>
        public async Task GetCurrentCourses(bool refresh)
        {
            // Loads courses on every call whatever the refresh value, because there is no early
            // return. The refresh flag is only passed on to the cache helper.
            CourseDataIsLoading = true;
            NoCoursesText = "";

            // find data in cache
            try
            {
                if (!string.IsNullOrEmpty(GlobalInitData.CurrentUserId))
                {
                    // Uses the key "curr_courses_" followed by the user id. Unlike the other
                    // loaders, the mapped list is not replaced with an empty list when the mapping
                    // returns null. The check after the try handles null.
                    var result = await _cacheHelper.GetCurrentCourses($"curr_courses_{GlobalInitData.CurrentUserId}", GlobalInitData.CurrentUserId, refresh);
                    if (result != null)
                    {
                        Courses = Mapper.Map<List<CourseModel>>(result);
                    }
                }
            }
            catch (ExecutionRejectedException)
            {
                // Polly raises ExecutionRejectedException when a policy refuses to run the call,
                // so the page shows this retry message instead of a request error.
                ErrorMessage = "Oops! This component is having too many errors.\r\nPlease re-try after 5 seconds.";
                CoursesAvailable = false;
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var appEx = ex as AppHttpException;

                    if (appEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Action methodToReTriggerCall = async () =>
                        {
                            await GetCurrentCourses(refresh);
                        };


                        if (await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appEx.HttpHeaderList, this, methodToReTriggerCall))
                        {
                            return;
                        }
                    }
                }

                // Reached for errors that are not Unauthorized, and for Unauthorized errors the
                // token service did not handle.
                CoursesAvailable = false;
                NoCoursesText = "An error occured whilst trying to retrieve current courses";
            }


            // Runs after the catches as well. An error with a null or empty list ends as "No
            // Current Courses Found". The error text survives only when an earlier list still
            // holds items, and in that case CoursesAvailable is set back to true.
            if (Courses == null || Courses.Count == 0)
            {
                CoursesAvailable = false;
                NoCoursesText = "No Current Courses Found";
            }
            else
            {
                CoursesAvailable = true;
            }
            CourseDataIsLoading = false;
        }

        public async Task GetServiceStatus(bool refresh)
        {
            try
            {
                // The key is the same for every user, so all users share the cached status entry.
                var result = await _cacheHelper.GetServiceStatus("service_status", refresh);

                if (result != null)
                {
                    var data = AutoMapper.Mapper.Map<ServiceStatusSummaryModel>(result);

                    // The alert shows only when the mapped Status equals 1. A null result leaves
                    // the alert flag as it was.
                    ShowServiceStatusAlert = data?.Status == 1;
                }
            }
            catch (Exception ex)
            {
                // Any failure clears the alert first, before the Unauthorized handling decides
                // whether to re-run.
                ShowServiceStatusAlert = false;

                if (ex is AppHttpException)
                {
                    var appEx = ex as AppHttpException;

                    if (appEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Action methodToReTriggerCall = async () =>
                        {
                            await GetServiceStatus(refresh);
                        };


                        if (await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appEx.HttpHeaderList, this, methodToReTriggerCall))
                        {
                            return;
                        }
                    }
                }
            }
        }

        public async Task GetCustomButtons()
        {
            try
            {
                // With no logged-in user, nothing is loaded and every button property keeps its
                // current value.
                if (GlobalInitData.LoggedInUser != null)
                {
                    var result = await Extensions.CustomizeButtonHelper.GetCustomHomeButtons(_cacheHelper, GlobalInitData.LoggedInUser.StudentCohortFlag, GlobalInitData.LoggedInUser.OnCampusStatus);

                    // Exactly three items are required. Example: a result of 2 or 4 items sets
                    // ButtonsAvail to false and leaves the previous Button1 to Button3 in place.
                    if (result != null && result.Count == 3)
                    {
                        Button1 = result[0];
                        Button2 = result[1];
                        Button3 = result[2];

                        ButtonsAvail = true;

                        // Button3.Id must be non-null here, because Equals is called on it. A null
                        // Id throws into the catch, which sets ButtonsAvail back to false.
                        DisplayCustomizeMe = Button3 != null && Button3.Id.Equals("XX");
                    }
                    else
                    {
                        ButtonsAvail = false;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var appEx = ex as AppHttpException;

                    if (appEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Action methodToReTriggerCall = async () =>
                        {
                            await GetCustomButtons();
                        };


                        if (await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appEx.HttpHeaderList, this, methodToReTriggerCall))
                        {
                            return;
                        }
                    }
                }

                // Reached for all failures except an Unauthorized challenge that the token service
                // handled.
                ButtonsAvail = false;
            }
        }

        public void OnClassTapped(object obj)
        {
            if (IsBusy)
                return;

            // The command parameter must be a ClassModel or null. Any other type throws
            // InvalidCastException. The item is pushed as the init data of MapsPageModel.
            var currentItem = (ClassModel)obj;

            CoreMethods.PushPageModel<MapsPageModel>(currentItem);
        }

        public void OnAssessmentTapped(object obj)
        {
            if (IsBusy)
                return;

            var currentItem = (AssessmentModel)obj;

            CoreMethods.PushPageModel<AssessmentPageModel>(currentItem);
        }

        public void OnNeedToTapped(object obj)
        {
            if (IsBusy)
                return;

            // Finds the course with the same CourseId, TermCode and OfferTypeCode. If nothing
            // matches, or Courses is null, null is pushed as init data.
            var selectedNeedTo = obj as Models.NeedToModel;
            var selectedCourse = Courses?.Where(x => x.CourseId == selectedNeedTo.CourseId &&
                                                     x.TermCode == selectedNeedTo.TermCode &&
                                                     x.OfferTypeCode == selectedNeedTo.OfferTypeCode)?.FirstOrDefault();

            CoreMethods.PushPageModel<NeedToPageModel>(selectedCourse);
        }

        public async void OnCourseTapped(object obj)
        {
            if (IsBusy)
                return;

            CourseModel currentItem = (CourseModel)obj;

            // The popup receives the tapped course and this page model, so the popup can refer
            // back to the home page.
            await CoreMethods.PushPopupPageModel<CoursePopupPageModel>(new CoursePopUpInitData { SelectedCourse = currentItem, PreviousPageModel = this }, true);

        }

        public async void OnButtonTapped(object obj)
        {
            if (IsBusy)
                return;

            // A null parameter passes the cast and is then ignored by the check below.
            var currentButton = (AppPageModel)obj;

            if (currentButton != null)
            {
                // Check for special links
                if (!string.IsNullOrEmpty(currentButton.Id) && currentButton.Id.Equals("LO"))
                {
                    await PageDirector.Logout(this, _localDatabase, true);
                }
                else if (!string.IsNullOrEmpty(currentButton.Id) && currentButton.Id.Equals("CS"))
                {
                    ContactActions.MakePhoneCall(AppResources.Global.Security_Phone);
                }
                else
                {
                    PageDirector.DirectToPage(currentButton, this, GlobalInitData);
                }
            }
        }

        public async void OnFeedbackTapped()
        {
            if (IsBusy)
                return;

            // UriKind.RelativeOrAbsolute means a relative URL string also parses. The browser
            // opens only when the Url is non-empty and parsing succeeds.
            if (HeaderButton != null && !string.IsNullOrEmpty(HeaderButton.Url) && Uri.TryCreate(HeaderButton.Url, UriKind.RelativeOrAbsolute, out Uri feedbackURI))
            {
                await BrowserActions.TryOpenBrowser(feedbackURI, BrowserLaunchMode.External);
            }
        }

        public void OnServiceStatusTapped()
        {
            if (IsBusy)
                return;

            // Passes true as the init data for ServiceStatusPageModel.
            CoreMethods.PushPageModel<ServiceStatusPageModel>(true);
        }

        /// <summary>
        /// Builds a new command on each read. Its "OpenNotifications" message hits the empty case
        /// in this class's handler, so any action comes from other subscribers.
        /// </summary>
        public Command NotificationTappedCommand
        {
            get
            {
                return new Command(() =>
                {
                    var messageParams = new MessageCenterTypes { Typename = "OpenNotifications" };
                    MessagingCenter.Send(messageParams, "HandleNotifications");
                });
            }
        }

        private void SubscribeForMessages()
        {
            if (!_isMessagingCenterSubscribed)
            {
                _isMessagingCenterSubscribed = true;

                // The subscription is keyed to this instance and receives only MessageCenterTypes
                // payloads sent on "HandleNotifications".
                MessagingCenter.Subscribe<MessageCenterTypes>(this, "HandleNotifications", (msgType) =>
                {
                    switch (msgType.Typename)
                    {
                        case "OpenNotifications":
                            break;
                        case "SaveNotifications":

                            break;
                        case "LocalNotifications":
                            // The alert is shown on the main thread because the message may arrive
                            // on another thread. The title and text are fixed strings.
                            Device.BeginInvokeOnMainThread(async () => { await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("SomeData", "BralaLio"); });
                            break;

                        default:
                            break;

                    }
                }
                );
            }
        }
    }
}
