using Xunit;

// The engine stand-in is one global scene: tests that run frames must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestsStart
{
	// GameHost notes the game's first static state before any test runs game code (a new process per boot).
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Init() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GameHost).TypeHandle);
}
