/*
 * Caches a web part's content with an SPListCacheDependency on a list of the SharePoint
 * stand-in, adds an item to the list and shows that the entry is gone.
 */
using System;
using System.Threading;
using System.Web;
using CodePlex.Jalteren.SharePoint.CacheDependencies;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Examples
{
    public static class Program
    {
        public static void Main()
        {
            var webApplication = new SPWebApplication(SPFarm.Local.Services.GetValue<SPWebService>(string.Empty));
            webApplication.AlternateUrls.Add(new SPAlternateUrl(new Uri("http://intranet")));
            var web = webApplication.Sites.Add("/", "owner", "owner@example.test").RootWeb;
            var list = web.Lists[web.Lists.Add("Announcements", "News for everyone", SPListTemplateType.GenericList)];

            HttpRuntime.Cache.Insert("news", "<ul><li>Canteen opens at noon</li></ul>", new SPListCacheDependency(list, false, false, 100));
            Thread.Sleep(500);
            Console.WriteLine("List unchanged, content cached: " + (HttpRuntime.Cache["news"] != null));

            list.Items.Add().Update();
            Thread.Sleep(500);
            Console.WriteLine("Item added, content cached: " + (HttpRuntime.Cache["news"] != null));
        }
    }
}
