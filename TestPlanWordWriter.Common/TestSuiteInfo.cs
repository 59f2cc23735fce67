/*
 * Mutable tree node for a test suite, holding its test cases and nested child suites; both lists
 * start empty so callers can add items without null checks.
 */
using System.Collections.Generic;

namespace TestPlanWordWriter.Common
{
    public class TestSuiteInfo
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public List<TestCaseInfo> TestCases { get; set; }
        public List<TestSuiteInfo> InnerSuites { get; set; }

        public TestSuiteInfo()
        {
            TestCases = new List<TestCaseInfo>();
            InnerSuites = new List<TestSuiteInfo>();
        }
    }
}
