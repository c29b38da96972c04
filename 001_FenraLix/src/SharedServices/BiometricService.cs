/*
 * Runs the optional fingerprint check at sign-in and tells the caller whether sign-in may go on.
 * LoadBiometrics returns true in four cases: no check is requested, the "enablebiometrics"
 * secure-storage flag is not "Y", the device has no biometrics, or the check passes. Every failed
 * check goes through HandleBiometricsFailure, which alerts the user, logs them out when a page
 * model is given, and returns false. The outcome is also kept on
 * App.GlobalInitData.FingerprintAuthenticationResult: Success after a pass, null after a failure.
 */
using Acr.UserDialogs;
using FreshMvvm;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using FenraLix.Core.Util;
using FenraLix.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace FenraLix.SharedServices
{
    public class BiometricService : IBiometricService
    {
        #region Public Methods

        public async Task<bool> LoadBiometrics(bool validateBiometrics, ILocalDbStorage localDbStorage, FreshBasePageModel freshBasePage)
        {

                
            if (!validateBiometrics)
            {
                return true;
            }

            var enableBiometricsFlag = await SecureStorage.GetAsync("enablebiometrics");
            if (enableBiometricsFlag == "Y")
            {

                
                bool isFPavailable = await CrossFingerprint.Current.IsAvailableAsync();

                // Missing biometric hardware is recorded as an error but does not block sign-in,
                // so the user goes on without a biometric check.
                if (!isFPavailable)
                {

                    var username = await SecureStorage.GetAsync("graph_account_name");

                    AppCenterLogging.TrackError(() => throw new Core.Exceptions.LoggingException("Biometrics is not availble on your platform"));
                    return true;

                }

                FingerprintAuthenticationResult result =
                    await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration
                    ("BralaLio App", AppResources.Global.BiometricsPromptText));

                // The stored status starts as Error and only a pass turns it into Success; every
                // failure path then clears it to null.
                App.GlobalInitData.FingerprintAuthenticationResult = new CustomFingerprintAuthenticationResult();
                App.GlobalInitData.FingerprintAuthenticationResult.FingerPrintStatus =
                    Enums.CustomFingerprintStatus.Error;

                if (result.Authenticated)
                {

                    App.GlobalInitData.FingerprintAuthenticationResult.FingerPrintStatus =
                        Enums.CustomFingerprintStatus.Success;
                    return true;

                }
                else
                {



                    // The failure statuses are tested in this order, each with its own message.
                    // The final not-authenticated test catches any status not matched above, so
                    // every failed attempt ends in HandleBiometricsFailure and returns false.
                    if (result.Status == FingerprintAuthenticationResultStatus.Canceled)
                    {
                        // user cancelled.
                        var strMessage = "You decided to cancel biometric input.\n\n" +
                            "Please proceed to login with username.";
                        bool result1 = await HandleBiometricsFailure(strMessage, localDbStorage, freshBasePage);
                        return result1;
                    }


                    // A Failed status whose error message is "Cancel" is treated like a user
                    // cancel and gets the same message.
                    if (result.Status == FingerprintAuthenticationResultStatus.Failed && result.ErrorMessage == "Cancel")
                    {
                        // user cancelled.
                        var strMessage = "You decided to cancel biometric input.\n\n" +
                            "Please proceed to login with username.";
                        bool result1 = await HandleBiometricsFailure(strMessage, localDbStorage, freshBasePage);
                        return result1;
                    }

                    if (result.Status == FingerprintAuthenticationResultStatus.TooManyAttempts)
                    {
                        // user not authorised
                        var strMessage = "Too many attempts.\n\n" +
                            "Please proceed to login with username.";
                        bool result1 = await HandleBiometricsFailure(strMessage, localDbStorage, freshBasePage);
                        return result1;

                    }

                    if (result.Status == FingerprintAuthenticationResultStatus.FallbackRequested)
                    {
                        // technical failure of some kind
                        var strMessage = "Unable to read your biometrics.\n\n" +
                            "Please proceed to login with username.";

                        bool result1 = await HandleBiometricsFailure(strMessage, localDbStorage, freshBasePage);
                        return result1;
                    }

                    if (!result.Authenticated)
                    {
                        // fail
                        var strMessage = "Your bio-metrics did not work.\n\n" +
                            "Please proceed to login with username.";
                        bool result1 = await HandleBiometricsFailure(strMessage, localDbStorage, freshBasePage);
                        return result1;

                    }



                }



            }



            return true;
        }

        /// <summary>
        /// Waits for the user to press OK before clearing the stored result and logging out; with a
        /// null page model only the alert and the reset happen. It always returns false, so callers
        /// pass its result straight back.
        /// </summary>
        private async Task<bool> HandleBiometricsFailure(string msg, ILocalDbStorage localDbStorage, FreshBasePageModel freshBasePage)
        {
            // navigate back to login.
            await UserDialogs.Instance.AlertAsync(msg, "BralaLio", "OK");
            App.GlobalInitData.FingerprintAuthenticationResult = null;

            if(freshBasePage != null)
            {
                // The two positional flags match the named alert: false and isFromBiometrics: true
                // that App.TryPageResue passes to the same Logout.
                await Extensions.PageDirector.Logout(freshBasePage, localDbStorage, false, true);
            }

            return false;
            
        }


        #endregion Public Methods
    }
}
