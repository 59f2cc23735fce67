/*
 * Enumerates two control kinds: test plan and test results.
 */
namespace TestPlanWordWriter.Common.Word
{
    public enum TestControlType
    {
        TestPlanControl,
        TestResultsControl
    }
}
