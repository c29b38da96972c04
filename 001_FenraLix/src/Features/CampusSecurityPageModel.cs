/*
 * Loads campus security data through the cache helper, maps it into a bindable model and exposes
 * it to the page with an error text and an availability flag. ViewIsAppearing loads without
 * forcing a refresh and then creates the tap commands. RefreshCommand forces a refresh instead.
 * Both paths go through GetCampusSecurityData and share the IsBusy flag, which also makes the tap
 * handlers ignore input while a load runs. If the web API answers unauthorized, the token expiry
 * service gets a retry action that reruns the same load.
 */
using FreshMvvm;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FenraLix.AppResources;
using FenraLix.Core.Exceptions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.SharedServices;
using FenraLix.Persistence;
using Xamarin.Forms;
using Xamarin.Essentials;
using FenraLix.Extensions;

namespace FenraLix.Features
{
    public class CampusSecurityPageModel : FreshBasePageModel
    {
        #region Fields
        /// <summary>
        /// Filled from App.GlobalInitData in Init.
        /// </summary>
        GlobalInitData _globalInitData;    

        bool _isBusy;
        ICommand _refreshCommand;
        ICommand _buttonTapCommand;
        ICommand _securityLocationCommand;
        CampusSecurityModel _campusSecurityData;
        string _campusSecurityDataError;
        bool _campusSecurityDataAvail;

        readonly ILocalDbStorage _localDatabase;
        readonly ICacheHelper _cacheHelper;
        readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        #endregion

        #region Properties

