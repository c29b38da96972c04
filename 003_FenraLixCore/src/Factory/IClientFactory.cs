/*
 * Returns an IApiClient for a type argument constrained to IApiClient.
 */
namespace FenraLix.Core.Factory
{
    public interface IClientFactory
    {
        IApiClient Create<T>() where T : IApiClient;
    }
}
