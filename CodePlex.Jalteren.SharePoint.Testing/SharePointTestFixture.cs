/*
 * Base for SharePoint tests that finds a site collection by matching part of a host name against
 * the farm's alternate URLs, then stores the matched incoming URL and a web-relative path in the
 * abstract SiteUrl and WebUrl properties. The SPSite and SPWeb are opened lazily from those
 * properties on first use, so SetContext or a derived class must have set them before Site or Web
 * is read. The browser and mock helpers are also created lazily, each given this fixture as its
 * parent. Dispose releases whichever of the web, site, browser helper and mock helper were
 * actually created.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.UI;
using CodePlex.Jalteren.SharePoint.Testing.Properties;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace CodePlex.Jalteren.SharePoint.Testing
{
    public abstract class SharePointTestFixture : IDisposable
    {
        #region Private variables
        /// <summary>
        /// Stays null until BrowserTest is first read, and Dispose relies on that null to skip a
        /// helper that was never created.
        /// </summary>
        private BrowserTestFixture browserTest;
        private bool isDisposed;
        private MockTestFixture mock;
        /// <summary>
        /// Opened on the first read of Site and owned by this fixture, which disposes it.
        /// </summary>
        private SPSite site;
        private SPWeb web;
        #endregion

        #region Protected properties
        /// <summary>
        /// Assigned by SetContext from the first matching alternate URL and read by Site only on
        /// its first access, so a change after that access has no effect.
        /// </summary>
        protected abstract string SiteUrl { get; set; }

        /// <summary>
        /// Path passed to OpenWeb; the single-argument constructor and SetContext overload set it
        /// to "/".
        /// </summary>
        protected abstract string WebUrl { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SharePointTestFixture"/> class.
        /// </summary>
        protected SharePointTestFixture()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharePointTestFixture"/> class.
        /// </summary>
        /// <param name="siteNamePart">The site name part.</param>
        protected SharePointTestFixture(string siteNamePart)
            : this(siteNamePart, "/")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharePointTestFixture"/> class.
        /// </summary>
        /// <param name="siteNamePart">The site name part.</param>
        /// <param name="webRelativePath">The web relative path.</param>
        protected SharePointTestFixture(string siteNamePart, string webRelativePath)
        {
            // SetContext assigns SiteUrl and WebUrl through the derived overrides here, before the
            // derived constructor body runs, so those setters cannot depend on state that body
            // sets up; it throws ArgumentException when no host matches.
            SharePointTestFixture.SetContext(this, siteNamePart, webRelativePath);
        }

        #endregion

        #region Protected properties
        /// <summary>
        /// Created on first access with this fixture as parent, then reused until Dispose.
        /// </summary>
        protected BrowserTestFixture BrowserTest
        {
            get
            {
                if (this.browserTest == null)
                {
                    this.browserTest = new BrowserTestFixture(this);
                }
                return this.browserTest;
            }
        }

        protected MockTestFixture Mock
        {
            get
            {
                if (this.mock == null)
                {
                    this.mock = new MockTestFixture(this);
                }
                return this.mock;
            }
        }
        
        protected internal SPSite Site
        {
            get
            {
                if (site == null)
                {
                    this.site = new SPSite(this.SiteUrl);
                }
                return this.site;
            }
        }

        protected internal SPWeb Web
        {
            get
            {
                if (this.web == null)
                {
                    // WebUrl is opened inside the site collection above, so the first read of Web
                    // also opens Site.
                    this.web = this.Site.OpenWeb(this.WebUrl);
                }
                return this.web;
            }
        }
        #endregion

        #region Protected static methods
        /// <summary>
        /// Sets the context of the fixture to the current site collection.
        /// </summary>
        /// <param name="fixture">The fixture.</param>
        /// <param name="siteNamePart">The site name part.</param>
        protected static void SetContext(SharePointTestFixture fixture, string siteNamePart)
        {
            SharePointTestFixture.SetContext(fixture, siteNamePart, "/");
        }

        /// <summary>
        /// Sets the context of the fixture to the current site collection.
        /// </summary>
        /// <param name="fixture">The fixture.</param>
        /// <param name="siteNamePart">The site name part.</param>
        /// <param name="webRelativePath">The web relative path.</param>
        protected static void SetContext(SharePointTestFixture fixture, string siteNamePart, string webRelativePath)
        {
            SPWebService service = SPFarm.Local.Services.GetValue<SPWebService>(string.Empty);
            // Every alternate URL of every web application is scanned and the first match returns,
            // so a name part that occurs in several hosts selects whichever the farm enumerates
            // first.
            foreach (SPWebApplication webApp in service.WebApplications)
            {
                foreach (SPAlternateUrl alternateUrl in webApp.AlternateUrls)
                {
                    // Case-insensitive substring test on the host alone: for siteNamePart "tra"
                    // and host "Intranet", both sides are uppercased and "INTRANET" contains
                    // "TRA", so it matches, while the port and path play no part.
                    if (alternateUrl.Uri.Host.ToUpperInvariant().Contains(siteNamePart.ToUpperInvariant()))
                    {
                        // The stored value is the full IncomingUrl with its scheme and any port,
                        // not just the host that was matched.
                        fixture.SiteUrl = alternateUrl.IncomingUrl;
                        fixture.WebUrl = webRelativePath;

                        return;
                    }
                }
            }

            throw new ArgumentException("No site collection found matching whole or part of the host name specified", "siteNamePart");
        }

        /// <summary>
        /// Renders to string.
        /// </summary>
        /// <param name="control">The control.</param>
        protected static string RenderToString(Control control)
        {
            // The rendered markup collects in this builder through the writer chain, so its
            // contents are complete once RenderControl returns.
            StringBuilder builder = new StringBuilder();

            // Invariant culture makes any culture-sensitive formatting by the writer independent
            // of the test machine's settings.
            StringWriter writer = new StringWriter(builder, CultureInfo.InvariantCulture);
            HtmlTextWriter page = new HtmlTextWriter(writer);

            control.RenderControl(page);

            return builder.ToString();
        }
        #endregion

        #region Implementation of IDisposable
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call release nothing again.
            if (!isDisposed)
            {
                if (disposing)
                {
                    // The web is released before the site collection it was opened from.
                    if (this.web != null)
                    {
                        this.web.Dispose();
                    }

                    if (this.site != null)
                    {
                        this.site.Dispose();
                    }

                    // The helpers exist, and are disposed here, only if their lazy properties were
                    // read at some point.
                    if (browserTest != null)
                    {
                        browserTest.Dispose();
                    }

                    if (mock != null)
                    {
                        mock.Dispose();
                    }
                }
            }

            isDisposed = true;
        }
        #endregion
    }
}
