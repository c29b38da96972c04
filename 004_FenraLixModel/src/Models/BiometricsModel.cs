namespace FenraLix.Model.Models
{
    /// <summary>
    /// The answer to a biometric state change; the app does not read it.
    /// </summary>
    public class BiometricsModel
    {
    }
}
