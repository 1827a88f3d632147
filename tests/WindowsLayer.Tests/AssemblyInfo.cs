using Xunit;

// The tests share the one Windows Forms application of the process (its open windows, the splash's thread).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
