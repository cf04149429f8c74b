/*
 * Wraps an IDataConnection with typed calls. Each getter sends a GET or POST to a fixed admin API
 * path, parses the XML reply with XDocument and hands its root to a new object's Deserialize,
 * while the setter serializes an object and PUTs it. Sync queries use DataSetBuilder to build
 * request bodies and DataSetParser to read attributes from the reply. The constructor hooks the
 * connection's up event so it raises ServerIsUp. It also builds a ServerEventsListener on the same
 * connection, which starts only when StartListening is called.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Runtime.CompilerServices;

using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.DataConnection;
using AgentOutlookAddIn.Network.DataProtocols;


namespace AgentOutlookAddIn.ServerMirrors
{
    // Server communication - Gets data from the server by sending xml requests.
    // Response is also an xml so it can be easily parsed to relevant objects.
    public class ServerCommunicationImpl
    {
        /// <summary>
        /// Holds the combined ServerIsUp subscribers; it stays null until the first handler is
        /// added and returns to null once all handlers are removed.
        /// </summary>
        private Action bk;
        /// <summary>
        /// Thrown by AddFolderToSync with the server's createFolderRC value as its message.
        /// </summary>
        public class SneServiceException : Exception
        {
            public SneServiceException(string message) : base(message)
            { }
        }

        private readonly IDataConnection dataConnection;
        private ServerEventsListener listener;

        /// <summary>
        /// Add and remove are synchronized on this instance, so concurrent subscriptions cannot
        /// lose handlers while the delegate chain is rebuilt.
        /// </summary>
        public event Action ServerIsUp
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { bk = (Action)Delegate.Combine(bk, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { bk = (Action)Delegate.Remove(bk, value); }
        }

        /// <summary>
        /// The listener shares this connection and error handler, but it does not start until
        /// StartListening is called.
        /// </summary>
        public ServerCommunicationImpl(IDataConnection dataConnection, IErrorHandler errorHandler)
        {
            this.dataConnection = dataConnection;
            this.dataConnection.ConnectionStateUp += new DataConnection.EventHandler(dataConnection_ServerStateIsNowUp);
            this.listener = new ServerEventsListener(dataConnection, errorHandler);
        }

        /// <summary>
        /// Forwards the connection's up notification to ServerIsUp subscribers without arguments;
        /// when nothing is subscribed, nothing happens.
        /// </summary>
        private void dataConnection_ServerStateIsNowUp(object sender, EventArgs e)
        {
            if (bk != null)
                bk();
        }

        public ApplicationLanguage GetApplicationLanguage()
        {
            ApplicationLanguage ans = new ApplicationLanguage();
            // A reply that is not valid XML makes XDocument.Parse throw to the caller; there is no
            // fallback value.
            ans.Deserialize(XDocument.Parse(dataConnection.Get("/admingui/api/config/gui/language")).Root);

            return ans;
        }

        public CloudFolderService GetCloudFolderService()
        {
            CloudFolderService ans = new CloudFolderService();
            ans.Deserialize(XDocument.Parse(dataConnection.Get("/admingui/api/status/services/sla/subscribedServices")).Root);

            return ans;
        }

        public PluginSettings GetPluginSettings()
        {
            PluginSettings pluginSettings = new PluginSettings();
            pluginSettings.Deserialize(XDocument.Parse(dataConnection.Get("/admingui/api/config/agent/outlookAddin")).Root);

            return pluginSettings;
        }

        public CloudSyncMode GetCloudSyncMode()
        {
            CloudSyncMode cloudSyncMode = new CloudSyncMode();
            cloudSyncMode.Deserialize(XDocument.Parse(dataConnection.Get("/admingui/api/config/cloudsync/mode")).Root);

            return cloudSyncMode;
        }

        public NetworkObjects.SyncStatus GetSyncStatus()
        {
            NetworkObjects.SyncStatus status = new NetworkObjects.SyncStatus();
            // Unlike the plain getters, the status is fetched by POSTing a request body built by
            // DataSetBuilder to the shared cloudsync endpoint.
            status.Deserialize(XDocument.Parse(dataConnection.Post("/admingui/api/config/cloudsync", DataSetBuilder.FormatGetCloudSyncStatus().ToString())).Root);

            return status;
        }

        public SyncFolderStatus GetSyncFolderStatus(string path)
        {
            SyncFolderStatus status = new SyncFolderStatus();
            status.Deserialize(XDocument.Parse(dataConnection.Post("/admingui/api/config/cloudsync", DataSetBuilder.FormatGetCloudSyncFolderStatus(path).ToString())).Root);

            return status;
        }

        public InvitationsAllowedMode GetInvitationPublicLinkAllowedMode()
        {
            InvitationsAllowedMode InvitationAllowedMode = new InvitationsAllowedMode();
            XDocument response = XDocument.Parse(dataConnection.Post("/admingui/api/config/cloudsync/", DataSetBuilder.FormatGetCloudSyncParams().ToString()));

            InvitationAllowedMode.Deserialize(response.Root);

            return InvitationAllowedMode;
        }

        public void SetPluginSettings(PluginSettings pluginSettings)
        {
            dataConnection.Put("/admingui/api/config/agent/outlookAddin", pluginSettings.Serialize().ToString());
        }


        public PortalConnectionState GetPortalConnectionState()
        {
            PortalConnectionState portalConnectionState = new PortalConnectionState();
            portalConnectionState.Deserialize(XDocument.Parse(dataConnection.Get("/admingui/api/status/services/BELTAZAPortal/connectionState")).Root);

            return portalConnectionState;
        }

        public ServerType GetServerType()
        {
            ServerType serverType = new ServerType();
            var jsonServerType = dataConnection.Get("/admingui/api/config/agent/serverType");
            // An empty reply is not parsed, because XDocument.Parse would throw on it; Deserialize
            // receives null instead.
            if (jsonServerType != string.Empty)
            {
                serverType.Deserialize(XDocument.Parse(jsonServerType).Root);
            }
            else
            {
                serverType.Deserialize(null);
            }

            return serverType;
        }
        public void StartListening()
        {
            // Builds an AttachmentsFs over this object and starts the listener with its
            // FolderAttachedfilesPath.
            listener.StartListening(new AttachmentsFs(this).FolderAttachedfilesPath);
        }

        public bool IsFolderSynced(string path)
        {
            // Any status other than NONE counts as synced, so a folder that is still syncing or is
            // in error also returns true.
            return !(this.GetSyncStatus(path).Status == SyncStatus.StatusEnum.NONE);
        }

        public void AddFolderToSync(string path)
        {
            var response = dataConnection.Post("/admingui/api/config/cloudsync", DataSetBuilder.FormatAddToSyncXml(path).ToString());
            var responseDoc = XDocument.Parse(response);
            
            // Succeeds when rc is "0" or when createFolderRC reports the folder is already synced.
            // For example, rc "1" with createFolderRC "FolderAlreadyExistsAndSynced" returns
            // normally, while rc "1" with any other createFolderRC throws.
            if (DataSetParser.GetValByAtt(responseDoc, "rc") != "0" && DataSetParser.GetValByAtt(responseDoc, "createFolderRC") != "LocalFolderAlreadySynced" && DataSetParser.GetValByAtt(responseDoc, "createFolderRC") != "FolderAlreadyExistsAndSynced")
            {
                throw new SneServiceException(DataSetParser.GetValByAtt(responseDoc, "createFolderRC"));
            }
        }

        public SyncStatus GetSyncStatus(string path)
        {
            SyncStatus status = new SyncStatus();
            var response = dataConnection.Post("/admingui/api/config/cloudsync", DataSetBuilder.FormatGetFileSyncedXml(path).ToString());
            var responseDoc = XDocument.Parse(response);
            // The overlay icon name in the reply alone decides Status below; the error ID is read
            // only when this name marks a sync error.
            string fileIcon = DataSetParser.GetValByAtt(responseDoc, "FileOverlayIcon");
            
            // Set first, so every branch except a recognised sync error reports NO_ERROR.
            status.Error = SyncStatus.ErrorEnum.NO_ERROR;

            if (fileIcon == "FileIconSynced")
            {
                status.Status = SyncStatus.StatusEnum.SYNCED;
            }
            else if (fileIcon == "FileIconNone")
            {
                status.Status = SyncStatus.StatusEnum.NONE;
            }
            else if (fileIcon == "FileIconSyncError")
            {
                status.Status = SyncStatus.StatusEnum.ERROR;

                // An errorID not matched below leaves Status as ERROR with Error still NO_ERROR.
                var errorId = DataSetParser.GetValByAtt(responseDoc, "errorID");
                if (errorId == "OutOfQuota")
                {
                    status.Error = SyncStatus.ErrorEnum.OUT_OF_QUOTA;
                }
                else if (errorId == "FailedFilesInReadOnlyFolder")
                {
                    status.Error = SyncStatus.ErrorEnum.READ_ONLY;
                }
                else if (errorId == "RejectedByPolicy")
                {
                    status.Error = SyncStatus.ErrorEnum.REJECTED_BY_POLICY;
                }
            }
            else
            {
                // Any icon value other than the three matched above is treated as still syncing.
                status.Status = SyncStatus.StatusEnum.SYNCING;
            }

            return status;
        }

        public string CreateInvitation(string path, double expiaryDays)
        {
            // expiaryDays goes into the request body built by DataSetBuilder, and the method
            // returns the reply's linkUrl attribute value.
            var r = dataConnection.Post("/admingui/api/config/cloudsync", DataSetBuilder.FormatCopyLinkXml(path, expiaryDays).ToString());
            return DataSetParser.GetValByAtt(XDocument.Parse(r), "linkUrl");
        }

        public string GetWorkingDir()
        {
            var r = dataConnection.Get("/admingui/api/status/agent/env/workingDir");
            // The directory is read with DataSetParser.GetVal from the reply document rather than
            // from a named attribute.
            return DataSetParser.GetVal(XDocument.Parse(r));
        }
    }
}
