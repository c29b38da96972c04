/*
 * Loads a user's upcoming and past assessments through the cache helper, maps them to
 * AssessmentModel lists and exposes them for binding, together with availability flags and one
 * shared error message. Choosing segment tab 0 or 1 switches between the two lists and starts a
 * load, and the refresh command reloads the selected tab with the refresh flag set. IsBusy is set
 * for the whole of each load, and the refresh and tap handlers do nothing while it is true. An
 * Unauthorized HTTP failure goes to the token expiry service, which may rerun the same load
 * through a callback. The tap handler and the submit and extension commands open an assessment's
 * URL in the system browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FreshMvvm;
using FenraLix.Core;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class AssessmentsPageModel : FreshBasePageModel
    {
        private GlobalInitData _globalInitData;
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

        /// <summary>
        /// Only the display-change handler writes this, so it changes only after a display change
        /// event on iOS.
        /// </summary>
        private bool _showExtraPadding;

        public bool ShowExtraPadding
        {
            get => _showExtraPadding;
            private set
            {
                if (_showExtraPadding == value) return;
                _showExtraPadding = value;
                RaisePropertyChanged(nameof(ShowExtraPadding));
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Private backing property that raises change notifications for both itself and the public
        /// RefreshCommand, so bindings to RefreshCommand see the lazily created instance.
        /// </summary>
        ICommand _refreshCommand;
        ICommand _RefreshCommand
        {
            get => _refreshCommand;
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
                // The command is created on the first read and stored, so later reads return the
                // same instance.
                return _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }

        /// <summary>
        /// Tab 0 is Upcoming and any other value is Past, matching the order of SegmentItems.
        /// </summary>
        private int _selectedTab = 0;
        public int SegmentSelectedTab
        {
            get => _selectedTab;
            set
            {
                if (_selectedTab == value) return;

                _selectedTab = value;
                RaisePropertyChanged(nameof(SegmentSelectedTab));

                if (value == 0)
                    ShowCurrent = true;
                else
                    ShowCurrent = false;

                // The load starts without being awaited, so the setter returns before the list is
                // filled.
                GetAssessments(value == 0);
            }
        }

        private List<string> _segmentItems = new List<string>() { "Upcoming", "Past" };
        public List<string> SegmentItems
        {
            get { return _segmentItems; }
            set
            {
                if (Equals(_segmentItems, value)) return;
                _segmentItems = value;
                RaisePropertyChanged(nameof(SegmentItems));
            }
        }

        /// <summary>
        /// This count is a separate stored value; changing SegmentItems does not update it.
        /// </summary>
        private int _segmentItemsCount = 2;
        public int SegmentItemsCount
        {
            get => _segmentItemsCount;
            set
            {
                if (_segmentItemsCount == value) return;
                _segmentItemsCount = value;
                RaisePropertyChanged(nameof(SegmentItemsCount));
            }
        }

        private bool _showCurrent = true;
        public bool ShowCurrent
        {
            get => _showCurrent;
            set
            {
                if (_showCurrent == value) return;
                _showCurrent = value;
                RaisePropertyChanged(nameof(ShowCurrent));
            }
        }

        /// <summary>
        /// Upcoming and past results are kept in separate lists, and each load replaces only the
        /// list for its tab.
        /// </summary>
        private List<AssessmentModel> _assessments = new List<AssessmentModel>();
        public List<AssessmentModel> Assessments
        {
            get { return _assessments; }
            set
            {
                if (Equals(_assessments, value)) return;
                _assessments = value;
                RaisePropertyChanged(nameof(Assessments));
            }
        }

        private bool _assessmentsAvail;
        public bool AssessmentsAvail
        {
            get => _assessmentsAvail;
            set
            {
                if (_assessmentsAvail == value) return;
                _assessmentsAvail = value;
                RaisePropertyChanged(nameof(AssessmentsAvail));
            }
        }

        private List<AssessmentModel> _prevAssessments = new List<AssessmentModel>();
        public List<AssessmentModel> PrevAssessments
        {
            get { return _prevAssessments; }
            set
            {
                if (Equals(_prevAssessments, value)) return;
                _prevAssessments = value;
                RaisePropertyChanged(nameof(PrevAssessments));
            }
        }

        private bool _prevAssessmentsAvail;
        public bool PrevAssessmentsAvail
        {
            get => _prevAssessmentsAvail;
            set
            {
                if (_prevAssessmentsAvail == value) return;
                _prevAssessmentsAvail = value;
                RaisePropertyChanged(nameof(PrevAssessmentsAvail));
            }
        }


        private Command _prevAssessTapCommand;
        public Command PrevAssessTapCommand
        {
            get { return _prevAssessTapCommand; }
            protected set
            {
                if (Equals(_prevAssessTapCommand, value)) return;
                _prevAssessTapCommand = value;
                RaisePropertyChanged(nameof(PrevAssessTapCommand));
            }
        }

        /// <summary>
        /// The two tabs share this message, and each load clears it at the start.
        /// </summary>
        private string _assessmentsError;
        public string AssessmentsError
        {
            get => _assessmentsError;
            set
            {
                if (string.Equals(_assessmentsError, value, StringComparison.Ordinal)) return;
                _assessmentsError = value;
                RaisePropertyChanged(nameof(AssessmentsError));
            }
        }


        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public AssessmentsPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;

            // Display changes drive ShowExtraPadding through the handler below.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }


        void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // The major version is the text before the first dot, so "11.4" gives "11", and a
                // string with no dot is used whole.
                var os = DeviceInfo.VersionString.Contains(".") ? DeviceInfo.VersionString.Split('.')[0] : DeviceInfo.VersionString;
                // If parsing fails, version stays 0, which makes the padding flag false.
                int.TryParse(os, out var version);
                // On other platforms this handler leaves the flag unchanged.
                ShowExtraPadding = version >= 11 && e.DisplayInfo.Orientation == DisplayOrientation.Landscape;
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // The shared init data comes from App, not from the initData argument.
            GlobalInitData = App.GlobalInitData;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Every appearance reloads the upcoming list, whatever tab is selected.
            await GetAssessments(true);

            // The tap command is created only after the load completes, and each appearance
            // replaces it with a new instance.
            PrevAssessTapCommand = new Command(OnPrevAssessTapped);
        }

        /// <summary>
        /// Loads one tab's list for the current user and keys the cache by tab and user, so user
        /// "42" reads "next_assessments_42" or "prev_assessments_42". If the user id is null or
        /// empty, nothing is fetched, the lists and flags keep their old values, and only IsBusy is
        /// cleared.
        /// </summary>
        async Task GetAssessments(bool current = true, bool refresh = false)
        {
            IsBusy = true;
            AssessmentsError = "";
            var assessmentData = new List<AssessmentDataModel>();

            try
            {
                var userID = GlobalInitData.CurrentUserId;
                if (!string.IsNullOrEmpty(userID))
                {
                    if (current)
                    {
                        assessmentData = await _cacheHelper.GetNextAssessments($"next_assessments_{userID}", userID, refresh);
                        Assessments = Mapper.Map<List<AssessmentModel>>(assessmentData);
                        // An empty or null mapping result sets the tab-specific "not found"
                        // message instead of the generic error.
                        if (Assessments != null && Assessments.Count > 0)
                        {
                            AssessmentsAvail = true;
                        }
                        else
                        {
                            AssessmentsError = "No Upcoming Assessments Found";
                            AssessmentsAvail = false;
                        }
                    }
                    else
                    {
                        assessmentData = await _cacheHelper.GetPreviousAssessments($"prev_assessments_{userID}", userID, refresh);
                        PrevAssessments = Mapper.Map<List<AssessmentModel>>(assessmentData);
                        if (PrevAssessments != null && PrevAssessments.Count > 0)
                        {
                            // Newest first: a larger CourseYear comes first, ties are ordered by
                            // TermCode, then by StudentsDueDateTime, each descending.
                            PrevAssessments = PrevAssessments.OrderByDescending(x => x.CourseYear).ThenByDescending(x => x.TermCode).ThenByDescending(x => x.StudentsDueDateTime).ToList();
                            PrevAssessmentsAvail = true;
                        }
                        else
                        {
                            AssessmentsError = "No Past Assessments Found";
                            PrevAssessmentsAvail = false;
                        }
                    }
                }
            }
            catch (Exception eX)
            {
                // Only Unauthorized responses go to the token expiry service; every other
                // exception falls through to the generic error below.
                if (eX is AppHttpException)
                {
                    var hE = eX as AppHttpException;
                    if (hE.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The callback clears IsBusy before calling again with the same current
                        // and refresh arguments, because the early return below leaves IsBusy set.
                        Action actionOnRetry = async () =>
                        {
                            IsBusy = false;
                            await GetAssessments(current, refresh);
                        };
                        var retry = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(
                            hE.HttpHeaderList, this, actionOnRetry);

                        // When a retry is arranged, the method returns here without setting an
                        // error and without clearing IsBusy.
                        if (retry)
                            return;
                    }
                }
                // Any unhandled failure clears both availability flags, whichever tab was loading.
                AssessmentsError = "An error occured while obtaining Assessments";
                AssessmentsAvail = false;
                PrevAssessmentsAvail = false;
            }

            // This is not reached when the method returns early for a token retry.
            IsBusy = false;
        }

        /// <summary>
        /// Ignored while a load is running; tab 0 reloads upcoming and any other tab reloads past,
        /// both with the refresh flag set.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            if (IsBusy) return;

            if (SegmentSelectedTab == 0)
                await GetAssessments(true, true);
            else
                await GetAssessments(false, true);
        }

        public async void OnPrevAssessTapped(object obj)
        {
            if (IsBusy) return;

            // The parameter must be the list view's ItemTappedEventArgs carrying an
            // AssessmentModel, or these casts throw.
            var args = (Syncfusion.ListView.XForms.ItemTappedEventArgs)obj;
            var item = (AssessmentModel)args.ItemData;

            // RelativeOrAbsolute accepts relative strings too; a string that cannot be parsed
            // opens nothing.
            if (Uri.TryCreate(item.SubmitUrl, UriKind.RelativeOrAbsolute, out var uri))
                await BrowserActions.TryOpenBrowser(uri, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// A new Command is built on every read; its parameter is the AssessmentModel whose
        /// SubmitUrl is opened.
        /// </summary>
        public Command SubmitCommand => new Command(
            async (e) =>
            {
                var item = e as AssessmentModel;
                if (Uri.TryCreate(item.SubmitUrl, UriKind.RelativeOrAbsolute, out var uri))
                    await BrowserActions.TryOpenBrowser(uri, BrowserLaunchMode.SystemPreferred);
            });

        /// <summary>
        /// Works like SubmitCommand but opens the assessment's ExtensionUrl.
        /// </summary>
        public Command ExtensionCommand => new Command(
            async (e) =>
            {
                var item = e as AssessmentModel;
                if (Uri.TryCreate(item.ExtensionUrl, UriKind.RelativeOrAbsolute, out var uri))
                    await BrowserActions.TryOpenBrowser(uri, BrowserLaunchMode.SystemPreferred);
            });
    }
}
