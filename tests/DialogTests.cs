/*
 * Drives the plan-choosing dialog and the build-progress dialog against the team project
 * collection that TestPlanBuilderTests opens. ShowDialog blocks until the form closes, so each
 * test acts from the form's Shown event or from a timer. It clicks buttons with PerformClick, then
 * checks the dialog result and what the form exposes afterwards.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using TestPlanWordWriter.Common;
using TestPlanWordWriter.Common.Word;
using TestPlanWordWriter.UI;
using Xunit;

namespace Tests
{
    public class DialogTests
    {
        private static T Find<T>(Form form, string name) where T : Control
        {
            // Find also searches nested controls. Single throws when the name matches no control
            // or more than one, and the cast throws if the control has another type.
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void CreateControlFormListsThePlansAndReturnsTheChosenOne()
        {
            using (var form = new CreateControlForm { TeamProjectCollection = TestPlanBuilderTests.OpenCollection(), TeamProjectName = "Demo" })
            {
                var list = Find<ListBox>(form, "lstTestPlan");
                var ok = Find<Button>(form, "btnOK");
                var shown = new List<string>();
                form.Shown += (sender, args) =>
                {
                    // GetItemText gives each item's displayed text; the expected names keep their
                    // markup, so plan names are listed as stored.
                    shown.AddRange(list.Items.Cast<object>().Select(list.GetItemText));
                    shown.Add("OK enabled: " + ok.Enabled);
                    // Index 1 is the second plan, whose id the test later reads as 2 from
                    // TestPlan.
                    list.SelectedIndex = 1;
                    shown.Add("OK enabled: " + ok.Enabled);
                    ok.PerformClick();
                };

                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.Equal(new[] { "Release <b>1</b>", "Release 2", "OK enabled: False", "OK enabled: True" }, shown);
                Assert.Equal(2, form.TestPlan);
                Assert.Equal("Release 2", form.TestPlanName);
            }
        }

        [Fact]
        public void CreateControlFormCancelReturnsCancel()
        {
            using (var form = new CreateControlForm { TeamProjectCollection = TestPlanBuilderTests.OpenCollection(), TeamProjectName = "Demo" })
            {
                form.Shown += (sender, args) => Find<Button>(form, "btnCancel").PerformClick();

                Assert.Equal(DialogResult.Cancel, form.ShowDialog());
                Assert.Null(form.TestPlan);
            }
        }

        [Fact]
        public void ProgressFormBuildsEachPlanWithItsControlsOptions()
        {
            // The tags ask for plan 2 without results and for plan 1 with the latest result of
            // each point; the later checks show the plans are built in list order, not id order.
            var plans = new[] { "TPDW#2", "TPDW#1#MostRecent" }.Select(tag => new UIControlInfo { ControlIdentification = new ContentControlIdentification(tag) }).ToList();
            using (var form = new TestInfoProgressForm { TeamProjectCollection = TestPlanBuilderTests.OpenCollection(), TeamProjectName = "Demo", Plans = plans })
            {
                Assert.Equal(DialogResult.OK, form.ShowDialog());

                Assert.Equal(plans, form.TestPlansInfo.Select(info => info.ControlInfo));
                Assert.Equal(new[] { "Release 2", "Release <b>1</b>" }, form.TestPlansInfo.Select(info => info.PlanInfo.Name));
                Assert.Empty(form.TestPlansInfo[0].PlanInfo.RootSuite.TestCases.Single().TestPoints.Single().ResultsInfo);
                Assert.Single(form.TestPlansInfo[1].PlanInfo.RootSuite.InnerSuites[0].TestCases[0].TestPoints[0].ResultsInfo);
                // The labels keep the texts of their last update: the last plan, suite and case
                // processed, and the counts as they were when the dialog closed.
                Assert.Equal(
                    new[] { "Processing test plan Release <b>1</b>", "Processing test suite Query", "Processing test case Reset password", "Processed 1 of 2 test plans", "Processed 4 of 4 test suites" },
                    new[] { "lblTestPlanInfo", "lblTestSuiteInfo", "lblTestCaseInfo", "lblTestPlansProgress", "lblTestSuitesProgress" }.Select(name => Find<Label>(form, name).Text));
            }
        }

        [Fact]
        public void ProgressFormShowsAFailedBuildAndCloses()
        {
            // The test expects the build of plan 99 to fail, so the dialog ends with Abort.
            var plans = new List<UIControlInfo> { new UIControlInfo { ControlIdentification = new ContentControlIdentification("TPDW#99") } };
            using (var form = new TestInfoProgressForm { TeamProjectCollection = TestPlanBuilderTests.OpenCollection(), TeamProjectName = "Demo", Plans = plans })
            using (var timer = new Timer { Interval = 100 })
            {
                var shown = new List<string>();
                var watch = Stopwatch.StartNew();
                // Every 100 ms the tick closes any other open form and records its title, which
                // answers the box the failed build shows. After 5 s it closes the progress form
                // itself, so a hung build cannot block the test forever.
                timer.Tick += (sender, args) =>
                {
                    if (watch.ElapsedMilliseconds > 5000)
                    {
                        form.Close();
                    }

                    // ToList copies OpenForms before any form is closed, since closing a form
                    // changes that collection.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(open => open != form).ToList())
                    {
                        shown.Add(box.Text);
                        box.Close();
                    }
                };
                timer.Start();

                Assert.Equal(DialogResult.Abort, form.ShowDialog());
                Assert.Equal(new[] { "Progress" }, shown);
            }
        }

        [Fact]
        public void ProgressFormCancelStopsTheBuild()
        {
            var plans = new List<UIControlInfo> { new UIControlInfo { ControlIdentification = new ContentControlIdentification("TPDW#1") } };
            using (var form = new TestInfoProgressForm { TeamProjectCollection = TestPlanBuilderTests.OpenCollection(), TeamProjectName = "Demo", Plans = plans })
            {
                form.Shown += (sender, args) => Find<Button>(form, "btnCancel").PerformClick();

                Assert.Equal(DialogResult.Cancel, form.ShowDialog());
                // Pumps the message loop for one second after the dialog closes, so work still
                // running after the cancel can post its updates before TestPlansInfo is checked.
                for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 1000;)
                {
                    Application.DoEvents();
                }

                // TestPlansInfo may be null or empty after a cancel; both pass.
                Assert.Empty(form.TestPlansInfo ?? new List<UIPlanInfo>());
            }
        }
    }
}
