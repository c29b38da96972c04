/*
 * Runs the sign-in flow for the login page and routes the user onward once signed in. When the
 * page appears, a biometric check and the saved "persistcredentials" choice decide between a
 * silent token refresh and an interactive sign-in through AppData. Each path gets a Graph token
 * and an SMA API token, then calls RefreshUserDataAsync. That method reads the Graph profile,
 * stores it in SecureStorage, looks up the user type, registers the device and switches
 * navigation. Failures go through SetError, which sets ErrorMessage and resets the started and
 * prompted flags, and BtnText decides what the login button does next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using Plugin.Fingerprint.Abstractions;
using Polly;
using FenraLix.Controls;
using FenraLix.Core;
using FenraLix.Core.Exceptions;
using FenraLix.Core.Util;
using FenraLix.Enums;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Model.DTO;
using FenraLix.Model.Repository.Interface;
using FenraLix.NavigationContainers;
using FenraLix.NavigationServices;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class LoginPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Read from Config.Settings on every access rather than stored, so instances share the
        /// current settings object.
        /// </summary>
        private static Settings Settings => Config.Settings;

        bool _btnEnabled = true;
        string _errorMessage;
        string _endpointapi;

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                    return;
                _errorMessage = value;
                // ShowLoginButton is derived from ErrorMessage, so it is raised here as well; an
                // unchanged value (ordinal compare) raises nothing.
                RaisePropertyChanged(nameof(ShowLoginButton));
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public bool ButtonEnabled
        {
            get => _btnEnabled;
            set
            {
                if (_btnEnabled == value)
                    return;
                _btnEnabled = value;
                RaisePropertyChanged(nameof(ButtonEnabled));
            }
        }

        public string EndpointResult
        {
            get => _endpointapi;
            set
            {
                if (string.Equals(_endpointapi, value, StringComparison.Ordinal))
                    return;
                _endpointapi = value;
                RaisePropertyChanged(nameof(EndpointResult));
            }
        }

        bool _lableisvisble = true;

        /// <summary>
        /// Set true while RefreshUserDataAsync is working, and set false in its finally block or
        /// whenever SetError receives a non-empty message.
        /// </summary>
        public bool ShowLabel
        {
            get => _lableisvisble;
            set
            {
                if (_lableisvisble == value)
                    return;
                _lableisvisble = value;
                RaisePropertyChanged(nameof(ShowLabel));
            }
        }

        /// <summary>
        /// Any non-empty error shows the button; setting ErrorMessage to "" or null hides it again.
        /// </summary>
        public bool ShowLoginButton => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// Field initializers run before the constructor body, so the endpoint is captured once
        /// from Settings when the page model is built.
        /// </summary>
        private readonly string _graphApiEndpoint = Settings.GraphApiEndpoint;

        #region AAD AUTH SCOPES

        /// <summary>
        /// The Graph token is used to fetch the profile; the SMA API token is fetched silently for
        /// the same account and handed on through App.GlobalInitData.
        /// </summary>
        AuthenticationResult _graphAPIAuthenticationResult;
        AuthenticationResult _SMA_APIAuthenticationResult;

        public AuthenticationResult GraphAPIAuthResult
        {
            get => _graphAPIAuthenticationResult;
            set
            {
                // Equality goes through object.Equals, so assigning an equal result raises no
                // change notification.
                if (Equals(_graphAPIAuthenticationResult, value) == true)
                    return;
                _graphAPIAuthenticationResult = value;
                RaisePropertyChanged(nameof(GraphAPIAuthResult));
            }
        }

        public AuthenticationResult SMA_APIAuthResult
        {
            get => _SMA_APIAuthenticationResult;
            set
            {
                if (Equals(_SMA_APIAuthenticationResult, value) == true)
                    return;

                _SMA_APIAuthenticationResult = value;
                RaisePropertyChanged(nameof(SMA_APIAuthResult));
            }
        }
        #endregion

        /// <summary>
        /// Defaults to true and is replaced only when Init receives LoginPageInitData.
        /// </summary>
        bool _validateBiometrics = true;
        private readonly ICacheHelper _cacheHelper;
        /// <summary>
        /// Stops LoginWithoutPrompt from opening a second interactive window and is passed as the
        /// prompt argument by LoginInteractive; SetError clears it on any real error.
        /// </summary>
        private bool _hasInvokedLoginWithPrompt;
        /// <summary>
        /// Holds the raw "persistcredentials" value ("yes", "no" or null); Login compares it
        /// case-sensitively, but the remember prompt compares it ignoring case.
        /// </summary>
        private string _isLoginSaveEnabled;
        private MessageCenterTypes _msgCenterData;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;
        private readonly IAirshipServices _airshipServices;
        private readonly IUserRepository _userRepository;
        private readonly IRoomBookingRepository _roomBookingRepository;
        private readonly ILocalDbStorage _localDatabase;
        private IBiometricService _biometricService;
        /// <summary>
        /// Keeps ViewIsAppearing from starting sign-in again on later appearances; SetError clears
        /// it so the next appearance starts over.
        /// </summary>
        private bool _loginProcessAlreadyStarted;

        /// <summary>
        /// Besides "Log In", SetError can set "Retry" or "Exit", and LoginBtnClickCmd branches on
        /// these exact strings.
        /// </summary>
        string _btnText = "Log In";

        public string BtnText
        {
            get => _btnText;
            set
            {
                if (string.Equals(_btnText, value, StringComparison.Ordinal))
                    return;
                _btnText = value;
                RaisePropertyChanged(nameof(BtnText));
            }
        }

        public LoginPageModel(IUserRepository userRepository, ICacheHelper cacheHelper,
            ITokenExpiryHandlingService tknHandler, IAirshipServices airshipServices
            , IUserRepository userRepo, IRoomBookingRepository roomBookingRepo, ILocalDbStorage localDbStorage, IBiometricService biometricService)
        {
            // Only the later repository parameters are kept; _userRepository is taken from
            // userRepo.
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknHandler;
            _airshipServices = airshipServices;
            _userRepository = userRepo;
            _roomBookingRepository = roomBookingRepo;
            _localDatabase = localDbStorage;
            _biometricService = biometricService;
        }

        /// <summary>
        /// Takes the message-center data and the biometric flag when init data is given.
        /// GlobalInitData is always replaced with a fresh instance, so data from an earlier session
        /// is gone before RefreshUserDataAsync fills it again.
        /// </summary>
        public override void Init(object initData)
        {
            if (initData != null)
            {
                var data = initData as LoginPageInitData;
                _msgCenterData = data.MessageCenterTypes;
                _validateBiometrics = data.ValidateBiometrics;
            }

            App.GlobalInitData = new GlobalInitData();
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            // Each appearance re-enables the button and clears any error left from an earlier
            // attempt before anything else runs.
            ButtonEnabled = true;
            ErrorMessage = null;

            MessagingCenter.Subscribe<MessageCenterTypes>(this, "AppVersionCheck", (msgtype) =>
            {
                if (msgtype.Typename == "AppVersionCheck")
                {
                    // Only a message named "AppVersionCheck" with body "N" switches the root to
                    // the version-check stack; any other body is ignored.
                    if (msgtype.MessageBody == "N")
                    {
                        CoreMethods.SwitchOutRootNavigation(NavigationStacks.VersionChkNavigationStack);
                    }
                }
            });

            // The flag is set before the await, so an appearance that happens while sign-in is
            // still running does not start a second attempt.
            if (!_loginProcessAlreadyStarted)
            {
                _loginProcessAlreadyStarted = true;
                await KickoffLoginProcedure();
            }
        }

        /// <summary>
        /// Begins the login procedure.
        /// </summary>
        /// <returns></returns>
        private async Task KickoffLoginProcedure()
        {
            // The service receives this page model along with the flag and database; a false
            // result ends the procedure with no sign-in attempt.
            var biometricsResult = await _biometricService.LoadBiometrics(_validateBiometrics, _localDatabase, this);

            if (!biometricsResult)
            {
                return;
            }

            _isLoginSaveEnabled = await SecureStorage.GetAsync("persistcredentials");

            // if biometrics are enabled but the login type is not forcing the use of biometrics, we
            // will treat this as a 'yes' for the persistcredentials to save the user the hassle of
            // confirming login save
            var enableBiometricFromPreferences = await SecureStorage.GetAsync("enablebiometrics");

            // Example: enablebiometrics "Y" with persistcredentials null writes "yes". Login then
            // takes the silent path, and RefreshUserDataAsync skips the remember-password dialog.
            if (enableBiometricFromPreferences == "Y" && _isLoginSaveEnabled != "yes")
            {
                await SecureStorage.SetAsync("persistcredentials", "yes");
                _isLoginSaveEnabled = "yes";
            }

            await Login();
        }

        /// <summary>
        /// Logs in silently or interactively depending on the saved login option.
        /// </summary>
        /// <returns></returns>
        private async Task Login()
        {
            // "no", null and any other value all go to the interactive path; only the exact string
            // "yes" goes silent.
            switch (_isLoginSaveEnabled)
            {
                case "yes":
                    await LoginSilent();
                    break;
                case "no":
                    await LoginInteractive();
                    break;
                default:
                    await LoginInteractive();
                    break;
            }
        }

        /// <summary>
        /// User has opted to save login detail, and the _isLoginSaveEnabled = 'yes'
        /// Silent Login. Gets tokens from the cached account, removing any other cached accounts.
        /// </summary>
        /// <returns></returns>
        public async Task LoginSilent()
        {
            // With no internet, CheckConnectivity has already set an error and the Retry label, so
            // the method just returns.
            if (!CheckConnectivity())
                return;

            try
            {
                var accounts = await AppData.GetAllAccountsAsync();

                // When more than one account is cached, the others are removed so the silent calls
                // work against a single account.
                if (accounts.Any())
                {
                    if (accounts.Count() > 1)
                    {
                        await AppData.RemoveOtherAccountsAsync();
                    }

                    // Both silent requests run concurrently; after WhenAll both tasks have
                    // finished, so reading Result does not block.
                    var graphApiTask = AppData.AcquireTokenSilentAsync(Settings.DefaultScopes);

                    var smaApiTask = AppData.AcquireTokenSilentAsync(Settings.SMA_API_Scopes);

                    await Task.WhenAll(graphApiTask, smaApiTask);

                    GraphAPIAuthResult = graphApiTask.Result;
                    SMA_APIAuthResult = smaApiTask.Result;

                    await RefreshUserDataAsync(GraphAPIAuthResult);
                }
                else
                {
                    // An empty account cache falls back to the no-prompt interactive path.
                    await LoginWithoutPrompt();
                }
            }
            catch (Exception)
            {
                // Any exception here, including one from RefreshUserDataAsync such as a failed
                // profile request, also falls back to LoginWithoutPrompt instead of showing an
                // error.
                await LoginWithoutPrompt();
            }
        }

        public async Task LoginInteractive()
        {
            try
            {
                // On the first run the flag is false, so LoginWithPrompt forces a full sign-in.
                // Once the flag is true it only attempts the silent reacquire.
                await LoginWithPrompt(_hasInvokedLoginWithPrompt);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex, new Dictionary<string, string>()
                    {
                        {"Message", "Azure Token error."}
                    });


                // Messages containing an Azure AD "AADSTS" code are replaced with a generic
                // help-desk message; others are shown as they are.
                SetError(ex.Message.Contains("AADSTS") ? "An error occurred while signing in. Please contact IT help-desk." : ex.Message);
            }
        }

        public async Task LoginWithoutPrompt()
        {
            if (!CheckConnectivity())
                return;

            try
            {
                // Opens the interactive window only once per attempt, with Prompt.NoPrompt. The
                // SMA scopes are added as extra consent so one sign-in covers both APIs; later
                // calls reuse the existing GraphAPIAuthResult.
                if (!_hasInvokedLoginWithPrompt)
                {
                    _hasInvokedLoginWithPrompt = true;

                    GraphAPIAuthResult = await AppData
                            .AcquireTokenInteractive(Settings.DefaultScopes)
                            .WithParentActivityOrWindow(App.UIParent)
                            .WithPrompt(Prompt.NoPrompt)
                            .WithExtraScopesToConsent(Settings.SMA_API_Scopes)
                            .ExecuteAsync();
                }


                // A null result skips the SMA token and the profile refresh without setting any
                // error.
                if (GraphAPIAuthResult != null)
                {
                    SMA_APIAuthResult = await AppData.AcquireTokenSilentAsync(Settings.SMA_API_Scopes,
                            GraphAPIAuthResult.Account);

                    await RefreshUserDataAsync(GraphAPIAuthResult);
                }
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex, new Dictionary<string, string>()
                    {
                        {"Message", "Azure Token error."}
                    });
                // Azure errors are turned into user messages there, and the login flags are reset
                // through SetError.
                CheckForAzureErrorCodes(ex.Message);
            }
        }

        public async Task LoginWithPrompt(bool prompt)
        {
            if (!CheckConnectivity())
                return;

            try
            {
                // The flag is set first, so a later LoginWithoutPrompt in the same attempt does
                // not open its own window.
                _hasInvokedLoginWithPrompt = true;

                var username = await SecureStorage.GetAsync("graph_account_name");

                // A null GraphAPIAuthResult makes the left side null, so a silent reacquire runs
                // unless the stored name is also null. In that case both sides are equal and the
                // step is skipped.
                if (GraphAPIAuthResult?.Account.Username != username)
                {
                    // Incorrect account is cached, try silent login
                    GraphAPIAuthResult = await AppData
                        .AcquireTokenSilentAsync(Settings.DefaultScopes);
                }

                // With prompt false, as the button's default action passes, every cached account
                // is removed and ForceLogin is used, so the new sign-in is the only cached
                // account.
                if (!prompt)
                {
                    // clear cached account(s)
                    await AppData.RemoveAllAccountsAsync();

                    GraphAPIAuthResult = await AppData
                            .AcquireTokenInteractive(Settings.DefaultScopes)
                            .WithParentActivityOrWindow(App.UIParent)
                            .WithPrompt(Prompt.ForceLogin)
                            .WithExtraScopesToConsent(Settings.SMA_API_Scopes)
                            .ExecuteAsync();
                }


                // Without a Graph result nothing further happens; this is the same rule as in
                // LoginWithoutPrompt.
                if (GraphAPIAuthResult != null)
                {
                    SMA_APIAuthResult = await AppData.AcquireTokenSilentAsync(Settings.SMA_API_Scopes,
                        GraphAPIAuthResult.Account);

                    await RefreshUserDataAsync(GraphAPIAuthResult);
                }
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex, new Dictionary<string, string>()
                    {
                        {"Message", "Azure Token error."}
                    });

                CheckForAzureErrorCodes(ex.Message);
            }
        }

        private void CheckForAzureErrorCodes(string message)
        {
            // Matched by substring, so the first listed code contained in the extracted code wins,
            // in list order.
            var azureErrorCodes = new List<string>
            {
                "AADSTS70000",
                "AADSTS70001",
                "AADSTS70002",
                "AADSTS70003",
                "AADSTS70004",
                "AADSTS70005",
                "AADSTS70007",
                "AADSTS70008",
                "AADSTS70011",
                "AADSTS70012",
                "AADSTS70016",
                "AADSTS70018",
                "AADSTS70019",
                "AADSTS90135"
            };

            // use regex to find the AADSTS error code appearing in the error message
            var pattern = new Regex(@"(AADSTS[0-9])\w+");
            // The pattern takes the first "AADSTS" followed by a digit and further word
            // characters. Example: "AADSTS70011: The provided value..." yields "AADSTS70011",
            // which maps to the InvalidScope message.
            var match = pattern.Match(message);

            if (match.Success)
            {
                // Example: "AADSTS50076" matches the pattern but no listed code, so the default
                // help-desk message is shown.
                var webErrorCode = azureErrorCodes.Where(x => match.Value.Contains(x))
                    .FirstOrDefault();

                // We found a match
                switch (webErrorCode)
                {
                    case "AADSTS70000":
                        SetError(
                            "InvalidGrant - Authentication failed. The refresh token is not valid.");
                        break;

                    case "AADSTS70001":
                        SetError("UnauthorizedClient - The application is disabled.");
                        break;

                    case "AADSTS70002":
                        SetError("InvalidClient - Error validating the credentials.");
                        break;

                    case "AADSTS70003":
                        SetError(
                            "UnsupportedGrantType - The app returned an unsupported grant type.");
                        break;

                    case "AADSTS70004":
                        SetError("InvalidRedirectUri - The app returned an invalid redirect URI.");
                        break;

                    case "AADSTS70005":
                        SetError("UnsupportedResponseType - The app returned an unsupported response type");
                        break;

                    case "AADSTS70007":
                        SetError("UnsupportedResponseMode - The app returned an unsupported value of response_mode when requesting a token.");
                        break;

                    case "AADSTS70008":
                        // Only this case also changes the button, so pressing it ends the process
                        // through LoginBtnClickCmd.
                        SetError("ExpiredOrRevokedGrant - The refresh token has expired due to inactivity. Please exit the app and re-open again.", "Exit");
                        break;

                    case "AADSTS70011":
                        SetError("InvalidScope - The scope requested by the app is invalid.");
                        break;

                    case "AADSTS70012":
                        SetError("MsaServerError - A server error occurred while authenticating an MSA (consumer) user.");
                        break;

                    case "AADSTS70016":
                        SetError(
                            "AuthorizationPending - OAuth 2.0 device flow error. Authorization is pending. The device will retry polling the request.");
                        break;

                    case "AADSTS70018":
                        SetError("BadVerificationCode - Invalid verification code due to User typing in wrong user code for device code flow.");
                        break;

                    case "AADSTS70019":
                        SetError("CodeExpired - Verification code expired. Have the user retry the sign-in.");
                        break;

                        case "AADSTS90135":
                            SetError("Sign-in was cancelled.\nPlease try again.");
                            break;

                    default:
                        SetError("An error occurred while signing in. Please contact IT help-desk.");
                        break;
                }

                // Any AADSTS match ends here, so the cancel-text check below applies only to
                // messages without a code.
                return;
            }

            // Compared ignoring case as a prefix. A null message fails this test, and
            // SetError(null) then only clears the error, without resetting the login flags.
            if (message?.StartsWith("User canceled authentication", StringComparison.CurrentCultureIgnoreCase) == true)
            {
                SetError("Sign-in was cancelled.\nPlease try again.");

                return;
            }

            SetError(message);
        }

        /// <summary>
        /// Refreshes the user data.
        /// </summary>
        /// <param name="graphResult">The graph result.</param>
        /// <returns></returns>
        public async Task RefreshUserDataAsync(AuthenticationResult graphResult)
        {
            // ErrorMessage is set directly to "" rather than through SetError, so the login flags
            // are not reset here.
            ShowLabel = true;
            ErrorMessage = "";

            // Exceptions from the send or the JSON parse are not caught in this method and reach
            // the calling login method's catch, which skips the disposal at its end.
            HttpClient http = new HttpClient();
            var message = new HttpRequestMessage(HttpMethod.Get, _graphApiEndpoint);
            // A GET to the configured Graph endpoint, authorised with the Graph access token of
            // the result passed in.
            message.Headers.Authorization = new AuthenticationHeaderValue("bearer", graphResult.AccessToken);
            var response = await http.SendAsync(message);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                // deserialize to your userprofile
                var user = JObject.Parse(content);

                // set username for header display
                AppData.LoggedInUsername = GetUserName(user["userPrincipalName"]?.ToString());

                // The six SecureStorage writes run together; a failure is only logged, and sign-in
                // continues without the stored values.
                try
                {
                    var tasks = new List<Task>();

                    tasks.Add(SecureStorage.SetAsync("graph_token", graphResult.AccessToken));
                    tasks.Add(SecureStorage.SetAsync("graph_account_name",
                        AppData.LoggedInUsername));
                    tasks.Add(SecureStorage.SetAsync("graph_display_name",
                        user["displayName"]?.ToString()));
                    tasks.Add(SecureStorage.SetAsync("graph_given_name",
                        user["givenName"]?.ToString()));
                    tasks.Add(SecureStorage.SetAsync("graph_surname",
                        user["surname"]?.ToString()));
                    tasks.Add(SecureStorage.SetAsync("graph_mail",
                        user["mail"]?.ToString()));

                    await Task.WhenAll(tasks);
                }
                catch (Exception e)
                {
                    AppCenterLogging.TrackError(e, new Dictionary<string, string>()
                    {
                        {"Message", "Device does not support secure storage." }
                    });
                }

                try
                {
                    // get from the API to fill in user id, real name and category
                    var userType =
                        await _cacheHelper.GetUserType(GraphAPIAuthResult.Account.Username,
                            user["userPrincipalName"]?.ToString(), false);

                    // user_id is stored only when the lookup returned a non-empty id.
                    if (!string.IsNullOrEmpty(userType?.UserId))
                    {
                        await SecureStorage.SetAsync("user_id",
                            userType.UserId);
                    }

                    // Everything after this, including navigation, runs only when the lookup
                    // returned a username. Otherwise the method ends with no error and the label
                    // hidden by the finally block.
                    if (!string.IsNullOrEmpty(userType?.Username))
                    {
                        App.GlobalInitData = App.GlobalInitData ?? new GlobalInitData();
                        App.GlobalInitData.LoggedInUser = new User
                        {
                            UserPrincipalName = AppData.LoggedInUsername,
                            UserId = userType.UserId,
                            DisplayName = user["displayName"].ToString(),
                            GivenName = user["givenName"].ToString(),
                            Surname = user["surname"].ToString(),
                            Email = user["mail"].ToString(),
                            StudentCohortFlag = userType.StudentCohortFlag,
                            UserType = userType.UserType
                        };

                        // Later pages read both tokens, the message-center data and an
                        // Indeterminate fingerprint status from GlobalInitData.
                        App.GlobalInitData.SMA_API_Authresult = SMA_APIAuthResult;
                        App.GlobalInitData.Graph_API_Authresult = GraphAPIAuthResult;
                        App.GlobalInitData.MessageCenterData = _msgCenterData;
                        App.GlobalInitData.FingerprintAuthenticationResult = new CustomFingerprintAuthenticationResult {FingerPrintStatus = CustomFingerprintStatus.Indeterminate};

                        var tasks = new List<Task>();

                        // The registration task is kept so its boolean result can be read later;
                        // a false result is logged but does not stop the sign-in. It is awaited
                        // before the device info call, as both go through the repository's one
                        // client, which holds a single request at a time.
                        var registrationTask = _userRepository.RegisterUser(_airshipServices.ChannelIdentifer,
                            userType.Username.ToLower(),
                            Device.RuntimePlatform.ToLower());

                        await registrationTask;

                        // Device details passed to LogDeviceInfo: lowercase username, app version,
                        // platform with OS version, manufacturer with model, then the FCM and APNs
                        // tokens.
                        var cid = userType.Username.ToLower();
                        var day = AppInfo.VersionString;
                        var dim = $"{DeviceInfo.Platform} {DeviceInfo.VersionString}";
                        var din = $"{DeviceInfo.Manufacturer} {DeviceInfo.Model}";
                        var dio = AppData.FcmToken;
                        var dip = AppData.ApnsToken;

                        // iOS devices return apns tokens, and android devices return fcm;
                        // only one of these tokens will be present in app data at a time
                        tasks.Add(_userRepository.LogDeviceInfo(cid, day, dim, din, dio, dip));

                        await Task.WhenAll(tasks);

                        // The task has already completed, so awaiting it again just reads its
                        // boolean result.
                        if (!await registrationTask)
                        {
                            AppCenterLogging.TrackError(() => throw new LoggingException("Airship named user registration failed."));
                        }

                        // Asked only when the saved choice is not "yes", ignoring case. The answer
                        // is stored so the next launch's Login goes silent for "yes" or
                        // interactive for "no".
                        if (!string.Equals(_isLoginSaveEnabled, "yes", StringComparison.OrdinalIgnoreCase))
                        {
                            var result = await UserDialogs.Instance.ConfirmAsync(
                                "Would you like to remember your password?\r\n\r\nYou can clear your password at any time by selecting Logout in the app",
                                "BralaLio",
                                "Yes", "No");
                            var name = result ? "yes" : "no";

                            await SecureStorage.SetAsync("persistcredentials", name);

                            _isLoginSaveEnabled = name;
                        }

                        // Students get the home navigation container built and registered. They
                        // are asked for on-campus status, the main tabbed page is created from the
                        // cohort flag, and the root is switched to the home stack.
                        if (userType.UserType == "STUDENT")
                        {
                            var homeTab = FreshPageModelResolver.ResolvePageModel<HomePageModel>();
                            var navigationContainerHomeTab =
                                new FreshNavigationContainer(homeTab, NavigationStacks.HomeNavigationStack);

                            await Bootstrapper.PromptForOnCampusStatus(userType.StudentCohortFlag);
                            await Bootstrapper.CreateMainTabbedPage(userType.StudentCohortFlag);

                            CoreMethods.SwitchOutRootNavigation(NavigationStacks.HomeNavigationStack);
                        }

                        // Users who can emulate get the emulate page pushed and the login page
                        // removed from navigation; this also runs for a student, after the home
                        // switch.
                        if (userType.CanEmulate)
                        {
                            NavigationPage.SetHasNavigationBar(CurrentPage, false);
                            await CoreMethods.PushPageModel<EmulatePageModel>(animate: true);
                            CoreMethods.RemoveFromNavigation();
                        }

                        else if (userType.UserType != "STUDENT")
                        {
                            SetError(
                                "This application has been designed for Students. Please login with a valid BralaLio Student account.");
                        }

                        // Sent for every user who reached this branch, whatever the routing
                        // outcome.
                        MessagingCenter.Send(new MessageCenterTypes { Typename = "EnableNotifications" }, "EnableNotifications");
                    }
                }
                catch (AppHttpException webex)
                {
                    // A 401 from the lookup API is shown as a credentials failure; other statuses
                    // show the API's own message or a generic one.
                    if (webex.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        SetError("Login failed. Please check username and password.");
                    }
                    else
                    {
                        SetError(!string.IsNullOrEmpty(webex.ExceptionMessage)
                            ? webex.ExceptionMessage
                            : "An API error occurred. Please contact IT help-desk.");

                        // Logging happens only when the exception has some message text.
                        if (!string.IsNullOrEmpty(webex.ExceptionMessage))
                        {
                            AppCenterLogging.TrackError(webex, new Dictionary<string, string>()
                            {
                                {"Message", "Error obtaining user details from api."}
                            });
                        }
                        else if (!string.IsNullOrEmpty(webex.Message))
                        {
                            AppCenterLogging.TrackError(webex, new Dictionary<string, string>
                                {{"Message", "Error obtaining user details from api."}});
                        }
                    }
                }
                catch (ExecutionRejectedException pex)
                {
                    SetError("Oops! This component is having too many errors.\r\nPlease re-try after 5 seconds.");
                    AppCenterLogging.TrackError(pex);
                }
                catch (Exception ex)
                {
                    SetError("An error occurred while signing in. Please contact IT help-desk.");
                    AppCenterLogging.TrackError(ex);
                }
                finally
                {
                    // Runs after success or any handled error, so the label never stays visible
                    // once the lookup is over.
                    ShowLabel = false;
                }
            }
            else if (response.StatusCode == HttpStatusCode.Forbidden && response.Headers.WwwAuthenticate.Any())
            {
                await HandleChallengeFromWebApi(response, GraphAPIAuthResult.Account);
            }
            else
            {
                // Example: a 500 with body "{}" shows "Something went wrong with the API
                // call.:{}".
                SetError(string.Join(":", "Something went wrong with the API call.", content));
            }

            http.Dispose();
        }

        /// <summary>
        /// A new Command is created on each read of the property.
        /// </summary>
        public Command LoginBtnClickCmd => new Command(async () =>
            {
                ErrorMessage = "";

                // The button label selects the action: Exit ends the app, Retry repeats
                // the saved login choice, and any other label forces a fresh interactive sign-in.
                if (BtnText == "Exit")
                {
                    // Reached only after the expired-grant error set the label to "Exit"; the
                    // process ends without navigation.
                    Process.GetCurrentProcess().Kill();
                }
                else if (BtnText == "Retry")
                {
                    // Retry repeats the saved choice, so a "yes" user goes silent again instead of
                    // being forced to sign in.
                    await Login();
                }
                else
                {
                    await LoginWithPrompt(prompt: false);
                }
            }
        );

        /// <summary>
        /// Handles the challenge from the web API.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="account">The account.</param>
        /// <returns></returns>
        private async Task HandleChallengeFromWebApi(HttpResponseMessage response, IAccount account)
        {
            // First throws when no challenge uses the "Bearer" scheme, and that exception reaches
            // the caller.
            var authenticateHeader = response.Headers.WwwAuthenticate.First(v => v.Scheme == "Bearer");

            // Example: a parameter of 'clientId="abc", proposedAction="consent"' becomes two
            // trimmed entries that GetParameter then reads by name.
            var parameters = authenticateHeader.Parameter.Split(',').Select(v => v.Trim()).ToList();
            var clientId = GetParameter(parameters, "clientId");
            var claims = GetParameter(parameters, "claims");
            var scopes = GetParameter(parameters, "scopes")?.Split(',');
            var proposedAction = GetParameter(parameters, "proposedAction");

            var loginHint = account?.Username;


            var domainHint = IsConsumerAccount(account) ? "consumers" : "organizations";
            // Example: claims "x" on a work account gives "claims=x&domainHint=organizations".
            var extraQueryParameters = "claims=" + claims + "&domainHint=" + domainHint;

            // forceRefresh drops the cached account and asks again for consent under the
            // configured authority. consent builds a separate client for the challenge's clientId.
            // Any other action does nothing, and neither result is stored in GraphAPIAuthResult.
            if (proposedAction == "forceRefresh")
            {
                await AppData.RemoveAccountAsync(account);

                await AppData.AcquireTokenInteractive(scopes)
                    .WithPrompt(Prompt.Consent)
                    .WithLoginHint(loginHint)
                    .WithExtraQueryParameters(extraQueryParameters)
                    .WithAuthority(Settings.Authority, true)
                    .ExecuteAsync()
                    .ConfigureAwait(false);
            }
            else if (proposedAction == "consent")
            {
                var newApplication = PublicClientApplicationBuilder.Create(clientId)
                    .WithRedirectUri(Settings.RedirectURI)
                    .Build();

                await newApplication.AcquireTokenInteractive(scopes)
                    .WithPrompt(Prompt.Consent)
                    .WithLoginHint(loginHint)
                    .WithExtraQueryParameters(extraQueryParameters)
                    .WithAuthority(newApplication.Authority, true)
                    .ExecuteAsync()
                    .ConfigureAwait(false);
            }
        }

        private static string GetParameter(IEnumerable<string> parameters, string parameterName)
        {
            // Example: for "clientId" the skip length is 9, so 'clientId="abc"' gives "abc" after
            // the quotes are trimmed; a missing parameter gives null.
            var parameterNameWithEqual = parameterName.Length + 1;
            return parameters.FirstOrDefault(p => p.StartsWith(parameterName + "="))
                ?.Substring(parameterNameWithEqual)
                ?.Trim('"');
        }



        /// <summary>
        /// Determines whether the specified account is consumer account.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <returns>
        ///   <c>true</c> if the specified account is consumer account; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsConsumerAccount(IAccount account)
        {
            // Counts as a consumer account only when the configured tenant is "common" or
            // "consumers" and the account's home tenant equals HomeTenant. A null account then
            // compares null and gives false unless HomeTenant is itself null.
            return Settings.Tenant == "common" || Settings.Tenant == "consumers"
                ? account?.HomeAccountId.TenantId == Settings.HomeTenant
                : false;
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <param name="userPrincipalName">Name of the user principal.</param>
        /// <returns></returns>
        private string GetUserName(string userPrincipalName)
        {
            // Everything before the first '@' is kept; a name without '@' is returned unchanged.
            if (userPrincipalName.Contains("@"))
            {
                var nameIndex = userPrincipalName.Split('@');

                var name = nameIndex[0];

                return name;
            }

            return userPrincipalName;
        }

        /// <summary>
        /// Checks the connectivity.
        /// </summary>
        /// <returns></returns>
        private bool CheckConnectivity()
        {
            // Only full Internet access passes; any other NetworkAccess state shows the
            // no-internet error with a Retry button.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                SetError("No internet detected.\nPlease check your internet connection and try again.", "Retry");
                return false;
            }

            // Passing the check restores the "Log In" label, so an earlier Retry or Exit label no
            // longer steers the button.
            BtnText = "Log In";
            return true;
        }

        /// <summary>
        /// A non-empty message hides the label and clears both login flags, so the next appearance
        /// or attempt starts from scratch. A null or empty message only clears the error, and the
        /// button label changes only when one is given.
        /// </summary>
        private void SetError(string message, string buttonText = null)
        {
            if (!string.IsNullOrEmpty(message))
            {
                ShowLabel = false;

                // invalidate login process so the user has to start over
                _loginProcessAlreadyStarted = false;
                _hasInvokedLoginWithPrompt = false;
            }

            ErrorMessage = message;

            if (!string.IsNullOrEmpty(buttonText))
            {
                BtnText = buttonText;
            }
        }
    }
}
