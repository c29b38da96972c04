// Stand-in for Xamarin.Essentials.Browser (a reference assembly off-device): prints "Browser: <url>".
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class Browser
    {
        /// <summary>
        /// launchMode is ignored and nothing opens; Xamarin.Essentials opens an in-app or external
        /// browser by it.
        /// </summary>
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            Console.Out.WriteLine($"Browser: {uri.OriginalString}");
            return Task.FromResult(true);
        }
    }
}
