/*
 * Holds one test case for output: the constructor copies the id, title and description from an
 * ITestCase and stores the step and test point lists the caller has already built.
 */
using System.Collections.Generic;
using Microsoft.TeamFoundation.TestManagement.Client;

namespace TestPlanWordWriter.Common
{
    public class TestCaseInfo
    {
        public int Id
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        public List<TestStepInfo> TestSteps
        {
            get;
            private set;
        }

        public List<TestPointInfo> TestPoints
        {
            get;
            private set;
        }



        #region [Constructors]

        public TestCaseInfo(ITestCase testCase, List<TestStepInfo> testSteps, List<TestPointInfo> testPoints)
        {
            this.Id = testCase.Id;
            this.Title = testCase.Title;
            this.Description = testCase.Description;
            // The lists are stored by reference, not copied, so callers share them with this
            // object; the setters are private, but the lists' contents can still change.
            this.TestSteps = testSteps;
            this.TestPoints = testPoints;
        }

        #endregion
    }
}
