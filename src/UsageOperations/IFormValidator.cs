using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn.UsageOperations
{
    /// <summary>
    /// Decides whether an operation may go on for a mail, asking the user when needed.
    /// </summary>
    public interface IFormValidator
    {
        bool Execute(MailItemAccessor mail, bool forceValidationWhenSetToNo);
        void Reset(MailItemAccessor mail);
    }
}
