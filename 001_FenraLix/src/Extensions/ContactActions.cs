/*
 * Wraps the Xamarin.Essentials dialer and email composer so that any exception is passed to
 * AppCenterLogging.TrackError and never reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Core.Util;
using Xamarin.Essentials;

namespace FenraLix.Extensions
{
    /// <summary>
    /// Dials a number or composes an email; a device that cannot do it only logs the failure.
    /// </summary>
    public static class ContactActions
    {
        public static void MakePhoneCall(string number)
        {
            try
            {
                // If the dialer throws, the catch below logs the error and the calling page
                // carries on.
                PhoneDialer.Open(number);
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
            }
        }

        public static async Task SendEmailAsync(string subject, string body, string to)
        {
            try
            {
                // The To list holds only the one address given, so a caller that needs several
                // recipients cannot use this method.
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = new List<string> { to }
                });
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
            }
        }
    }
}
