/*
 * Walks a TFS test plan from its root suite downward and builds an in-memory tree of suite, test
 * case, step, test point and result objects. BuildPlanInfo counts the plan's suites, raises
 * BeforeTestPlanProcess and recurses from the root suite, descending only into static suites. Each
 * suite's test cases are flattened into steps, with shared steps inlined, and into test points,
 * whose results are gathered according to TestResultsSettings. Progress counters are instance
 * state: suite counts are reset for each plan and test case counts for each suite. Events fire
 * before each plan, suite and test case, and after each finished suite and case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.TestManagement.Client;
using Microsoft.TeamFoundation.Client;
using System.Threading;

namespace TestPlanWordWriter.Common
{
    public class TestPlanInfoSimpleBuilder
    {
        /// <summary>
        /// These events let a caller report progress or track the item being processed; each is
        /// raised only when it has at least one subscriber.
        /// </summary>
        public delegate void TestSuitesInfoProgressChangedEventHandler(object sender, TestSuitesInfoProgressChangedEventArgs args);
        public event TestSuitesInfoProgressChangedEventHandler TestSuitesProgressChanged;

        public delegate void TestCasesInfoProgressChangedEventHandler(object sender, TestCasesInfoProgressChangedEventArgs args);
        public event TestCasesInfoProgressChangedEventHandler TestCasesProgressChanged;

        public delegate void BeforeTestPlanProcessEventHandler(object sender, BeforeTestPlanProcessEventArgs args);
        public event BeforeTestPlanProcessEventHandler BeforeTestPlanProcess;

        public delegate void BeforeTestSuiteProcessEventHandler(object sender, BeforeTestSuiteProcessEventArgs args);
        public event BeforeTestSuiteProcessEventHandler BeforeTestSuiteProcess;

        public delegate void BeforeTestCaseProcessEventHandler(object sender, BeforeTestCaseProcessEventArgs args);
        public event BeforeTestCaseProcessEventHandler BeforeTestCaseProcess;

        /// <summary>
        /// Set from a query for every suite that has the plan id. ProcessedSuites counts suites
        /// whose test cases have all been built.
        /// </summary>
        public int TotalSuites
        {
            get;
            private set;
        }

        public int ProcessedSuites
        {
            get;
            private set;
        }

        /// <summary>
        /// These count only the suite being processed, because BuildTestCases resets them for each
        /// suite; they do not add up across the plan.
        /// </summary>
        public int TotalTestCases
        {
            get;
            private set;
        }

        public int ProcessedTestCases
        {
            get;
            private set;
        }

        public ITestManagementTeamProject TestProject
        {
            get;
            private set;
        }

        public TfsTeamProjectCollection TeamProjectCollection
        {
            get;
            private set;
        }

        /// <summary>
        /// Resolves the test management service and the named team project once. The collection is
        /// kept so requirement suites can look up their work items later.
        /// </summary>
        public TestPlanInfoSimpleBuilder(TfsTeamProjectCollection tpc, string teamProjectName)
        {
            ITestManagementService tms = (ITestManagementService)tpc.GetService(typeof(ITestManagementService));
            this.TestProject = tms.GetTeamProject(teamProjectName);
            this.TeamProjectCollection = tpc;
        }



        #region [Build Process]

        /// <summary>
        /// Resets the suite counter and sets the suite total before recursion starts, so even the
        /// first progress event has a correct denominator. If cancelToken is cancelled,
        /// OperationCanceledException surfaces from the test case loop and no partial plan is
        /// returned.
        /// </summary>
        public TestPlanInfo BuildPlanInfo(int testPlanId, CancellationToken cancelToken, TestResultsSettings resultsSettings)
        {
            this.ProcessedSuites = 0;
            // testPlanId is an int, so concatenating it into the query only ever adds digits.
            this.TotalSuites = this.TestProject.TestSuites.Query("SELECT * FROM TestSuite WHERE PlanId = " + testPlanId.ToString()).Count;

            var testPlan = this.TestProject.TestPlans.Find(testPlanId);
            OnBeforeTestPlanProcess(testPlan);
            var rootSuiteInfo = BuildTestSuiteInfoRecursive(testPlan.RootSuite, testPlan, cancelToken, resultsSettings);

            return new TestPlanInfo(testPlan, rootSuiteInfo);
        }



        /// <summary>
        /// Builds one suite and its subtree depth first. BeforeTestSuiteProcess fires on entry, but
        /// the suite's progress event fires only after its children and its own test cases.
        /// Example: a root with two childless static children A and B reports A as 1/3, B as 2/3
        /// and root as 3/3.
        /// </summary>
        private TestSuiteInfo BuildTestSuiteInfoRecursive(ITestSuiteBase testSuite, ITestPlan testPlan, CancellationToken cancelToken, TestResultsSettings resultsSettings)
        {
            OnBeforeTestSuiteProcess(testSuite);

            var result = new TestSuiteInfo();

            // A requirement suite takes its id, title and description from the linked requirement
            // work item, so its Id is the work item id, not the suite id.
            if (testSuite.TestSuiteType == TestSuiteType.RequirementTestSuite)
            {
                var requirementSuite = testSuite as IRequirementTestSuite;
                int requirementId = requirementSuite.RequirementId;
                var workItem = TfsGateway.GetWorkItem(this.TeamProjectCollection, requirementId);
                result.Id = workItem.Id;
                result.Description = workItem.Description;
                result.Title = workItem.Title;
            }
            else
            {
                result.Id = testSuite.Id;
                result.Description = testSuite.Description;
                result.Title = testSuite.Title;
            }

            // Only static suites are recursed into; suites of any other type contribute only their
            // own test cases.
            if (testSuite.TestSuiteType == TestSuiteType.StaticTestSuite)
            {
                var staticSuite = testSuite as IStaticTestSuite;
                foreach (var subSuite in staticSuite.SubSuites)
                {
                    var innerSuiteInfo = BuildTestSuiteInfoRecursive(subSuite, testPlan, cancelToken, resultsSettings);
                    result.InnerSuites.Add(innerSuiteInfo);
                }
            }

            // Test cases are built after all sub-suites, so the test case counters left afterwards
            // belong to this suite.
            result.TestCases = BuildTestCases(testSuite, testPlan, cancelToken, resultsSettings);
            OnTestSuitesProgressChanged();
            return result;
        }



        /// <summary>
        /// Public, so it can also be called on its own for one suite. It resets the test case
        /// counters, so progress reads as a position within the suite: 3 of 5 after the third case
        /// of a five-case suite.
        /// </summary>
        public List<TestCaseInfo> BuildTestCases(ITestSuiteBase testSuite, ITestPlan testPlan, CancellationToken cancelToken, TestResultsSettings resultsSettings)
        {
            ITestSuiteEntryCollection testCaseColl = testSuite.TestCases;
            this.ProcessedTestCases = 0;
            this.TotalTestCases = testCaseColl.Count;

            var resultsInfo = new List<TestCaseInfo>();
            foreach (var testCase in testCaseColl)
            {
                // Checked before each test case, so cancellation takes effect between cases; a
                // case that has already started runs all its server queries to the end.
                cancelToken.ThrowIfCancellationRequested();
                var testCaseInfo = BuildTestCaseInfo(testCase.TestCase, testSuite, testPlan, resultsSettings);
                resultsInfo.Add(testCaseInfo);
                OnTestCasesProgressChanged();
            }

            return resultsInfo;
        }



        /// <summary>
        /// Raises BeforeTestCaseProcess, flattens the case's actions into steps in their order,
        /// then builds the case's test points for this suite and plan.
        /// </summary>
        private TestCaseInfo BuildTestCaseInfo(ITestCase testCase, ITestSuiteBase testSuite, ITestPlan testPlan, TestResultsSettings resultsSettings)
        {
            OnBeforeTestCaseProcess(testCase);

            var testSteps = new List<TestStepInfo>();

            var actions = testCase.Actions;
            foreach (var action in actions)
            {
                FillTestStepsFromAction(testSteps, action);
            }

            var testPoints = BuildTestPoints(testCase, testSuite, testPlan, resultsSettings);

            return new TestCaseInfo(testCase, testSteps, testPoints);
        }



        /// <summary>
        /// Queries the points for this exact suite and test case pair. Each returned point becomes
        /// a TestPointInfo whose results list is filled in place before the point is added.
        /// </summary>
        private List<TestPointInfo> BuildTestPoints(ITestCase testCase, ITestSuiteBase testSuite, ITestPlan testPlan, TestResultsSettings resultsSettings)
        {
            var testPointsInfos = new List<TestPointInfo>();

            var queryText = String.Format(@"SELECT * FROM TestPoint WHERE SuiteId = {0} AND TestCaseId = {1}", testSuite.Id, testCase.Id);
            var testPoints = testPlan.QueryTestPoints(queryText);

            foreach (var testPoint in testPoints)
            {
                var testPointInfo = new TestPointInfo();
                testPointInfo.Id = testPoint.Id;
                testPointInfo.Comment = testPoint.Comment;
                testPointInfo.ConfigurationName = testPoint.ConfigurationName;
                FillTestResultsInfo(testPointInfo.ResultsInfo, testPoint, testCase, testSuite, testPlan, resultsSettings);
                testPointsInfos.Add(testPointInfo);
            }

            return testPointsInfos;
        }

        #region [Get Test Results]

        /// <summary>
        /// Chooses how results are gathered. MostRecent adds at most one result, Build adds results
        /// from runs of one named build, and AllResults adds every result recorded for the point.
        /// Any other option leaves the list empty.
        /// </summary>
        private void FillTestResultsInfo(List<TestResultInfo> resultsInfo, ITestPoint testPoint, ITestCase testCase, ITestSuiteBase testSuite, ITestPlan testPlan, TestResultsSettings resultsSettings)
        {
            if (resultsSettings.Options == TestResultsOptions.MostRecent)
            {
                // A point that has never been run has no recent result, so its list stays empty.
                if (testPoint.MostRecentResult != null)
                {
                    var testResultInfo = new TestResultInfo(testPoint.MostRecentResult);
                    resultsInfo.Add(testResultInfo);
                }
            }
            else if (resultsSettings.Options == TestResultsOptions.Build)
            {
                FillTestResultsInfoFromBuildSpecific(resultsInfo, testPoint, testCase, testSuite, testPlan, resultsSettings);
            }
            else if (resultsSettings.Options == TestResultsOptions.AllResults)
            {
                FillTestResultsInfoFromAllResults(resultsInfo, testPoint, testCase, testSuite, testPlan);
            }
        }



        /// <summary>
        /// Queries the suite's points for this case again and keeps only the one whose id matches
        /// the given point. It then adds every result recorded against that point, from any run.
        /// </summary>
        private void FillTestResultsInfoFromAllResults(List<TestResultInfo> testPointsResults, ITestPoint point, ITestCase testCase, ITestSuiteBase testSuite, ITestPlan testPlan)
        {
            var queryText = String.Format(@"SELECT * FROM TestPoint WHERE SuiteId = {0} AND TestCaseId = {1}", testSuite.Id, testCase.Id);
            var testPoints = testPlan.QueryTestPoints(queryText);

            foreach (var testPoint in testPoints.Where(p => p.Id == point.Id))
            {
                var queryResultsText = String.Format(@"SELECT * FROM TestResult WHERE TestPointId = {0}", testPoint.Id);
                var testCaseResults = this.TestProject.TestResults.Query(queryResultsText);

                foreach (var testCaseResult in testCaseResults)
                {
                    var testResultInfo = new TestResultInfo(testCaseResult);
                    testPointsResults.Add(testResultInfo);
                }
            }
        }



        /// <summary>
        /// Fails with InvalidOperationException before any query when no build number is set.
        /// Otherwise it adds results for the point from every run recorded against that build
        /// number. Example: two runs of the build, each with one result for the point, add two
        /// results.
        /// </summary>
        private void FillTestResultsInfoFromBuildSpecific(List<TestResultInfo> testPointsResults, ITestPoint point, ITestCase testCase, ITestSuiteBase testSuite, ITestPlan testPlan, TestResultsSettings resultsSettings)
        {
            if (String.IsNullOrEmpty(resultsSettings.SpecificBuildNumber))
                throw new InvalidOperationException("resultsSettings.SpecificBuildNumber has not been assigned");

            var queryPointsText = String.Format(@"SELECT * FROM TestPoint WHERE SuiteId = {0} AND TestCaseId = {1}", testSuite.Id, testCase.Id);
            var testPoints = testPlan.QueryTestPoints(queryPointsText);

            foreach (var testPoint in testPoints.Where(p => p.Id == point.Id))
            {
                // Doubling single quotes keeps a build number that contains an apostrophe inside
                // one string literal: a'b becomes 'a''b'. The runs query is issued again for each
                // matching point.
                var runsQueryText = String.Format(@"SELECT * FROM TestRun WHERE BuildNumber = '{0}'", resultsSettings.SpecificBuildNumber.Replace("'", "''"));
                var testRuns = this.TestProject.TestRuns.Query(runsQueryText);

                foreach (var testRun in testRuns)
                {
                    var queryText = String.Format(@"SELECT * FROM TestResult WHERE TestRunId = {0} AND TestPointId = {1}", testRun.Id, testPoint.Id);
                    var testCaseResults = this.TestProject.TestResults.Query(queryText);

                    foreach (var testCaseResult in testCaseResults)
                    {
                        var testResultInfo = new TestResultInfo(testCaseResult);
                        testPointsResults.Add(testResultInfo);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Appends plain steps in order. A shared step reference is replaced by the shared step's
        /// own actions through recursion, so nested references are expanded too. Actions of any
        /// other kind are skipped.
        /// </summary>
        private void FillTestStepsFromAction(List<TestStepInfo> testSteps, ITestAction action)
        {
            if (action is ITestStep)
            {
                var step = action as ITestStep;
                var testStepInfo = new TestStepInfo(step);
                testSteps.Add(testStepInfo);
            }
            else if (action is ISharedStepReference)
            {
                var sharedStepReference = action as ISharedStepReference;
                var sharedStep = sharedStepReference.FindSharedStep();
                foreach (var sharedAction in sharedStep.Actions)
                {
                    FillTestStepsFromAction(testSteps, sharedAction);
                }
            }
        }

        #endregion



        #region [Events]

        /// <summary>
        /// The counter is incremented even when nobody subscribes, so ProcessedSuites stays correct
        /// for callers who read it directly.
        /// </summary>
        private void OnTestSuitesProgressChanged()
        {
            this.ProcessedSuites++;

            if (TestSuitesProgressChanged != null)
            {
                var args = new TestSuitesInfoProgressChangedEventArgs(this.ProcessedSuites, this.TotalSuites);
                TestSuitesProgressChanged(this, args);
            }
        }



        /// <summary>
        /// Like the suite counter, this increments whether or not a handler is attached; the total
        /// comes from the current suite's test case count.
        /// </summary>
        private void OnTestCasesProgressChanged()
        {
            this.ProcessedTestCases++;

            if (TestCasesProgressChanged != null)
            {
                var args = new TestCasesInfoProgressChangedEventArgs(this.ProcessedTestCases, this.TotalTestCases);
                TestCasesProgressChanged(this, args);
            }
        }



        /// <summary>
        /// Handlers get the raw TFS plan before any suite is read.
        /// </summary>
        private void OnBeforeTestPlanProcess(ITestPlan testPlan)
        {
            if (BeforeTestPlanProcess != null)
            {
                var args = new BeforeTestPlanProcessEventArgs(testPlan);
                BeforeTestPlanProcess(this, args);
            }
        }



        /// <summary>
        /// Fires before the suite's fields or children are read, so handlers see suites in
        /// depth-first, parent-first order.
        /// </summary>
        private void OnBeforeTestSuiteProcess(ITestSuiteBase testSuite)
        {
            if (BeforeTestSuiteProcess != null)
            {
                var args = new BeforeTestSuiteProcessEventArgs(testSuite);
                BeforeTestSuiteProcess(this, args);
            }
        }



        /// <summary>
        /// Fires before the case's steps and points are queried.
        /// </summary>
        private void OnBeforeTestCaseProcess(ITestCase testCase)
        {
            if (BeforeTestCaseProcess != null)
            {
                var args = new BeforeTestCaseProcessEventArgs(testCase);
                BeforeTestCaseProcess(this, args);
            }
        }

        #endregion
    }
}
