/*
 * Moves mail attachments into files managed by MailAttachmentsFs, records each one in the mail's
 * attachment metadata, and then has the mail formatter write its header. The constructor analyzes
 * the mail first. If the formatter finds no valid header, the constructor clears the stored files
 * and resets the metadata, so conversion starts from an empty list.
 */
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.ServerMirrors;
using System.IO;

namespace AgentOutlookAddIn
{
    public class MailAttacher
    {
        private const string PR_ATTACHMENT_HIDDEN = "http://schemas.microsoft.com/mapi/proptag/0x7FFE000B";
        private MailItemAccessor mail;
        private MailFormatter mailFormatter;
        private MailAttachmentsFs fs;

        public MailAttacher(ServerCommunicationImpl serverCommunication, MailItemAccessor mail, ApplicationConfig applicationConfig)
        {
            this.mail = mail;
            this.mailFormatter = new MailFormatterFactory().GetMailFormatter(mail, applicationConfig);
            this.mailFormatter.Analyze();
            this.fs = new MailAttachmentsFs(serverCommunication, mail, applicationConfig);

            if (!this.mailFormatter.HasValidHeader())
            {
                this.fs.CleanMail();
                this.mail.MetaAttachmentsData.RestoreToDefaults();
            }
        }

        private void BuildMailHeader()
        {   
            this.mailFormatter.BuildHeader();
        }

        private void AddAttachedFile(Attachment attachment) 
        {
            // Copies the file into the pending area and records the returned path with the file's
            // size; the metadata total grows by the same size.
            string filePath = this.fs.CopyToPendingMailFiles(attachment);
            this.mail.MetaAttachmentsData.Attachments.Add(new metaAttachmentsFile(filePath, attachment.GetSize()));
            this.mail.MetaAttachmentsData.Size += attachment.GetSize();
        }

        public void ConvertAllAttachments() 
        {
            int i = 1;
            // The index advances only past inline attachments; after a delete, the next attachment
            // moves into the same slot. For example, with inline, file, file: index 1 is skipped,
            // the file at 2 is converted and deleted, and the last one then sits at 2 and is
            // converted too.
            while (i <= mail.Attachments.Count)
            {
                AttachmentAccessor a = mail.Attachments[i];
                if (a.IsInline())
                {
                    i++;
                }
                else
                {
                    Attachment att = new PhysicalAttachment(a); 
                    AddAttachedFile(att);
                    a.Delete();
                }
            }
            // The header is built only when some attachment was recorded, but the metadata is
            // saved in every case.
            if (this.mail.MetaAttachmentsData.Attachments.Count > 0)
            {
                this.BuildMailHeader();
            }
            this.mail.SaveMetaAttachments();
        }

        public void AttachLocalFiles(string[] filePathes)
        {
            foreach (string file in filePathes)
            {
                AddAttachedFile(new LocalAttachment(new FileInfo(file)));
            }

            // The header is rebuilt after the loop, however many paths were given.
            this.BuildMailHeader();
        }

    }
}
