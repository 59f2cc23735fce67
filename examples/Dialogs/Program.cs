/*
 * Shows CreateControlForm to pick a test plan, then TestInfoProgressForm to build it, and prints
 * the plan's suites and test cases.
 * Usage: Dialogs.exe collection.xml project
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.TeamFoundation.Client;
using TestPlanWordWriter.Common;
using TestPlanWordWriter.Common.Word;
using TestPlanWordWriter.UI;

namespace Examples
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // args[0] is made absolute and read as a URI, so a local file path names the
            // collection. With too few arguments this throws IndexOutOfRangeException.
            var collection = new TfsTeamProjectCollection(new Uri(Path.GetFullPath(args[0])));
            using (var chooser = new CreateControlForm { TeamProjectCollection = collection, TeamProjectName = args[1] })
            {
                // Cancelling the chooser ends the program without building any plan.
                if (chooser.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // TestPlan is nullable, and Value throws InvalidOperationException if the dialog
                // returned OK with no plan chosen. The tag is built from the plan id alone.
                var control = new UIControlInfo { ControlIdentification = new ContentControlIdentification(ContentControlIdentification.BuildTag(chooser.TestPlan.Value)) };
                using (var progress = new TestInfoProgressForm { TeamProjectCollection = collection, TeamProjectName = args[1], Plans = new List<UIControlInfo> { control } })
                {
                    if (progress.ShowDialog() == DialogResult.OK)
                    {
                        // Plans held a single control, so the first entry is read.
                        var plan = progress.TestPlansInfo[0].PlanInfo;
                        Console.WriteLine("Test plan " + plan.Name);
                        Print(plan.RootSuite, "  ");
                    }
                }
            }
        }

        /// <summary>
        /// Prints suites depth first, each level two spaces deeper, with a suite's test cases
        /// printed before its inner suites.
        /// </summary>
        private static void Print(TestSuiteInfo suite, string indent)
        {
            Console.WriteLine(indent + "Suite " + suite.Title);
            foreach (var testCase in suite.TestCases)
            {
                Console.WriteLine(indent + "  Test case " + testCase.Title + " (" + testCase.TestSteps.Count + " steps)");
            }

            foreach (var inner in suite.InnerSuites)
            {
                Print(inner, indent + "  ");
            }
        }
    }
}
