/*
 * Stand-in for the SharePoint server object model (Microsoft.SharePoint): site collections and
 * webs of an in-process farm. SharePoint can't run here. SPSite and SPWeb are handles: each new
 * SPSite or OpenWeb call opens the stored site collection or web, whose lists all handles share.
 * Looking up a site collection or web that does not exist throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        private static readonly List<SPSite> stored = new List<SPSite>();
        private bool isDisposed;

        internal SPSite(SPWebApplication webApplication, string serverRelativeUrl)
        {
            this.ID = Guid.NewGuid();
            this.WebApplication = webApplication;
            this.ServerRelativeUrl = serverRelativeUrl;
            this.AllWebs = new SPWebCollection(this);
            this.AllWebs.Add(string.Empty);
            lock (stored)
            {
                stored.Add(this);
            }
        }

        public SPSite(Guid id)
            : this(Find(site => site.ID == id))
        {
        }

        /// <summary>
        /// Opens the site collection whose web application answers at the URL's host and port and
        /// whose server-relative path is the longest that starts the URL's path.
        /// </summary>
        public SPSite(string requestUrl)
            : this(Find(new Uri(requestUrl)))
        {
        }

        private SPSite(SPSite site)
        {
            this.ID = site.ID;
            this.WebApplication = site.WebApplication;
            this.ServerRelativeUrl = site.ServerRelativeUrl;
            this.AllWebs = site.AllWebs;
        }

        public Guid ID { get; private set; }

        internal SPWebApplication WebApplication { get; private set; }

        internal string ServerRelativeUrl { get; private set; }

        public SPWebCollection AllWebs { get; private set; }

        public SPWeb RootWeb
        {
            get { return this.OpenWeb("/"); }
        }

        public SPWeb OpenWeb(Guid gWebId)
        {
            return this.Open(web => web.ID == gWebId);
        }

        /// <param name="strUrl">The web's path relative to the site collection; "/" opens the root web.</param>
        public SPWeb OpenWeb(string strUrl)
        {
            return this.Open(web => web.Url == strUrl.Trim('/'));
        }

        public void Dispose()
        {
            this.isDisposed = true;
        }

        private SPWeb Open(Func<SPWeb, bool> match)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("SPSite");
            }

            var web = this.AllWebs.Stored.FirstOrDefault(match);
            if (web == null)
            {
                throw new ArgumentException("There is no such web in the site collection.");
            }

            return new SPWeb(this, web);
        }

        private static SPSite Find(Uri url)
        {
            return Find(site => site.WebApplication.AlternateUrls.Any(alternateUrl => alternateUrl.Uri.Authority == url.Authority)
                                && url.AbsolutePath.StartsWith(site.ServerRelativeUrl, StringComparison.OrdinalIgnoreCase));
        }

        private static SPSite Find(Func<SPSite, bool> match)
        {
            lock (stored)
            {
                var site = stored.Where(match).OrderByDescending(s => s.ServerRelativeUrl.Length).FirstOrDefault();
                if (site == null)
                {
                    throw new ArgumentException("There is no such site collection in the farm.");
                }

                return site;
            }
        }
    }

    public class SPWeb : IDisposable
    {
        private readonly SPListCollection lists;
        private bool isDisposed;

        internal SPWeb(SPSite site, string url)
        {
            this.ID = Guid.NewGuid();
            this.Site = site;
            this.Url = url;
            this.lists = new SPListCollection(this);
        }

        internal SPWeb(SPSite site, SPWeb web)
        {
            this.ID = web.ID;
            this.Site = site;
            this.Url = web.Url;
            this.lists = web.lists;
        }

        public Guid ID { get; private set; }

        public SPSite Site { get; private set; }

        /// <summary>
        /// Gets the web's path relative to its site collection, empty for the root web.
        /// </summary>
        internal string Url { get; private set; }

        public SPListCollection Lists
        {
            get
            {
                if (this.isDisposed)
                {
                    throw new ObjectDisposedException("SPWeb");
                }

                return this.lists;
            }
        }

        public void Dispose()
        {
            this.isDisposed = true;
        }
    }

    public class SPWebCollection
    {
        private readonly SPSite site;

        internal SPWebCollection(SPSite site)
        {
            this.site = site;
            this.Stored = new List<SPWeb>();
        }

        internal List<SPWeb> Stored { get; private set; }

        public SPWeb Add(string strWebUrl)
        {
            var web = new SPWeb(this.site, strWebUrl.Trim('/'));
            this.Stored.Add(web);
            return new SPWeb(this.site, web);
        }
    }
}
