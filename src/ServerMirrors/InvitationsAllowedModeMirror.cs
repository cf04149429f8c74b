/*
 * Keeps a local copy of the invitation permissions in step with the server. It copies the flags
 * from each pushed change event, and when the server type switches to portal mode it fetches them
 * from the server instead. Both paths end in OnChange, so subscribers to Changed see each update.
 */
using System;
using AgentOutlookAddIn.NetworkObjects;
using InvitationsAllowedMode = AgentOutlookAddIn.NetworkObjects.InvitationsAllowedMode;

namespace AgentOutlookAddIn.ServerMirrors
{
    internal class InvitationsAllowedModeMirror : InvitationsAllowedMode
    {
        readonly ServerCommunicationImpl serverCommunication;
        readonly ServerType serverType;

        public InvitationsAllowedModeMirror(ServerCommunicationImpl serverCommunication, ServerType serverType)
        {
            this.serverType = serverType;
            ServerEvents.Events.EventInvitationsAllowedModeChanged.HandleInvitationsAllowedModeChanged += CloudSyncParams_Changed;
            this.serverType.Changed += ServerType_Changed;
            this.serverCommunication = serverCommunication;
        }

        void ServerType_Changed(object sender, EventArgs e)
        {
            // Other server modes leave the current flags untouched.
            if (serverType.TheMode == ServerType.Mode.portal)
            {
                // A fresh server query whose result only supplies the two flags copied below.
                InvitationsAllowedMode mode = serverCommunication.GetInvitationPublicLinkAllowedMode();
                this.InvitationsAllowedEnabled = mode.InvitationsAllowedEnabled;
                this.PublicInvitationsAllowedEnabled = mode.PublicInvitationsAllowedEnabled;
                OnChange();
            }
        }

        void CloudSyncParams_Changed(object sender, ServerEvents.Events.EventArgsDeserializable<InvitationsAllowedMode> e)
        {
            this.InvitationsAllowedEnabled = e.TheObject.InvitationsAllowedEnabled;
            this.PublicInvitationsAllowedEnabled = e.TheObject.PublicInvitationsAllowedEnabled;
            OnChange();
        }
    }
}
