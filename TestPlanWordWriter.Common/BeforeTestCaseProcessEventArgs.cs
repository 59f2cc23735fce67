/*
 * Event data that hands a handler one ITestCase; the private setter lets only the constructor set
 * it, so handlers can read it but not replace it.
 */
using System;
using Microsoft.TeamFoundation.TestManagement.Client;

namespace TestPlanWordWriter.Common
{
    public class BeforeTestCaseProcessEventArgs : EventArgs
    {
        #region Test Case
        /// <summary>
        /// Gets TestCase
        /// </summary>
        public ITestCase TestCase { get; private set; }
        #endregion

        #region Constructor
        public BeforeTestCaseProcessEventArgs(ITestCase testCaseArg)
        {
            // A null argument is stored as it is, with no check.
            TestCase = testCaseArg;
        }
        #endregion
    }
}
