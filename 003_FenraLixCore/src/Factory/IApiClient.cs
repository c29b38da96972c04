/*
 * Contract for an API client. In FenraLixRestClient, SetRequestUrlHeaders stores the request that
 * both execute calls then send.
 */
using RestSharp;
using System.Threading.Tasks;
using FenraLix.Core.Exceptions;

namespace FenraLix.Core.Factory
{
    public interface IApiClient
    {
        Task<T> ExecuteResilienceAsync<T>(ResilienceStrategy resilienceStrategy) where T : new();
        Task SetRequestUrlHeaders(RestRequest req, string apiversion = "1.0");
        T ExecuteSync<T>() where T : new();
    }
}
