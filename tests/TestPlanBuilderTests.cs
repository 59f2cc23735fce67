/*
 * Checks how TestPlanInfoSimpleBuilder turns plan 1 of project "Demo" into a tree of suites,
 * cases, steps and points, and how each results option fills the points' results. Every test opens
 * the collection described by collection.xml beside the test assembly. Build and OpenCollection
 * are also used by the dialog tests and the Word document tests. The builder's events are checked
 * for order, showing that a suite finishes only after its inner suites and cases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.TestManagement.Client;
using TestPlanWordWriter.Common;
using Xunit;

namespace Tests
{
    public class TestPlanBuilderTests
    {
        internal static TfsTeamProjectCollection OpenCollection()
        {
            return new TfsTeamProjectCollection(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "collection.xml")));
        }

        internal static TestPlanInfo Build(TestResultsOptions options, string buildNumber = null)
        {
            var settings = new TestResultsSettings { Options = options, SpecificBuildNumber = buildNumber };
            // Always builds plan 1; only the results option and the build number vary.
            return new TestPlanInfoSimpleBuilder(OpenCollection(), "Demo").BuildPlanInfo(1, CancellationToken.None, settings);
        }

        private static List<TestPointInfo> PointsOfLogOn(TestPlanInfo plan)
        {
            // The points of the first case of the first inner suite, which is the "Log on" case
            // with its Windows and Linux points.
            return plan.RootSuite.InnerSuites[0].TestCases[0].TestPoints;
        }

        private static IEnumerable<TestOutcome[]> Outcomes(List<TestPointInfo> points)
        {
            // Gives one outcome array per point, in point order, so a test can compare whole
            // result lists at once.
            return points.Select(point => point.ResultsInfo.Select(result => result.ResultOutcome).ToArray());
        }

        [Fact]
        public void BuildPlanInfoReadsSuitesCasesStepsAndPoints()
        {
            var plan = Build(TestResultsOptions.None);

            Assert.Equal("Release <b>1</b>", plan.Name);
            // The name and description keep their HTML as stored; the Word tests show it turned
            // into plain text in the document.
            Assert.Equal("<p>First &amp; only</p>", plan.Description);
            Assert.Equal(new[] { "Logon", "Password reset" }, plan.RootSuite.InnerSuites.Select(s => s.Title));
            var logon = plan.RootSuite.InnerSuites[0];
            Assert.Equal("Lockout", logon.InnerSuites.Single().Title);
            Assert.Equal(new[] { "Log on", "Log off" }, logon.TestCases.Select(c => c.Title));
            Assert.Equal(new[] { "Open the page", "Type the user name", "Type the password", "<i>Submit</i>" }, logon.TestCases[0].TestSteps.Select(s => s.Title));
            Assert.Equal(new[] { "Windows", "Linux" }, PointsOfLogOn(plan).Select(p => p.ConfigurationName));
            Assert.All(PointsOfLogOn(plan), point => Assert.Empty(point.ResultsInfo));

            var requirement = plan.RootSuite.InnerSuites[1];
            Assert.Equal(100, requirement.Id);
            // This suite's id, 100, is the same number as the work item the gateway test reads.
            Assert.Equal("Users reset their password", requirement.Description);
            Assert.Equal("Reset password", requirement.TestCases.Single().Title);
        }

        [Fact]
        public void MostRecentTakesEachPointsLatestResult()
        {
            var plan = Build(TestResultsOptions.MostRecent);

            // MostRecent gives one result per point: Failed on Windows, although that point also
            // holds a Passed result, as AllResults shows.
            Assert.Equal(new[] { new[] { TestOutcome.Failed }, new[] { TestOutcome.Blocked } }, Outcomes(PointsOfLogOn(plan)));
            Assert.Equal("Timeout", PointsOfLogOn(plan)[0].ResultsInfo[0].ErrorMessage);
        }

        [Fact]
        public void BuildTakesTheResultsOfThatBuildsRunsPerPoint()
        {
            Assert.Equal(new[] { new[] { TestOutcome.Passed }, new[] { TestOutcome.Blocked } }, Outcomes(PointsOfLogOn(Build(TestResultsOptions.Build, "B1"))));

            // A build number with an apostrophe must still be matched as text: the "Log on" points
            // get no results and "Log off" gets one.
            var quoted = Build(TestResultsOptions.Build, "O'Brien").RootSuite.InnerSuites[0].TestCases;
            Assert.Equal(new[] { new TestOutcome[0], new TestOutcome[0] }, Outcomes(quoted[0].TestPoints));
            Assert.Equal(new[] { new[] { TestOutcome.Passed } }, Outcomes(quoted[1].TestPoints));
        }

        [Fact]
        public void AllResultsTakesEveryResultOfEachPoint()
        {
            var plan = Build(TestResultsOptions.AllResults);

            Assert.Equal(new[] { new[] { TestOutcome.Passed, TestOutcome.Failed }, new[] { TestOutcome.Blocked } }, Outcomes(PointsOfLogOn(plan)));
        }

        [Fact]
        public void BuildWithoutABuildNumberThrows()
        {
            Assert.Throws<InvalidOperationException>(() => Build(TestResultsOptions.Build));
        }

        [Fact]
        public void CancelledTokenStopsTheBuild()
        {
            var builder = new TestPlanInfoSimpleBuilder(OpenCollection(), "Demo");
            var cases = 0;
            builder.BeforeTestCaseProcess += (sender, args) => cases++;

            // The token is cancelled before the call, so the build stops before any case is
            // reached. ThrowsAny also accepts derived types such as TaskCanceledException.
            Assert.ThrowsAny<OperationCanceledException>(() => builder.BuildPlanInfo(1, new CancellationToken(true), new TestResultsSettings()));
            Assert.Equal(0, cases);
        }

        [Fact]
        public void BuildRaisesPlanSuiteAndCaseEventsWithProgress()
        {
            var builder = new TestPlanInfoSimpleBuilder(OpenCollection(), "Demo");
            var seen = new List<string>();
            builder.BeforeTestPlanProcess += (sender, args) => seen.Add("plan " + args.TestPlan.Id);
            builder.BeforeTestSuiteProcess += (sender, args) => seen.Add("suite " + args.TestSuite.Title);
            builder.BeforeTestCaseProcess += (sender, args) => seen.Add("case " + args.TestCase.Title);
            builder.TestSuitesProgressChanged += (sender, args) => seen.Add(args.ProcessedTestSuites + "/" + args.TotalTestSuites + " suites");
            builder.TestCasesProgressChanged += (sender, args) => seen.Add(args.ProcessedTestCases + "/" + args.TotalTestCases + " cases");

            builder.BuildPlanInfo(1, CancellationToken.None, new TestResultsSettings());

            // Suite progress counts finished suites out of all four, the root "Release 1"
            // included. A suite finishes after its inner suites and cases: Lockout is 1/4, Logon
            // 2/4, Query 3/4 and the root 4/4. Case progress restarts for each suite, as with 1/2
            // and 2/2 in Logon.
            Assert.Equal(
                new[]
                {
                    "plan 1", "suite Release 1", "suite Logon", "suite Lockout", "case Reset password", "1/1 cases", "1/4 suites",
                    "case Log on", "1/2 cases", "case Log off", "2/2 cases", "2/4 suites",
                    "suite Query", "case Reset password", "1/1 cases", "3/4 suites", "4/4 suites",
                },
                seen);
        }

        [Fact]
        public void GatewayListsPlansAndReadsWorkItems()
        {
            var collection = OpenCollection();

            // Plan names come back with their markup, and work item 100 has the same title as the
            // suite with id 100.
            Assert.Equal(new[] { "Release <b>1</b>", "Release 2" }, TfsGateway.GetTestPlans(collection, "Demo").Select(plan => plan.Name));
            Assert.Equal("Password reset", TfsGateway.GetWorkItem(collection, 100).Title);
        }
    }
}
