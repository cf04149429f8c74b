/*
 * Holds the add-in's view of the server-side configuration. Each property is a mirror object built
 * on the same ServerCommunicationImpl. The constructor creates them in an order set by their
 * dependencies. Every mirror after the first takes the server type, and the plugin settings also
 * take the language. Because the properties have public setters, code holding this object can
 * replace a mirror later.
 */
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerMirrors;

namespace AgentOutlookAddIn
{
    public class ApplicationConfig
    {
        #region public properties

        public PluginSettings ThePluginSettings { get; set; }
        public ApplicationLanguage TheAppLanguage { get; set; }
        public ServerType TheServerType { get; set; }
        public PortalConnectionState ThePortalConnectionState { get; set; }
        public CloudFolderService TheCloudFolderService { get; set; }
        public CloudSyncMode TheCloudSyncMode { get; set; }
        public InvitationsAllowedMode TheInvitationPublicLinkAllowedMode { get; set; }
        public SyncStatusMirror TheSyncStatusMirror { get; set; }
        public SyncFolderStatusMirror TheSyncFolderStatusMirror { get; set; }

        #endregion

        #region constructor

        /// <summary>
        /// The server-type mirror has to exist before the others, since every later mirror is
        /// passed TheServerType.
        /// </summary>
        public ApplicationConfig(ServerCommunicationImpl serverCommunication)
        {
            //init mirrors
            TheServerType = new ServerTypeMirror(serverCommunication);
            TheAppLanguage = new ApplicationLanguageMirror(serverCommunication, TheServerType);
            // This runs after TheAppLanguage is assigned, because the plugin settings mirror takes
            // both the server type and the language.
            ThePluginSettings = new PluginSettingsMirror(serverCommunication, TheServerType, TheAppLanguage);
            ThePortalConnectionState = new PortalConnectionStateMirror(serverCommunication, TheServerType);
            TheCloudFolderService = new CloudFolderServiceMirror(serverCommunication, TheServerType);
            TheCloudSyncMode = new CloudSyncModeMirror(serverCommunication, TheServerType);
            TheInvitationPublicLinkAllowedMode = new InvitationsAllowedModeMirror(serverCommunication, TheServerType);
            TheSyncStatusMirror = new SyncStatusMirror(serverCommunication, TheServerType);
            TheSyncFolderStatusMirror = new SyncFolderStatusMirror(serverCommunication, TheServerType);
        }

        #endregion
    }
}
