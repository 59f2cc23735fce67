/*
 * Event data that hands handlers the test suite about to be processed. The suite is set once in
 * the constructor.
 */
using System;
using Microsoft.TeamFoundation.TestManagement.Client;

namespace TestPlanWordWriter.Common
{
    public class BeforeTestSuiteProcessEventArgs : EventArgs
    {
        public ITestSuiteBase TestSuite { get; private set; }

        public BeforeTestSuiteProcessEventArgs(ITestSuiteBase testSuiteArg)
        {
            this.TestSuite = testSuiteArg;
        }
    }
}
