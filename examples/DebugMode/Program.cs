/*
 * Does SharePoint's part: activates and then deactivates the DebugMode feature on a web
 * application of the SharePoint stand-in, printing the web application's modifications after each.
 */
using System;
using Debug.Features.DebugMode;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Examples
{
    public static class Program
    {
        public static void Main()
        {
            var webApplication = new SPWebApplication(SPFarm.Local.Services.GetValue<SPWebService>(string.Empty));
            // Adds a modification that has its own owner before activation, so the printouts show
            // whether activation and deactivation leave modifications they did not add.
            webApplication.WebConfigModifications.Add(new SPWebConfigModification("add[@key='Theme']", "configuration/appSettings") { Owner = "Theme", Value = "<add key='Theme' value='Dark' />" });
            // Sets Feature.Parent to the web application, as SharePoint does for a feature scoped
            // to one.
            var properties = new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = webApplication } };
            var receiver = new DebugModeEventReceiver();

            // Activation and deactivation run on the same properties, and each is followed by a
            // printout.
            receiver.FeatureActivated(properties);
            Show("Activated", webApplication);
            receiver.FeatureDeactivating(properties);
            Show("Deactivated", webApplication);
        }

        private static void Show(string state, SPWebApplication webApplication)
        {
            // The count is what the web service last applied, while the loop lists the web
            // application's current collection. The two differ if Update or
            // ApplyWebConfigModifications was not called after a change.
            Console.WriteLine(state + ": " + webApplication.AppliedWebConfigModifications.Count + " modifications applied");
            foreach (var modification in webApplication.WebConfigModifications)
            {
                Console.WriteLine("  " + modification.Owner + ": " + modification.Path + " " + modification.Name + " = " + modification.Value);
            }
        }
    }
}
