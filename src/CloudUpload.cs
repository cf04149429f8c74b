/*
 * Links one mail item's attachment folder to the sync service. It registers the folder for
 * syncing, reports a sync status for each attachment, and asks the server for an invitation link
 * with the configured expiry. All server calls go through the supplied ServerCommunicationImpl,
 * and every path comes from MailAttachmentsFs.
 */
using System.Collections.Generic;
using System.IO;
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.Resources;
using AgentOutlookAddIn.ServerMirrors;

namespace AgentOutlookAddIn
{
    public class CloudUpload
    {
        private readonly MailAttachmentsFs fs;
        private readonly MailItemAccessor mail;
        private readonly ApplicationConfig applicationConfig;
        private readonly ServerCommunicationImpl serverCommunication;

        public CloudUpload(ServerCommunicationImpl serverCommunication, MailItemAccessor mail
            , MailAttachmentsFs fs, ApplicationConfig applicationConfig)
        {
            this.fs = fs;
            this.mail = mail;
            this.applicationConfig = applicationConfig;
            this.serverCommunication = serverCommunication;
        }

        public void StartSyncingAttachedFiles()
        {
            // Adding the folder only when it is not already synced stops a second call from
            // registering it twice.
            if (!serverCommunication.IsFolderSynced(fs.AttachmentsFs.FolderAttachedfilesPath))
                serverCommunication.AddFolderToSync(fs.AttachmentsFs.FolderAttachedfilesPath);
        }

        public List<SyncStatus> GetMailFilesSyncStatus()
        {
            // One status is added per attachment, in metadata order, so index i of the result
            // belongs to attachment i.
            List<SyncStatus> statuses = new List<SyncStatus>(mail.MetaAttachmentsData.Attachments.Count);
            foreach (var attachedFile in mail.MetaAttachmentsData.Attachments)
                statuses.Add(serverCommunication.GetSyncStatus(Path.Combine(fs.FolderAttachedMailPath, attachedFile.Name)));
            return statuses;
        }

        public string CreateInvitation()
        {
            return serverCommunication.CreateInvitation(fs.FolderAttachedMailPath, applicationConfig.ThePluginSettings.FilesExpiry);
        }
    }
}
