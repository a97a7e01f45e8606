// The app keeps static state (Xamarin.Forms, the resolver, the host), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
