/*
 * Scans every status of every mail and collects each distinct error kind in the order it is first
 * seen. It then builds one message from the base text plus one reason per known error kind. The
 * message goes to the reminder together with a flag that tells whether any error was seen at all.
 */
using System.Collections.Generic;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn.UsageOperations.RemindUnsentMails
{
    /// <summary>
    /// Reminds of the unsent mails with the reason of each sync error found in their files.
    /// </summary>
    public class OperationRemindUnsentMailsSyncStatus : IOperationRemindUnsentMails
    {
        public void Update(UnsentMailsReminder unsentMailsReminder, List<List<SyncStatus>> allMailsStatuses)
        {
            // The flag is set by any ERROR status, even one whose kind has no reason text. The
            // reminder can then be told of errors with only the base message.
            bool errorsFound = false;
            List<SyncStatus.ErrorEnum> errors = new List<SyncStatus.ErrorEnum>();
            foreach (List<SyncStatus> mailStatuses in allMailsStatuses)
            {
                foreach (SyncStatus status in mailStatuses)
                {
                    if (status.Status == SyncStatus.StatusEnum.ERROR)
                    {
                        errorsFound = true;
                        if (!errors.Contains(status.Error))
                            errors.Add(status.Error);
                    }
                }
            }

            string message = LocaleLanguage.MAILS_CANT_BE_DELIVERD;
            // Example: mails with [ERROR/READ_ONLY] and [ERROR/OUT_OF_QUOTA, ERROR/READ_ONLY] give
            // the errors [READ_ONLY, OUT_OF_QUOTA]. The message is then the base text, then the
            // read-only reason, then the quota reason, each joined by ", ". Any other error kind
            // adds nothing.
            foreach (SyncStatus.ErrorEnum error in errors)
            {
                if (error == SyncStatus.ErrorEnum.OUT_OF_QUOTA)
                    message += ", " + string.Format(LocaleLanguage.REASON_OUT_OF_QUOTA___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
                else if (error == SyncStatus.ErrorEnum.READ_ONLY)
                    message += ", " + string.Format(LocaleLanguage.REASON_READ_ONLY___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
                else if (error == SyncStatus.ErrorEnum.REJECTED_BY_POLICY)
                    message += ", " + string.Format(LocaleLanguage.REASON_REJECTED_BY_POLICY___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
            }
            // With no errors the message is only the base text and the flag is false.
            unsentMailsReminder.HandleUnsentMails(message, errorsFound);
        }

        public void ClearHistory(UnsentMailsReminder unsentMailsReminder)
        {
            unsentMailsReminder.Clear();
        }
    }
}
