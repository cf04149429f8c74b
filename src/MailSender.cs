/*
 * Prepares a mail for cloud-backed sending. When the header is valid, the constructor starts
 * syncing the attached files and, unless this was already done, moves them from the pending area
 * to the attached area. Callers then read GetSyncStatus, call DoBeforeSend to put the upload
 * invitation into the header, and finally call Send.
 */
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerMirrors;

namespace AgentOutlookAddIn
{
    class MailSender
    {
        private MailItemAccessor mail;
        private MailAttachmentsFs fs;
        private CloudUpload upload;
        private MailFormatter mailFormatter;

        public MailSender(ServerCommunicationImpl serverCommunication, MailItemAccessor mail, ApplicationConfig applicationConfig)
        {
            this.mail = mail;
            this.fs = new MailAttachmentsFs(serverCommunication, mail, applicationConfig);
            this.upload = new CloudUpload(serverCommunication, this.mail, this.fs, applicationConfig);
            this.mailFormatter = new MailFormatterFactory().GetMailFormatter(mail, applicationConfig);
            this.mailFormatter.Analyze();

            // Without a valid header, the stored files and the metadata list are cleared and no
            // syncing starts.
            if(!this.mailFormatter.HasValidHeader()) 
            {
                this.fs.CleanMail();
                this.mail.MetaAttachmentsData.Attachments.Clear();
                return;
            }

            this.upload.StartSyncingAttachedFiles();

            if (!this.fs.isAttached())
            {
                this.fs.MoveFromPendingToAttached();
            }
        }

        public System.Collections.Generic.List<SyncStatus> GetSyncStatus()
        {
            return this.upload.GetMailFilesSyncStatus();
        }

        public void DoBeforeSend(){
            this.mailFormatter.AddInvitationToHeader(this.upload.CreateInvitation());                
        }
        public void Send() {
            this.mail.Send();
        }
    }
}
