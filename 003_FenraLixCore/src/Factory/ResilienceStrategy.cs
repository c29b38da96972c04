namespace FenraLix.Core.Factory
{
    /// <summary>
    /// Selects which policy of the connection strategy wraps a resilient call.
    /// </summary>
    public enum ResilienceStrategy
    {
        CircuitBreaker,
        WaitAndRetry,
        MultiplePolicies
    }
}
