/*
 * Checks the Word output. WordPlanContentBuilder writes a plan into a package built from the flat
 * styles file, and OpcStreamBuilder keeps the binary parts of that file. DocumentContentRefresh
 * rebuilds tagged content controls in an existing document, while ContentControlIdentification and
 * TestPlanDocWriterSettings read and write tags and settings. Documents are built in memory from
 * plan 1 of the collection that TestPlanBuilderTests opens. They are then reopened read-only and
 * reduced by Content to short strings for comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using TestPlanWordWriter.Common;
using TestPlanWordWriter.Common.Word;
using Xunit;

namespace Tests
{
    public class WordDocumentTests
    {
        internal static TestPlanDocWriterSettings Settings()
        {
            // Reads DefaultSettings.xml beside the test assembly; a test that changes settings
            // gets its own object from a fresh read.
            return TestPlanDocWriterSettings.CreateFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultSettings.xml"));
        }

        private static WordprocessingDocument Write(TestResultsOptions options, string tag, TestPlanDocWriterSettings settings = null)
        {
            var stream = new MemoryStream();
            var styles = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultStyles.xml"));
            // The plan is built with the given results option and written for the given tag.
            // Callers pass matching pairs, such as AllResults with TPDW#1#AllResults.
            new WordPlanContentBuilder(settings ?? Settings(), new ContentControlIdentification(tag)).BuildPackageContent(TestPlanBuilderTests.Build(options), styles, stream);
            return WordprocessingDocument.Open(stream, false);
        }

        /// <summary>
        /// Each paragraph as "style: text", and each table as its rows' cells joined by "|".
        /// </summary>
        private static List<string> Content(OpenXmlElement container)
        {
            // Any element other than a table is cast to a paragraph and must carry a style id, or
            // the cast or the property chain throws. A style id with no value gives an entry that
            // starts with ": ".
            return container.Elements()
                .Select(e => e is Table
                    ? string.Join(" / ", e.Elements<TableRow>().Select(row => string.Join("|", row.Elements<TableCell>().Select(cell => cell.InnerText))))
                    : ((Paragraph)e).ParagraphProperties.ParagraphStyleId.Val + ": " + e.InnerText)
                .ToList();
        }

        [Fact]
        public void BuildPackageContentWritesPlanSuitesCasesAndSteps()
        {
            using (var document = Write(TestResultsOptions.None, ContentControlIdentification.BuildTag(1)))
            {
                // The expected lines show several rules at work. Markup in names is removed and
                // entities are decoded ("Release 1", "First & only", "Submit"). Lockout comes
                // after the Logon suite's own cases, and Log off is listed before Log on. A step
                // with no expected result leaves an empty cell.
                Assert.Equal(
                    new[]
                    {
                        "Title: Release 1", "Normal: First & only",
                        "Heading1: Logon", "Normal: Logon suite",
                        "Heading4: Log off", "Step|Action|Expected result / 1|Click log off|The logon page shows",
                        "Heading4: Log on", "Normal: Valid user",
                        "Step|Action|Expected result / 1|Open the page|The form shows / 2|Type the user name| / 3|Type the password|Masked / 4|Submit|Welcome & menu",
                        "Heading2: Lockout", "Heading4: Reset password",
                        "Heading1: Password reset", "Normal: Users reset their password", "Heading4: Reset password",
                    },
                    Content(document.MainDocumentPart.Document.Body));
                Assert.Equal("TableGrid", document.MainDocumentPart.Document.Body.Descendants<TableStyle>().First().Val);
                var styleIds = document.MainDocumentPart.StyleDefinitionsPart.Styles.Elements<Style>().Select(style => style.StyleId.Value);
                // Here Subset checks that every listed style id is defined in the styles part,
                // which may define more.
                Assert.Subset(new HashSet<string>(styleIds), new HashSet<string> { "Title", "Normal", "Heading1", "Heading2", "Heading4", "TableGrid" });
            }
        }

        [Fact]
        public void SettingsWithoutSuiteLevelsLeaveSuiteTitlesUnstyled()
        {
            var settings = Settings();
            // With no suite level settings, the Lockout paragraph is still written, but with no
            // style value before its text.
            settings.TestSuiteLevelsSettings = null;

            using (var document = Write(TestResultsOptions.None, ContentControlIdentification.BuildTag(1), settings))
            {
                Assert.Contains(": Lockout", Content(document.MainDocumentPart.Document.Body));
            }
        }

        [Fact]
        public void FlatDocumentKeepsItsBinaryParts()
        {
            // Adds to the flat package text an image relationship with id rId2 and a part holding
            // base64 data, so the test can read that part back by its id.
            var styles = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultStyles.xml"))
                .Replace("Target=\"styles.xml\"/>", "Target=\"styles.xml\"/><Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image\" Target=\"media/image1.png\"/>")
                .Replace("</pkg:package>", "<pkg:part pkg:name=\"/word/media/image1.png\" pkg:contentType=\"image/png\"><pkg:binaryData>iVBORw0KGgo=</pkg:binaryData></pkg:part></pkg:package>");
            var stream = new MemoryStream();

            new OpcStreamBuilder(styles).BuildOpenDocumentStream(stream);

            using (var document = WordprocessingDocument.Open(stream, false))
            using (var image = document.MainDocumentPart.GetPartById("rId2").GetStream())
            {
                var read = new MemoryStream();
                image.CopyTo(read);
                // The part's bytes must equal the decoded base64 text, so binary data passes
                // through the builder unchanged.
                Assert.Equal(Convert.FromBase64String("iVBORw0KGgo="), read.ToArray());
            }
        }

        [Fact]
        public void ResultsControlWritesColouredResultsTables()
        {
            using (var document = Write(TestResultsOptions.AllResults, "TPDW#1#AllResults"))
            {
                // The second table in the body is the results table of Log on, and the last check
                // shows the body holds only two tables.
                var logOn = document.MainDocumentPart.Document.Body.Elements<Table>().ElementAt(1);
                var rows = logOn.Elements<TableRow>().Select(row => row.Elements<TableCell>().Select(cell => cell.InnerText).ToArray()).ToArray();

                Assert.Equal(new[] { "Outcome", "Configuration", "Started", "Completed", "Comment" }, rows[0]);
                // Times are compared through DateTime.ToString, so the expected text follows the
                // current culture.
                Assert.Equal(new[] { "Failed", "Windows", new DateTime(2026, 1, 2, 10, 0, 0).ToString(), new DateTime(2026, 1, 2, 10, 5, 0).ToString(), "Broken" }, rows[1]);
                Assert.Equal(new[] { "Passed", "Windows" }, rows[2].Take(2));
                Assert.Equal(new[] { "Blocked", "Linux" }, rows[3].Take(2));
                // Each result row holds exactly one colour, and the colour follows the outcome:
                // Failed, Passed and Blocked each get their own value, as listed.
                Assert.Equal(new[] { "FF0000", "00B050", "FF9900" }, logOn.Elements<TableRow>().Skip(1).Select(row => row.Descendants<Color>().Single().Val.Value));
                Assert.Equal(2, document.MainDocumentPart.Document.Body.Elements<Table>().Count());
            }
        }

        [Fact]
        public void RefreshReplacesOnlyTestPlanControls()
        {
            var stream = new MemoryStream();
            using (var document = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                // The body holds an untagged paragraph, a plan control, an unrelated control, and
                // a control with the long TestPlanDocWriter prefix and a results option. It ends
                // with an untagged control that nests a plan control after a paragraph.
                document.AddMainDocumentPart().Document = new Document(new Body(
                    new Paragraph(new Run(new Text("Intro"))),
                    Control("TPDW#2", "old plan"),
                    Control("Other", "kept"),
                    Control("TestPlanDocWriter#1#MostRecent", "old results"),
                    new SdtBlock(new SdtProperties(new SdtId { Val = 9 }), new SdtContentBlock(new Paragraph(new Run(new Text("Notes"))), Control("TPDW#2", "old plan")))));
            }

            // The creating using block above is disposed first, which saves the package into the
            // stream; the refresh then edits that stream in place.
            new DocumentContentRefresh().RefreshTestPlans(stream, TestPlanBuilderTests.OpenCollection(), "Demo", Settings(), CancellationToken.None);

            using (var document = WordprocessingDocument.Open(stream, false))
            {
                var body = document.MainDocumentPart.Document.Body;
                var controls = body.Elements<SdtBlock>().Select(control => control.SdtContentBlock).ToList();
                Assert.Equal("Intro", body.Elements<Paragraph>().Single().InnerText);
                // TPDW#2 now holds plan 2, and the unrelated control keeps its text. The
                // long-prefix tag gets plan 1 with a results table. The nested plan control is
                // rebuilt, while the paragraph beside it stays.
                Assert.Equal(new[] { "Title: Release 2", "Heading4: Log off", "Step|Action|Expected result / 1|Click log off|The logon page shows" }, Content(controls[0]));
                Assert.Equal("kept", controls[1].InnerText);
                Assert.Equal("Title: Release 1", Content(controls[2])[0]);
                Assert.StartsWith("Outcome|", Content(controls[2]).First(line => !line.Contains(": ")));
                Assert.Equal("Notes", controls[3].Elements<Paragraph>().Single().InnerText);
                Assert.Equal("Title: Release 2", Content(controls[3].Elements<SdtBlock>().Single().SdtContentBlock)[0]);
            }
        }

        private static SdtBlock Control(string tag, string text)
        {
            return new SdtBlock(new SdtProperties(new Tag { Val = tag }), new SdtContentBlock(new Paragraph(new Run(new Text(text)))));
        }

        [Fact]
        public void TagsRoundTripPlanIdsAndResultOptions()
        {
            var plan = new ContentControlIdentification(ContentControlIdentification.BuildTag(42));
            Assert.True(plan.IsTestPlanControl);
            Assert.Equal(42, plan.PlanIdFromControlTag);
            Assert.Equal(TestResultsOptions.None, plan.ResultsSettings.Options);
            Assert.Equal(TestControlType.TestPlanControl, plan.ControlType);

            var tag = ContentControlIdentification.BuildTag(7, new TestResultsSettings { Options = TestResultsOptions.Build, SpecificBuildNumber = "B1" });
            var build = new ContentControlIdentification(tag);
            // The tag layout is the prefix, plan id, results option and build number, joined by
            // "#".
            Assert.Equal("TPDW#7#Build#B1", tag);
            Assert.Equal(7, build.PlanIdFromControlTag);
            Assert.Equal(TestResultsOptions.Build, build.ResultsSettings.Options);
            Assert.Equal("B1", build.ResultsSettings.SpecificBuildNumber);
            Assert.Equal(TestControlType.TestResultsControl, build.ControlType);

            var none = new ContentControlIdentification(ContentControlIdentification.BuildTag(7, new TestResultsSettings()));
            // Default results settings give a plan control, not a results control. A foreign tag
            // or a null tag is simply not a plan control and raises no exception.
            Assert.Equal(TestControlType.TestPlanControl, none.ControlType);
            Assert.False(new ContentControlIdentification("Other").IsTestPlanControl);
            Assert.False(new ContentControlIdentification(null).IsTestPlanControl);
        }

        /// <summary>
        /// Each bad tag lacks a part its option needs: it has no plan id, an unknown option, a
        /// Build option with no build number, or an empty build number.
        /// </summary>
        [Theory]
        [InlineData("TPDW")]
        [InlineData("TPDW#1#Bogus")]
        [InlineData("TPDW#1#Build")]
        [InlineData("TPDW#1#Build#")]
        public void BadTagsThrow(string tag)
        {
            Assert.Throws<ApplicationException>(() => new ContentControlIdentification(tag));
        }

        [Fact]
        public void TagWithoutANumericPlanIdThrows()
        {
            // The plan id is parsed as a number, so a non-numeric id gives FormatException rather
            // than the ApplicationException above.
            Assert.Throws<FormatException>(() => new ContentControlIdentification("TPDW#abc"));
        }

        [Fact]
        public void SettingsRoundTripThroughAFile()
        {
            var path = Path.GetTempFileName();
            var settings = Settings();
            // Adds a fourth suite level and changes a label, so the round trip covers both a list
            // entry and a plain value.
            settings.TestSuiteLevelsSettings.Add(new TestSuiteSettings { TestSuiteStyleName = "Heading 5", TestSuiteDescription = "Quote" });
            settings.TableLabel_Step = "No.";

            settings.ExportToFile(path);
            var read = TestPlanDocWriterSettings.CreateFromFile(path);

            Assert.Equal("No.", read.TableLabel_Step);
            Assert.Equal("Heading 4", read.TestCaseStyleName);
            Assert.Equal(new[] { "Heading 1", "Heading 2", "Heading 3", "Heading 5" }, read.TestSuiteLevelsSettings.Select(level => level.TestSuiteStyleName));
            Assert.Equal("Quote", read.TestSuiteLevelsSettings[3].TestSuiteDescription);
            File.Delete(path);
        }

        [Fact]
        public void SettingsFileWithADoctypeIsRefused()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<!DOCTYPE TestPlanDocWriterSettings [<!ENTITY x \"y\">]><TestPlanDocWriterSettings><TableLabel_Step>&x;</TableLabel_Step></TestPlanDocWriterSettings>");

            // The file declares an internal entity. Reading fails with an
            // InvalidOperationException that wraps an XmlException, so the entity is never
            // expanded into the label.
            var refused = Assert.Throws<InvalidOperationException>(() => TestPlanDocWriterSettings.CreateFromFile(path));
            Assert.IsType<XmlException>(refused.InnerException);
            File.Delete(path);
        }
    }
}
