namespace AgentOutlookAddIn
{
    /// <summary>
    /// A file that becomes a cloud attachment: a local file or an attachment of the mail.
    /// </summary>
    public interface Attachment
    {
        void CopyTo(string path);
        long GetSize();
        string GetFileName();
    }
}
