/*
 * Turns a ServerTypeChanged payload into a ServerType and raises the static
 * HandleServerTypeChanged event with it. The listener calls Deserialize first and passes the
 * result to FireEvent, whose cast expects exactly that type; when there are no subscribers,
 * nothing is raised.
 */
using System.Xml.Linq;
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    class EventServerTypeChanged : IServerEventDeserializer, IServerEventNotifier
    {
        public const string Id = "ServerTypeChanged";
        public static event EventHandler HandleServerTypeChanged;

        public delegate void EventHandler(object sender, EventArgsDeserializable<ServerType> e);

        public void FireEvent(object eventData)
        {
            ServerType serverType = (ServerType) eventData;
            if (HandleServerTypeChanged != null)
                HandleServerTypeChanged(this, new EventArgsDeserializable<ServerType>(serverType));
        }

        public object Deserialize(XElement theParams)
        {
            ServerType serverType = new ServerType();
            serverType.Deserialize(theParams);
            return serverType;
        }
    }
}
