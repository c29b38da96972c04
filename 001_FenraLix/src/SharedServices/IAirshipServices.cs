/*
 * Exposes one read-only channel identifier string and no methods.
 */
namespace FenraLix.SharedServices
{
    public interface IAirshipServices
    {
        string ChannelIdentifer { get; }
    }
}
