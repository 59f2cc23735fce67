/*
 * Event data reporting how many test suites have been processed out of the total. Both counts are
 * fixed at construction and read-only afterwards.
 */
using System;

namespace TestPlanWordWriter.Common
{
    public class TestSuitesInfoProgressChangedEventArgs : EventArgs
    {
        public int TotalTestSuites { get; private set; }
        
        public int ProcessedTestSuites { get; private set; }

        public TestSuitesInfoProgressChangedEventArgs(int processedTestSuitesArg, int totalTestSuitesArg)
        {
            ProcessedTestSuites = processedTestSuitesArg;
            TotalTestSuites = totalTestSuitesArg;
        }
    }
}
