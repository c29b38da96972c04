/*
 * Reports handled exceptions to App Center Crashes with a property dictionary. The dictionary
 * gains a "User" entry unless the caller supplied one; the user name comes from AppData and shows
 * emulation when it is on.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using FenraLix.Core.Exceptions;

// ReSharper disable once CheckNamespace
namespace FenraLix.Core.Util
{
    public static class AppCenterLogging
    {
        /// <summary>
        /// The caller's dictionary is filled in place. For an AppHttpException, a "StatusCode"
        /// entry holding the status code's ToString text is added unless one is already present.
        /// </summary>
        public static void TrackError(Exception ex, IDictionary<string, string> properties = null)
        {
            if (properties == null)
            {
                properties = new Dictionary<string, string>();
            }
            if (properties.ContainsKey("User") == false)
            {
                var username = LoggedInUserName();
                properties.Add("User", username);
            }
            if (ex is AppHttpException appEx && properties.ContainsKey("StatusCode") == false)
            {
                properties.Add("StatusCode", appEx.StatusCode.ToString());
            }
            Crashes.TrackError(ex, properties);
        }

        /// <summary>
        /// Runs the action and reports only a LoggingException it throws. Any other exception
        /// propagates unreported, and nothing is sent if the action completes.
        /// </summary>
        public static void TrackError(Action throwAction, IDictionary<string, string> properties = null)
        {
            if (properties == null)
            {
                properties = new Dictionary<string, string>();
            }
            if (properties.ContainsKey("User") == false)
            {
                var username = LoggedInUserName();
                properties.Add("User", username);
            }

            try
            {
                throwAction.Invoke();
            }
            catch (LoggingException ex)
            {
                Crashes.TrackError(ex, properties);
            }
        }

        private static string LoggedInUserName()
        {
            if (AppData.IsEmulated == false)
                return AppData.LoggedInUsername;

            // With emulation on, an emulated name "A" and a signed-in name "B" give "A via B".
            return $"{AppData.EmulatedUsername} via { AppData.LoggedInUsername}";
        }
    }
}
