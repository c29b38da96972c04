using System;
using System.Threading.Tasks;
using FenraLix.Core.Util;
using Xamarin.Essentials;

namespace FenraLix.Extensions
{
    /// <summary>
    /// Opens a link in the browser; a failure is logged, not thrown.
    /// </summary>
    public static class BrowserActions
    {
        public static async Task TryOpenBrowser(this Uri uri, BrowserLaunchMode launchMode)
        {
            try
            {
                await Browser.OpenAsync(uri, launchMode);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
            }
        }
    }
}
