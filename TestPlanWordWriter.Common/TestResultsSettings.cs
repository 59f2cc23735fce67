/*
 * Holds which test result options apply and an optional build number; options start as None.
 */
namespace TestPlanWordWriter.Common
{
    public class TestResultsSettings
    {
        public TestResultsOptions Options { get; set; }
        public string SpecificBuildNumber { get; set; }

        public TestResultsSettings()
        {
            Options = TestResultsOptions.None;
        }
    }
}
