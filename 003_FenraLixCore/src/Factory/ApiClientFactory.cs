/*
 * Creates API clients. Asking for FenraLixRestClient yields a new one on the configured endpoint
 * with its own resilience strategy; any other type yields null.
 */
namespace FenraLix.Core.Factory
{
    public class ApiClientFactory : IClientFactory
    {
        public ApiClientFactory()
        {
        }

        public IApiClient Create<T>() where T : IApiClient
        {
            if (typeof(T) == typeof(FenraLixRestClient))
                return new FenraLixRestClient(Config.Settings.ApiEndpointPrefix, new ResilienceConnectionStrategy());

            return null;
        }
    }
}
