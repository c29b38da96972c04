// Stand-in for Plugin.Fingerprint (not served here): the members FenraLix calls. See README.md.
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    /// <summary>
    /// Lacks some of the plugin's statuses, such as NotAvailable and UnknownError, so this stub
    /// never reports them.
    /// </summary>
    public enum FingerprintAuthenticationResultStatus
    {
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts
    }

    /// <summary>
    /// Only title and reason are kept; the plugin's button titles and alternative-authentication
    /// option are absent here.
    /// </summary>
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;

        public FingerprintAuthenticationResultStatus Status { get; set; }

        public string ErrorMessage { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new ConsoleFingerprint();
    }

    /// <summary>
    /// The sensor, answered on the console (Console.In read at each call).
    /// </summary>
    internal class ConsoleFingerprint : IFingerprint
    {
        /// <summary>
        /// "y"/"yes" = a sensor (or, with allowAlternativeAuthentication, another way) is there;
        /// anything else or the end of input = none.
        /// </summary>
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            Console.Out.WriteLine(allowAlternativeAuthentication
                ? "Fingerprint: is a sensor or device lock available? (y/n)"
                : "Fingerprint: is a sensor available? (y/n)");
            Console.Out.Flush();
            var answer = Console.In.ReadLine()?.Trim();
            return Task.FromResult(IsYes(answer));
        }

        /// <summary>
        /// "y"/"yes" = the finger matched, "n"/"no" = it did not (Failed), "many" = TooManyAttempts,
        /// "fallback" = FallbackRequested; empty or the end of input = Canceled.
        /// </summary>
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
        {
            Console.Out.WriteLine($"Fingerprint: {authRequestConfig.Title}");
            Console.Out.WriteLine(authRequestConfig.Reason);
            Console.Out.WriteLine("Touch the sensor: y = recognised, n = not recognised, many = too many attempts, fallback = use password, empty = cancel");
            Console.Out.Flush();
            var answer = Console.In.ReadLine()?.Trim().ToLowerInvariant();

            var result = new FingerprintAuthenticationResult();
            if (string.IsNullOrEmpty(answer))
            {
                result.Status = FingerprintAuthenticationResultStatus.Canceled;
            }
            else if (IsYes(answer))
            {
                result.Status = FingerprintAuthenticationResultStatus.Succeeded;
            }
            else if (answer == "many")
            {
                result.Status = FingerprintAuthenticationResultStatus.TooManyAttempts;
                result.ErrorMessage = "Too many attempts";
            }
            else if (answer == "fallback")
            {
                result.Status = FingerprintAuthenticationResultStatus.FallbackRequested;
            }
            else
            {
                result.Status = FingerprintAuthenticationResultStatus.Failed;
                result.ErrorMessage = "Not recognised";
            }
            return Task.FromResult(result);
        }

        private static bool IsYes(string answer)
        {
            return string.Equals(answer, "y", StringComparison.OrdinalIgnoreCase)
                || string.Equals(answer, "yes", StringComparison.OrdinalIgnoreCase);
        }
    }
}
