/*
 * Pairs a paragraph style name with a description for one suite level. TestPlanDocWriterSettings
 * keeps a list of these, which XmlSerializer writes and reads through the public settable
 * properties.
 */
using System;

namespace TestPlanWordWriter.Common.Word
{
    /// <summary>
    /// TestSuiteSettings
    ///
    /// Class that allows the mapping of TFS TestSuiteTypes to Word Paragraph Styles
    /// 
    /// i.e.   Static Suites styled with Paragraph Named: Heading 1 
    ///        Query-based Suites styled with Paragraph Named: Heading 2 
    ///        Requirement-based Suites styled with Paragraph Named: Heading 3
    /// </summary>
    public class TestSuiteSettings
    {
        public String TestSuiteStyleName { get; set; }
        public String TestSuiteDescription { get; set; }
    }
}
