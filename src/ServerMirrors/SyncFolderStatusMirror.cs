/*
 * Keeps a local copy of the sync status of the attached files folder. The constructor subscribes
 * to the static folder-status-changed event and to the shared server type's Changed event. An
 * event copies the status from its payload. A change to portal mode queries the server for the
 * folder's status. Either path sets Status before raising OnChange.
 */
using System;
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerEvents.Events;

namespace AgentOutlookAddIn.ServerMirrors
{
    /// <summary>
    /// Keeps the sync status of the attached files folder in step with the agent, from its events
    /// and on a switch to portal mode.
    /// </summary>
    public class SyncFolderStatusMirror : SyncFolderStatus
    {
        private readonly ServerCommunicationImpl serverCommunication;
        private readonly ServerType serverType;

        public SyncFolderStatusMirror(ServerCommunicationImpl serverCommunication, ServerType serverType)
        {
            this.serverCommunication = serverCommunication;
            this.serverType = serverType;
            EventSyncFolderStatusChanged.HandleSyncFolderStatusChanged += EventSyncFolderStatus_Changed;
            this.serverType.Changed += ServerType_Changed;
        }

        private void ServerType_Changed(object sender, EventArgs e)
        {
            if (serverType.TheMode == ServerType.Mode.portal)
            {
                // The folder path comes from a new AttachmentsFs built on the same server
                // communication. A server type change to any mode other than portal leaves Status
                // untouched.
                this.Status = serverCommunication.GetSyncFolderStatus(new AttachmentsFs(serverCommunication).FolderAttachedfilesPath).Status;
                OnChange();
            }
        }

        private void EventSyncFolderStatus_Changed(object sender, EventArgsDeserializable<SyncFolderStatus> e)
        {
            this.Status = e.TheObject.Status;
            OnChange();
        }
    }
}
