/*
 * Tests the project's SharePoint cache dependencies by tying an HttpRuntime.Cache entry to an
 * SPListCacheDependency or SPListItemCacheDependency and checking whether a change removes it.
 * Each test works on a list of its own, made by the constructor in a new web application. Cache
 * inserts an entry under a fresh key. Stays then waits fifteen intervals, applies the change and
 * polls for the entry's removal. A test asserts False where the change must drop the entry and
 * True where the entry must survive it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Web;
using System.Web.Caching;
using CodePlex.Jalteren.SharePoint.CacheDependencies;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace Tests
{
    public class CacheDependencyTests
    {
        /// <summary>
        /// Milliseconds between a dependency's checks, passed to every constructor that takes one;
        /// Stays waits 20 × 15 = 300 ms, about fifteen checks, before it makes its change.
        /// </summary>
        private const double Interval = 20;
        private readonly SPList list;

        public CacheDependencyTests()
        {
            // xUnit builds a new instance for each test, so no test sees another test's items,
            // fields or title changes.
            this.list = NewList();
        }

        private static SPList NewList()
        {
            var webApplication = new SPWebApplication(SPFarm.Local.Services.GetValue<SPWebService>(string.Empty));
            // A new GUID gives each web application its own host name, so lists made by different
            // tests or by UniqueIdsDifferPerListAndPerItem don't share an address.
            webApplication.AlternateUrls.Add(new SPAlternateUrl(new Uri("http://cache-" + Guid.NewGuid().ToString("N") + ".test")));
            var web = webApplication.Sites.Add("/", "owner", "owner@example.test").RootWeb;
            // Lists.Add returns the new list's id, and indexing Lists with it gives the list
            // itself.
            return web.Lists[web.Lists.Add("Tasks", "To do", SPListTemplateType.GenericList)];
        }

        private SPListItem AddItem()
        {
            var item = this.list.Items.Add();
            // Saving the new item is the change that the list dependency is expected to notice
            // when AddItem is passed to Stays.
            item.Update();
            return item;
        }

        private static string Cache(CacheDependency dependency)
        {
            // A fresh key per call keeps entries apart when one test caches twice, as the
            // item-change test does for Update and then Delete.
            var key = Guid.NewGuid().ToString();
            HttpRuntime.Cache.Insert(key, "content", dependency);
            return key;
        }

        /// <summary>
        /// Tells whether the entry stays for fifteen checks, or, with change, whether it is gone within three seconds of it.
        /// </summary>
        private static bool Stays(string key, Action change = null)
        {
            Thread.Sleep(TimeSpan.FromMilliseconds(Interval * 15));
            if (change != null)
            {
                change();
                // Polls every 10 ms for at most 3000 ms and stops as soon as the entry is gone, so
                // a dropped entry makes Stays return false without waiting out the full three
                // seconds.
                for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 3000 && HttpRuntime.Cache[key] != null;)
                {
                    Thread.Sleep(10);
                }
            }

            // Without a change this only tells whether the entry lasted the 300 ms wait, meaning
            // the dependency fired on no change.
            return HttpRuntime.Cache[key] != null;
        }

        [Fact]
        public void ListDependencyDropsTheEntryWhenAnItemIsAdded()
        {
            Assert.False(Stays(Cache(new SPListCacheDependency(this.list, false, false, Interval)), () => this.AddItem()));
        }

        [Fact]
        public void ListDependencyDropsTheEntryWhenAnItemChangesOrIsDeleted()
        {
            var item = this.AddItem();
            // item.Update and item.Delete are passed as method groups, so Stays runs them only
            // after its 300 ms wait.
            Assert.False(Stays(Cache(new SPListCacheDependency(this.list, false, false, Interval)), item.Update));
            Assert.False(Stays(Cache(new SPListCacheDependency(this.list, false, false, Interval)), item.Delete));
        }

        [Fact]
        public void ListDependencyFollowsPropertiesOnlyWhenAsked()
        {
            Action rename = () =>
            {
                this.list.Title += "!";
                this.list.Update();
            };

            // The tests expect the first flag to make a list property change drop the entry and
            // the second flag to leave the entry in place for such a change.
            Assert.True(Stays(Cache(new SPListCacheDependency(this.list, false, true, Interval)), rename));
            Assert.False(Stays(Cache(new SPListCacheDependency(this.list, true, false, Interval)), rename));
        }

        [Fact]
        public void ListDependencyFollowsTheSchemaOnlyWhenAsked()
        {
            // The tests expect the second flag to make a new field drop the entry, while the first
            // flag alone lets the entry stay.
            Assert.True(Stays(Cache(new SPListCacheDependency(this.list, true, false, Interval)), () => this.list.Fields.Add("Due", SPFieldType.DateTime, false)));
            Assert.False(Stays(Cache(new SPListCacheDependency(this.list, false, true, Interval)), () => this.list.Fields.Add("Owner", SPFieldType.Text, false)));
        }

        [Fact]
        public void ListDependencyDropsTheEntryWhenTheListIsDeleted()
        {
            Assert.False(Stays(Cache(new SPListCacheDependency(this.list, false, false, Interval)), this.list.Delete));
        }

        [Fact]
        public void ListDependencyStopsCheckingOnceItsEntryIsRemoved()
        {
            var dependency = new SPListCacheDependency(this.list, false, false, Interval);
            // The entry is removed right after insertion, so the item added next must not set
            // HasChanged once the dependency has been detached from the cache.
            HttpRuntime.Cache.Remove(Cache(dependency));

            this.AddItem();
            Thread.Sleep(TimeSpan.FromMilliseconds(Interval * 15));

            Assert.False(dependency.HasChanged);
        }

        [Fact]
        public void ItemDependencyDropsTheEntryOnANewVersionOnly()
        {
            var item = this.AddItem();
            var other = this.AddItem();

            // A second version, so that the oldest version is not the newest one.
            item.Update();

            // Saving a different item of the same list must leave the entry, while saving the
            // watched item must drop it.
            Assert.True(Stays(Cache(new SPListItemCacheDependency(item, Interval)), other.Update));
            Assert.False(Stays(Cache(new SPListItemCacheDependency(item, Interval)), item.Update));
        }

        [Fact]
        public void ItemDependencyDropsTheEntryWhenTheItemIsDeleted()
        {
            var item = this.AddItem();

            Assert.False(Stays(Cache(new SPListItemCacheDependency(item, Interval)), item.Delete));
        }

        [Fact]
        public void UniqueIdsDifferPerListAndPerItem()
        {
            var first = this.AddItem();
            var second = this.AddItem();

            // These use the constructors without an interval; two different lists, and two items
            // of one list, must give unequal ids.
            Assert.NotEqual(new SPListCacheDependency(this.list).GetUniqueID(), new SPListCacheDependency(NewList()).GetUniqueID());
            Assert.NotEqual(new SPListItemCacheDependency(first).GetUniqueID(), new SPListItemCacheDependency(second).GetUniqueID());
        }
    }
}
