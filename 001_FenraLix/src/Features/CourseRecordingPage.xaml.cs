/*
 * Shows a loading placeholder over the web view while the first page loads, and hides it when that
 * navigation completes or after eight seconds, whichever comes first.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseRecordingPage : ContentPage
    {
        /// <summary>
        /// Set on the first Navigating event so that later navigations inside the web view do not
        /// show the placeholder again.
        /// </summary>
        bool _hasLoaded;

        public CourseRecordingPage()
        {
            InitializeComponent();
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (_hasLoaded)
            {
                return;
            }

            _hasLoaded = true;

            //Show Loading Content
            Placeholder.IsVisible = true;

            //If no load received after 8 seconds, hide placeholder anyway
            Task.Run(async () =>
            {
                await Task.Delay(8000);
                // This check runs on a thread-pool thread, so the hide is marshalled back to the
                // main thread.
                if (Placeholder.IsVisible)
                {
                    Device.BeginInvokeOnMainThread(() => Placeholder.IsVisible = false);
                }
            });
        }

        private void Webview_Navigated(object sender, WebNavigatedEventArgs e)
        {
            //Hide Loading content
            Placeholder.IsVisible = false;
        }
    }
}
