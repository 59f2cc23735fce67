/*
 * Event data reporting how many test cases have been processed out of the total. Both counts are
 * fixed at construction and read-only afterwards.
 */
using System;

namespace TestPlanWordWriter.Common
{
    public class TestCasesInfoProgressChangedEventArgs : EventArgs
    {
        public int TotalTestCases { get; private set; }

        public int ProcessedTestCases { get; private set; }

        public TestCasesInfoProgressChangedEventArgs(int processedTestCasesArg, int totalTestCasesArg)
        {
            ProcessedTestCases = processedTestCasesArg;
            TotalTestCases = totalTestCasesArg;
        }
    }
}
