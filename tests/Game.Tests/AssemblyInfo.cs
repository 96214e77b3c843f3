using Xunit;

// The engine stand-in is one global scene: tests that run frames must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
