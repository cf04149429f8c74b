/*
 * One send attempt that reports through out parameters whether to delay the mail, whether to list
 * it, and the moved mail.
 */
using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn.UsageOperations.Send
{
    public interface IOperationSend
    {
        void TrySend(MailItemAccessor mail, UserSessionAccessor session, FolderAccessor outboxFolder, FolderAccessor deletedFolder,
            out bool delayMail, out bool addMailtoList, out MailItemAccessor movedMail);
    }
}
