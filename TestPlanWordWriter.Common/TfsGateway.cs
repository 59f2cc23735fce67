/*
 * Static helpers that resolve services from a TFS project collection: one fetches a single work
 * item by id from the work item store, and the other lists the test plans of a named team project.
 */
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.TestManagement.Client;

namespace TestPlanWordWriter.Common
{
    public class TfsGateway
    {
        public static WorkItem GetWorkItem(TfsTeamProjectCollection tpc, int workItemId)
        {
            var wis = tpc.GetService<WorkItemStore>();
            return wis.GetWorkItem(workItemId);
        }



        public static ITestPlanCollection GetTestPlans(TfsTeamProjectCollection tpc, string teamProjectName)
        {
            ITestManagementService tms = (ITestManagementService)tpc.GetService(typeof(ITestManagementService));
            ITestManagementTeamProject test = tms.GetTeamProject(teamProjectName);

            // The query has no WHERE clause, so every plan in the project is returned.
            return test.TestPlans.Query("SELECT * FROM TestPlan");

        }
    }
}
