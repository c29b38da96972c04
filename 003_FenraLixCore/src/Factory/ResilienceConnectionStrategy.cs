/*
 * Wraps async calls in Polly policies that handle AppHttpException with status 408, 500, 502, 503
 * or 504. One instance holds a circuit breaker, a retry policy, a wrap of the two, and a table of
 * retry-plus-timeout policies per ResilienceStrategy. Each Execute method runs the action under
 * one of these. The breaker state and AppException are shared by every call made on the same
 * instance.
 */
using Polly;
using Polly.CircuitBreaker;
using Polly.Retry;
using Polly.Timeout;
using Polly.Wrap;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FenraLix.Core.Exceptions;

namespace FenraLix.Core.Factory
{
    public class ResilienceConnectionStrategy : IConnectionStrategy
    {
        private readonly AsyncCircuitBreakerPolicy _circuitBreakerPolicy;

        private readonly AsyncRetryPolicy _retryPolicy;

        private readonly AsyncPolicyWrap _policyWrap;

        private readonly Dictionary<ResilienceStrategy, IAsyncPolicy> _retryAndTimeoutPolicies;

        /// <summary>
        /// Set by the breaker when it opens and by the retry policy before its last wait. It is
        /// cleared when the breaker resets and on the earlier retries.
        /// </summary>
        public AppHttpException AppException { get; set; }

        public ResilienceConnectionStrategy()
        {
            var httpStatusCodesWorthRetrying = new[]
            {
                HttpStatusCode.RequestTimeout, // 408
                HttpStatusCode.InternalServerError, // 500
                HttpStatusCode.BadGateway, // 502
                HttpStatusCode.ServiceUnavailable, // 503
                HttpStatusCode.GatewayTimeout // 504
            };

            // Opens after two consecutive handled failures and stays open for five seconds. While
            // it is open, calls fail at once without running the action.
            _circuitBreakerPolicy = Policy
                .Handle<AppHttpException>(response => httpStatusCodesWorthRetrying.Contains(response.StatusCode))
                .CircuitBreakerAsync(2, TimeSpan.FromSeconds(5),
                (ex, duration) =>
                {
                    AppException = (AppHttpException)ex;

                    // On Break.
                },
                () =>
                {
                    AppException = null;

                    // On Reset.
                });

            _retryPolicy = Policy
                .Handle<AppHttpException>(response => httpStatusCodesWorthRetrying.Contains(response.StatusCode))
                .WaitAndRetryAsync(new[]
                {
                    TimeSpan.FromSeconds(1),
                    TimeSpan.FromSeconds(2),
                    TimeSpan.FromSeconds(3)
                },
                (exception, timespan) =>
                {
                    // The 3-second wait belongs to the third and last retry, so this branch
                    // records the exception just before the final attempt.
                    if (timespan == TimeSpan.FromSeconds(3))
                    {
                        AppException = (AppHttpException)exception;
                        Debug.WriteLine("Max Retries Attempted");
                    }
                    else
                    {
                        AppException = null;
                    }

                });

            // The breaker is the outer policy, so it counts a failure only after the inner retries
            // are exhausted.
            _policyWrap = Policy.WrapAsync(_circuitBreakerPolicy, _retryPolicy);

            // Each attempt gets the time limit; the retries wait the given seconds in between.
            IAsyncPolicy RetryAndTimeout(int timeoutSeconds, params int[] waitSeconds) => Policy.WrapAsync(
                Policy.Handle<AppHttpException>(response => httpStatusCodesWorthRetrying.Contains(response.StatusCode))
                    .Or<TimeoutRejectedException>()
                    .WaitAndRetryAsync(waitSeconds.Select(x => TimeSpan.FromSeconds(x))),
                Policy.TimeoutAsync(TimeSpan.FromSeconds(timeoutSeconds), TimeoutStrategy.Pessimistic));

            // Worst case for Default is a 20 s attempt, a 1 s wait and a 20 s retry, about 41 s.
            // Touch has no waits and so no retries. Long allows four attempts of 60 s each.
            _retryAndTimeoutPolicies = new Dictionary<ResilienceStrategy, IAsyncPolicy>
            {
                // A quick check the user waits on: one short try.
                { ResilienceStrategy.Touch, RetryAndTimeout(10) },
                { ResilienceStrategy.Default, RetryAndTimeout(20, 1) },
                { ResilienceStrategy.Moderate, RetryAndTimeout(30, 1, 2) },
                // Many items: longer attempts.
                { ResilienceStrategy.Long, RetryAndTimeout(60, 1, 2, 3) },
                // Slow back-end systems: the longest attempts and waits.
                { ResilienceStrategy.HighLatency, RetryAndTimeout(90, 2, 4) }
            };
        }

        public async Task ExecuteWithCircuitBreaker(Func<Task> action)
        {
            // A half-open breaker is reset to closed first, so the next call runs normally rather
            // than as the single trial call.
            if (_circuitBreakerPolicy.CircuitState == CircuitState.HalfOpen)
            {
                _circuitBreakerPolicy.Reset();
            }

            await _circuitBreakerPolicy.ExecuteAsync(() => action.Invoke());
        }

        public async Task ExecuteWithWaitRetryPolicy(Func<Task> action)
        {
            await _retryPolicy.ExecuteAsync(() => action.Invoke());
        }

        public async Task ExecuteWithPolicyWrap(Func<Task> action)
        {
            await _policyWrap.ExecuteAsync(() => action.Invoke());
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a strategy that has no entry in
        /// the table.
        /// </summary>
        public async Task ExecuteWithRetryAndTimeout(ResilienceStrategy strategy, Func<Task> action)
        {
            await _retryAndTimeoutPolicies[strategy].ExecuteAsync(() => action.Invoke());
        }
    }
}
