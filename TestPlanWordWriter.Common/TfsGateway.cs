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
            var wi = wis.GetWorkItem(workItemId);

            return wi;
        }



        public static ITestPlanCollection GetTestPlans(TfsTeamProjectCollection tpc, string teamProjectName)
        {
            ITestManagementService tms = (ITestManagementService)tpc.GetService(typeof(ITestManagementService));
            ITestManagementTeamProject test = tms.GetTeamProject(teamProjectName);

            var plans = test.TestPlans.Query("SELECT * FROM TestPlan");
            return plans;

        }
    }
}
