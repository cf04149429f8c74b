using System;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// Texts and formats in the language that mails are written in.
    /// </summary>
    public interface IMailFormatterLocalizer : IFormatProvider
    {
        string GetString(string name);
    }
}
