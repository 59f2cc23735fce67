using System;

namespace CodePlex.Jalteren.SharePoint.CacheDependencies
{
    /// <summary>
    /// Event args specifying object and location of a SharePoint resource.
    /// </summary>
    public class SPObjectCacheDependencyEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SPObjectCacheDependencyEventArgs"/> class.
        /// </summary>
        /// <param name="siteId">The id of the SharePoint site.</param>
        /// <param name="webId">The id of the SharePoint site.</param>
        /// <param name="listId">The id of the SharePoint list.</param>
        /// <param name="itemId">The id of the SharePoint item in the list.</param>
        public SPObjectCacheDependencyEventArgs(Guid siteId, Guid webId, Guid listId, int itemId)
        {
            this.SiteId = siteId;
            this.WebId = webId;
            this.ListId = listId;
            this.ItemId = itemId;
        }

        /// <summary>
        /// Gets the id of the SharePoint site.
        /// </summary>
        /// <value>The id of the SharePoint site.</value>
        public Guid SiteId { get; private set; }

        /// <summary>
        /// Gets the id of the SharePoint site.
        /// </summary>
        /// <value>The id of the SharePoint site.</value>
        public Guid WebId { get; private set; }

        /// <summary>
        /// Gets the id of the SharePoint list.
        /// </summary>
        /// <value>The id of the SharePoint list.</value>
        public Guid ListId { get; private set; }

        /// <summary>
        /// Gets the id of the SharePoint item in the SharePoint list.
        /// </summary>
        /// <value>The id of the SharePoint item in the SharePoint list.</value>
        public int ItemId { get; private set; }
    }
}
