/*
 * Sends a biometric state for a username and returns a dynamic result, so its members get no
 * compile-time checks.
 */
using System.Threading.Tasks;

namespace FenraLix.Model.Repository.Interface
{
    public interface IBiometricsRepository
    {
        /// <summary>Notify Biometrics (TechOne).</summary>
        /// <returns>Model</returns>
        Task<dynamic> SubmitBiometricState(string state, string username);
    }
}
