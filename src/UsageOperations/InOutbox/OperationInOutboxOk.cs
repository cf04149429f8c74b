using System.Collections.Generic;
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.ServerMirrors;

namespace AgentOutlookAddIn.UsageOperations.InOutbox
{
    /// <summary>
    /// Sends a pending mail once every one of its files is synced; until then it stays in the
    /// Outbox. A mail left with no cloud attachments is sent as it is.
    /// </summary>
    public class OperationInOutboxOk : IOperationInOutbox
    {
        private readonly ServerCommunicationImpl serverCommunication;
        private readonly ApplicationConfig applicationConfig;

        public OperationInOutboxOk(ServerCommunicationImpl serverCommunication, ApplicationConfig applicationConfig)
        {
            this.serverCommunication = serverCommunication;
            this.applicationConfig = applicationConfig;
        }

        public void HandlePendingMail(MailItemAccessor mail, UserSessionAccessor session, out List<SyncStatus> mailSyncStatus, out bool isMailSent)
        {
            MailSender mailSender = new MailSender(serverCommunication, mail, applicationConfig);
            mailSyncStatus = mailSender.GetSyncStatus();
            isMailSent = false;

            if (mail.MetaAttachmentsData.Attachments.Count == 0)
            {
                mailSender.Send();
                isMailSent = true;
            }
            else if (mailSyncStatus.TrueForAll(x => x.Status == SyncStatus.StatusEnum.SYNCED))
            {
                mailSender.DoBeforeSend();
                mailSender.Send();
                isMailSent = true;
            }
        }
    }
}
