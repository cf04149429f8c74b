/*
 * Update gets one list of sync statuses per mail. ClearHistory resets the reminder.
 */
using System.Collections.Generic;

namespace AgentOutlookAddIn.UsageOperations.RemindUnsentMails
{
    public interface IOperationRemindUnsentMails
    {
        void Update(UnsentMailsReminder unsentMailsReminder, List<List<SyncStatus>> allMailsStatuses);
        void ClearHistory(UnsentMailsReminder unsentMailsReminder);
    }
}
