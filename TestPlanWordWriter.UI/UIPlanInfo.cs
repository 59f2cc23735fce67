using TestPlanWordWriter.Common;

namespace TestPlanWordWriter.UI
{
    /// <summary>
    /// A test plan control together with the plan built for it.
    /// </summary>
    public class UIPlanInfo
    {
        public UIControlInfo ControlInfo { get; set; }

        public TestPlanInfo PlanInfo { get; set; }
    }
}
