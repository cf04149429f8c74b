using System;
using System.Collections.Generic;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// What the add-in keeps with a mail: its cloud files, where they are and what the user
    /// answered when asked.
    /// </summary>
    public class MetaAttachments
    {
        public enum AskMeOptions { Default, Yes, No }

        public MetaAttachments()
        {
            MailId = Guid.NewGuid().ToString();
            PendingFolderName = MailId;
            RestoreToDefaults();
        }

        /// <summary>
        /// Names the pending folder of the mail's files.
        /// </summary>
        public string MailId { get; set; }
        public string PendingFolderName { get; set; }
        /// <summary>
        /// Empty until the mail is sent and its files move to the attached folder.
        /// </summary>
        public string AttachedFolderName { get; set; }
        public List<metaAttachmentsFile> Attachments { get; set; }
        public long Size { get; set; }
        public bool Sent { get; set; }
        public AskMeOptions AskMeIfConfiguredHistory { get; set; }
        public AskMeOptions AskMeIfWarningHistory { get; set; }

        /// <summary>
        /// Forgets the files and answers; the mail keeps its id.
        /// </summary>
        public void RestoreToDefaults()
        {
            AttachedFolderName = string.Empty;
            Attachments = new List<metaAttachmentsFile>();
            Size = 0;
            Sent = false;
            AskMeIfConfiguredHistory = AskMeOptions.Default;
            AskMeIfWarningHistory = AskMeOptions.Default;
        }
    }

    public class metaAttachmentsFile
    {
        public metaAttachmentsFile(string name, long size)
        {
            Name = name;
            Size = size;
        }

        public string Name { get; set; }
        public long Size { get; set; }
    }
}
