/*
 * Stand-in for the Team Foundation Server client (Microsoft.TeamFoundation.Client); the server
 * can't run here and its client is not served. A collection is an XML file, named by a file URI,
 * that holds the server's records:
 *
 *   <Collection>
 *     <Project Name="...">
 *       <TestPlan Id Name Description />
 *       <TestSuite Id PlanId [ParentId] Title Description Type="StaticTestSuite|RequirementTestSuite" [RequirementId] TestCaseIds="1 2" />
 *       <TestCase Id Title Description> <Step Id Title Description ExpectedResult /> <SharedStepReference SharedStepId /> </TestCase>
 *       <SharedStep Id> steps </SharedStep>
 *       <TestPoint Id PlanId SuiteId TestCaseId ConfigurationName Comment />
 *       <TestRun Id BuildNumber />
 *       <TestResult Id TestRunId TestPointId Outcome DateStarted DateCompleted Comment ErrorMessage />
 *       <WorkItem Id Title Description />
 *     </Project>
 *   </Collection>
 *
 * A plan's root suite is its suite without a ParentId.
 */
using System;
using System.Xml.Linq;
using Microsoft.TeamFoundation.TestManagement.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.Client
{
    public class TfsTeamProjectCollection
    {
        private readonly XElement collection;

        public TfsTeamProjectCollection(Uri uri)
        {
            this.collection = XDocument.Load(uri.LocalPath).Root;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ITestManagementService))
            {
                return new TestManagementService(this.collection);
            }

            return serviceType == typeof(WorkItemStore) ? new WorkItemStore(this.collection) : null;
        }

        public T GetService<T>()
        {
            return (T)this.GetService(typeof(T));
        }
    }
}

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    using System.Linq;

    public class WorkItemStore
    {
        private readonly XElement collection;

        internal WorkItemStore(XElement collection)
        {
            this.collection = collection;
        }

        public WorkItem GetWorkItem(int id)
        {
            var record = this.collection.Descendants("WorkItem").FirstOrDefault(w => (int)w.Attribute("Id") == id);
            if (record == null)
            {
                throw new ArgumentException("There is no work item " + id + ".", "id");
            }

            return new WorkItem(record);
        }
    }

    public class WorkItem
    {
        internal WorkItem(XElement record)
        {
            this.Id = (int)record.Attribute("Id");
            this.Title = (string)record.Attribute("Title");
            this.Description = (string)record.Attribute("Description");
        }

        public int Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }
    }
}
