using Xunit;

// The tests share one registry and one working directory, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
