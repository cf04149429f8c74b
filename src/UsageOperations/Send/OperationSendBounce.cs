/*
 * Sends a mail that failed to go out back to its sender with an error block at the top of its
 * body, and tells the caller neither to delay it nor to add it to the list.
 */
using System;

namespace AgentOutlookAddIn.UsageOperations.Send
{
    class OperationSendBounce : IOperationSend
    {
        private ApplicationConfig applicationConfig;
        private String failureMessage;

        public OperationSendBounce(ApplicationConfig _applicationConfig, String _failureMessage)
        {
            applicationConfig = _applicationConfig;
            failureMessage = _failureMessage;
        }

        public void TrySend(ComAccessors.MailItemAccessor mail, ComAccessors.UserSessionAccessor session,
            ComAccessors.FolderAccessor outboxFolder, ComAccessors.FolderAccessor deletedFolder,
            out bool delayMail, out bool addMailtoList, out ComAccessors.MailItemAccessor movedMail)
        {
            // Metadata is cleared before the mail goes back to the sender.
            mail.ClearMetaAttachments();

            AddinLogger.Instance.Log(AddinLogger.LogPriority.Info, " Failed Sending mail exception:" + failureMessage + " To:" + mail.To + " Subject: " + mail.Subject);

            mail.TurnBackToSender(session);

            MailFormatter TheHtmlMailFormatter = new MailFormatterFactory().GetMailFormatter(mail, applicationConfig);
            TheHtmlMailFormatter.BuildErrorHeader(failureMessage);

            delayMail = false;
            addMailtoList = false;
            // The same mail object comes back as movedMail; no copy is made here.
            movedMail = mail;

        }

    }
}
