/*
 * Holds a message-centre value and a flag saying whether biometrics should be validated, as
 * navigation data.
 */
using FenraLix.NavigationServices;

namespace FenraLix.Features.InitData
{
    public class LoginPageInitData
    {
        public MessageCenterTypes MessageCenterTypes { get; set; }
        public bool ValidateBiometrics { get; set; }
    }
}
