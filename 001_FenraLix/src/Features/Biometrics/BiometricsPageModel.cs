/*
 * Backs a page where the user turns biometric sign-in on or off. Init checks whether fingerprint
 * hardware is available and shows a message when it is not. The constructor subscribes to this
 * model's own PropertyChanged, so each change to IsBioEnabled runs SubmitBiometricsState. That
 * method stores the flag on the device and then reports it to the repository. A 401 response is
 * passed to the token expiry service, which reruns the submit after a token refresh; other
 * failures show an error message.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using FreshMvvm;
using FenraLix.Core;
using FenraLix.Core.Util;
using FenraLix.Model;
using FenraLix.Model.Repository.Interface;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Plugin.Fingerprint;
using FenraLix.Core.Exceptions;
using System.Net;


namespace FenraLix.Features.Biometrics
{
    public class BiometricsPageModel : FreshBasePageModel
    {
        private bool _isBusy;
        private readonly IBiometricsRepository _biometricsRepository;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        private bool _isBioEnabled;
        public bool IsBioEnabled
        {
			// Returns the current choice; ViewIsAppearing loads the saved one from device storage.
			get => _isBioEnabled;
			set
            {
                if (_isBioEnabled == value)
                    return;

                _isBioEnabled = value;
                RaisePropertyChanged(nameof(IsBioEnabled));
            }
        }

        private string _errorText;
        public string ErrorText
        {
            get => _errorText;
            set
            {
                // An ordinal comparison means setting the same text again raises no notification;
                // two nulls also count as equal.
                if (String.Equals(_errorText, value, StringComparison.Ordinal))
                    return;

                _errorText = value;
                RaisePropertyChanged(nameof(ErrorText));
            }
        }

        /// <summary>
        /// Writes the backing field directly, so no notification is raised and no submit runs. Any
        /// stored value other than "Y", including null when the key is missing, gives false.
        /// </summary>
        private async Task<bool> GetBioEnabled()
        {
            var storedFlag = await SecureStorage.GetAsync("enablebiometrics");
            return _isBioEnabled = storedFlag == "Y";
        }

        /// <summary>
        /// Stays true until Init replaces it with the result of the platform check.
        /// </summary>
        private bool _isBioSupported = true;
        public BiometricsPageModel(

            IBiometricsRepository biometricsRepository,
            IClassReminderService reminderService,
            ITokenExpiryHandlingService tokenExpiryHandlingSvc)
        {
            _biometricsRepository = biometricsRepository;
            _tokenExpiryHandlingService = tokenExpiryHandlingSvc;


            // This subscription turns every bound toggle of IsBioEnabled into a server submit.
            PropertyChanged += BiometricsPageModel_PropertyChanged;

        }

        public async override void Init(object initData)
        {
            _isBioSupported = await CrossFingerprint.Current.IsAvailableAsync(false);
            var localNoftIntervalValue = await SecureStorage.GetAsync(StorageKeys.LocalNotificationsInterval);
            // Null clears any earlier message when biometrics are supported.
            ErrorText = !_isBioSupported?"Biometrics is not availble on your platform":null;

            base.Init(initData);
        }

        /// <summary>
        /// Only the IsBioEnabled notification triggers a submit. ErrorText and IsBusy changes pass
        /// through this handler without effect.
        /// </summary>
        async void BiometricsPageModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBioEnabled")
            {
                await SubmitBiometricsState();
            }
        }

        protected async Task SubmitBiometricsState()
        {
            try
            {
                var username = await SecureStorage.GetAsync("graph_account_name");
                // The device flag is written before the server call. If the call fails, storage
                // already holds the new choice.
                await SecureStorage.SetAsync("enablebiometrics", _isBioEnabled ? "Y" : "N");
                await _biometricsRepository.SubmitBiometricState(_isBioEnabled?"on":"off", username);
            }
            catch (Exception e)
            {
                AppCenterLogging.TrackError(e, null);
                // Only an AppHttpException with status 401 goes to token handling. Every other
                // exception falls through to the generic message.
                if (e is AppHttpException)
                {
                    var httpException = (e as AppHttpException);
                    if (httpException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        //Retry method with access token refresh
                        Action refreshCompletedAction = async() => {
                            IsBusy = false;
                            await SubmitBiometricsState();
                        }; 

                        //Handle unauthorised exception. Resume call when token refreshed
                        var unauthorizedHandled = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(httpException.HttpHeaderList, this, refreshCompletedAction);
                        // A handled challenge returns without error text. An unhandled one falls
                        // through to the message below.
                        if (unauthorizedHandled)
                            return;
                    }
                }

                ErrorText = "An error occurred while updating Biometrics settings";
            }

        }
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Sets the backing field and notifies the binding with the submit handler detached,
            // so appearing never triggers a submit to the server.
            _isBioEnabled = await SecureStorage.GetAsync("enablebiometrics") == "Y";
            PropertyChanged -= BiometricsPageModel_PropertyChanged;
            RaisePropertyChanged(nameof(IsBioEnabled));
            PropertyChanged += BiometricsPageModel_PropertyChanged;
        }
    
    }
}
