namespace AgentOutlookAddIn
{
    /// <summary>
    /// Finds, builds and rewrites the header that lists a mail's cloud files, in the mail's body
    /// format.
    /// </summary>
    public interface MailFormatter
    {
        void Analyze();
        bool HasValidHeader();
        void RemoveHeader();
        void BuildErrorHeader(string error);
        void BuildHeader();
        void AddInvitationToHeader(string invitation);
    }
}
