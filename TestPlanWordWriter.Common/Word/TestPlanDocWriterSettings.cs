/*
 * Holds the paragraph and table style names and the table header labels used when writing a plan,
 * and saves or loads them as XML through XmlSerializer. ExportToFile writes every public
 * read/write property of the current instance. CreateFromFile builds a new instance from such a
 * file, reading it with DTD processing prohibited and with no resolver, so no external resources
 * are fetched.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

using System.Xml.Serialization;

namespace TestPlanWordWriter.Common.Word
{
    /// <summary>
    /// TestPlanDocWriterSettings
    ///
    /// Class that allows the iteraction of the TestPlanDocWriter with Word Paragraph Styles.
    /// 
    /// You can use this source code as reference to extend the TestPlanDocWriter to work with 
    /// different paragraph styles on the Test Plan Sections.
    /// </summary>
    [Serializable]
    public class TestPlanDocWriterSettings
    {
        public String TestPlanStyleName { get; set; }
        public String TestPlanDescriptionStyleName { get; set; }

        public String TestCaseStyleName { get; set; }
        public String TestCaseDescriptionStyleName { get; set; }

        public String TestStepsTableStyleName { get; set; }
        public String TestResultsTableStyleName { get; set; }

        /// <summary>
        /// No constructor initialises this list, so it is null on a new instance and after loading
        /// a file that has no element for it. Callers must check for null before using it.
        /// </summary>
        public List<TestSuiteSettings> TestSuiteLevelsSettings { get; set; }

        public String TableLabel_Step { get; set; }
        public String TableLabel_Action { get; set; }
        public String TableLabel_ExpectedResult { get; set; }

        public String TableLabel_Results_ResultOutcome { get; set; }
        public String TableLabel_Results_ConfigurationName { get; set; }
        public String TableLabel_Results_DateStarted { get; set; }
        public String TableLabel_Results_DateCompleted { get; set; }
        public String TableLabel_Results_Comment { get; set; }


#region XML ISerialize Methods

        /// <summary>
        /// Serializes the object to file.
        /// </summary>
        /// <param name="filePath">Path and name of the file.</param>
        public void ExportToFile(String filePath)
        {
            // FileMode.Create creates the file or truncates an existing one, so earlier contents
            // are fully replaced.
            using (Stream fStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TestPlanDocWriterSettings));
                serializer.Serialize(fStream, this);
            }
        }

        /// <summary>
        /// Create a object from a file stream.
        /// </summary>
        /// <param name="filePath">Path and name of the file.</param>
        /// <returns></returns>
        public static TestPlanDocWriterSettings CreateFromFile(string filePath)
        {
            using (Stream fStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TestPlanDocWriterSettings));
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // A file that contains a DOCTYPE declaration makes the reader throw XmlException
                // instead of processing it.
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(fStream, readerSettings))
                {
                    // Deserialize throws InvalidOperationException when the XML does not match
                    // this type's layout, for example when the root element has a different name.
                    return serializer.Deserialize(reader) as TestPlanDocWriterSettings;
                }
            }
        }

#endregion
    }
}
