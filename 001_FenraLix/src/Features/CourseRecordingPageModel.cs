/*
 * Takes a recording Uri as init data and exposes it to the page, and offers a command that opens
 * the same Uri in the external browser, logging an analytics event for each route. On Android with
 * orientation support, it listens for orientation changes only while the page is visible.
 * Landscape turns on fullscreen by messaging that tab navigation be hidden and removing the
 * navigation bar. On leaving, it stops listening, locks to portrait and restores both bars.
 */
using FreshMvvm;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using FenraLix.Model;
using FenraLix.Extensions;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Microsoft.AppCenter.Analytics;

namespace FenraLix.Features
{
    public class CourseRecordingPageModel : FreshBasePageModel
    {
        Uri _recordingUri;
        public Uri RecordingUri { get => _recordingUri; private set { if (_recordingUri == value) return; _recordingUri = value; RaisePropertyChanged(nameof(RecordingUri)); } }

        System.Windows.Input.ICommand _openInBrowserCommand;
        private System.Windows.Input.ICommand _OpenInBrowserCommand { get => _openInBrowserCommand; set { if (object.Equals(_openInBrowserCommand, value)) return; _openInBrowserCommand = value; RaisePropertyChanged(nameof(OpenInBrowserCommand)); RaisePropertyChanged(nameof(_openInBrowserCommand)); } }

        /// <summary>
        /// The command is created on first read and cached through the private property, so later
        /// reads return the same instance.
        /// </summary>
        public System.Windows.Input.ICommand OpenInBrowserCommand => _OpenInBrowserCommand ?? (_OpenInBrowserCommand = new Command(async () => await ExecuteOpenInBrowserCommand()));

        private async Task ExecuteOpenInBrowserCommand()
        {
            Analytics.TrackEvent("Launch Panopto in external browser");
            await BrowserActions.TryOpenBrowser(RecordingUri, BrowserLaunchMode.External); 
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // Any init data that is not a Uri leaves RecordingUri null.
            RecordingUri = initData as Uri;

            Analytics.TrackEvent("Launch Panopto in app");
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            if (DeviceInfo.Platform == DevicePlatform.Android && CrossDeviceOrientation.IsSupported)
            {
                // The subscription is paired with the removal in ViewIsDisappearing, so the
                // handler only fires while this page is shown.
                CrossDeviceOrientation.Current.OrientationChanged += Current_OrientationChanged;

                // Unlock to allow device to make fullscreen
                CrossDeviceOrientation.Current.UnlockOrientation();
            }
        }

        void Current_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Only Landscape and LandscapeRight enter fullscreen; every other orientation,
            // portrait included, restores the bars.
            if (e.Orientation == DeviceOrientations.Landscape || e.Orientation == DeviceOrientations.LandscapeRight)
            {
                EnableFullscreen();
            }
            else
            {
                DisableFullscreen();
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            if (DeviceInfo.Platform == DevicePlatform.Android && CrossDeviceOrientation.IsSupported)
            {
                CrossDeviceOrientation.Current.OrientationChanged -= Current_OrientationChanged;

                // Lock orientation back to portrait before exiting
                CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
                // Called directly because the handler was just removed, so no later orientation
                // event would restore the bars.
                DisableFullscreen();
            }
        }

        void EnableFullscreen()
        {
            // Sends the same sender with a message key, for whichever subscriber manages the tab
            // bar.
            MessagingCenter.Send(this, "HideTabNav");
            NavigationPage.SetHasNavigationBar(CurrentPage, false);
        }

        void DisableFullscreen()
        {
            MessagingCenter.Send(this, "ShowTabNav");
            NavigationPage.SetHasNavigationBar(CurrentPage, true);
        }
    }
}
