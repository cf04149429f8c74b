/*
 * Update ignores the statuses it is given, so no reminder is raised. ClearHistory still clears the
 * reminder, as OperationRemindUnsentMailsSyncStatus does.
 */
using System.Collections.Generic;

namespace AgentOutlookAddIn.UsageOperations.RemindUnsentMails
{
    /// <summary>
    /// Reminds of nothing.
    /// </summary>
    public class OperationRemindUnsentMailsNone : IOperationRemindUnsentMails
    {
        public void Update(UnsentMailsReminder unsentMailsReminder, List<List<SyncStatus>> allMailsStatuses)
        {
        }

        public void ClearHistory(UnsentMailsReminder unsentMailsReminder)
        {
            unsentMailsReminder.Clear();
        }
    }
}
