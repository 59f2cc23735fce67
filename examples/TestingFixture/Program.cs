/*
 * Uses a fixture derived from SharePointTestFixture on a farm of the SharePoint stand-in, and a
 * BrowserTestFixture that checks two page files that it writes.
 */
using System;
using System.IO;
using CodePlex.Jalteren.SharePoint.Testing;
using Microsoft.SharePoint.Administration;

namespace Examples
{
    public static class Program
    {
        public static void Main()
        {
            var webApplication = new SPWebApplication(SPFarm.Local.Services.GetValue<SPWebService>(string.Empty));
            webApplication.AlternateUrls.Add(new SPAlternateUrl(new Uri("http://intranet.contoso.test")));
            webApplication.Sites.Add("/", "owner", "owner@example.test");

            // Both page files go to the temp folder and are overwritten on each run. One has a
            // title and body, and the other carries only an error message.
            var good = Path.Combine(Path.GetTempPath(), "good.html");
            var broken = Path.Combine(Path.GetTempPath(), "broken.html");
            File.WriteAllText(good, "<html><head><title>Home</title></head><body>Welcome</body></html>");
            File.WriteAllText(broken, "<html><body><h1>Error</h1><p>An unexpected error has occurred.</p></body></html>");

            // The page fixture is built on the SharePoint fixture, and the nested using blocks
            // dispose the page fixture before the SharePoint fixture.
            using (var fixture = new IntranetFixture())
            using (var pages = new PageFixture(fixture))
            {
                fixture.Show();
                pages.Check(new Uri(good));
                pages.Check(new Uri(broken));
            }
        }

        /// <summary>
        /// Passes "INTRANET" to the base constructor, whose handling of that value is the base
        /// class's.
        /// </summary>
        private class IntranetFixture : SharePointTestFixture
        {
            public IntranetFixture()
                : base("INTRANET")
            {
            }

            /// <summary>
            /// SiteUrl and WebUrl are plain auto-properties that nothing here sets, so they hold
            /// whatever the base class gives them, or null.
            /// </summary>
            protected override string SiteUrl { get; set; }

            protected override string WebUrl { get; set; }

            public void Show()
            {
                // Site and Web come from the base fixture.
                Console.WriteLine("Site " + this.SiteUrl + " (" + this.Site.ID + "), web " + this.Web.ID);
            }
        }

        private class PageFixture : BrowserTestFixture
        {
            public PageFixture(SharePointTestFixture parent)
                : base(parent)
            {
            }

            public void Check(Uri page)
            {
                string message;
                // PageIsValid returns the verdict and puts its reason in message, and both are
                // printed with the file name.
                var valid = this.PageIsValid(page, out message);
                Console.WriteLine(Path.GetFileName(page.LocalPath) + ": " + (valid ? "valid" : "invalid") + " - " + message);
            }
        }
    }
}
