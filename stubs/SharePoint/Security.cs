/*
 * Stand-in for the SharePoint server object model (Microsoft.SharePoint.Security): the code access
 * security attribute. Code access security is the host's; this stand-in demands nothing.
 */
using System;
using System.Security;
using System.Security.Permissions;

namespace Microsoft.SharePoint.Security
{
    [Serializable]
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class SharePointPermissionAttribute : CodeAccessSecurityAttribute
    {
        public SharePointPermissionAttribute(SecurityAction action)
            : base(action)
        {
        }

        public bool ObjectModel { get; set; }

        public override IPermission CreatePermission()
        {
            return null;
        }
    }
}
