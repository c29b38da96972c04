namespace FenraLix.Core.Factory
{
    /// <summary>
    /// Selects which policy of the connection strategy wraps a resilient call.
    /// </summary>
    public enum ResilienceStrategy
    {
        CircuitBreaker,
        WaitAndRetry,
        MultiplePolicies,

        // Retry with a time limit on each attempt, from the quickest check to the slowest call:
        // ResilienceConnectionStrategy sets the limits.
        Touch,
        Default,
        Moderate,
        Long,
        HighLatency
    }
}
