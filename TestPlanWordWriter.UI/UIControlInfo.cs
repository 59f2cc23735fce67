using TestPlanWordWriter.Common.Word;

namespace TestPlanWordWriter.UI
{
    /// <summary>
    /// A test plan control of the document: the plan and result options its tag names.
    /// </summary>
    public class UIControlInfo
    {
        public ContentControlIdentification ControlIdentification { get; set; }
    }
}
