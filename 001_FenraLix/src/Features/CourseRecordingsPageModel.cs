/*
 * Shows the recordings of one course and opens a tapped recording in the device's external
 * browser. Init takes the course from the navigation data, and each time the view appears the page
 * model pops itself if there is no course; otherwise it loads recordings through the cache helper,
 * maps them with AutoMapper and sets the availability flag and error text the page binds to.
 * Pull-to-refresh reruns the same load with the refresh flag set. IsBusy keeps refreshes and taps
 * out while a load runs. An Unauthorized response is handed to the token expiry service together
 * with a callback that reruns the load.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FreshMvvm;
using Xamarin.Forms;
using FenraLix.SharedServices;

namespace FenraLix.Features
{
    public class CourseRecordingsPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Holds the App.GlobalInitData copied in Init; nothing else in this class reads it.
        /// </summary>
        private GlobalInitData _globalInitData;
        private bool _isBusy;
        private ICommand _refreshCommand1;
        private List<RecordingModel> _recordings;
        private bool _recordingsAvail;
        private string _recordingsError;
        private CourseModel _course;
        private Command _recordingTapCommand;

        #region Commands

        private GlobalInitData GlobalInitData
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

        /// <summary>
        /// True while GetRecordings runs; ExecuteRefreshCommand and OnRecordingTapped return early
        /// while it is set.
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
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Private backing property for the lazily built RefreshCommand; its setter also raises
        /// RefreshCommand so a binding to the public name sees the new command.
        /// </summary>
        private ICommand _refreshCommand
        {
            get => _refreshCommand1;
            set
            {
                if (Equals(_refreshCommand1, value))
                {
                    return;
                }

                _refreshCommand1 = value;
                RaisePropertyChanged(nameof(RefreshCommand));
                RaisePropertyChanged(nameof(_refreshCommand));
            }
        }

        /// <summary>
        /// Built on first read and reused afterwards, so each binding gets the same command
        /// instance.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??
                                          (_refreshCommand = new Command(async () => await
                                              ExecuteRefreshCommand()));

        public List<RecordingModel> Recordings
        {
            get => _recordings;
            set
            {
                if (Equals(_recordings, value))
                {
                    return;
                }

                _recordings = value;
                RaisePropertyChanged(nameof(Recordings));
            }
        }

        /// <summary>
        /// Set together with RecordingsError by GetRecordings: true with an empty error, or false
        /// with a message.
        /// </summary>
        public bool RecordingsAvail
        {
            get => _recordingsAvail;
            set
            {
                if (_recordingsAvail == value)
                {
                    return;
                }

                _recordingsAvail = value;
                RaisePropertyChanged(nameof(RecordingsAvail));
            }
        }
        public string RecordingsError
        {
            get => _recordingsError;
            set
            {
                // Ordinal comparison, so notification is skipped only when the text is exactly the
                // same.
                if (string.Equals(_recordingsError, value, StringComparison.Ordinal))
                {
                    return;
                }

                _recordingsError = value;
                RaisePropertyChanged(nameof(RecordingsError));
            }
        }
        public CourseModel Course
        {
            get => _course;
            set
            {
                if (Equals(_course, value))
                {
                    return;
                }

                _course = value;
                RaisePropertyChanged(nameof(Course));
            }
        }
        public Command RecordingTapCommand
        {
            get => _recordingTapCommand;
            // Assigned in ViewIsAppearing only after the first load finishes, so until then the
            // bound tap command is null.
            protected set
            {
                if (Equals(_recordingTapCommand, value))
                {
                    return;
                }

                _recordingTapCommand = value;
                RaisePropertyChanged(nameof(RecordingTapCommand));
            }
        }

        #endregion Commands

        /// <summary>
        /// Service which manages sqlite storage requests
        /// </summary>
        private readonly ILocalDbStorage _localDatabase;
        // Cache Helper
        private readonly ICacheHelper _cacheHelper;
        /// <summary>
        /// The token expiry handling service
        /// </summary>
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public CourseRecordingsPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper,
            ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }


        public override void Init(object initData)
        {
            base.Init(initData);
            // The as cast turns navigation data that is not a CourseModel into a null Course,
            // which ViewIsAppearing handles by popping the page.
            Course = initData as CourseModel;
            GlobalInitData = App.GlobalInitData;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Without a course neither the ids nor the cache key can be built, so the page is
            // popped without animation and nothing is loaded.
            if (Course == null)
            {
                CoreMethods.PopPageModel(false);
                return;
            }
            await GetRecordings();
            // Runs on every appearance, so each time the view appears a new command instance
            // replaces the old one.
            RecordingTapCommand = new Command(OnRecordingTapped);
        }

        /// <summary>
        /// Retrieve the recordings for this course from Panopto via BralaLio nexus. 
        /// </summary>
        private async Task GetRecordings(bool refresh = false)
        {
            // IsBusy goes up first so refreshes and taps are ignored during the load; the error is
            // cleared so an earlier message does not stay visible.
            IsBusy = true;
            RecordingsError = "";
            try
            {
                // The cache key joins the course id and term code, e.g. course "C1" in term "T2"
                // gives "recordings_C1T2", so each course and term pair is cached apart.
                var recordingList = await _cacheHelper.GetRecordings("recordings_" + Course.CourseId + Course.TermCode, 
                                                                    Course.CourseId, 
                                                                    Course.TermCode, 
                                                                    refresh);
                Recordings = Mapper.Map<List<RecordingModel>>(recordingList);
                // A null or empty mapped list counts as no recordings and shows the fixed message
                // instead of the list.
                if (Recordings != null && Recordings.Count > 0)
                {
                    RecordingsAvail = true;

                }
                else
                {
                    RecordingsError = "No Recordings Available";
                    RecordingsAvail = false;
                }
            }
            catch(Exception ex)
            {
                // Check if token expired
                if (ex as AppHttpException != null)
                {
                    var httpEx = ex as AppHttpException;
                    if (httpEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The callback clears IsBusy and then reruns the load with the same
                        // refresh flag; the rerun sets IsBusy again.
                        Action retryFunction = async () => 
                        {
                            IsBusy = false;
                            await GetRecordings(refresh);
                        };

                        var success = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(
                            httpEx.HttpHeaderList, this, retryFunction);
                        // When the service reports success, this return skips the final reset, so
                        // IsBusy stays true until the retry callback runs.
                        if (success)
                            return;
                    }
                }

                // Reached for any failure other than an Unauthorized response that the token
                // service reported as handled.
                RecordingsError = "An error occured while obtaining Recordings";
                RecordingsAvail = false;
            }
            // Reached after a load, with or without recordings, and after an error that was not
            // handed off to the token service.
            IsBusy = false;
            
        }
        #region Command functionality

        /// <summary>
        /// Refreshes the list of Recordings - fired when pulling down on the list before releasing.
        /// </summary>
        /// <returns></returns>
        public async Task ExecuteRefreshCommand()
        {
            // A pull during a running load is dropped rather than queued.
            if (IsBusy)
            {
                return;
            }
            // Passing true sets the refresh flag on the cache helper call, unlike the load on
            // appearing.
            await GetRecordings(true);
        }

        /// <summary>
        /// Fires when a recording has been tapped - loads video player for selected item.
        /// </summary>
        /// <param name="obj">The recordingModel that was tapped, in object format.</param>
        public async void OnRecordingTapped(object obj)
        {
            if (IsBusy) { return; }

            // The argument is cast directly, so anything other than these tap event args throws
            // InvalidCastException.
            Syncfusion.ListView.XForms.ItemTappedEventArgs args = (Syncfusion.ListView.XForms.ItemTappedEventArgs)obj;
            // Only data rows open a recording; other item types, such as headers, are ignored.
            if (args.ItemType == Syncfusion.ListView.XForms.ItemType.Record)
            {
                RecordingModel tapped = (RecordingModel)args.ItemData;
                // A null or unparsable view URL makes TryCreate return false, and nothing is
                // opened.
                if (Uri.TryCreate(tapped.PanoptoViewUrl, UriKind.RelativeOrAbsolute, out Uri WatchUri))
                {
                    // Opens the recording in the external browser rather than inside the app.
                    await BrowserActions.TryOpenBrowser(WatchUri, Xamarin.Essentials.BrowserLaunchMode.External);
                }
            }
        }
        #endregion COmmand functionality
    }
}
