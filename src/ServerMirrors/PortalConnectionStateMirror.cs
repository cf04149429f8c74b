/*
 * Keeps a local PortalConnectionState in step with the server. Connection-state events copy the
 * pushed state, and a switch of the server type to portal mode pulls the current state through
 * ServerCommunicationImpl. Both paths raise Changed after updating; in other modes the last known
 * state is kept.
 */
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerEvents.Events;

namespace AgentOutlookAddIn.ServerMirrors
{
    class PortalConnectionStateMirror : PortalConnectionState
    {
        private readonly ServerCommunicationImpl serverCommunication;
        private readonly ServerType serverType;

        public PortalConnectionStateMirror(ServerCommunicationImpl serverCommunication,
            ServerType serverType)
        {
            this.serverCommunication = serverCommunication;
            this.serverType = serverType;

            EventPortalConnectionStateChanged.HandlePortalConnectionStateChanged += EventPortalConnectionState_Changed;
            serverType.Changed += ServerType_Changed;
        }

        private void ServerType_Changed(object sender, System.EventArgs e)
        {
            // Only a change into portal mode triggers a fetch from the server.
            if (this.serverType.TheMode == ServerType.Mode.portal)
            {
                PortalConnectionState pcs = serverCommunication.GetPortalConnectionState();
                this.CurrentState = pcs.CurrentState;
                this.OnChange();
            }
        }

        void EventPortalConnectionState_Changed(object sender, EventArgsDeserializable<PortalConnectionState> e)
        {
            this.CurrentState = e.TheObject.CurrentState;
            this.OnChange();
        }
    }
}
