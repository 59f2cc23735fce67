/*
 * Stand-in for the Team Foundation Server client (Microsoft.TeamFoundation.TestManagement.Client):
 * the test management types that the project calls. Their implementations, over the records of
 * the collection file, are in TestManagementRecords.cs.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.TeamFoundation.TestManagement.Client
{
    /// <summary>
    /// The library's enum also has DynamicTestSuite, for query-based suites; this stub has only
    /// these two values.
    /// </summary>
    public enum TestSuiteType
    {
        StaticTestSuite,
        RequirementTestSuite
    }

    /// <summary>
    /// Only four outcomes here; the library's TestOutcome also has Unspecified, Inconclusive,
    /// NotExecuted and others, so their numeric values differ too.
    /// </summary>
    public enum TestOutcome
    {
        None,
        Passed,
        Failed,
        Blocked
    }

    public interface ITestManagementService
    {
        ITestManagementTeamProject GetTeamProject(string projectName);
    }

    public interface ITestManagementTeamProject
    {
        TestPlanHelper TestPlans { get; }

        TestQueryHelper<ITestSuiteBase> TestSuites { get; }

        TestQueryHelper<ITestRun> TestRuns { get; }

        TestQueryHelper<ITestResult> TestResults { get; }
    }

    public interface ITestPlanCollection : IEnumerable<ITestPlan>
    {
    }

    public interface ITestPlan
    {
        int Id { get; }

        string Name { get; }

        string Description { get; }

        IStaticTestSuite RootSuite { get; }

        IEnumerable<ITestPoint> QueryTestPoints(string queryText);
    }

    public interface ITestSuiteBase
    {
        int Id { get; }

        string Title { get; }

        string Description { get; }

        TestSuiteType TestSuiteType { get; }

        ITestSuiteEntryCollection TestCases { get; }
    }

    public interface IStaticTestSuite : ITestSuiteBase
    {
        IEnumerable<ITestSuiteBase> SubSuites { get; }
    }

    public interface IRequirementTestSuite : ITestSuiteBase
    {
        int RequirementId { get; }
    }

    public interface ITestSuiteEntryCollection : IEnumerable<ITestSuiteEntry>
    {
        int Count { get; }
    }

    public interface ITestSuiteEntry
    {
        ITestCase TestCase { get; }
    }

    public interface ITestCase
    {
        int Id { get; }

        string Title { get; }

        string Description { get; }

        IEnumerable<ITestAction> Actions { get; }
    }

    public interface ITestAction
    {
    }

    public interface ITestStep : ITestAction
    {
        int Id { get; }

        string Title { get; }

        string Description { get; }

        string ExpectedResult { get; }
    }

    public interface ISharedStepReference : ITestAction
    {
        ISharedStep FindSharedStep();
    }

    public interface ISharedStep
    {
        IEnumerable<ITestAction> Actions { get; }
    }

    public interface ITestPoint
    {
        int Id { get; }

        string Comment { get; }

        string ConfigurationName { get; }

        ITestResult MostRecentResult { get; }
    }

    public interface ITestRun
    {
        int Id { get; }
    }

    public interface ITestResult
    {
        TestOutcome Outcome { get; }

        DateTime DateStarted { get; }

        DateTime DateCompleted { get; }

        string Comment { get; }

        string ErrorMessage { get; }
    }
}
