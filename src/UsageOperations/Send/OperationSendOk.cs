/*
 * Send handling for the working state. TrySend runs a formatter's analysis on the mail first. If
 * the mail then carries meta attachments, it asks the validator, marks and saves the mail as sent,
 * and moves it to the outbox. The outcome goes back through out parameters: whether to delay,
 * whether to track the mail, and the moved item.
 */
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn.UsageOperations.Send
{
    public class OperationSendOk : IOperationSend
    {
        private ApplicationConfig applicationConfig;
        private Gui.GuiCollection TheGui;
        private IFormValidator askMeValidator;

        public OperationSendOk(Gui.GuiCollection theGui, ApplicationConfig applicationConfig,IFormValidator askMeValidator)
        {
            this.applicationConfig = applicationConfig;
            TheGui = theGui;
            
            this.askMeValidator = askMeValidator;
        }

        public void TrySend(MailItemAccessor mail, UserSessionAccessor session, FolderAccessor outboxFolder, FolderAccessor deletedFolder, out bool delayMail, out bool addMailtoList, out MailItemAccessor movedMail)
        {
            // These defaults mean an ordinary send: no delay, nothing to track and no moved item.
            delayMail = false;
            addMailtoList = false;
            movedMail = null;

            new MailFormatterFactory().GetMailFormatter(mail, applicationConfig).Analyze();
            if (mail.MetaAttachmentsData.Attachments.Count != 0)
            {
                // Any mail with meta attachments is delayed, even when it is already marked sent
                // or the validator declines; in those cases only the marking and move are skipped.
                delayMail = true;
                // Sent is checked first, so a mail already handled is not put to the validator
                // again.
                if (!mail.MetaAttachmentsData.Sent && askMeValidator.Execute(mail, true))
                {
                    mail.MetaAttachmentsData.Sent = true;
                    mail.SaveMetaAttachments();
                    if (mail.IsReply())
                    {
                        // For a reply, a copy is made and the original is deleted into the deleted
                        // folder, and the copy is what moves to the outbox.
                        MailItemAccessor copyMail = mail.Copy();
                        mail.Delete(deletedFolder);
                        mail = copyMail;
                        AddinLogger.Instance.Log(AddinLogger.LogPriority.Info, "Reply mail. copy before move");
                    }
                    AddinLogger.Instance.Log(AddinLogger.LogPriority.Info, "Move mail to outbox");
                    movedMail = (MailItemAccessor)mail.Move(outboxFolder);
                    addMailtoList = true;
                }

            }
        }
    }
}
