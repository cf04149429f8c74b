/*
 * Handles the server event with id cloudSyncModeChanged in two steps. Deserialize turns the event
 * parameters into a CloudSyncMode. FireEvent wraps that object in event args and passes it to the
 * static HandleCloudSyncModeChanged subscribers, which are shared by all instances.
 */
using System;
using System.Xml.Linq;
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    class EventCloudSyncModeChanged : IServerEventDeserializer, IServerEventNotifier
    {
        public delegate void EventHandler(object sender, EventArgsDeserializable<CloudSyncMode> cloudSyncArgs);

        public const string Id = "cloudSyncModeChanged";

        public static event EventHandler HandleCloudSyncModeChanged;

        public void FireEvent(object eventData)
        {
            // eventData must be the object returned by Deserialize; any other type makes this cast
            // throw.
            CloudSyncMode data = (CloudSyncMode)eventData;
            EventArgsDeserializable<CloudSyncMode> eventArgs = new EventArgsDeserializable<CloudSyncMode>(data);
            if (HandleCloudSyncModeChanged != null)
            {
                HandleCloudSyncModeChanged(this, eventArgs);
            }
        }

        public object Deserialize(XElement theParams)
        {
            CloudSyncMode cloudSyncModeEventData = new CloudSyncMode();
            cloudSyncModeEventData.Deserialize(theParams);
            return cloudSyncModeEventData;
        }
        
    }
}
