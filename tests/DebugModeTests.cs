/*
 * Checks a feature receiver that edits the web.config modifications of a web application.
 * Activation must append three EnsureAttribute modifications under its own owner, apply them and
 * save them. Deactivation must then remove just those three, even when the list holds equal copies
 * rather than the same instances, and a modification with another owner must stay.
 */
using System.Linq;
using Debug.Features.DebugMode;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace Tests
{
    public class DebugModeTests
    {
        [Fact]
        public void ActivatingAddsTheDebugModificationsAndDeactivatingRemovesOnlyThem()
        {
            var webApplication = new SPWebApplication(SPFarm.Local.Services.GetValue<SPWebService>(string.Empty));
            // A modification with another owner is added first, so the later checks can show that
            // deactivation leaves it in place.
            var own = new SPWebConfigModification("add[@key='Theme']", "configuration/appSettings") { Owner = "Theme" };
            webApplication.WebConfigModifications.Add(own);
            var properties = new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = webApplication } };
            var receiver = new DebugModeEventReceiver();

            receiver.FeatureActivated(properties);

            // Skip(1) passes over that first modification; the receiver's three follow it in the
            // asserted order.
            var added = webApplication.WebConfigModifications.Skip(1).ToList();
            Assert.Equal(
                new[] { "configuration/SharePoint/SafeMode/@CallStack=true", "configuration/system.web/customErrors/@mode=Off", "configuration/system.web/compilation/@debug=true" },
                added.Select(m => m.Path + "/@" + m.Name + "=" + m.Value));
            Assert.All(added, m => Assert.Equal("DebugModeEventReceiver", m.Owner));
            Assert.All(added, m => Assert.Equal(SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute, m.Type));
            Assert.Equal(webApplication.WebConfigModifications, webApplication.AppliedWebConfigModifications);
            Assert.Equal(webApplication.WebConfigModifications, webApplication.SavedWebConfigModifications);

            // As SharePoint loads them again from its configuration database: equal modifications, other instances.
            foreach (var m in added)
            {
                webApplication.WebConfigModifications.Remove(m);
                // The loop iterates the copied list, so the collection can change inside it. The
                // new instances make deactivation match modifications by their values, not by
                // reference.
                webApplication.WebConfigModifications.Add(new SPWebConfigModification(m.Name, m.Path) { Owner = m.Owner, Type = m.Type, Value = m.Value });
            }

            receiver.FeatureDeactivating(properties);

            Assert.Equal(new[] { own }, webApplication.WebConfigModifications);
            Assert.Equal(new[] { own }, webApplication.AppliedWebConfigModifications);
            Assert.Equal(new[] { own }, webApplication.SavedWebConfigModifications);
        }
    }
}
