/*
 * Stand-in for the SharePoint server object model (Microsoft.SharePoint.Administration): the local
 * farm with its web service, web applications, alternate URLs and site collections, and web.config
 * modifications. It edits no web.config file: Update saves a web application's modifications, as
 * SharePoint stores them in its configuration database, and ApplyWebConfigModifications applies
 * what was saved; both keep it so that a caller can see it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    public sealed class SPFarm
    {
        private static readonly SPFarm local = new SPFarm();

        private SPFarm()
        {
            this.Services = new SPServiceCollection(new SPWebService(string.Empty));
        }

        public static SPFarm Local
        {
            get { return local; }
        }

        public SPServiceCollection Services { get; private set; }
    }

    public class SPServiceCollection
    {
        private readonly SPWebService[] services;

        internal SPServiceCollection(params SPWebService[] services)
        {
            this.services = services;
        }

        public T GetValue<T>(string name) where T : SPWebService
        {
            return this.services.OfType<T>().FirstOrDefault(service => service.Name == name);
        }
    }

    public class SPWebService
    {
        internal SPWebService(string name)
        {
            this.Name = name;
            this.WebApplications = new Collection<SPWebApplication>();
        }

        public string Name { get; private set; }

        public Collection<SPWebApplication> WebApplications { get; private set; }

        /// <summary>
        /// Applies each web application's saved modifications, those of its last Update, as
        /// SharePoint applies what the configuration database holds: the stand-in keeps them as its
        /// AppliedWebConfigModifications.
        /// </summary>
        public void ApplyWebConfigModifications()
        {
            foreach (var webApplication in this.WebApplications)
            {
                webApplication.AppliedWebConfigModifications = webApplication.SavedWebConfigModifications.ToList();
            }
        }
    }

    public class SPWebApplication
    {
        public SPWebApplication(SPWebService webService)
        {
            this.WebService = webService;
            this.AlternateUrls = new Collection<SPAlternateUrl>();
            this.Sites = new SPSiteCollection(this);
            this.WebConfigModifications = new Collection<SPWebConfigModification>();
            this.AppliedWebConfigModifications = this.SavedWebConfigModifications = new List<SPWebConfigModification>();
            webService.WebApplications.Add(this);
        }

        public SPWebService WebService { get; private set; }

        public Collection<SPAlternateUrl> AlternateUrls { get; private set; }

        public SPSiteCollection Sites { get; private set; }

        public Collection<SPWebConfigModification> WebConfigModifications { get; private set; }

        /// <summary>
        /// Gets the modifications that the web service last applied (stand-in only).
        /// </summary>
        public IList<SPWebConfigModification> AppliedWebConfigModifications { get; internal set; }

        /// <summary>
        /// Gets the modifications that the last <see cref="Update"/> saved (stand-in only).
        /// </summary>
        public IList<SPWebConfigModification> SavedWebConfigModifications { get; private set; }

        public void Update()
        {
            this.SavedWebConfigModifications = this.WebConfigModifications.ToList();
        }
    }

    public class SPAlternateUrl
    {
        public SPAlternateUrl(Uri uri)
        {
            this.Uri = uri;
            this.IncomingUrl = uri.GetLeftPart(UriPartial.Authority);
        }

        public Uri Uri { get; private set; }

        public string IncomingUrl { get; private set; }
    }

    public class SPSiteCollection
    {
        private readonly SPWebApplication webApplication;

        internal SPSiteCollection(SPWebApplication webApplication)
        {
            this.webApplication = webApplication;
        }

        /// <param name="siteUrl">The server-relative URL of the new site collection, such as "/".</param>
        public SPSite Add(string siteUrl, string ownerLogin, string ownerEmail)
        {
            return new SPSite(this.webApplication, siteUrl);
        }
    }

    public class SPWebConfigModification
    {
        public SPWebConfigModification(string name, string xpath)
        {
            this.Name = name;
            this.Path = xpath;
        }

        public enum SPWebConfigModificationType
        {
            EnsureAttribute
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Owner { get; set; }

        public uint Sequence { get; set; }

        public SPWebConfigModificationType Type { get; set; }

        public string Value { get; set; }
    }
}
