/*
 * Bridges the server event named by Id to local subscribers. Deserialize turns the event's XML
 * parameters into a PortalConnectionState, and FireEvent hands that object to the static
 * HandlePortalConnectionStateChanged event.
 */
using System;
using System.Xml.Linq;
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    public class EventPortalConnectionStateChanged : IServerEventDeserializer, IServerEventNotifier
    {
        public delegate void EventHandler(object sender, EventArgsDeserializable<AgentOutlookAddIn.NetworkObjects.PortalConnectionState> e);

        public const string Id = "PortalConnectionStateChanged";

        /// <summary>
        /// Static, so handlers are shared by all instances and reached through any of them.
        /// </summary>
        public static event EventHandler HandlePortalConnectionStateChanged;

        public void FireEvent(object eventData)
        {
            // eventData must be a PortalConnectionState, such as the result of Deserialize; any
            // other non-null object throws InvalidCastException before subscribers are checked.
            AgentOutlookAddIn.NetworkObjects.PortalConnectionState connectionState = (AgentOutlookAddIn.NetworkObjects.PortalConnectionState)eventData;
            if (HandlePortalConnectionStateChanged != null)
            {
                HandlePortalConnectionStateChanged(this, new EventArgsDeserializable<AgentOutlookAddIn.NetworkObjects.PortalConnectionState>(connectionState));
            }
        }

        public object Deserialize(XElement theParams)
        {
            AgentOutlookAddIn.NetworkObjects.PortalConnectionState ret = new AgentOutlookAddIn.NetworkObjects.PortalConnectionState();
            ret.Deserialize(theParams);
            return ret;
        }
    }
}
