// Stand-in for Xamarin.Essentials.AppInfo (a reference assembly off-device): the installed app's version.
using System;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// FENRALIX_APP_VERSION, default "1.0.0".
        /// </summary>
        public static string VersionString => Setting("FENRALIX_APP_VERSION", "1.0.0");

        /// <summary>
        /// FENRALIX_APP_BUILD, default "1".
        /// </summary>
        public static string BuildString => Setting("FENRALIX_APP_BUILD", "1");

        private static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
