using Xunit;

// The app keeps static state (settings, sign-in, device folder), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
