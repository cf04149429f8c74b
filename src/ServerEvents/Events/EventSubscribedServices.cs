/*
 * Handles the SubscribedServicesChanged server event. Deserialize builds a CloudFolderService from
 * the params element, and FireEvent wraps that object in EventArgsDeserializable and raises the
 * static HandleSubscribedServicesChanged event, which every subscriber shares.
 */
using System.Xml.Linq;
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    class EventSubscribedServices : IServerEventDeserializer, IServerEventNotifier
    {
        public const string Id = "SubscribedServicesChanged";
        public static event EventHandler HandleSubscribedServicesChanged;

        public delegate void EventHandler(object sender, EventArgsDeserializable<CloudFolderService> e);

        public void FireEvent(object eventData)
        {
            // A payload of any other type makes this cast throw before any subscriber is called.
            CloudFolderService cloudFolderService = (CloudFolderService) eventData;
            if (HandleSubscribedServicesChanged != null)
                HandleSubscribedServicesChanged(this, new EventArgsDeserializable<CloudFolderService>(cloudFolderService));
        }

        public object Deserialize(XElement theParams)
        {
            CloudFolderService cloudFolderService = new CloudFolderService();
            cloudFolderService.Deserialize(theParams);
            return cloudFolderService;
        }
    }
}
