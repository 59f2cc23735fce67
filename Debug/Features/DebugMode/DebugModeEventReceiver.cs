/*
 * Supplies the web.config changes that turn on debugging for a SharePoint web application: the
 * SafeMode CallStack attribute, customErrors mode Off and compilation debug true. They are exposed
 * through the GetModifications override.
 */
using System;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using System.Runtime.InteropServices;

namespace Debug.Features.DebugMode
{
  [Guid("dd7fbdcc-2750-4b11-a454-a5bfaa5da08d")]
  public class DebugModeEventReceiver : WebConfigModificationFeatureReceiver
  {
    /// <summary>
    /// Set as the Owner of all three modifications, which is how SharePoint tells which entries
    /// belong together.
    /// </summary>
    private const string Owner = "DebugModeEventReceiver";

    protected override SPWebConfigModification[] GetModifications()
    {
      // Clone copies only the array, so callers cannot rearrange the shared static list, but the
      // modification objects themselves are still shared.
      return (SPWebConfigModification[])Modifications.Clone();
    }



    private static readonly SPWebConfigModification[] Modifications =
      new[]{
      new SPWebConfigModification("CallStack", "configuration/SharePoint/SafeMode") {
        Owner = Owner,
        Sequence = 0,
        Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute,
        Value = "true" },
      new SPWebConfigModification("mode", "configuration/system.web/customErrors") {
        Owner = Owner,
        Sequence = 0,
        Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute,
        Value = "Off" },
      new SPWebConfigModification("debug", "configuration/system.web/compilation") {
        Owner = Owner,
        Sequence = 0,
        Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute,
        Value = "true" }
    };
  }
}
