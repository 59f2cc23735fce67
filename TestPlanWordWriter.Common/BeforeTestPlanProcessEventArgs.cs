/*
 * Event data that carries the test plan about to be processed; the plan is set once at
 * construction and is read-only afterwards.
 */
using System;
using Microsoft.TeamFoundation.TestManagement.Client;

namespace TestPlanWordWriter.Common
{
    public class BeforeTestPlanProcessEventArgs : EventArgs
    {
        public ITestPlan TestPlan { get; private set; }

        public BeforeTestPlanProcessEventArgs(ITestPlan testPlanArg)
        {
            TestPlan = testPlanArg;
        }
    }
}
