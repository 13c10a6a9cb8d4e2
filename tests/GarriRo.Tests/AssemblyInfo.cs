using Xunit;

// The edit tasks, the compiler and the painter keep their cell map and graphics in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
