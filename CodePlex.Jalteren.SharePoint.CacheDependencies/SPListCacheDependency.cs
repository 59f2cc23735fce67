using System;
using Microsoft.SharePoint;

namespace CodePlex.Jalteren.SharePoint.CacheDependencies
{
    /// <summary>
    /// Provides a dependency for Web Parts content when the content is cached and a SharePoint <see cref="SPList"/> changes.
    /// </summary>
    public class SPListCacheDependency : SPObjectCacheDependency
    {
        #region Fields

        /// <summary>
        /// Interface implementation containing information about the <see cref="SPList"/>.
        /// </summary>
        private readonly SPObjectCacheDependencyEventArgs eventArgs;

        /// <summary>
        /// The number of items when initializing the class.
        /// </summary>
        private readonly int itemCount;

        /// <summary>
        /// The date of the last changed item in the list or the date of the last deleted item
        /// in the list (depending on which of the two dates is the latest one).
        /// </summary>
        private readonly DateTime lastModified;

        /// <summary>
        /// The xml describing the collection of properties for the <see cref="SPList"/> the first
        /// time it was accessed (only if the parameter <c>includePropertyChanges</c> was set to true).
        /// </summary>
        private readonly string properties;

        /// <summary>
        /// The xml describing the schema for the <see cref="SPList"/> the first
        /// time it was accessed (only if the parameter <c>includeSchemaChanges</c> was set to true).
        /// </summary>
        private readonly string schema;

        /// <summary>
        /// Unique id consisting of <see cref="SPList"/>, <see cref="SPWeb"/>
        /// and <see cref="SPSite"/>
        /// </summary>
        private readonly string uniqueId;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SPListCacheDependency"/> class.
        /// </summary>
        /// <param name="list">The <see cref="SPList"/> to cache.</param>
        public SPListCacheDependency(SPList list)
            : this(list, false, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SPListCacheDependency"/> class.
        /// </summary>
        /// <param name="list">The <see cref="SPList"/> to cache.</param>
        /// <param name="includePropertyChanges">If set to true then changes to properties will result in the content being purged form the cache.</param>
        /// <param name="includeSchemaChanges">If set to true then changes to the fields will result in the content being purged form the cache.</param>
        public SPListCacheDependency(SPList list, bool includePropertyChanges, bool includeSchemaChanges)
            : this(list, includePropertyChanges, includeSchemaChanges, 10000)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SPListCacheDependency"/> class.
        /// </summary>
        /// <param name="list">The <see cref="SPList"/> to cache.</param>
        /// <param name="includePropertyChanges">If set to true then changes to properties will result in the content being purged form the cache.</param>
        /// <param name="includeSchemaChanges">If set to true then changes to the fields will result in the content being purged form the cache.</param>
        /// <param name="interval">The time in milliseconds between checks.</param>
        public SPListCacheDependency(SPList list, bool includePropertyChanges, bool includeSchemaChanges, double interval)
            : base(interval)
        {
            this.lastModified = list.LastItemModifiedDate;
            if (list.LastItemDeletedDate > this.lastModified)
            {
                this.lastModified = list.LastItemDeletedDate;
            }

            this.itemCount = list.ItemCount;
            this.properties = includePropertyChanges ? list.PropertiesXml : string.Empty;
            this.schema = includeSchemaChanges ? list.SchemaXml : string.Empty;

            this.eventArgs = new SPObjectCacheDependencyEventArgs(list.ParentWeb.Site.ID, list.ParentWeb.ID, list.ID, 0);
            this.uniqueId = list.ID.ToString() + list.ParentWeb.ID + list.ParentWeb.Site.ID;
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
        /// Rechecks the state of the object referenced by the SharePoint site specified in <see cref="SPObjectCacheDependency.EventArgs"/>.
        /// </summary>
        /// <param name="source">The object to recheck.</param>
        /// <returns>true if the object has changed; otherwise false.</returns>
        protected override bool HasObjectChanged(object source)
        {
            var list = (SPList)source;

            var latestModifiedDate = list.LastItemModifiedDate;
            if (list.LastItemDeletedDate > latestModifiedDate)
            {
                latestModifiedDate = list.LastItemDeletedDate;
            }

            if (string.IsNullOrEmpty(this.properties) == false && this.properties != list.PropertiesXml)
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.schema) == false && this.schema != list.SchemaXml)
            {
                return true;
            }

            return this.lastModified != latestModifiedDate || (this.itemCount != list.ItemCount);
        }

        /// <summary>
        /// Gets a unique id for the <see cref="SPListCacheDependency"/>.
        /// </summary>
        /// <returns>A string containing a unique id for this dependency.</returns>
        public override string GetUniqueID()
        {
            return this.uniqueId;
        }

        #endregion Methods
    }
}
