/*
 * Stand-in for the Team Foundation Server client (Microsoft.TeamFoundation.TestManagement.Client):
 * the test management store over the records of a collection file (see Client.cs). Queries are
 * evaluated over those records, not answered from a script: "SELECT * FROM Kind", optionally with
 * "WHERE Field = value" terms joined by AND, where a value is a number or a quoted string ('' for
 * a quote), selects the project's Kind records whose Field attributes equal those values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.TeamFoundation.TestManagement.Client
{
    public class TestPlanHelper
    {
        private readonly XElement project;

        internal TestPlanHelper(XElement project)
        {
            this.project = project;
        }

        public ITestPlan Find(int planId)
        {
            return this.project.Elements("TestPlan").Where(plan => (int)plan.Attribute("Id") == planId).Select(plan => new TestPlan(this.project, plan)).FirstOrDefault();
        }

        public ITestPlanCollection Query(string queryText)
        {
            return new TestPlanCollection(TestQuery.Run(this.project, "TestPlan", queryText).Select(plan => (ITestPlan)new TestPlan(this.project, plan)).ToList());
        }
    }

    public class TestQueryHelper<T>
    {
        private readonly XElement project;
        private readonly string kind;
        private readonly Func<XElement, T> create;

        internal TestQueryHelper(XElement project, string kind, Func<XElement, T> create)
        {
            this.project = project;
            this.kind = kind;
            this.create = create;
        }

        public IList<T> Query(string queryText)
        {
            return TestQuery.Run(this.project, this.kind, queryText).Select(this.create).ToList();
        }
    }

    internal static class TestQuery
    {
        /// <summary>
        /// Only SELECT * FROM one kind, with Field = value terms joined by AND, is read. Other
        /// operators and OR, which the TFS test query language accepts, make Run throw
        /// ArgumentException here.
        /// </summary>
        private static readonly Regex Select = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.*?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Term = new Regex(@"\G(\w+)\s*=\s*(?:(-?\d+)|'((?:[^']|'')*)')(?:\s+AND\s+|\s*$)", RegexOptions.IgnoreCase);

        internal static IEnumerable<XElement> Run(XElement project, string kind, string queryText)
        {
            var query = Select.Match(queryText);
            if (!query.Success || query.Groups[1].Value != kind)
            {
                throw new ArgumentException("The query is not a query of " + kind + " records: " + queryText, "queryText");
            }

            var records = project.Elements(kind);
            var where = query.Groups[2].Value;
            for (int position = 0; position < where.Length;)
            {
                var term = Term.Match(where, position);
                if (!term.Success)
                {
                    throw new ArgumentException("The query's WHERE clause is not supported: " + queryText, "queryText");
                }

                var field = term.Groups[1].Value;
                var value = term.Groups[2].Success ? term.Groups[2].Value : term.Groups[3].Value.Replace("''", "'");
                records = records.Where(record => (string)record.Attribute(field) == value);
                position += term.Length;
            }

            return records;
        }
    }

    internal class TestManagementService : ITestManagementService
    {
        private readonly XElement collection;

        internal TestManagementService(XElement collection)
        {
            this.collection = collection;
        }

        public ITestManagementTeamProject GetTeamProject(string projectName)
        {
            var project = this.collection.Elements("Project").FirstOrDefault(p => (string)p.Attribute("Name") == projectName);
            if (project == null)
            {
                throw new ArgumentException("There is no team project " + projectName + ".", "projectName");
            }

            return new TeamProject(project);
        }
    }

    internal class TeamProject : ITestManagementTeamProject
    {
        internal TeamProject(XElement project)
        {
            this.TestPlans = new TestPlanHelper(project);
            this.TestSuites = new TestQueryHelper<ITestSuiteBase>(project, "TestSuite", record => new TestSuite(project, record));
            this.TestRuns = new TestQueryHelper<ITestRun>(project, "TestRun", record => new TestRun(record));
            this.TestResults = new TestQueryHelper<ITestResult>(project, "TestResult", record => new TestResult(record));
        }

        public TestPlanHelper TestPlans { get; private set; }

        public TestQueryHelper<ITestSuiteBase> TestSuites { get; private set; }

        public TestQueryHelper<ITestRun> TestRuns { get; private set; }

        public TestQueryHelper<ITestResult> TestResults { get; private set; }
    }

    internal class TestPlanCollection : ReadOnlyCollection<ITestPlan>, ITestPlanCollection
    {
        internal TestPlanCollection(IList<ITestPlan> plans)
            : base(plans)
        {
        }
    }

    internal class TestPlan : ITestPlan
    {
        private readonly XElement project;

        internal TestPlan(XElement project, XElement record)
        {
            this.project = project;
            this.Id = (int)record.Attribute("Id");
            this.Name = (string)record.Attribute("Name");
            this.Description = (string)record.Attribute("Description");
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public IStaticTestSuite RootSuite
        {
            get { return new TestSuite(this.project, this.project.Elements("TestSuite").First(s => (int)s.Attribute("PlanId") == this.Id && s.Attribute("ParentId") == null)); }
        }

        public IEnumerable<ITestPoint> QueryTestPoints(string queryText)
        {
            return TestQuery.Run(this.project, "TestPoint", queryText)
                .Where(point => (int)point.Attribute("PlanId") == this.Id)
                .Select(point => new TestPoint(this.project, point))
                .ToList();
        }
    }

    /// <summary>
    /// One class serves both suite kinds, so any suite here passes a type test for both
    /// IStaticTestSuite and IRequirementTestSuite (a static suite shows RequirementId 0). In the
    /// library a static suite is not an IRequirementTestSuite; only TestSuiteType tells the kinds
    /// apart here.
    /// </summary>
    internal class TestSuite : IStaticTestSuite, IRequirementTestSuite
    {
        private readonly XElement project;
        private readonly XElement record;

        internal TestSuite(XElement project, XElement record)
        {
            this.project = project;
            this.record = record;
            this.Id = (int)record.Attribute("Id");
            this.Title = (string)record.Attribute("Title");
            this.Description = (string)record.Attribute("Description");
            this.TestSuiteType = (TestSuiteType)Enum.Parse(typeof(TestSuiteType), (string)record.Attribute("Type"));
            this.RequirementId = (int?)record.Attribute("RequirementId") ?? 0;
        }

        public int Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public TestSuiteType TestSuiteType { get; private set; }

        public int RequirementId { get; private set; }

        public IEnumerable<ITestSuiteBase> SubSuites
        {
            get { return this.project.Elements("TestSuite").Where(s => (int?)s.Attribute("ParentId") == this.Id).Select(s => new TestSuite(this.project, s)).ToList(); }
        }

        public ITestSuiteEntryCollection TestCases
        {
            get
            {
                var ids = ((string)this.record.Attribute("TestCaseIds") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return new TestSuiteEntryCollection(ids.Select(id => (ITestSuiteEntry)new TestCase(this.project, this.project.Elements("TestCase").First(c => (string)c.Attribute("Id") == id))).ToList());
            }
        }
    }

    internal class TestSuiteEntryCollection : ReadOnlyCollection<ITestSuiteEntry>, ITestSuiteEntryCollection
    {
        internal TestSuiteEntryCollection(IList<ITestSuiteEntry> entries)
            : base(entries)
        {
        }
    }

    /// <summary>
    /// A test case, and also a shared step, whose record holds its steps the same way.
    /// </summary>
    internal class TestCase : ITestCase, ITestSuiteEntry, ISharedStep
    {
        internal TestCase(XElement project, XElement record)
        {
            this.Id = (int)record.Attribute("Id");
            this.Title = (string)record.Attribute("Title");
            this.Description = (string)record.Attribute("Description");
            this.Actions = record.Elements()
                .Select(action => action.Name == "Step" ? (ITestAction)new TestStep(action) : new SharedStepReference(project, action))
                .ToList();
        }

        public int Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public IEnumerable<ITestAction> Actions { get; private set; }

        ITestCase ITestSuiteEntry.TestCase
        {
            get { return this; }
        }
    }

    internal class TestStep : ITestStep
    {
        internal TestStep(XElement record)
        {
            this.Id = (int)record.Attribute("Id");
            this.Title = (string)record.Attribute("Title");
            this.Description = (string)record.Attribute("Description");
            this.ExpectedResult = (string)record.Attribute("ExpectedResult");
        }

        public int Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public string ExpectedResult { get; private set; }
    }

    internal class SharedStepReference : ISharedStepReference
    {
        private readonly XElement project;
        private readonly string sharedStepId;

        internal SharedStepReference(XElement project, XElement record)
        {
            this.project = project;
            this.sharedStepId = (string)record.Attribute("SharedStepId");
        }

        public ISharedStep FindSharedStep()
        {
            return new TestCase(this.project, this.project.Elements("SharedStep").First(s => (string)s.Attribute("Id") == this.sharedStepId));
        }
    }

    internal class TestPoint : ITestPoint
    {
        private readonly XElement project;

        internal TestPoint(XElement project, XElement record)
        {
            this.project = project;
            this.Id = (int)record.Attribute("Id");
            this.Comment = (string)record.Attribute("Comment");
            this.ConfigurationName = (string)record.Attribute("ConfigurationName");
        }

        public int Id { get; private set; }

        public string Comment { get; private set; }

        public string ConfigurationName { get; private set; }

        /// <summary>
        /// Gets the point's result that completed last, or null.
        /// </summary>
        public ITestResult MostRecentResult
        {
            get
            {
                return this.project.Elements("TestResult")
                    .Where(result => (int)result.Attribute("TestPointId") == this.Id)
                    .OrderByDescending(result => (DateTime)result.Attribute("DateCompleted"))
                    .Select(result => new TestResult(result))
                    .FirstOrDefault();
            }
        }
    }

    internal class TestRun : ITestRun
    {
        internal TestRun(XElement record)
        {
            this.Id = (int)record.Attribute("Id");
        }

        public int Id { get; private set; }
    }

    internal class TestResult : ITestResult
    {
        internal TestResult(XElement record)
        {
            this.Outcome = (TestOutcome)Enum.Parse(typeof(TestOutcome), (string)record.Attribute("Outcome"));
            this.DateStarted = (DateTime)record.Attribute("DateStarted");
            this.DateCompleted = (DateTime)record.Attribute("DateCompleted");
            this.Comment = (string)record.Attribute("Comment");
            this.ErrorMessage = (string)record.Attribute("ErrorMessage");
        }

        public TestOutcome Outcome { get; private set; }

        public DateTime DateStarted { get; private set; }

        public DateTime DateCompleted { get; private set; }

        public string Comment { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
