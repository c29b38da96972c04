/*
 * Biometric loading takes a validate flag, local storage and the calling page model, and returns a
 * boolean task.
 */
using FreshMvvm;
using System.Threading.Tasks;

namespace FenraLix.SharedServices
{
    public interface IBiometricService
    {
        Task<bool> LoadBiometrics(bool validateBiometrics, ILocalDbStorage localDbStorage,
            FreshBasePageModel freshBasePage);
    }
}
