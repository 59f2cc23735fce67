namespace TestPlanWordWriter.Common
{
    /// <summary>
    /// Enummeration of result options
    /// </summary>
    public enum TestResultsOptions
    {
        /// <summary>
        /// No test results
        /// </summary>
        None,

        /// <summary>
        /// Test results only for the most recent test run
        /// </summary>
        MostRecent,

        /// <summary>
        /// Test results only for selected build/build definition
        /// </summary>
        Build,

        /// <summary>
        /// All results across all the test runs
        /// </summary>
        AllResults
    }
}
