using System;
using Microsoft.TeamFoundation.TestManagement.Client;

namespace TestPlanWordWriter.Common
{
    public class TestResultInfo
    {
        #region Properties

        /// <summary>
        /// Outcome (pass or fail)  of the first result for the configuration.
        /// </summary>
        public TestOutcome ResultOutcome { get; set; }

        /// <summary>
        /// Start date of the first result for the configuration.
        /// </summary>
        public DateTime DateStarted { get; set; }

        /// <summary>
        /// Completed date of the first result for the configuration.
        /// </summary>
        public DateTime DateCompleted { get; set; }

        /// <summary>
        /// Comments about the first result for the configuration.
        /// </summary>
        public string Comment { get; set; }

        public string ErrorMessage { get; set; }

        #endregion

        #region Constructors
        public TestResultInfo() { }

        public TestResultInfo(ITestResult testResult)
        {
            if (testResult == null) throw new ArgumentNullException("testResult");

            // Extract necessary information
            ResultOutcome = testResult.Outcome;
            DateStarted = testResult.DateStarted;
            DateCompleted = testResult.DateCompleted;
            Comment = testResult.Comment;
            ErrorMessage = testResult.ErrorMessage;
        }
        #endregion
    }
}
