/*
 * Mirrors the server's sync status. Pushed sync-status events copy the new value, and a
 * server-type change into portal mode fetches the current status; either path then raises Changed
 * for local listeners.
 */
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerEvents.Events;

namespace AgentOutlookAddIn.ServerMirrors
{
    public class SyncStatusMirror : NetworkObjects.SyncStatus
    {
        private readonly ServerCommunicationImpl serverCommunication;
        private readonly ServerType serverType;

        public SyncStatusMirror(ServerCommunicationImpl serverCommunication,
            ServerType serverType)
        {
            this.serverType = serverType;
            EventSyncStatusChanged.HandleSyncStatusChanged += SyncStatus_Changed;
            this.serverType.Changed += ServerType_Changed;
            this.serverCommunication = serverCommunication;
        }

        void ServerType_Changed(object sender, System.EventArgs e)
        {
            // A change to any other mode leaves Status at its last value and raises nothing.
            if (this.serverType.TheMode == ServerType.Mode.portal)
            {
                NetworkObjects.SyncStatus ss = serverCommunication.GetSyncStatus();
                this.Status = ss.Status;
                this.OnChange();
            }
        }

        void SyncStatus_Changed(object sender, EventArgsDeserializable<NetworkObjects.SyncStatus> e)
        {
            // Only Status is copied from the event's object before this mirror's own listeners are
            // notified.
            this.Status = e.TheObject.Status;
            this.OnChange();   
        }
    }
}
