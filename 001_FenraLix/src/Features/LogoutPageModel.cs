/*
 * Backs a page that shows a message and can send the user back to sign-in. Init reads a
 * LogoutPageInitData object, copies its label text into LabelMessage and keeps it so ShowButton
 * can be derived from it. The other properties hold state for binding, including two MSAL
 * AuthenticationResult values, and raise a change notification only when the stored value actually
 * changes. The LoginExplicit command calls Bootstrapper.CreatePage and then replaces the root
 * navigation with the login stack.
 */
using System;
using FreshMvvm;
using Microsoft.Identity.Client;
using FenraLix.Features.InitData;
using FenraLix.Model;
using FenraLix.NavigationContainers;
using FenraLix.Core;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace FenraLix.Features
{
    public class LogoutPageModel : FreshBasePageModel
    {
        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // Ordinal comparison means only a real text change fires PropertyChanged; setting
                // the same string again does nothing.
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                    return;
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        private AuthenticationResult _authResult;

        public AuthenticationResult GraphAPIAuthResult
        {
            get { return _authResult; }
            set
            {
                if (Equals(_authResult, value))
                    return;
                _authResult = value;
                RaisePropertyChanged(nameof(GraphAPIAuthResult));
            }
        }

        private AuthenticationResult _smaAPIAuthResult;

        public AuthenticationResult SMA_APIAuthResult
        {
            get { return _smaAPIAuthResult; }
            set
            {
                if (Equals(_smaAPIAuthResult, value))
                    return;
                _smaAPIAuthResult = value;
                RaisePropertyChanged(nameof(SMA_APIAuthResult));
            }
        }

        /// <summary>
        /// Starts true, so the button is enabled until something sets it false.
        /// </summary>
        private bool _buttonEnabled = true;

        public bool ButtonEnabled
        {
            get { return _buttonEnabled; }
            set
            {
                if (_buttonEnabled == value)
                    return;
                _buttonEnabled = value;
                RaisePropertyChanged(nameof(ButtonEnabled));
            }
        }

        private bool _showLogginInMsg;

        public bool ShowLogginInMsg
        {
            get { return _showLogginInMsg; }
            set
            {
                if (_showLogginInMsg == value)
                    return;
                _showLogginInMsg = value;
                RaisePropertyChanged(nameof(ShowLogginInMsg));
            }
        }

        private string _labelMessage;

        public string LabelMessage
        {
            get { return _labelMessage; }
            set
            {
                if (string.Equals(_labelMessage, value, StringComparison.Ordinal))
                    return;
                _labelMessage = value;
                RaisePropertyChanged(nameof(LabelMessage));
            }
        }

        LogoutPageInitData _logoutPageInitData;

        /// <summary>
        /// The lifted ! yields null when no init data was given, and ?? turns that into false;
        /// otherwise a biometrics failure hides the button and its absence shows it.
        /// </summary>
        public bool ShowButton => !_logoutPageInitData?.IsBioMetricsFailure ?? false;

        public LogoutPageModel()
        {
        }

        public override void Init(object initData)
        {
            // The as cast gives null for any other type, which leaves LabelMessage null and
            // ShowButton false.
            _logoutPageInitData = initData as LogoutPageInitData;
            LabelMessage = _logoutPageInitData?.LabelMessage;
            base.Init(initData);
        }

        /// <summary>
        /// The getter builds a new Command on each read; CreatePage runs before the root navigation
        /// is switched.
        /// </summary>
        public Command LoginExplicit => new Command(() =>
        {
            Bootstrapper.CreatePage();
            CoreMethods.SwitchOutRootNavigation(NavigationStacks.LoginNavigationStack);
        });
    }

}
