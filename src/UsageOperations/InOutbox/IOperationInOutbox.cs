/*
 * Handles one pending mail and gives back its file sync statuses and whether it was sent.
 */
using System.Collections.Generic;
using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn.UsageOperations.InOutbox
{
    public interface IOperationInOutbox
    {
        void HandlePendingMail(MailItemAccessor mail, UserSessionAccessor session, out List<SyncStatus> mailSyncStatus, out bool isMailSent);
    }
}
