using System;
using Microsoft.SharePoint;

namespace CodePlex.Jalteren.SharePoint.CacheDependencies
{
    /// <summary>
    /// Provides a dependency for Web Parts content when the content is cached and a SharePoint <see cref="SPListItem"/> changes.
    /// </summary>
    public class SPListItemCacheDependency : SPObjectCacheDependency
    {
        #region Fields

        /// <summary>
        /// Interface implementation containing information about the <see cref="SPList"/>.
        /// </summary>
        private readonly SPObjectCacheDependencyEventArgs eventArgs;

        /// <summary>
        /// The creation date of the version of the <see cref="SPListItem"/> read when the class was initialized.
        /// </summary>
        private readonly DateTime lastModified;

        /// <summary>
        /// Unique id consisting of <see cref="SPListItem"/>, <see cref="SPList"/>, <see cref="SPWeb"/>
        /// and <see cref="SPSite"/>
        /// </summary>
        private readonly string uniqueId;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SPListItemCacheDependency"/> class.
        /// </summary>
        /// <param name="item">The <see cref="SPListItem"/> to cache.</param>
        public SPListItemCacheDependency(SPListItem item)
            : this(item, 10000)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SPListItemCacheDependency"/> class.
        /// </summary>
        /// <param name="item">The <see cref="SPListItem"/> to cache.</param>
        /// <param name="interval">The time in milliseconds between checks.</param>
        public SPListItemCacheDependency(SPListItem item, double interval)
            : base(interval)
        {
            this.eventArgs = new SPObjectCacheDependencyEventArgs(
                item.ParentList.ParentWeb.Site.ID, 
                item.ParentList.ParentWeb.ID, 
                item.ParentList.ID, 
                item.ID);

            this.lastModified = item.Versions[0].Created;
            this.uniqueId = item.ID + item.ParentList.ID.ToString() + item.ParentList.ParentWeb.ID + item.ParentList.ParentWeb.Site.ID;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets event args implementing the <see cref="SPObjectCacheDependencyEventArgs"/>.
        /// </summary>
        protected override SPObjectCacheDependencyEventArgs EventArgs
        {
            get { return this.eventArgs; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets a unique id for the <see cref="SPListItemCacheDependency"/>.
        /// </summary>
        /// <returns>A string containing a unique id for this dependency.</returns>
        public override string GetUniqueID()
        {
            return this.uniqueId;
        }

        /// <summary>
        /// Rechecks the state of the object referenced by the SharePoint site specified in <see cref="SPObjectCacheDependency.EventArgs"/>.
        /// </summary>
        /// <param name="source">The object to recheck.</param>
        /// <returns>true if the object has changed; otherwise false.</returns>
        protected override bool HasObjectChanged(object source)
        {
            var item = (SPListItem)source;
            var latestModifiedDate = item.Versions[0].Created;

            return this.lastModified != latestModifiedDate;
        }

        #endregion Methods
    }
}
