using Xunit;

// The service's endpoint port, the stand-ins and Mono's registry are shared by the whole machine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
