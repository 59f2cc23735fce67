/*
 * Holds one test point's id, comment, configuration name and its results list, which callers fill
 * through the getter because the list itself cannot be replaced.
 */
using System.Collections.Generic;

namespace TestPlanWordWriter.Common
{
    public class TestPointInfo
    {
        private List<TestResultInfo> _resultsInfo = new List<TestResultInfo>();

        public int Id { get; set; }

        public string Comment { get; set; }

        public string ConfigurationName { get; set; }

        public List<TestResultInfo> ResultsInfo 
        { 
            get 
            { 
                return _resultsInfo; 
            } 
        }
    }
}
