using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using FenraLix.Core;
using FenraLix.Core.Util;
using RestSharp;

namespace FenraLix.SharedServices
{
    /// <summary>
    /// Answers a 401 from the API: a Bearer challenge renews the API token silently and repeats the
    /// failed call. A challenge that comes again right after a renewal is not handled, so the
    /// caller shows its error instead of retrying for ever.
    /// </summary>
    public class TokenExpiryHandlingService : ITokenExpiryHandlingService
    {
        private static readonly TimeSpan RenewalGrace = TimeSpan.FromSeconds(10);

        private DateTime _lastRenewal = DateTime.MinValue;

        public Xamarin.Forms.Command LogOutCommand { get; }

        public async Task<bool> HandleChallengeFromWebApi(IList<Parameter> Headers, FreshBasePageModel page, Action retryAction)
        {
            var challenge = Headers?.FirstOrDefault(x => string.Equals(x.Name, "WWW-Authenticate", StringComparison.OrdinalIgnoreCase))?.Value?.ToString();
            if (challenge == null || !challenge.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase))
                return false;

            if (DateTime.UtcNow - _lastRenewal < RenewalGrace)
                return false;

            try
            {
                var result = await AppData.AcquireTokenSilentAsync(Config.Settings.SMA_API_Scopes, forceRefresh: true);
                if (string.IsNullOrEmpty(result?.AccessToken))
                    return false;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return false;
            }

            _lastRenewal = DateTime.UtcNow;
            retryAction?.Invoke();
            return true;
        }
    }
}
