using Xunit;

// The windows, the station settings and the working folder are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
