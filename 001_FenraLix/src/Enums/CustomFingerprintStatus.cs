/*
 * Fingerprint result states numbered from 9: Indeterminate 9, Success 10, Error 11.
 */
namespace FenraLix.Enums
{
    public enum CustomFingerprintStatus
    {
        Indeterminate = 9,
        Success,
        Error
    }
}
