// The add-in keeps process-wide state (server events, culture, logger), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
