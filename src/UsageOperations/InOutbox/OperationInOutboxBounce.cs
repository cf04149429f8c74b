/*
 * Bounces a pending outbox mail back to its sender instead of delivering it. It strips meta
 * attachments, logs the failure, turns the mail back to the sender, adds an error header with the
 * failure message, and sends it.
 */
using System.Collections.Generic;
using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn.UsageOperations.InOutbox
{
    internal class OperationInOutboxBounce : IOperationInOutbox
    {
        private ApplicationConfig applicationConfig;
        private string failureMessage;

        public OperationInOutboxBounce(ApplicationConfig _applicationConfig, string _failureMessage)
        {
            applicationConfig = _applicationConfig;
            failureMessage = _failureMessage;
        }

        public void HandlePendingMail(MailItemAccessor mail, UserSessionAccessor session, out List<SyncStatus> mailSyncStatus, out bool isMailSent)
        {
            isMailSent = false;
            mail.ClearMetaAttachments();
            AddinLogger.Instance.Log(AddinLogger.LogPriority.Info, " Failed Sending mail exception:" +
                failureMessage + " To:"+mail.To+" Subject: "+mail.Subject);
            
            mail.TurnBackToSender(session);

            // The formatter is chosen after the mail is turned back, so the header goes onto the
            // returned mail.
            MailFormatter MailFormatter = new MailFormatterFactory().GetMailFormatter(mail, applicationConfig);
            MailFormatter.BuildErrorHeader(failureMessage);
            mail.Send();
            isMailSent = true;
            // A bounced mail reports no sync statuses.
            mailSyncStatus = new List<SyncStatus>();
        }
    }
}
