/*
 * Stand-in for the SharePoint server object model (Microsoft.SharePoint): the request context.
 * Outside a request, as everywhere here, Current is null.
 */
namespace Microsoft.SharePoint
{
    public class SPContext
    {
        private SPContext()
        {
        }

        public static SPContext Current { get; private set; }

        public SPWeb Web { get; private set; }

        public SPSite Site { get; private set; }

        public static SPContext GetContext(SPWeb web)
        {
            return new SPContext { Web = web, Site = web.Site };
        }
    }
}