        GlobalInitData GlobalInitData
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
        /// Private backing property for the lazily created RefreshCommand. Its setter raises change
        /// notice for RefreshCommand as well as its own name, so bindings to the public property
        /// see the command once it exists.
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
                RaisePropertyChanged(nameof(_RefreshCommand));
            }
        }

        /// <summary>
        /// The command is created on first read and cached, so later reads return the same
        /// instance. Its execution goes through ExecuteRefreshCommand, which skips while a load is
        /// running.
        /// </summary>
        public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand()));

        /// <summary>
        /// Stays null until ViewIsAppearing assigns it after the first load finishes. The setter
        /// raises change notice so the bound buttons pick up the command when it arrives.
        /// </summary>
        public ICommand ButtonTapCommand
        {
            get => _buttonTapCommand;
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

        public ICommand SecurityLocationCommand
        {
            get => _securityLocationCommand;
            private set
            {
                if (Equals(_securityLocationCommand, value))
                {
                    return;
                }

                _securityLocationCommand = value;
                RaisePropertyChanged(nameof(SecurityLocationCommand));
            }
        }

        public CampusSecurityModel CampusSecurityData
        {
            get => _campusSecurityData;
            set
            {
                if (Equals(_campusSecurityData, value))
                {
                    return;
                }

                _campusSecurityData = value;
                RaisePropertyChanged(nameof(CampusSecurityData));
            }
        }

        /// <summary>
        /// Set to an empty string at the start of each load and to a message when the load fails or
        /// yields no data, always together with CampusSecurityDataAvail.
        /// </summary>
        public string CampusSecurityDataError
        {
            get => _campusSecurityDataError;
            set
            {
                if (string.Equals(_campusSecurityDataError, value, StringComparison.Ordinal))
                {
                    return;
                }

                _campusSecurityDataError = value;
                RaisePropertyChanged(nameof(CampusSecurityDataError));
            }
        }

        public bool CampusSecurityDataAvail
        {
            get => _campusSecurityDataAvail;
            set
            {
                if (_campusSecurityDataAvail == value)
                {
                    return;
                }

                _campusSecurityDataAvail = value;
                RaisePropertyChanged(nameof(CampusSecurityDataAvail));
            }
        }

        #endregion

        public CampusSecurityPageModel(ILocalDbStorage localDb,
                                   ICacheHelper cacheHelper,
                                   ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            GlobalInitData = App.GlobalInitData;
        }

        /// <summary>
        /// The load is awaited before the commands are created, so until it completes the buttons
        /// have no command. Each appearance reloads without forcing a refresh and replaces both
        /// commands with new instances.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            await GetCampusSecurityData(false);

            ButtonTapCommand = new Command(OnButtonTapped);

            SecurityLocationCommand = new Command(OnSecurityLocationTapped);
        }

        /// <summary>
        /// The refresh flag is passed to the cache helper: it is false when the page appears and
        /// true from the refresh command. IsBusy is set for the whole call and cleared at the end,
        /// except on the early return after a handled 401.
        /// </summary>
        async Task GetCampusSecurityData(bool refresh = false)
        {
            IsBusy = true;
            CampusSecurityDataError = "";

            try
            {
                // The cache lookup is keyed by the fixed name "campus_security" and the current
                // device platform name.
                var securitydataModel = await _cacheHelper.GetCampusSecurityData("campus_security", DeviceInfo.Platform.ToString(), refresh);

                CampusSecurityData = Mapper.Map<CampusSecurityModel>(securitydataModel);

                // A null mapping result is shown as a "not available" message rather than treated
                // as an error.
                if (CampusSecurityData != null)
                {
                    CampusSecurityDataAvail = true;
                }
                else
                {
                    CampusSecurityDataError = "Campus Security information not currently available";
                    CampusSecurityDataAvail = false;
                }                
            }
            catch (Exception e)
            {
                if (e is AppHttpException)
                {
                    var authEx = e as AppHttpException;

                    if (authEx.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry action clears IsBusy first because the early return below
                        // leaves it true. The rerun then sets IsBusy again itself, with the same
                        // refresh flag.
                        Action retryAction = async () =>
                        {
                            IsBusy = false;
                            await GetCampusSecurityData(refresh);
                        };

                        var response = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(authEx.HttpHeaderList, this, retryAction);

                        // When the service reports the challenge as handled, IsBusy stays true and
                        // no error text is set. It is cleared only if the retry action is later
                        // invoked.
                        if (response)
                        {
                            return;
                        }
                    }
                }

                // Reached for every other exception and for a 401 the token service did not
                // handle.
                CampusSecurityDataError = "An error occured while obtaining Campus Security data";
                CampusSecurityDataAvail = false;
            }

            IsBusy = false;
        }

        /// <summary>
        /// The command parameter is cast to CampusSecurityLocationModel and passed as init data to
        /// MapsPageModel. Taps are ignored while a load is running.
        /// </summary>
        public async void OnSecurityLocationTapped(object obj)
        {
            if (IsBusy)
                return;

            var securityLocation = (CampusSecurityLocationModel)obj;
                        
            await CoreMethods.PushPageModel<MapsPageModel>(securityLocation);            
        }

        /// <summary>
        /// The string command parameter picks the action. PHONE dials Global.Security_Phone, APP
        /// opens SafeZoneUrl and UNISAFE opens UniSafeEscortUrl, both in the external browser. A
        /// null, empty or unknown string does nothing, as does any tap during a load.
        /// </summary>
        public async void OnButtonTapped(object obj)
        {
            if (IsBusy)
                return;

            var buttonStr = ((string)obj);

            if (!string.IsNullOrEmpty(buttonStr))
            {
                switch (buttonStr)
                {
                    case ("PHONE"):
                        ContactActions.MakePhoneCall(Global.Security_Phone);
                        break;

                    case ("APP"):
                        // Any exception from parsing or launching the SafeZone link is swallowed,
                        // so a failed launch leaves the page unchanged.
                        try
                        {
                            if (CampusSecurityData != null && !string.IsNullOrEmpty(CampusSecurityData.SafeZoneUrl))
                            {
                                // RelativeOrAbsolute lets relative strings parse too. A string
                                // that fails to parse opens nothing.
                                if (Uri.TryCreate(CampusSecurityData.SafeZoneUrl, UriKind.RelativeOrAbsolute, out var launchUri))
                                {
                                    await BrowserActions.TryOpenBrowser(launchUri, BrowserLaunchMode.External);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;

                    case ("UNISAFE"):
                        // Skipped when no data has loaded or the escort URL is empty.
                        if (CampusSecurityData != null && !string.IsNullOrEmpty(CampusSecurityData.UniSafeEscortUrl))
                        {
                            if (Uri.TryCreate(CampusSecurityData.UniSafeEscortUrl, UriKind.RelativeOrAbsolute, out var launchUri))
                            {
                                await BrowserActions.TryOpenBrowser(launchUri, BrowserLaunchMode.External);
                            }
                        }
                        break;
                };
            }
        }

        /// <summary>
        /// Does nothing while a load is running. Otherwise it reloads with refresh set to true, so
        /// the cache helper is asked for fresh data.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            if (IsBusy)
                return;

            await GetCampusSecurityData(true);
        }
    }
}
