namespace TestPlanWordWriter.UI
{
    /// <summary>
    /// One test plan in the plan list; the list binds to Id and Name by name.
    /// </summary>
    public class TestPlanListInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
