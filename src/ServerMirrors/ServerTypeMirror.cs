using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerEvents.Events;

namespace AgentOutlookAddIn.ServerMirrors
{
    /// <summary>
    /// Keeps the server type in step with the agent: it is read again each time the server comes
    /// up and on each ServerTypeChanged event. Every other mirror waits for its change.
    /// </summary>
    class ServerTypeMirror : ServerType
    {
        private readonly ServerCommunicationImpl serverCommunication;

        public ServerTypeMirror(ServerCommunicationImpl serverCommunication)
        {
            this.serverCommunication = serverCommunication;
            serverCommunication.ServerIsUp += Refresh;
            EventServerTypeChanged.HandleServerTypeChanged += EventServerType_Changed;
        }

        private void EventServerType_Changed(object sender, EventArgsDeserializable<ServerType> e)
        {
            Refresh();
        }

        private void Refresh()
        {
            ServerType serverType = serverCommunication.GetServerType();
            this.TheMode = serverType.TheMode;
            this.TheName = serverType.TheName;
            OnChange();
        }
    }
}
