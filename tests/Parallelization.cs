// Mono's Windows Forms can't be driven from several threads at once (the test host aborts), and
// many test classes open forms: test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
