/*
 * Holds a message to display and a flag marking a biometric failure.
 */
namespace FenraLix.Features.InitData
{
    public class LogoutPageInitData
    {
        public string LabelMessage { get; set; }
        public bool IsBioMetricsFailure { get; set; }
    }
}
