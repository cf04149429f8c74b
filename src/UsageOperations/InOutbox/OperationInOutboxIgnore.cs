/*
 * Outbox handler that leaves pending mail alone: it reports the mail as not sent, with an empty
 * sync-status list rather than null.
 */
using AgentOutlookAddIn.ComAccessors;
using System.Collections.Generic;

namespace AgentOutlookAddIn.UsageOperations.InOutbox
{
    class OperationInOutboxIgnore : IOperationInOutbox
    {
        public void HandlePendingMail(MailItemAccessor mail, UserSessionAccessor session, out List<SyncStatus> mailSyncStatus, out bool isMailSent)
        {
            isMailSent = false;
            mailSyncStatus = new List<SyncStatus>();
        }
    }
}
