/*
 * Holds a test plan's name and description, read from the plan when constructed, together with an
 * already-built root suite tree; no property can be changed from outside the class.
 */
using Microsoft.TeamFoundation.TestManagement.Client;

namespace TestPlanWordWriter.Common
{
    public class TestPlanInfo
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public TestSuiteInfo RootSuite { get; private set; }

        /// <summary>
        /// The plan must be non-null because its properties are read immediately.
        /// </summary>
        public TestPlanInfo(ITestPlan plan, TestSuiteInfo rootSuite)
        {
            Name = plan.Name;
            Description = plan.Description;
            RootSuite = rootSuite;
        }
    }
}
