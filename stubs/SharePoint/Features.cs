/*
 * Stand-in for the SharePoint server object model (Microsoft.SharePoint): feature receivers.
 * SharePoint is the host that activates features and is not rebuilt; a caller that plays its part
 * sets the feature's parent and calls the receiver.
 */
namespace Microsoft.SharePoint
{
    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
        }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
    }

    public class SPFeature
    {
        /// <summary>
        /// Gets or sets the object the feature is activated on, such as an SPWebApplication.
        /// </summary>
        public object Parent { get; set; }
    }
}
