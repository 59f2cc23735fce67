/*
 * Copies a test step's id, title, description and expected result into read-only properties, fixed
 * once at construction.
 */
using Microsoft.TeamFoundation.TestManagement.Client;

namespace TestPlanWordWriter.Common
{
    public class TestStepInfo
    {
        #region Properties
        public int Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public string ExpectedResult { get; private set; }
        #endregion

        #region Constructor
        public TestStepInfo(ITestStep step)
        {
            // A null step throws NullReferenceException here, before any property is set.
            Id = step.Id;
            ExpectedResult = (string)step.ExpectedResult;

            Title = (string)step.Title;
            Description = step.Description;
        }
        #endregion
    }

}
