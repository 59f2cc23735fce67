/*
 * Adds a derived class's web.config modifications to the web application that a feature is
 * activated on, and takes them out again when the feature is deactivated. After each change it
 * saves the web application and then has its web service apply the saved set. A subclass supplies
 * only GetModifications, which is called again each time the modifications are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

namespace Debug
{
  /// <summary>
  /// This class handles events raised during feature activation and deactivation.
  /// </summary>
  [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
  [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
  public abstract class WebConfigModificationFeatureReceiver : SPFeatureReceiver
  {
    /// <summary>
    /// When overriden, this method supplies the list of web.config modifications to be applied.
    /// </summary>
    /// <returns>The array of modifications.</returns>
    protected abstract SPWebConfigModification[] GetModifications();
    /// <summary>
    /// Each read calls GetModifications again, so activation and deactivation each work on a
    /// separately built array.
    /// </summary>
    IEnumerable<SPWebConfigModification> Modifications
    {
      get { return GetModifications(); }
    }

    public override void FeatureActivated(SPFeatureReceiverProperties properties)
    {
      // The cast throws InvalidCastException when the feature's parent is anything other than a
      // web application.
      SPWebApplication webapp = (SPWebApplication)properties.Feature.Parent;
      foreach (var m in Modifications)
        webapp.WebConfigModifications.Add(m);
      // Update saves the collection first, because ApplyWebConfigModifications applies what was
      // saved.
      webapp.Update();
      webapp.WebService.ApplyWebConfigModifications();
    }

    public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
    {
      SPWebApplication webapp = (SPWebApplication)properties.Feature.Parent;
      // Entries are removed in reverse order and matched by Name, Path and Owner, since the array
      // is rebuilt and its objects are not the ones that were added. When nothing matches,
      // FirstOrDefault gives null and Remove finds nothing to take out.
      foreach (var m in Modifications.Reverse())
        webapp.WebConfigModifications.Remove(webapp.WebConfigModifications.FirstOrDefault(s => s.Name == m.Name && s.Path == m.Path && s.Owner == m.Owner));
      webapp.Update();
      webapp.WebService.ApplyWebConfigModifications();
    }
  }

}
