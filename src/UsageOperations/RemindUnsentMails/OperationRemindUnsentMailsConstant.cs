/*
 * Reminds about unsent mails with the same text every time. Update ignores the mail statuses and
 * passes the stored message with true to the reminder. ClearHistory only clears the reminder.
 */
using System.Collections.Generic;

using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn.UsageOperations.RemindUnsentMails
{
    public class OperationRemindUnsentMailsConstant: IOperationRemindUnsentMails
    {
        string message;
        
        public OperationRemindUnsentMailsConstant(string message)
        {
            this.message = message;
        }

        public void Update(UnsentMailsReminder unsentMailsReminder, List<List<SyncStatus>> allMailsStatuses)
        {
            unsentMailsReminder.HandleUnsentMails(message, true);
        }

        public void ClearHistory(UnsentMailsReminder unsentMailsReminder)
        {
            unsentMailsReminder.Clear();
        }
    }
}
