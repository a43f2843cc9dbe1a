// The tests share one engine stand-in (its scene, time and settings are static), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
