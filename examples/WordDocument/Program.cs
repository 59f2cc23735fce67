/*
 * Writes a test plan into a new Word document with the settings and styles that ship with
 * TestPlanWordWriter.Common.
 * Usage: WordDocument.exe collection.xml project planId None|MostRecent|Build|AllResults [buildNumber] output.docx
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.TeamFoundation.Client;
using TestPlanWordWriter.Common;
using TestPlanWordWriter.Common.Word;

namespace Examples
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // args[2] must parse as an int. args[3] must name a TestResultsOptions member,
            // case-sensitively, though Enum.Parse also accepts a number.
            var planId = int.Parse(args[2]);
            var results = new TestResultsSettings { Options = (TestResultsOptions)Enum.Parse(typeof(TestResultsOptions), args[3]) };
            // The output path is always the last argument, so a build number is read only for
            // Build and only when there are six or more arguments. With five arguments, no build
            // is set.
            if (results.Options == TestResultsOptions.Build && args.Length > 5)
            {
                results.SpecificBuildNumber = args[4];
            }

            // Turning args[0] into an absolute URI lets a local file path name the collection.
            var collection = new TfsTeamProjectCollection(new Uri(Path.GetFullPath(args[0])));
            var plan = new TestPlanInfoSimpleBuilder(collection, args[1]).BuildPlanInfo(planId, CancellationToken.None, results);

            var folder = AppDomain.CurrentDomain.BaseDirectory;
            // Settings and styles are read from the program's base folder, not the working
            // directory.
            var settings = TestPlanDocWriterSettings.CreateFromFile(Path.Combine(folder, "DefaultSettings.xml"));
            var styles = File.ReadAllText(Path.Combine(folder, "DefaultStyles.xml"));
            // The tag carries both the plan id and the result settings.
            var identification = new ContentControlIdentification(ContentControlIdentification.BuildTag(planId, results));
            // File.Create overwrites an existing file, and the using block closes it once the
            // package is written.
            using (var document = File.Create(args[args.Length - 1]))
            {
                new WordPlanContentBuilder(settings, identification).BuildPackageContent(plan, styles, document);
            }

            Console.WriteLine("Wrote test plan " + plan.Name + " to " + args[args.Length - 1]);
        }
    }
}
