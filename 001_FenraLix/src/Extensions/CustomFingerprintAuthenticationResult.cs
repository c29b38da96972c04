using FenraLix.Enums;

namespace FenraLix.Extensions
{
    /// <summary>
    /// The outcome of the last biometric sign-in.
    /// </summary>
    public class CustomFingerprintAuthenticationResult
    {
        public CustomFingerprintStatus FingerPrintStatus { get; set; }
    }
}
