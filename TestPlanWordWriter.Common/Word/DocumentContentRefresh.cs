/*
 * Regenerates test plan content inside an existing Word document in place. The stream is opened
 * for editing and every content control in the main part is inspected. Controls whose tag
 * identifies a test plan have their body cleared and rebuilt from freshly fetched plan data. The
 * tag text decides which plan is loaded and which result settings and content options the builder
 * uses. Changes are saved back to the stream before the document is disposed.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.TeamFoundation.Client;
using System.IO;
using System.Linq;
using System.Threading;

namespace TestPlanWordWriter.Common.Word
{
    public class DocumentContentRefresh
    {
        public void RefreshTestPlans(Stream wordOutputStream, TfsTeamProjectCollection tpc, string teamProjectName, TestPlanDocWriterSettings settings, CancellationToken cancelToken)
        {
            //https://msdn.microsoft.com/en-us/library/bb521317.aspx
            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(wordOutputStream, true))
            {
                //
                // Replace the content in the document.
                //
                MainDocumentPart mainPart = wordDoc.MainDocumentPart;

                //Find all content controls with a planID
                foreach (SdtElement contentControl in mainPart.Document.Descendants<SdtElement>().ToList())
                {
                    // Controls without properties or without a tag are skipped; the
                    // null-conditional covers the case of missing properties.
                    var controlTag = contentControl.SdtProperties?.GetFirstChild<Tag>();
                    if (controlTag != null)
                    {
                        var controlTagContent = controlTag.Val.Value;
                        ContentControlIdentification contentControlTag = new ContentControlIdentification(controlTagContent);

                        //Remove old content from the control suite
                        if(contentControlTag.IsTestPlanControl)
                        { 
                            var planIdInControlTag = contentControlTag.PlanIdFromControlTag;

                            var testResultsSettings = contentControlTag.ResultsSettings;

                            //Generate new plan content
                            TestPlanInfoSimpleBuilder testPlanBuilder = new TestPlanInfoSimpleBuilder(tpc, teamProjectName);
                            var currentPlanData = testPlanBuilder.BuildPlanInfo(planIdInControlTag, cancelToken, testResultsSettings);

                            // Plan-tagged controls must be block-level, since this cast throws
                            // InvalidCastException for any other kind of content control.
                            var contentControlBlock = (SdtBlock)contentControl;
                            var controlContentBlock = contentControlBlock.Descendants<SdtContentBlock>().FirstOrDefault();
                            // Clearing first means the builder writes into an empty content block
                            // instead of adding to the previous plan output.
                            controlContentBlock.RemoveAllChildren();

                            //Build the new plan content
                            WordPlanContentBuilder contentBuilder = new WordPlanContentBuilder(settings, contentControlTag);
                            contentBuilder.FillCompositeElementContent(currentPlanData, controlContentBlock);
                        }
                    }
                }

                //Save content changes
                mainPart.Document.Save();
            }
        }
    }
}
