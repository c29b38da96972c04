/*
 * Backs a library screen that shows loans, requests and fees in three segmented tabs. Each time
 * the view appears, it clears the lists and flags and calls LoadData. LoadData fetches patron
 * details through the cache helper, maps each item group to display models, and sets a "no data"
 * flag for each tab. Pull-to-refresh takes the same path with refresh set to true, guarded by
 * IsPullRefreshBusy. An unauthorized HTTP error is passed to the token expiry service, which may
 * retry the load; other failures set the error flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FreshMvvm;
using FenraLix.Core.Exceptions;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class LibraryPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Set once in the constructor from injected services; LoadData uses the cache helper and
        /// the token expiry service.
        /// </summary>
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        private bool _showExtraPadding;
        private bool _isPullRefreshBusy;
        private ObservableCollection<LibraryLoanModel> _loanList;
        private ObservableCollection<LibraryRequestModel> _requestList;
        private ObservableCollection<LibraryFeeModel> _feeList;
        private bool _isError;
        private bool _showNoLoanDataMsg;
        private bool _showNoRequestsDataMsg;
        private bool _showNoFeesDataMsg;
        /// <summary>
        /// Zero-based index into _segmentItems; 0, 1 and 2 select ShowLoans, ShowRequests and
        /// ShowFees.
        /// </summary>
        private int _segmentedSelectedTab;
        /// <summary>
        /// Starts at 3, matching the three labels in _segmentItems.
        /// </summary>
        private int _segmentItemsCount = 3;
        private List<string> _segmentItems = new List<string> { "Loans", "Requests", "Fees" };

        public bool ShowExtraPadding
        {
            get => _showExtraPadding;
            set
            {
                if (_showExtraPadding != value)
                {
                    _showExtraPadding = value;
                    RaisePropertyChanged(nameof(ShowExtraPadding));
                }
            }
        }

        public bool IsPullRefreshBusy
        {
            get { return _isPullRefreshBusy; }
            set
            {
                if (_isPullRefreshBusy != value)
                {
                    _isPullRefreshBusy = value;
                    // DataIsLoading is computed from this flag, so its change is raised here too.
                    RaisePropertyChanged(nameof(DataIsLoading));
                    RaisePropertyChanged(nameof(IsPullRefreshBusy));
                }
            }

        }

        public ObservableCollection<LibraryLoanModel> LoansList
        {
            get { return _loanList; }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check.
                // LoadData always assigns new collections, so a non-null result always raises the
                // notifications.
                if (Equals(_loanList, value))
                    return;
                _loanList = value;
                // LoansAvailable and DataIsLoading both depend on this collection, so bindings on
                // them are refreshed along with it.
                RaisePropertyChanged(nameof(LoansAvailable));
                RaisePropertyChanged(nameof(DataIsLoading));
                RaisePropertyChanged(nameof(LoansList));
            }
        }

        public ObservableCollection<LibraryRequestModel> RequestList
        {
            get { return _requestList; }
            set
            {
                if (Equals(_requestList, value))
                    return;
                _requestList = value;
                RaisePropertyChanged(nameof(RequestsAvailable));
                RaisePropertyChanged(nameof(DataIsLoading));
                RaisePropertyChanged(nameof(RequestList));
            }
        }

        public ObservableCollection<LibraryFeeModel> FeeList
        {
            get { return _feeList; }
            set
            {
                if (Equals(_feeList, value))
                    return;
                _feeList = value;
                RaisePropertyChanged(nameof(FeesAvailable));
                RaisePropertyChanged(nameof(DataIsLoading));
                RaisePropertyChanged(nameof(FeeList));
            }
        }

        public bool IsError
        {
            get { return _isError; }
            set
            {
                if (_isError != value)
                {
                    _isError = value;
                    RaisePropertyChanged(nameof(DataIsLoading));
                    RaisePropertyChanged(nameof(IsError));
                }
            }
        }

        /// <summary>
        /// Unlike the request and fee flags, this one feeds DataIsLoading, so its setter raises
        /// that property as well.
        /// </summary>
        public bool ShowNoLoanDataMsg
        {
            get { return _showNoLoanDataMsg; }
            set
            {
                if (_showNoLoanDataMsg != value)
                {
                    _showNoLoanDataMsg = value;
                    RaisePropertyChanged(nameof(DataIsLoading));
                    RaisePropertyChanged(nameof(ShowNoLoanDataMsg));
                }
            }
        }

        public bool ShowNoRequestsDataMsg
        {
            get { return _showNoRequestsDataMsg; }
            set
            {
                if (_showNoRequestsDataMsg != value)
                {
                    _showNoRequestsDataMsg = value;
                    RaisePropertyChanged(nameof(ShowNoRequestsDataMsg));
                }
            }
        }

        public bool ShowNoFeesDataMsg
        {
            get { return _showNoFeesDataMsg; }
            set
            {
                if (_showNoFeesDataMsg != value)
                {
                    _showNoFeesDataMsg = value;
                    RaisePropertyChanged(nameof(ShowNoFeesDataMsg));
                }
            }
        }

        /// <summary>
        /// Changing the tab raises all three Show properties so the bound view can switch sections.
        /// </summary>
        public int SegmentSelectedTab
        {
            get { return _segmentedSelectedTab; }

            set
            {
                if (_segmentedSelectedTab != value)
                {
                    _segmentedSelectedTab = value;
                    RaisePropertyChanged(nameof(ShowLoans));
                    RaisePropertyChanged(nameof(ShowRequests));
                    RaisePropertyChanged(nameof(ShowFees));
                    RaisePropertyChanged(nameof(SegmentSelectedTab));
                }
            }
        }

        public int SegmentItemsCount
        {
            get
            {
                return _segmentItemsCount;
            }

            set
            {
                if (_segmentItemsCount != value)
                {
                    _segmentItemsCount = value;
                    RaisePropertyChanged(nameof(SegmentItemsCount));
                }
            }
        }
        public List<string> SegmentItems
        {
            get
            {
                return _segmentItems;
            }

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

        public bool ShowLoans => SegmentSelectedTab == 0; // corresponds to position of the element in List (~array)
        public bool ShowRequests => 1 == SegmentSelectedTab;
        public bool ShowFees => 2 == SegmentSelectedTab;

        /// <summary>
        /// Each is false when its list is null or empty.
        /// </summary>
        public bool LoansAvailable => LoansList != null && LoansList.Any();
        public bool RequestsAvailable => RequestList != null && RequestList.Any();
        public bool FeesAvailable => FeeList != null && FeeList.Any();

        /// <summary>
        /// True only when nothing else can be shown: no refresh running, no error, no empty-loans
        /// message, and every list null or empty. Right after ViewIsAppearing resets everything, it
        /// is true until LoadData assigns a non-empty list or sets a flag. The request and fee
        /// empty flags are not part of this check.
        /// </summary>
        public bool DataIsLoading =>
               (!IsPullRefreshBusy &&
                !IsError &&
                !ShowNoLoanDataMsg &&
                !LoansAvailable &&
                !RequestsAvailable &&
                !FeesAvailable);




        
        public LibraryPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
            // Subscribes to the static display-change event; the handler only acts on iOS.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Keeps the major version, so "13.4" becomes "13" and "11" stays "11". If parsing
                // fails, systemVersion is 0 and no extra padding is shown.
                string version = DeviceInfo.VersionString.Contains('.') ? DeviceInfo.VersionString.Split('.')[0] : DeviceInfo.VersionString;
                int.TryParse(version, out int systemVersion);
                // Padding is shown only on iOS 11 or later in landscape, and is re-evaluated on
                // each display change.
                ShowExtraPadding = systemVersion >= 11 && e.DisplayInfo.Orientation == DisplayOrientation.Landscape;
            }
        }

        public Command RefreshCommand
        {
            get
            {
                // A new Command is built on every read of the property.
                return new Command(async () =>
                {
                    // Ignores a pull while a refresh is already running, so loads cannot overlap.
                    if (!IsPullRefreshBusy)
                    {
                        IsPullRefreshBusy = true;
                        // The chained assignment sets all four flags to false.
                        IsError = ShowNoLoanDataMsg = ShowNoRequestsDataMsg = ShowNoFeesDataMsg = false;
                        LoansList = null;
                        RequestList = null;
                        FeeList = null;
                        // Passing true forwards the refresh flag to the cache helper, which can
                        // then bypass its cached copy. The busy flag is cleared only after the
                        // load has been awaited.
                        await LoadData(true);
                        IsPullRefreshBusy = false;
                    }
                });
            }
        }


        /// <summary>
        /// async void is required to override the event-style hook. The base call runs first, then
        /// state is reset so a stale list from an earlier visit is not shown.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            IsPullRefreshBusy = IsError = ShowNoLoanDataMsg = ShowNoRequestsDataMsg = ShowNoFeesDataMsg = false;

            LoansList = null;
            RequestList = null;
            FeeList = null;


            // Get Data
            await LoadData();

        }

        /// <summary>
        /// Fills the three lists and their empty flags from the current user's patron details. The
        /// refresh value is passed to the cache helper and reused when a token challenge retries
        /// the call.
        /// </summary>
        private async Task LoadData(bool refresh = false)
        {
            try
            {

                // With no current user id, the fetch is skipped and the lists keep whatever the
                // caller left in them.
                if (!string.IsNullOrEmpty(App.GlobalInitData.CurrentUserId))
                {
                    // Get userId and username for library data
                    string userId = App.GlobalInitData.CurrentUserId;
                    // Patron details are requested with the key "libloans_" plus the user id,
                    // together with the logged-in username and the refresh flag.
                    string username = App.GlobalInitData.LoggedInUser.Username;

                    // get data
                    var data = await _cacheHelper.GetPatronDetailsAsync("libloans_" + userId, username, refresh);

                    // A null result also leaves the lists as the caller set them.
                    if (data != null)
                    {
                        // If data is null or empty pass an empty list to mapper
                        var loanDataModel = Mapper.Map<List<LibraryLoanModel>>(data.Loans?.LoanItems ?? new List<FenraLix.Model.Models.LoanDataItemModel>());
                        // Missing item groups map from an empty list, so each tab gets an empty
                        // collection instead of null.
                        var requestDataModel = Mapper.Map<List<LibraryRequestModel>>(data.Requests?.RequestItems ?? new List<FenraLix.Model.Models.RequestDataItemModel>());
                        var feeDataModel = Mapper.Map<List<LibraryFeeModel>>(data.Fees?.FeesItems ?? new List<FenraLix.Model.Models.FeesDataItemModel>());

                        // Fresh collections go through the setters, which raise the Available
                        // properties and DataIsLoading.
                        LoansList = new ObservableCollection<LibraryLoanModel>(loanDataModel);
                        RequestList = new ObservableCollection<LibraryRequestModel>(requestDataModel);
                        FeeList = new ObservableCollection<LibraryFeeModel>(feeDataModel);
                    }
                }

                // Each tab's empty message is driven by its own list; for example, loans present
                // and no fees gives false here and true for fees.
                ShowNoLoanDataMsg = !LoansList.Any();

                ShowNoRequestsDataMsg = !RequestList.Any();

                ShowNoFeesDataMsg = !FeeList.Any();
            }
            catch (Exception ex)
            {
                // Only an AppHttpException with status 401 goes to the token expiry service; every
                // other exception drops straight to the error state.
                if (ex is AppHttpException)
                {
                    AppHttpException appHttpException = ex as AppHttpException;
                    if (appHttpException.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // The retry reruns this same method with the same refresh value.
                        Action handler = async () => await LoadData(refresh);
                        var handlerCalled = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpException.HttpHeaderList, this, handler);
                        // When the service called the handler, the retry owns the outcome, so the
                        // error state is not set here.
                        if (handlerCalled)
                        {
                            return;
                        }
                    }
                }

                // Failure sets IsError and also shows the empty-loans message, and both make
                // DataIsLoading false.
                IsError = true;
                ShowNoLoanDataMsg = true;

            }
        }
    }
}
