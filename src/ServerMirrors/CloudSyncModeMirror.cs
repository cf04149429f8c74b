/*
 * Keeps a local copy of the cloud sync mode. The constructor subscribes to the static
 * sync-mode-changed event and to the shared server type's Changed event. An event copies the mode
 * from its payload. A server type change fetches the mode from the server, but only in portal
 * mode. Both paths raise OnChange after updating Mode, so listeners see the new value.
 */
using System;
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerEvents.Events;

namespace AgentOutlookAddIn.ServerMirrors
{
    /// <summary>
    /// Keeps the cloud sync mode in step with the agent, from its events and on a switch to portal
    /// mode.
    /// </summary>
    class CloudSyncModeMirror : CloudSyncMode
    {
        private readonly ServerCommunicationImpl serverCommunication;
        private readonly ServerType serverType;

        public CloudSyncModeMirror(ServerCommunicationImpl serverCommunication, ServerType serverType)
        {
            this.serverCommunication = serverCommunication;
            this.serverType = serverType;
            EventCloudSyncModeChanged.HandleCloudSyncModeChanged += EventCloudSyncMode_Changed;
            this.serverType.Changed += ServerType_Changed;
        }

        private void ServerType_Changed(object sender, EventArgs e)
        {
            // For any other mode the last known Mode is kept unchanged.
            if (serverType.TheMode == ServerType.Mode.portal)
            {
                this.Mode = serverCommunication.GetCloudSyncMode().Mode;
                OnChange();
            }
        }

        private void EventCloudSyncMode_Changed(object sender, EventArgsDeserializable<CloudSyncMode> e)
        {
            this.Mode = e.TheObject.Mode;
            OnChange();
        }
    }
}
