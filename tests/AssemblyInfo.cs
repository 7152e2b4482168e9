// the tests share the settings file, the logger and the WMI stand-in's file
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
