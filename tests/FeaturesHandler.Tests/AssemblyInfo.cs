// The communication stand-in and the device layer are singletons: tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
