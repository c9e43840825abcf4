using Xunit;

// The engine stand-in keeps one scene, one clock and one frame loop for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
