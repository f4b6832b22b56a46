using Xunit;

/// <summary>The engine stand-in is static: tests that run it share one collection, so they run one at a time.</summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection {
}
