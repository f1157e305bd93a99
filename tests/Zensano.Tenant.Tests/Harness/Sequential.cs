using Xunit;

// The app keeps process-wide state (Application.Current, the container, popups): its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
