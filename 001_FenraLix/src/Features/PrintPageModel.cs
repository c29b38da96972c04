/*
 * Backs a three-segment print page (summary, usage and allowance) as a FreshMvvm page model whose
 * bound properties raise change notifications only when a value actually changes. Choosing a
 * segment, the page appearing, or the refresh command sets one visibility flag and starts that
 * segment's loader. Each loader reads the signed-in user's principal name and fetches data through
 * the cache helper. It maps the result with AutoMapper into a bound property and sets an
 * availability flag or an error message. IsBusy is shared by all three loaders, so only one load
 * runs at a time. A 401 from the web API hands control to the token-expiry service along with a
 * retry that clears IsBusy and reruns the same loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using Syncfusion.SfChart.XForms;
using FenraLix.Core.Exceptions;
using FenraLix.Features.InitData;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using DisplayOrientation = Xamarin.Essentials.DisplayOrientation;

namespace FenraLix.Features
{
    using FreshMvvm;

    public class PrintPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Copied from App.GlobalInitData in Init; every loader reads
        /// LoggedInUser.UserPrincipalName from it, so a load before Init throws inside the loader's
        /// try and ends in the generic error message.
        /// </summary>
        private GlobalInitData _globalInitData;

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

        private bool _showExtraPadding;

        /// <summary>
        /// Set only by the display-change handler; stays false until the first
        /// MainDisplayInfoChanged event, because nothing computes it at construction.
        /// </summary>
        public bool ShowExtraPadding
        {
            get => _showExtraPadding;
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

        /// <summary>
        /// Shared guard for all three loaders and ExecuteRefreshCommand: a call made while it is
        /// true returns without loading anything.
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

        private ICommand _refreshCommand;

        private bool _isBusy;

        /// <summary>
        /// Private wrapper around the command field; its setter notifies both this name and the
        /// public RefreshCommand name.
        /// </summary>
        private ICommand _RefreshCommand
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
                RaisePropertyChanged(nameof(_RefreshCommand));
            }
        }

        /// <summary>
        /// Creates the Command on first read and reuses it after that; the command runs
        /// ExecuteRefreshCommand, which reloads only the current segment.
        /// </summary>
        public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async () =>
        {
            await ExecuteRefreshCommand();
        }));

        /// <summary>
        /// Segment labels; SegmentItemsCount is a separate field, so replacing this list does not
        /// change the count.
        /// </summary>
        private List<string> _segmentItems = new List<string> { "Summary", "Usage", "Allowance" };
        private int _segmentItemsCount = 3;
        /// <summary>
        /// Index of the selected segment, compared against UsageTabEnum values in SetTabSelection
        /// and ExecuteRefreshCommand; it starts at the int default of 0.
        /// </summary>
        private int _segmentSelectedTab;

        public int SegmentSelectedTab
        {
            get => _segmentSelectedTab;
            set
            {
                if (_segmentSelectedTab == value)
                {
                    return;
                }
                _segmentSelectedTab = value;
                RaisePropertyChanged(nameof(SegmentSelectedTab));
                // The returned Task is not awaited, so the setter returns and the tab flags change
                // before the data for the new tab has loaded.
                SetTabSelection(value);
            }
        }

        /// <summary>
        /// Sets exactly one of the three Show flags, then loads that segment with refresh false. If
        /// a load is already running, the flags still switch but the loader returns at once on
        /// IsBusy. An index outside the enum shows the summary without loading it.
        /// </summary>
        private async Task SetTabSelection(int value)
        {
            switch (value)
            {
                case (int)UsageTabEnum.SummaryTab:
                    ShowSummary = true;
                    ShowUsage = false;
                    ShowAllowance = false;
                    await GetPrintSummaryData();
                    break;
                case (int)UsageTabEnum.UsageTab:
                    ShowSummary = false;
                    ShowUsage = true;
                    ShowAllowance = false;
                    await GetPrintUsageData();
                    break;
                case (int)UsageTabEnum.AllowanceTab:
                    ShowSummary = false;
                    ShowUsage = false;
                    ShowAllowance = true;
                    await GetPrintAllowanceData();
                    break;
                default:
                    ShowSummary = true;
                    ShowUsage = false;
                    ShowAllowance = false;
                    break;
            }
        }

        public List<string> SegmentItems 
        {
            get => _segmentItems;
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
            get => _segmentItemsCount;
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

        private bool _showSummary;

        public bool ShowSummary
        {
            get => _showSummary;
            set
            {
                if (_showSummary == value)
                {
                    return;
                }
                _showSummary = value;
                RaisePropertyChanged(nameof(ShowSummary));
            }
        }

        private bool _showUsage;

        public bool ShowUsage
        {
            get => _showUsage;
            set
            {
                if (_showUsage == value)
                {
                    return;
                }
                _showUsage = value;
                RaisePropertyChanged(nameof(ShowUsage));
            }
        }

        private bool _showAllowance;

        public bool ShowAllowance
        {
            get => _showAllowance;
            set
            {
                if (_showAllowance == value)
                {
                    return;
                }
                _showAllowance = value;
                RaisePropertyChanged(nameof(ShowAllowance));
            }
        }

        private bool _printSummaryUsageAvail;

        /// <summary>
        /// Set by the summary loader when the summary's UsageList is non-null and non-empty.
        /// </summary>
        public bool PrintSummaryUsageAvail 
        {
            get => _printSummaryUsageAvail;
            set
            {
                if (_printSummaryUsageAvail == value)
                {
                    return;
                }
                _printSummaryUsageAvail = value;
                RaisePropertyChanged(nameof(PrintSummaryUsageAvail));
            }
        }

        private bool _printSummaryAllowanceAvail;

        /// <summary>
        /// Set by the summary loader when the summary's AllowanceList is non-null and non-empty.
        /// </summary>
        public bool PrintSummaryAllowanceAvail
        {
            get => _printSummaryAllowanceAvail;
            set
            {
                if (_printSummaryAllowanceAvail == value)
                {
                    return;
                }
                _printSummaryAllowanceAvail = value;
                RaisePropertyChanged(nameof(PrintSummaryAllowanceAvail));
            }
        }

        private bool _printSummaryAvailable;

        /// <summary>
        /// True after a successful summary load with a non-null result; false when the mapped
        /// result is null or the load fails.
        /// </summary>
        public bool PrintSummaryAvailable
        {
            get => _printSummaryAvailable;
            set
            {
                if (_printSummaryAvailable == value)
                {
                    return;
                }
                _printSummaryAvailable = value;
                RaisePropertyChanged(nameof(PrintSummaryAvailable));
            }
        }

        private PrintModel _printData;

        /// <summary>
        /// Besides storing the model, rebuilds the chart series and percentage text from it. A null
        /// value leaves QuotaSeries and PercentageRemaining holding their previous contents.
        /// </summary>
        public PrintModel PrintData
        {
            get => _printData;
            set
            {
                if (Equals(_printData, value))
                {
                    return;
                }
                _printData = value;

                if (value != null)
                {
                    // A new collection replaces the old one, so the QuotaSeries setter raises its
                    // own change notification for the chart.
                    this.QuotaSeries = new System.Collections.ObjectModel.ObservableCollection<ChartDataPoint>();
                    QuotaSeries.Add(new ChartDataPoint("Remaining", (double)value.Balance));
                    // Example: Balance 25 and Quota 100 give points Remaining 25 and Used 75.
                    QuotaSeries.Add(new ChartDataPoint("Used", (double)(value.Quota - value.Balance)));

                    // Math.Round uses round-half-to-even by default: Balance 25 and Quota 200 give
                    // 12.5, which becomes "12%" rather than "13%".
                    PercentageRemaining = $"{Math.Round(value.Balance / value.Quota * 100)}%";
                }

                RaisePropertyChanged(nameof(PrintData));
            }
        }

        private string _percentageRemaining;

        public string PercentageRemaining 
        {
            get => _percentageRemaining;
            set
            {
                if (string.Equals(_percentageRemaining, value, StringComparison.Ordinal))
                {
                    return;
                }
                _percentageRemaining = value;
                RaisePropertyChanged(nameof(PercentageRemaining));
            }
        }

        /// <summary>
        /// Two-point series (Remaining, Used) rebuilt by the PrintData setter for the quota chart.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ChartDataPoint> _quotaSeries;

        public System.Collections.ObjectModel.ObservableCollection<ChartDataPoint> QuotaSeries 
        {
            get => _quotaSeries;
            set
            {
                if (Equals(_quotaSeries, value))
                {
                    return;
                }
                _quotaSeries = value;
                RaisePropertyChanged(nameof(QuotaSeries));
            }
        }

        private bool _printUsageAvailable;

        /// <summary>
        /// True only when the usage loader maps a non-null, non-empty list.
        /// </summary>
        public bool PrintUsageAvailable
        {
            get => _printUsageAvailable;
            set
            {
                if (_printUsageAvailable == value)
                {
                    return;
                }
                _printUsageAvailable = value;
                RaisePropertyChanged(nameof(PrintUsageAvailable));
            }
        }

        private List<PrintUsageModel> _printUsageData;

        public List<PrintUsageModel> PrintUsageData 
        {
            get => _printUsageData;
            set
            {
                if (Equals(_printUsageData, value))
                {
                    return;
                }
                _printUsageData = value;
                RaisePropertyChanged(nameof(PrintUsageData));
            }
        } 

        private bool _printAllowanceAvailable;

        /// <summary>
        /// True only when the allowance loader maps a non-null, non-empty list.
        /// </summary>
        public bool PrintAllowanceAvailable 
        {
            get => _printAllowanceAvailable;
            set
            {
                if (_printAllowanceAvailable == value)
                {
                    return;
                }
                _printAllowanceAvailable = value;
                RaisePropertyChanged(nameof(PrintAllowanceAvailable));
            }
        }

        private List<PrintAllowanceModel> _printAllowanceData;

        public List<PrintAllowanceModel> PrintAllowanceData 
        {
            get => _printAllowanceData;
            set
            {
                if (Equals(_printAllowanceData, value))
                {
                    return;
                }
                _printAllowanceData = value;
                RaisePropertyChanged(nameof(PrintAllowanceData));
            }
        }

        private string _printError;

        /// <summary>
        /// Holds one message shared by all three segments. Each loader clears it at start and sets
        /// it on an empty result or a failure.
        /// </summary>
        public string PrintError 
        {
            get => _printError;
            set
            {
                if (string.Equals(_printError, value, StringComparison.Ordinal))
                {
                    return;
                }
                _printError = value;
                RaisePropertyChanged(nameof(PrintError));
            }
        }

        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        /// <summary>
        /// Subscribes to display changes so ShowExtraPadding follows device orientation.
        /// </summary>
        public PrintPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }

        /// <summary>
        /// Acts only on iOS. Takes the major version as the text before the first dot, so "12.4"
        /// gives 12 and landscape sets ShowExtraPadding true. An unparsable version leaves the
        /// value at 0, which gives false.
        /// </summary>
        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            if (DeviceInfo.Platform != DevicePlatform.iOS)
            {
                return;
            }

            var versionString = DeviceInfo.VersionString.Contains('.') ? DeviceInfo.VersionString.Split('.')[0] : DeviceInfo.VersionString;
            int.TryParse(versionString, out var version);
            ShowExtraPadding = version >= 11 && e.DisplayInfo.Orientation == DisplayOrientation.Landscape;

        }

        /// <summary>
        /// Copies the app-wide init data, which the loaders read for the user's principal name.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            GlobalInitData = App.GlobalInitData;
        }

        /// <summary>
        /// Reloads the currently selected segment each time the page appears, with refresh false.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            await SetTabSelection(SegmentSelectedTab);
        }

        /// <summary>
        /// Loads the summary for the signed-in user through the cache helper, using a key made of
        /// "print_summary_" plus the principal name. The refresh flag is passed through to the
        /// helper. An empty or null principal name loads nothing and leaves every flag and the
        /// cleared error as they are.
        /// </summary>
        private async Task GetPrintSummaryData(bool refresh = false)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            // Clears any message left by an earlier load, including one from another segment.
            PrintError = "";

            try
            {
                var principalName = GlobalInitData.LoggedInUser.UserPrincipalName;

                if (!string.IsNullOrEmpty(principalName))
                {
                    var cacheKey = "print_summary_" + principalName;
                    
                    var printSummaryData = await _cacheHelper.GetPrintSummaryData(cacheKey, principalName, refresh);

                    // Goes through the PrintData setter, so a non-null result also rebuilds the
                    // chart series and percentage.
                    this.PrintData = Mapper.Map<PrintModel>(printSummaryData);

                    if (PrintData != null)
                    {
                        PrintSummaryAvailable = true;

                        PrintSummaryAllowanceAvail = PrintData.AllowanceList != null && PrintData.AllowanceList.Count > 0;
                        PrintSummaryUsageAvail = PrintData.UsageList != null && PrintData.UsageList.Count > 0;
                    }
                    else
                    {
                        PrintError = "No Print Summary Available";
                        PrintSummaryAvailable = false;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException appHttpException)
                {
                    if (appHttpException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry clears IsBusy itself, because the early return below leaves
                        // IsBusy true while the session is being renewed.
                        Action retry = async () =>
                        {
                            IsBusy = false;
                            await GetPrintSummaryData(refresh);
                        };

                        // Hands over the response headers, this page model and the retry action; a
                        // true result means the service took over, so no error is shown here.
                        var isSessionRenewed = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpException.HttpHeaderList, this, retry);

                        if (isSessionRenewed)
                        {
                            return;
                        }
                    }
                }


                // Reached for any exception other than a 401 whose session was renewed.
                PrintError = "An error occured while obtaining print data";
                PrintSummaryAvailable = false;
            }

            // Runs after success and after the error path, but not after the renewed-session
            // return above.
            IsBusy = false;
        }

        /// <summary>
        /// Same flow as the summary loader, with key prefix "print_usage_". Here an empty list
        /// counts as no data, not only a null one.
        /// </summary>
        private async Task GetPrintUsageData(bool refresh = false)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            PrintError = "";

            try
            {
                var principalName = GlobalInitData.LoggedInUser.UserPrincipalName;

                if (!string.IsNullOrEmpty(principalName))
                {
                    var cacheKey = "print_usage_" + principalName;
                    // The refresh flag comes from ExecuteRefreshCommand as true; tab changes and
                    // page appearance pass false.
                    var printUsageData = await _cacheHelper.GetPrintUsageData(cacheKey, principalName, refresh);

                    this.PrintUsageData = Mapper.Map<List<PrintUsageModel>>(printUsageData);

                    if (PrintUsageData != null && PrintUsageData.Count > 0)
                    {
                        PrintUsageAvailable = true;
                    }
                    else
                    {
                        PrintError = "No Print Usage Data Available";
                        PrintUsageAvailable = false;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException appHttpException)
                {
                    if (appHttpException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Clears IsBusy before rerunning, because the early return below leaves it
                        // set; without this the rerun would stop at the IsBusy check.
                        Action retry = async () =>
                        {
                            IsBusy = false;
                            await GetPrintUsageData(refresh);
                        };

                        var isSessionRenewed = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpException.HttpHeaderList, this, retry);

                        if (isSessionRenewed)
                        {
                            return;
                        }
                    }
                }

                // Used for any failure except a 401 that the token service reports as renewed.
                PrintError = "An error occured while obtaining print usage data";
                PrintUsageAvailable = false;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Same flow as the usage loader, with key prefix "print_allow_". A null or empty mapped
        /// list sets the no-data message.
        /// </summary>
        private async Task GetPrintAllowanceData(bool refresh = false)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            PrintError = "";

            try
            {
                var principalName = GlobalInitData.LoggedInUser.UserPrincipalName;

                if (!string.IsNullOrEmpty(principalName))
                {
                    var cacheKey = "print_allow_" + principalName;
                    var printAllowanceData = await _cacheHelper.GetPrintAllowanceData(cacheKey, principalName, refresh);

                    this.PrintAllowanceData = Mapper.Map<List<PrintAllowanceModel>>(printAllowanceData);

                    if (PrintAllowanceData != null && PrintAllowanceData.Count > 0)
                    {
                        PrintAllowanceAvailable = true;
                    }
                    else
                    {
                        PrintError = "No Print Allowance Data Available";
                        PrintAllowanceAvailable = false;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException appHttpException)
                {
                    if (appHttpException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Clears IsBusy so the rerun is not blocked by the guard the early return
                        // leaves set.
                        Action retry = async () =>
                        {
                            IsBusy = false;
                            await GetPrintAllowanceData(refresh);
                        };

                        var isSessionRenewed = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpException.HttpHeaderList, this, retry);

                        if (isSessionRenewed)
                        {
                            return;
                        }
                    }
                }

                // Shown for any failure other than a 401 whose session was renewed.
                PrintError = "An error occured while obtaining print allowance data";
                PrintAllowanceAvailable = false;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Reloads only the selected segment and passes refresh true to the cache helper. It does
        /// nothing while a load is running, and nothing for an index outside the three enum values,
        /// whereas SetTabSelection falls back to showing the summary for such an index.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            if (IsBusy)
            {
                return;
            }

            switch(this.SegmentSelectedTab)
            {
                case (int)UsageTabEnum.SummaryTab:
                    await GetPrintSummaryData(true);
                    break;
                case (int)UsageTabEnum.UsageTab:
                    await GetPrintUsageData(true);
                    break;
                case (int)UsageTabEnum.AllowanceTab:
                    await GetPrintAllowanceData(true);
                    break;
            }
        }
    }
}
