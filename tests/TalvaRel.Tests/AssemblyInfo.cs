// WinForms controls under Mono crash when test classes run in parallel
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
