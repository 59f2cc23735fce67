/*
 * Drives Internet Explorer through WatiN to load pages and check them for known error markers,
 * working under an impersonation of the Windows identity that created it. The constructor starts
 * that impersonation, and the browser itself opens lazily on first use of Browser, with a logon
 * dialog handler when BrowserCredentials is set. PageIsValid runs a fixed series of URL, text and
 * title checks against markers from the resources and reports the resource message of the failure
 * it found. Dispose closes the browser and reverts the impersonation.
 */
using System;
using System.Security.Principal;
using System.Text.RegularExpressions;
using CodePlex.Jalteren.SharePoint.Testing.Properties;
using WatiN.Core;
using WatiN.Core.DialogHandlers;

namespace CodePlex.Jalteren.SharePoint.Testing
{
    public class BrowserTestFixture : IDisposable
    {
        #region Private variables
        /// <summary>
        /// Holds the impersonation started in the constructor; it stays null when GetCurrent
        /// returns null.
        /// </summary>
        private readonly WindowsImpersonationContext impersonationContext;
        private IE browser;
        private bool isDisposed;
        #endregion

        #region Public constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BrowserTestFixture"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public BrowserTestFixture(SharePointTestFixture parent)
        {
            this.ParentTestFixture = parent;

            WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();

            if (windowsIdentity != null)
            {
                // Impersonate returns the context that Dispose later reverts with Undo.
                impersonationContext = windowsIdentity.Impersonate();
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the parent test fixture.
        /// </summary>
        /// <value>The parent test fixture.</value>
        public SharePointTestFixture ParentTestFixture { get; private set; }
        #endregion

        #region Protected properties
        protected IE Browser
        {
            get
            {
                if (browser == null)
                {
                    // One IE instance serves the fixture's whole lifetime, and every navigation
                    // and check reuses it.
                    this.browser = new IE();

                    // A NotImplementedException raised while reading the credentials or adding the
                    // handler is swallowed, and the browser is still returned, just without a
                    // logon handler.
                    try
                    {
                        // Credentials are consulted only here, when the browser is first created,
                        // so BrowserCredentials must be set before the first Browser access; later
                        // changes do not reach the open browser.
                        if (this.BrowserCredentials != null)
                        {
                            // The dialog watcher answers Windows logon prompts with these
                            // credentials, so pages that ask for a login can load without manual
                            // input.
                            this.browser.DialogWatcher.Add(
                                new LogonDialogHandler(this.BrowserCredentials.UserName, this.BrowserCredentials.Password));
                        }
                    }
                    catch (NotImplementedException)
                    {
                    }
                }

                return this.browser;
            }
        }

        protected BrowserLogOnCredentials BrowserCredentials { get; set; }
        #endregion

        #region Public static methods
        /// <summary>
        /// Return a regular expression used when looking up a HTML element on a page in WatiN.
        /// </summary>
        /// <param name="id">The HTML element ID.</param>
        public static Regex RegexForId(string id)
        {
            // The id is appended to the pattern prefix unescaped, so any regular expression
            // metacharacters in it keep their special meaning.
            return new Regex(Resources.BrowserTestFixture_RegexForId_Pattern + id);
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Check the current page to see if the HTML generated for the page contains any known error messages.
        /// </summary>
        protected bool PageIsValid()
        {
            string message;
            // The message is discarded and only the pass or fail result is returned.
            return this.PageIsValid(out message);
        }

        protected bool PageIsValid(Uri uri, out string message)
        {
            // Navigates the shared browser first, so the checks that follow apply to the page at
            // uri.
            Browser.GoTo(uri);
            return this.PageIsValid(out message);
        }

        /// <summary>
        /// Check the current page to see if the HTML generated for the page contains any known error messages.
        /// </summary>
        /// <param name="message">A message describing the problem with the current page if any was found.</param>
        /// <returns><c>true</c> if no problems; otherwise, <c>false</c>.</returns>
        protected bool PageIsValid(out string message)
        {
            // Starts as a pass with the success message, and each check that finds its marker
            // overwrites both values.
            bool success = true;
            message = Resources.BrowserTestFixture_PageIsValid_SuccessMessage;

            // A DNS failure is detected from the browser's current URL rather than from the page
            // text.
            if (this.Browser.Url.Contains(Resources.BrowserTestFixture_PageIsValid_DnsErrorMarker))
            {
                message = Resources.BrowserTestFixture_PageIsValid_DnsErrorMessage;
                success = false;
            }

            if (this.Browser.ContainsText(Resources.BrowserTestFixture_PageIsValid_ConfigDatabaseErrorMarker))
            {
                message = Resources.BrowserTestFixture_PageIsValid_ConfigDatabaseErrorMessage;
                success = false;
            }

            // Any of these three server error markers leads to the same generic message.
            if (this.Browser.ContainsText(Resources.BrowserTestFixture_PageIsValid_ServerErrorMarkerIE6) ||
                this.Browser.ContainsText(Resources.BrowserTestFixture_PageIsValid_ServerErrorMarkerIE7) ||
                this.Browser.ContainsText(Resources.BrowserTestFixture_PageIsValid_SharePointServerErrorMarker))
            {
                message = Resources.BrowserTestFixture_PageIsValid_GenericServerErrorMarker;
                success = false;
            }

            // Runs last and compares the whole title, so when several markers are present the 404
            // message wins: a page whose text holds the configuration database marker and whose
            // title equals the 404 marker returns false with the 404 message.
            if (this.Browser.Title == Resources.BrowserTestFixture_PageIsValid_404ErrorMarker)
            {
                message = Resources.BrowserTestFixture_PageIsValid_404ErrorMessage;
                success = false;
            }

            return success;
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
            if (!isDisposed)
            {
                // When a browser was opened, it is closed; the impersonation begun in the
                // constructor is then reverted either way.
                if (browser != null)
                {
                    browser.Close();
                }

                impersonationContext.Undo();
            }

            isDisposed = true;
        }
        #endregion
    }
}
