/*
 * Tests the SharePoint test base classes through two small subclasses. SiteFixture exposes the
 * site, web and mocks that SharePointTestFixture opens from a part of a host name, and PageChecks
 * wraps the page check of BrowserTestFixture. xUnit creates a new instance for each test, so the
 * constructor registers a web application under a random host, with a root site and a "team" web,
 * which the fixtures then find. Disposing a fixture disposes what it opened and clears the mocked
 * SPContext.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using CodePlex.Jalteren.SharePoint.Testing;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class SharePointTestingTests
    {
        /// <summary>
        /// Eight hex digits of a new GUID, for example portal-1a2b3c4d, keep each test's host apart
        /// from the hosts of earlier tests.
        /// </summary>
        private readonly string host = "portal-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly SPSite site;

        public SharePointTestingTests()
        {
            var webApplication = new SPWebApplication(SPFarm.Local.Services.GetValue<SPWebService>(string.Empty));
            webApplication.AlternateUrls.Add(new SPAlternateUrl(new Uri("http://" + this.host + ".test:8080")));
            this.site = webApplication.Sites.Add("/", "owner", "owner@example.test");
            this.site.AllWebs.Add("team");
        }

        [Fact]
        public void FixtureOpensTheSiteWhoseHostHoldsTheNamePart()
        {
            SPSite opened;
            SPWeb web;
            // The name is upper-cased and its first two characters are dropped, for example
            // PORTAL-1A2B3C4D becomes RTAL-1A2B3C4D. This shows the site is found by a
            // case-insensitive part of its host name.
            using (var fixture = new SiteFixture(this.host.ToUpperInvariant().Substring(2), "/team"))
            {
                opened = fixture.OpenedSite;
                web = fixture.OpenedWeb;
                Assert.Equal(this.site.ID, opened.ID);
                Assert.Equal(this.site.OpenWeb("team").ID, web.ID);
                // Without a web path, the fixture opens the site's root web.
                Assert.Equal(this.site.RootWeb.ID, new SiteFixture(this.host).OpenedWeb.ID);
            }

            // After disposal both the web and the site throw ObjectDisposedException, so the
            // fixture disposes both of the objects it opened.
            Assert.Throws<ObjectDisposedException>(() => web.Lists);
            Assert.Throws<ObjectDisposedException>(() => opened.RootWeb);
        }

        [Fact]
        public void FixtureWithoutAMatchingHostThrows()
        {
            Assert.Throws<ArgumentException>(() => new SiteFixture("no-such-host-" + Guid.NewGuid()));
        }

        [Fact]
        public void RenderToStringReturnsTheControlsHtml()
        {
            Assert.Equal("<span class=\"note\">Hi</span>", SiteFixture.Render(new Label { Text = "Hi", CssClass = "note" }));
        }

        [Fact]
        public void MockedContextAnswersTheWebAndItsSiteUntilDisposed()
        {
            using (var fixture = new SiteFixture(this.host))
            {
                fixture.Mocks.MockSharePointContext(fixture.OpenedWeb);

                Assert.Same(fixture.OpenedWeb, SPContext.Current.Web);
                Assert.Same(fixture.OpenedSite, SPContext.Current.Site);
            }

            // Disposing the fixture removes the mocked context, so Current returns null again.
            Assert.Null(SPContext.Current);
        }

        [Fact]
        public void FakeContextIsWhatCurrentAnswersUntilDisposed()
        {
            using (var fixture = new SiteFixture(this.host))
            {
                // Without a web, the mock creates a context of its own, which still answers a web.
                var context = fixture.Mocks.MockSharePointContext();

                Assert.Same(context, SPContext.Current);
                Assert.NotNull(SPContext.Current.Web);
            }

            Assert.Null(SPContext.Current);
        }

        [Fact]
        public void PageIsValidReportsTheErrorThatAPageShows()
        {
            using (var pages = new PageChecks(null))
            {
                // Each page is a temporary HTML file. The checks show that the error text is found
                // across inline markup (the bold word), and that a 404 title wins over the
                // database error text on the same page.
                Assert.Equal("The page shows no known error.", pages.Check(Page("<title>Home</title><p>Welcome</p>")));
                Assert.Equal("! SharePoint cannot connect to its configuration database.", pages.Check(Page("<p>Cannot connect to the configuration <b>database</b>.</p>")));
                Assert.Equal("! The server could not show the page because of an error.", pages.Check(Page("<h1>Server Error in '/' Application.</h1>")));
                Assert.Equal("! The page was not found.", pages.Check(Page("<title>404 - File or directory not found.</title>Cannot connect to the configuration database.")));
                // A host under the .invalid name cannot resolve, which yields its own message.
                Assert.Equal("! The server name could not be resolved.", pages.Check(new Uri("http://no-such-host.invalid/")));
            }
        }

        [Fact]
        public void RegexForIdFindsTheIdThatThePageGenerates()
        {
            // The expression matches an id that ends in the given name after the generated control
            // prefix, and does not match a different name under the same prefix.
            Assert.Matches(BrowserTestFixture.RegexForId("btnSave"), "<input id=\"ctl00_PlaceHolderMain_btnSave\" />");
            Assert.DoesNotMatch(BrowserTestFixture.RegexForId("btnSave"), "<input id=\"ctl00_PlaceHolderMain_btnCancel\" />");
        }

        [Fact]
        public void BrowserCredentialsAnswerALogon()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped so that
            // HttpListener can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var prefix = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            using (var server = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Basic })
            using (var pages = new PageChecks(new BrowserLogOnCredentials { UserName = "alice", Password = "secret" }))
            {
                server.Prefixes.Add(prefix);
                server.Start();
                // Answers one request only: a normal page when the Basic credentials match,
                // otherwise a server error page. The no-error message therefore shows the check
                // sent the credentials.
                Task.Run(() =>
                {
                    var context = server.GetContext();
                    var identity = (HttpListenerBasicIdentity)context.User.Identity;
                    var page = identity.Name == "alice" && identity.Password == "secret" ? "<title>Home</title>" : "<h1>Server Error in '/' Application.</h1>";
                    var body = System.Text.Encoding.UTF8.GetBytes(page);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                Assert.Equal("The page shows no known error.", pages.Check(new Uri(prefix)));
            }
        }

        private static Uri Page(string html)
        {
            // A new GUID name keeps each page apart; the body is wrapped in html and body tags,
            // and the file's path is returned as a file URI.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html");
            File.WriteAllText(path, "<html><body>" + html + "</body></html>");
            return new Uri(path);
        }

        private class SiteFixture : SharePointTestFixture
        {
            public SiteFixture(string siteNamePart)
                : base(siteNamePart)
            {
            }

            public SiteFixture(string siteNamePart, string webRelativePath)
                : base(siteNamePart, webRelativePath)
            {
            }

            public SPSite OpenedSite
            {
                get { return this.Site; }
            }

            public SPWeb OpenedWeb
            {
                get { return this.Web; }
            }

            public MockTestFixture Mocks
            {
                get { return this.Mock; }
            }

            protected override string SiteUrl { get; set; }

            protected override string WebUrl { get; set; }

            public static string Render(System.Web.UI.Control control)
            {
                return RenderToString(control);
            }
        }

        private class PageChecks : BrowserTestFixture
        {
            public PageChecks(BrowserLogOnCredentials credentials)
                : base(null)
            {
                // The credentials are set after the base constructor, which is given null.
                this.BrowserCredentials = credentials;
            }

            /// <summary>
            /// Returns the message, after "! " when the page is not valid.
            /// </summary>
            public string Check(Uri uri)
            {
                string message;
                return (this.PageIsValid(uri, out message) ? string.Empty : "! ") + message;
            }
        }
    }
}
