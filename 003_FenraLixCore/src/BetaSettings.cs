// ReSharper disable once CheckNamespace

namespace FenraLix.Core
{
    /// <summary>
    /// Adds no overrides, so values without a default in Settings, such as ClientID, stay null.
    /// </summary>
    public class BetaSettings : Settings
    {
    }
}
