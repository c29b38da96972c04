/*
 * Shows the logged-in student's barcode. When the page appears, or when the refresh command runs,
 * GetBarcode reads the user id and display name from the app-wide init data. It then asks the
 * cache helper for the barcode data and exposes the card id, with encoding options, for rendering.
 * IsBusy stops refreshes from overlapping. An unauthorized HTTP failure goes to the token expiry
 * service along with a callback that fetches again.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using FenraLix.Core.Exceptions;
using FenraLix.Model.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using ZXing.Common;
using Xamarin.Forms;
using FenraLix.Features.InitData;
using System.Net;

namespace FenraLix.Features
{
    public class BarcodePageModel : FreshBasePageModel
    {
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
                this.RaisePropertyChanged(nameof(GlobalInitData));
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        private ICommand _refreshCommand;
        /// <summary>
        /// Created on the first get through the private _RefreshCommand setter, which raises change
        /// notices for both the public and private names.
        /// </summary>
        public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand()));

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
                RaisePropertyChanged();
            }
        }

        private string _studentId;
        public string StudentId
        {
            get => _studentId;

            set
            {
                if (string.Equals(_studentId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _studentId = value;
                this.RaisePropertyChanged();
            }
        }

        private string _studentName;
        public string StudentName
        {
            get => _studentName;

            set
            {
                if (string.Equals(_studentName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _studentName = value;
                this.RaisePropertyChanged();
            }
        }


        private string _studentBarcode;
        public string StudentBarcode
        {
            get => _studentBarcode;

            set
            {
                if (string.Equals(_studentBarcode, value, StringComparison.Ordinal))
                {
                    return;
                }

                _studentBarcode = value;
                this.RaisePropertyChanged();
            }
        }


        private EncodingOptions _barcodeOptions;
        public EncodingOptions BarcodeOptions
        {
            get => _barcodeOptions;

            set
            {
                if (Equals(_barcodeOptions, value))
                {
                    return;
                }

                _barcodeOptions = value;
                this.RaisePropertyChanged();
            }
        }

        private string _barcodeError;
        public string BarcodeError
        {
            get => _barcodeError;

            set
            {
                if (string.Equals(_barcodeError, value, StringComparison.Ordinal))
                {
                    return;
                }

                _barcodeError = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts false and becomes true only when a non-empty card id arrives; the exception path
        /// sets it back to false, but the empty-result branch leaves it as it was.
        /// </summary>
        private bool _barcodeAvail = false;
        public bool BarcodeAvail
        {
            get => _barcodeAvail;

            set
            {
                if (_barcodeAvail == value)
                {
                    return;
                }

                _barcodeAvail = value;
                this.RaisePropertyChanged();
            }
        }

        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public BarcodePageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper,
                                ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        /// <summary>
        /// Runs before the view appears, so GlobalInitData and BarcodeOptions are set by the time
        /// ViewIsAppearing calls GetBarcode.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            // Holds the same object as App.GlobalInitData, so GetBarcode sees any user data stored
            // there later.
            GlobalInitData = App.GlobalInitData;

            //barcode options setup

            BarcodeOptions = new EncodingOptions();
            // The width is fixed at the main page width at Init time, and the cast truncates it: a
            // width of 360.7 gives 360.
            BarcodeOptions.Width = (int)(Xamarin.Forms.Application.Current as App).MainPage.Width;
            BarcodeOptions.Height = 60;
            BarcodeOptions.Margin = 0;
        }

        /// <summary>
        /// Runs on every appearance with refresh false, so the cache helper may return data it
        /// already holds; GetBarcode catches its own exceptions, which this async void handler
        /// could not pass on.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            await GetBarcode();
        }

        /// <summary>
        /// Sets IsBusy before its first await, which is what the guard in ExecuteRefreshCommand
        /// relies on. If there is no user id or logged-in user, nothing is fetched and no error is
        /// shown.
        /// </summary>
        private async Task GetBarcode(bool refresh = false)
        {
            IsBusy = true;
            BarcodeError = "";

            try
            {
                if (GlobalInitData != null &&
                    !string.IsNullOrEmpty(GlobalInitData.CurrentUserId) && GlobalInitData.LoggedInUser != null)
                {
                    StudentId = GlobalInitData.CurrentUserId;
                    StudentName = GlobalInitData.LoggedInUser.DisplayName;

                    BarcodeDataModel barcodeData = null;

                    //Get the barcode through the Cache Helper
                    var barcodeDataFrmCache = await _cacheHelper.GetBarcode("barcode_" + StudentId, StudentId, refresh);

                    if (barcodeDataFrmCache != null)
                    {
                        barcodeData = barcodeDataFrmCache;
                    }
                  
                    // Only a non-empty card id counts as success; a null result or an empty id
                    // shows the error text instead.
                    if (barcodeData != null && !string.IsNullOrEmpty(barcodeData.StudentCardId))
                    {
                        StudentBarcode = barcodeData.StudentCardId;
                        BarcodeAvail = true;
                    }
                    else
                    {
                        BarcodeError = "An error occured obtaining your Student Barcode";
                    }
                }
            }
            catch (Exception e)
            {
                if (e is AppHttpException)
                {
                    AppHttpException httpException = (e as AppHttpException);

                    // On a 401, the service receives the response headers, this page model and a
                    // retry callback. If it returns true, the method exits early with IsBusy still
                    // true, so the callback clears IsBusy itself before fetching again with the
                    // same refresh flag.
                    if (httpException.StatusCode == HttpStatusCode.Unauthorized &&
                        await _tokenExpiryHandlingService.HandleChallengeFromWebApi(httpException.HttpHeaderList, this, async () =>
                            {
                                IsBusy = false;
                                await GetBarcode(refresh);
                            }
                        ))
                    {
                        return;
                    }
                }

                // Reached for any other exception, and for a 401 the service did not take over.
                BarcodeError = "An error occured while obtaining Barcode data";
                BarcodeAvail = false;
            }

            // Reached after success, after the branch for no user data, and after the error
            // branch, but not after the early return above.
            IsBusy = false;
        }

        /// <summary>
        /// Refreshes are blocked while a fetch is pending, and during a 401 challenge until its
        /// callback clears IsBusy.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            // Don't allow 2 refresh calls to run concurrently.
            if (IsBusy)
            {
                return;
            }

            await GetBarcode(true /*refresh*/);
        }
    }

}
