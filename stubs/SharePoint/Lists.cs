/*
 * Stand-in for the SharePoint server object model (Microsoft.SharePoint): lists and list items of
 * the in-process farm. Saving a new item adds it to its list, every item Update adds a version
 * (newest first, as SharePoint keeps them) and moves the list's LastItemModifiedDate, and Delete
 * moves LastItemDeletedDate. Looking up a list or item that is gone throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Has a single template type, where SharePoint's enumeration has many.
    /// </summary>
    public enum SPListTemplateType
    {
        GenericList
    }

    /// <summary>
    /// Has only two field types, where SharePoint's enumeration has many.
    /// </summary>
    public enum SPFieldType
    {
        Text,
        DateTime
    }

    public class SPListCollection
    {
        private readonly SPWeb web;
        private readonly List<SPList> lists = new List<SPList>();

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPList this[Guid uniqueID]
        {
            get
            {
                lock (this.lists)
                {
                    var list = this.lists.FirstOrDefault(l => l.ID == uniqueID);
                    if (list == null)
                    {
                        throw new ArgumentException("There is no such list in the web.", "uniqueID");
                    }

                    return list;
                }
            }
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            var list = new SPList(this.web, title, description);
            lock (this.lists)
            {
                this.lists.Add(list);
            }

            return list.ID;
        }

        internal void Remove(SPList list)
        {
            lock (this.lists)
            {
                this.lists.Remove(list);
            }
        }
    }

    public class SPList
    {
        private static readonly object clock = new object();
        private static DateTime lastChange;
        private readonly List<SPListItem> items = new List<SPListItem>();
        private int lastItemId;

        internal SPList(SPWeb parentWeb, string title, string description)
        {
            this.ID = Guid.NewGuid();
            this.ParentWeb = parentWeb;
            this.Title = title;
            this.Description = description;
            this.Items = new SPListItemCollection(this);
            this.Fields = new SPFieldCollection();
            this.LastItemModifiedDate = this.LastItemDeletedDate = Now();
            this.Update();
        }

        public Guid ID { get; private set; }

        public SPWeb ParentWeb { get; private set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public SPListItemCollection Items { get; private set; }

        public SPFieldCollection Fields { get; private set; }

        public int ItemCount
        {
            get { return this.items.Count; }
        }

        public DateTime LastItemModifiedDate { get; private set; }

        public DateTime LastItemDeletedDate { get; private set; }

        /// <summary>
        /// Gets the list's properties as the last <see cref="Update"/> saved them.
        /// </summary>
        public string PropertiesXml { get; private set; }

        /// <summary>
        /// Gets the list's fields.
        /// </summary>
        public string SchemaXml
        {
            // Holds only the list's ID and its added fields, far less than the schema SharePoint
            // returns.
            get { return new XElement("List", new XAttribute("ID", this.ID), this.Fields.Xml).ToString(SaveOptions.DisableFormatting); }
        }

        public SPListItem GetItemById(int id)
        {
            lock (this.items)
            {
                var item = this.items.FirstOrDefault(i => i.ID == id);
                if (item == null)
                {
                    throw new ArgumentException("There is no such item in the list.", "id");
                }

                return item;
            }
        }

        public void Update()
        {
            this.PropertiesXml = new XElement("List", new XAttribute("Title", this.Title ?? string.Empty), new XAttribute("Description", this.Description ?? string.Empty))
                .ToString(SaveOptions.DisableFormatting);
        }

        public void Delete()
        {
            this.ParentWeb.Lists.Remove(this);
        }

        internal void Save(SPListItem item)
        {
            lock (this.items)
            {
                if (item.ID == 0)
                {
                    item.ID = ++this.lastItemId;
                    this.items.Add(item);
                }

                this.LastItemModifiedDate = Now();
                item.Versions.Add(this.LastItemModifiedDate);
            }
        }

        internal void Remove(SPListItem item)
        {
            lock (this.items)
            {
                if (this.items.Remove(item))
                {
                    this.LastItemDeletedDate = Now();
                }
            }
        }

        /// <summary>
        /// Returns the time of a change, later than every change before it.
        /// </summary>
        private static DateTime Now()
        {
            lock (clock)
            {
                lastChange = DateTime.Now > lastChange ? DateTime.Now : lastChange.AddTicks(1);
                return lastChange;
            }
        }
    }

    public class SPFieldCollection
    {
        internal SPFieldCollection()
        {
            this.Xml = new XElement("Fields");
        }

        internal XElement Xml { get; private set; }

        /// <summary>
        /// Returns the display name unchanged, whereas SharePoint returns the field's internal
        /// name, which can differ from it, for example when the name contains spaces.
        /// </summary>
        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            this.Xml.Add(new XElement("Field", new XAttribute("Name", strDisplayName), new XAttribute("Type", type), new XAttribute("Required", bRequired)));
            return strDisplayName;
        }
    }

    public class SPListItemCollection
    {
        private readonly SPList list;

        internal SPListItemCollection(SPList list)
        {
            this.list = list;
        }

        /// <summary>
        /// Returns a new item, which joins the list on its first <see cref="SPListItem.Update"/>.
        /// </summary>
        public SPListItem Add()
        {
            return new SPListItem(this.list);
        }
    }

    public class SPListItem
    {
        internal SPListItem(SPList parentList)
        {
            this.ParentList = parentList;
            this.Versions = new SPListItemVersionCollection();
        }

        public int ID { get; internal set; }

        public SPList ParentList { get; private set; }

        public SPListItemVersionCollection Versions { get; private set; }

        public void Update()
        {
            this.ParentList.Save(this);
        }

        public void Delete()
        {
            this.ParentList.Remove(this);
        }
    }

    public class SPListItemVersionCollection
    {
        private readonly List<SPListItemVersion> versions = new List<SPListItemVersion>();

        public int Count
        {
            get { return this.versions.Count; }
        }

        /// <summary>
        /// Gets a version; they stand newest first, so index 0 is the current version.
        /// </summary>
        public SPListItemVersion this[int index]
        {
            get { return this.versions[index]; }
        }

        internal void Add(DateTime created)
        {
            this.versions.Insert(0, new SPListItemVersion { Created = created });
        }
    }

    public class SPListItemVersion
    {
        public DateTime Created { get; internal set; }
    }
}
