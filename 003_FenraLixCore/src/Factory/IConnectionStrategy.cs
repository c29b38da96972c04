/*
 * Contract for running an async action under a named resilience policy. AppException holds an
 * exception that FenraLixRestClient rethrows on 503.
 */
using System;
using System.Threading.Tasks;
using FenraLix.Core.Exceptions;

namespace FenraLix.Core.Factory
{
    public interface IConnectionStrategy
    {
        Task ExecuteWithCircuitBreaker(Func<Task> action);

        Task ExecuteWithWaitRetryPolicy(Func<Task> action);

        Task ExecuteWithPolicyWrap(Func<Task> action);

        Task ExecuteWithRetryAndTimeout(ResilienceStrategy strategy, Func<Task> action);

        AppHttpException AppException { get; set; }
    }
}
