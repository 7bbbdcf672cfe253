using Xunit;

// The program keeps its state in statics (settings, engine, skin cache) and runs one UI:
// the tests run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
