/*
 * Turns a test plan tree into WordprocessingML content, either as a new package written to a
 * stream or appended into an element that already belongs to a document. BuildPackageContent
 * creates the package, copies paragraph and table styles into it from the supplied styles XML, and
 * binds the shared HTML converter to the main part. It then hands off to
 * FillCompositeElementContent, which writes the plan heading and walks the suite tree depth first.
 * Each suite emits its test cases, then its inner suites, both sorted by title. For each test
 * case, the control type chooses between a steps table and a results table. The converter field
 * must be set before any description or table cell is parsed.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.IO;
using DocumentFormat.OpenXml;
using System.Text.RegularExpressions;

namespace TestPlanWordWriter.Common.Word
{
    public class WordPlanContentBuilder
    {
        /// <summary>
        /// Only read when computing the steps table's first grid column width.
        /// </summary>
        private const int FIRST_COLUMN_WIDTH_IN_CM = 2;
        
        /// <summary>
        /// Supplies every style name and table header label used in the output; it is never
        /// replaced after construction.
        /// </summary>
        private TestPlanDocWriterSettings _settings;
        /// <summary>
        /// Its ControlType decides, per test case, whether steps or run results are written.
        /// </summary>
        private ContentControlIdentification _controlIdentification;
        /// <summary>
        /// Shared across all the fill methods to turn HTML fragments into OpenXml elements. Once
        /// set, it is reused by later calls on the same instance.
        /// </summary>
        private NotesFor.HtmlToOpenXml.HtmlConverter converter;
        /// <summary>
        /// Run colours are six-digit hex RGB strings, as the Color element's Val expects. An
        /// outcome that is neither Passed nor Failed gets the warning colour.
        /// </summary>
        private string FAILED_COLOR = "FF0000";
        private string PASSED_COLOR = "00B050";
        private string WARNING_COLOR = "FF9900";
        /// <summary>
        /// Matches anything from a '&lt;' to the next '&gt;', so it strips whole tags but leaves
        /// the text between them.
        /// </summary>
        private Regex formatRemover = new Regex(@"<[^>]*>", RegexOptions.Multiline | RegexOptions.Compiled);

        public WordPlanContentBuilder(TestPlanDocWriterSettings settings, ContentControlIdentification controlIdentification)
        {
            _settings = settings;
            _controlIdentification = controlIdentification;
        }

        /// <summary>
        /// The stream must be writable. The package is closed when the using block disposes it, so
        /// nothing can be added after this returns.
        /// </summary>
        public void BuildPackageContent(TestPlanInfo planInfo, string stylesXml, Stream documentStream)
        {
            using (WordprocessingDocument wordprocessingDocument = WordprocessingDocument.Create(documentStream, WordprocessingDocumentType.Document))
            {             
                wordprocessingDocument.AddMainDocumentPart();
                wordprocessingDocument.MainDocumentPart.Document = new Document(new Body());
                DocumentFormat.OpenXml.Wordprocessing.Body documentBody = wordprocessingDocument.MainDocumentPart.Document.Body;

                // The styles part must exist and be filled before content is appended, because
                // every paragraph and table refers to styles only by id.
                StyleDefinitionsPart docStyleDefinitionsPart = wordprocessingDocument.MainDocumentPart.AddNewPart<StyleDefinitionsPart>("rId1"); 
                FillStyleDefinitionsPart(docStyleDefinitionsPart, stylesXml);

                // The converter is created here, before FillCompositeElementContent runs, so its
                // null check keeps this instance, which is bound to the new main part.
                this.converter = new NotesFor.HtmlToOpenXml.HtmlConverter(wordprocessingDocument.MainDocumentPart);

                FillCompositeElementContent(planInfo, documentBody);

                wordprocessingDocument.Package.Flush();
                wordprocessingDocument.MainDocumentPart.Document.Save();
            }
        }

        private static void FillStyleDefinitionsPart(StyleDefinitionsPart docStyleDefinitionsPart, string stylesXml)
        {
            // Builds a throwaway package from the styles XML in memory, opens it, and copies its
            // styles into the target part, so the styles XML never has to be parsed by hand.
            OpcStreamBuilder opcBuilder = new OpcStreamBuilder(stylesXml);

            using (MemoryStream ms = new MemoryStream())
            {
                opcBuilder.BuildOpenDocumentStream(ms);

                using (WordprocessingDocument tempWordprocessingDocument = WordprocessingDocument.Open(ms, true))
                {
                    //get document's style and siplicate to the call doc's style
                    docStyleDefinitionsPart.Styles = new Styles();
                    docStyleDefinitionsPart.Styles.Load(tempWordprocessingDocument.MainDocumentPart.StyleDefinitionsPart);
                }
            }
        }

        /// <summary>
        /// Can be called on its own for a container already inside a document. If no converter
        /// exists yet, one is built from the container's Document ancestor, and First() throws when
        /// there is none. The root suite's own title is not written; only its children are,
        /// starting at level 0.
        /// </summary>
        public void FillCompositeElementContent(TestPlanInfo planInfo, OpenXmlCompositeElement mainContentContainer)
        {
            this.converter = this.converter ?? new NotesFor.HtmlToOpenXml.HtmlConverter(mainContentContainer.Ancestors<Document>().First().MainDocumentPart);
            AppendTitleAndDescriptionParagraph(mainContentContainer, planInfo.Name, planInfo.Description, _settings.TestPlanStyleName, _settings.TestPlanDescriptionStyleName);
            FillSuiteChildrenContent(planInfo.RootSuite, mainContentContainer, 0);
        }

        private void FillSuiteContent(TestSuiteInfo suite, OpenXmlCompositeElement mainContentContainer, int suiteLevel)
        {          
            string testSuiteStyleName = null;
            string testSuiteDescriptionStyleName = null;
            // Suites reached from the root arrive with level 1, so level - 1 indexes the settings
            // list from zero. A suite deeper than the list has entries gets null style names.
            if (_settings.TestSuiteLevelsSettings != null && suiteLevel <= _settings.TestSuiteLevelsSettings.Count)
            {
                testSuiteStyleName = _settings.TestSuiteLevelsSettings[suiteLevel - 1].TestSuiteStyleName;
                testSuiteDescriptionStyleName = _settings.TestSuiteLevelsSettings[suiteLevel - 1].TestSuiteDescription;
            }
                         
            AppendTitleAndDescriptionParagraph(mainContentContainer, suite.Title, suite.Description, testSuiteStyleName, testSuiteDescriptionStyleName);
            
            FillSuiteChildrenContent(suite, mainContentContainer, suiteLevel);  
        }

        private void FillSuiteChildrenContent(TestSuiteInfo suite, OpenXmlCompositeElement mainContentContainer, int suiteLevel)
        {          
            // Test cases come before inner suites at every level, so a suite's own cases always
            // precede its subsections in the document.
            foreach (var currentTestCase in suite.TestCases.OrderBy(x => x.Title))
            {             
                FillTestCaseContent(currentTestCase, mainContentContainer);                
            }

            foreach (var currentInnerSuite in suite.InnerSuites.OrderBy(testSuite => testSuite.Title))
            {                             
                FillSuiteContent(currentInnerSuite, mainContentContainer, suiteLevel + 1);
            }
        }

        /// <summary>
        /// the titles contain html formating and affect the tree structure on the final document.
        /// This part of the code aims to remove all html tags before it's actually added to the document 
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string RemoveFormatting(string text)
        {
            // Tags are removed before entities are decoded, so escaped markup survives as text.
            // For example "&lt;b&gt;x<i>y</i>&nbsp;" becomes "<b>xy " with a trailing space.
            // Entities other than these four, such as &amp;, stay as they are.
            string cleanString = formatRemover.Replace(text, String.Empty);
            cleanString = cleanString.Replace("&nbsp;", " ").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<");
            return cleanString;
        }

        private void AppendTitleAndDescriptionParagraph(OpenXmlCompositeElement mainContentContainer, string title, string description, string titleStyleName, string descriptionStyleName)
        {
            // The title paragraph is always added, even for an empty title. It is plain text with
            // tags stripped, while the description keeps its HTML formatting through the
            // converter.
            Paragraph titleParagraph = new Paragraph();
            {
                ParagraphProperties paragraphProperties = new ParagraphProperties();
                ParagraphStyleId paragraphStyleId = BuildStyleFromStyleName(titleStyleName);
                paragraphProperties.AppendChild(paragraphStyleId);
                titleParagraph.AppendChild(paragraphProperties);
                titleParagraph.AppendChild(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(title))));
                mainContentContainer.AppendChild(titleParagraph);
            }

            // A null or empty description adds no paragraph at all, rather than an empty styled
            // one.
            if (!string.IsNullOrEmpty(description))
            {
                Paragraph descriptionParagraph = new Paragraph();
                ParagraphProperties paragraphProperties = new ParagraphProperties();
                ParagraphStyleId paragraphStyleId = BuildStyleFromStyleName(descriptionStyleName);
                paragraphProperties.AppendChild(paragraphStyleId);
                descriptionParagraph.AppendChild(paragraphProperties);
                descriptionParagraph.AppendChild(new Run(converter.Parse(description)));
                mainContentContainer.AppendChild(descriptionParagraph);
            }
        }

        private void FillTestCaseContent(TestCaseInfo testCase, OpenXmlCompositeElement mainContentContainer)
        {
            AppendTitleAndDescriptionParagraph(mainContentContainer, testCase.Title, testCase.Description, _settings.TestCaseStyleName, _settings.TestCaseDescriptionStyleName);

            // Steps are shown only for the plan control type. Every other type shows results, and
            // each table is skipped when it would have no data rows.
            if (_controlIdentification.ControlType == TestControlType.TestPlanControl)
            {
                if (testCase.TestSteps.Count > 0)
                {
                    FillTestCaseContent_Steps(testCase, mainContentContainer);
                }
            }
            else
            {
                // Results are written if at least one test point has a result. Points with none
                // simply add no rows.
                bool testCaseHasResults = testCase.TestPoints.Any(testPoint => testPoint.ResultsInfo.Count > 0);

                if (testCaseHasResults)
                {
                    FillTestCaseContent_Results(testCase, mainContentContainer);
                }
            }
        }

        private void FillTestCaseContent_Results(TestCaseInfo testCase, OpenXmlCompositeElement mainContentContainer)
        {
            Table resultsTable = new Table();
            TableProperties resultsTableProperties = new TableProperties();
            TableStyle tableStyle = BuildTableStyleFromStyleName(_settings.TestResultsTableStyleName);
            // Pct widths are in fiftieths of a percent, so 5000 makes the table span 100% of the
            // available width.
            TableWidth tableWidth = new TableWidth() { Width = "5000", Type = TableWidthUnitValues.Pct };
            TableGrid tableGrid = new TableGrid();
            resultsTableProperties.Append(tableStyle);
            resultsTableProperties.Append(tableWidth);

            resultsTable.AppendChild(resultsTableProperties);
            resultsTable.AppendChild(tableGrid);

            TableCell headerCell1 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(_settings.TableLabel_Results_ResultOutcome)))));
            TableCell headerCell2 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(_settings.TableLabel_Results_ConfigurationName)))));
            TableCell headerCell3 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(_settings.TableLabel_Results_DateStarted)))));
            TableCell headerCell4 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(_settings.TableLabel_Results_DateCompleted)))));
            TableCell headerCell5 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(_settings.TableLabel_Results_Comment)))));
            TableRow headerRow = new TableRow(headerCell1, headerCell2, headerCell3, headerCell4, headerCell5);
            resultsTable.AppendChild(headerRow);

            foreach (var testPoint in testCase.TestPoints)
            {
                // Rows are grouped by test point in the order given. Within a point, the newest
                // run by start date comes first, so a point with runs started on the 3rd and the
                // 1st lists the 3rd first.
                foreach (var testResult in testPoint.ResultsInfo.OrderByDescending(x => x.DateStarted))
                {
                    Color color = new Color ();

                    // The colour depends only on the outcome: Passed is green, Failed is red, and
                    // every other outcome value gets the warning colour.
                    if (testResult.ResultOutcome == Microsoft.TeamFoundation.TestManagement.Client.TestOutcome.Passed)
                    {
                        color.Val = PASSED_COLOR;                        
                    }                   
                    else if (testResult.ResultOutcome == Microsoft.TeamFoundation.TestManagement.Client.TestOutcome.Failed)
                    {
                        color.Val = FAILED_COLOR;                        
                    }
                    else
                    {
                        color.Val = WARNING_COLOR;
                    }

                    TableCell cell1 = new TableCell(new Paragraph(new Run(new RunProperties(color), new Run(converter.Parse(testResult.ResultOutcome.ToString())))));   //Work around since NFHTMLTOOPENXML cant handle coloring
                    TableCell cell2 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(testPoint.ConfigurationName)))));
                    TableCell cell3 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(testResult.DateStarted.ToString())))));
                    TableCell cell4 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(testResult.DateCompleted.ToString())))));
                    // Comments go through the HTML converter, not RemoveFormatting, so their
                    // formatting is kept.
                    TableCell cell5 = new TableCell(new Paragraph(new Run(converter.Parse(testResult.Comment))));
                    TableRow row = new TableRow(cell1, cell2, cell3, cell4, cell5);
                    resultsTable.AppendChild(row);
                }
            }
            mainContentContainer.AppendChild(resultsTable);
        }

        private void FillTestCaseContent_Steps(TestCaseInfo testCase, OpenXmlCompositeElement mainContentContainer)
        {
            Table stepsTable = new Table();
            TableProperties stepsTableProperties = new TableProperties();
            TableStyle tableStyle = BuildTableStyleFromStyleName(_settings.TestStepsTableStyleName);
            TableWidth tableWidth = new TableWidth() { Width = "5000", Type = TableWidthUnitValues.Pct };
            float iColWidth1InWordPoints = FIRST_COLUMN_WIDTH_IN_CM * 28.3157f;
            TableGrid tableGrid = new TableGrid();
            GridColumn gridColumn1 = new GridColumn() { Width = Convert.ToInt32(iColWidth1InWordPoints).ToString() };
            GridColumn gridColumn2 = new GridColumn();
            GridColumn gridColumn3 = new GridColumn();

            stepsTableProperties.Append(tableStyle);
            stepsTableProperties.Append(tableWidth);

            stepsTable.AppendChild(stepsTableProperties);
            stepsTable.AppendChild(tableGrid);

            // Unlike the other header labels, the step label is written as is, and the
            // expected-result label is parsed as HTML.
            TableCell headerCell1 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(_settings.TableLabel_Step))));
            TableCell headerCell2 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(_settings.TableLabel_Action)))));
            TableCell headerCell3 = new TableCell(new Paragraph(new Run(converter.Parse(_settings.TableLabel_ExpectedResult))));
            TableRow headerRow = new TableRow(headerCell1, headerCell2, headerCell3);
            stepsTable.AppendChild(headerRow);

            // Step numbers start at 1 and follow the order of TestSteps, with no sorting. Three
            // steps are numbered 1, 2 and 3 whatever their titles.
            int currentRowNumber = 1;

            foreach (var currentTestStep in testCase.TestSteps)
            {
                TableCell cell1 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(currentRowNumber.ToString()))));
                TableCell cell2 = new TableCell(new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text(RemoveFormatting(currentTestStep.Title)))));
                // The step title loses its tags, but the expected result keeps its HTML formatting
                // through the converter.
                TableCell cell3 = new TableCell(new Paragraph(new Run(converter.Parse(currentTestStep.ExpectedResult))));
                currentRowNumber++;
                TableRow row = new TableRow(cell1, cell2, cell3);
                stepsTable.AppendChild(row);
            }

            mainContentContainer.AppendChild(stepsTable);
        }

        /// <summary>
        /// A new element is built on every call because an OpenXml element can have only one
        /// parent. Reusing one instance for two tables would fail when it is appended the second
        /// time.
        /// </summary>
        private TableStyle BuildTableStyleFromStyleName(string styleName)
        {
            TableStyle ts = new TableStyle();
            ts.Val = StyleNameFormatter.ConvertVSTONameToOpenName(styleName);
            return ts;
        }

        /// <summary>
        /// The name from settings goes through StyleNameFormatter, so callers pass the configured
        /// name rather than a style id.
        /// </summary>
        private ParagraphStyleId BuildStyleFromStyleName(string styleName)
        {
            ParagraphStyleId st = new ParagraphStyleId();
            st.Val = StyleNameFormatter.ConvertVSTONameToOpenName(styleName);
            return st;
        }
    }
}
