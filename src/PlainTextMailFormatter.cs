/*
 * Edits the plain-text body of a mail around a header that lists uploaded attachments and ends
 * with an invitation link. Analyze must run first: it sets url and header and splits the current
 * body at the first url into an existing header and the rest, which later calls reuse. BuildHeader
 * writes a fresh header before that rest, AddInvitationToHeader swaps the url placeholder for the
 * real invitation, RemoveHeader drops a found header, and BuildErrorHeader prepends an error block
 * to the body as it stands.
 */
using System;
using System.Text;
using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn
{
    class PlainTextMailFormatter : MailFormatter
    {
        private string url;
        private string header;
        private string bodyAfterHeader;
        /// <summary>
        /// Placed in front of the body when no header was found, so a header built later is divided
        /// from the original text.
        /// </summary>
        private const string headerBodySeperator = "\r\n.....................................................................................\r\n";

        private MailItemAccessor mail;
        private ApplicationConfig applicationConfig;
        private IMailFormatterLocalizer localizer;

        public PlainTextMailFormatter(MailItemAccessor _mail, ApplicationConfig _applicationConfig, IMailFormatterLocalizer _localizer)
        {
            mail = _mail;
            applicationConfig = _applicationConfig;
            localizer = _localizer;
        }

        public void RemoveHeader()
        {
            if (this.HasValidHeader())
            {
                this.header = string.Empty;
                this.mail.Body = this.bodyAfterHeader;
            }
        }

        public void Analyze()
        {
            url = applicationConfig.TheServerType.TheName + "/invitations?share=-1";
            this.header = string.Empty;

            // Text before the marker, plus the marker itself, is the header; everything after
            // the first marker is kept as the body.
            string[] mailParts = mail.Body.Split(new string[] { url }, 2, StringSplitOptions.None);

            // Example: a body of 'Files:\r\n' + url + '\r\nHi' gives header 'Files:\r\n' + url and
            // a rest of '\r\nHi'.
            if (mailParts.Length > 1)
            {
                this.header = mailParts[0] + url;
                this.bodyAfterHeader = mailParts[1];
            }
            else
            {
                // No marker: header stays empty, so HasValidHeader is false and RemoveHeader does
                // nothing.
                this.bodyAfterHeader = (headerBodySeperator + mailParts[0]);
            }
        }

        public bool HasValidHeader()
        {
            // header is null until Analyze runs, so this is only valid afterwards.
            return !this.header.Equals(string.Empty);
        }

        public void BuildErrorHeader(string error)
        {
            string newHeader = string.Format(Resources.LocaleLanguage.PROBLEM_WHILE_UPLOADING___P1_CLOUD_DRIVE, Resources.LocaleLanguage.CLOUD_DRIVE) +
                                string.Format(Resources.LocaleLanguage.SERVER_GAVE_ERROR___P1_SERVER_ERROR, error) + "\r\n" +
                                Resources.LocaleLanguage.FROM + ": " + mail.SentOnBehalfOfName + "\r\n" +
                                Resources.LocaleLanguage.TO + ": " + mail.To + "\r\n" +
                                Resources.LocaleLanguage.SUBJECT + ": " + mail.Subject + "\r\n" +
                                Resources.LocaleLanguage.CREATED + ": " + mail.CreationTime.ToString("HH:mm MMM dd/yyyy", Resources.LocaleLanguage.Culture) + "\r\n" +
                                "-----------------------------------------------------\r\n";
            // Prepends to the current body and leaves header and bodyAfterHeader untouched.
            mail.Body = newHeader + mail.Body;
        }

        public void BuildHeader()
        {
            // More than one attachment picks the plural title and invitation strings; one or none
            // picks the singular ones.
            bool manyAttachments = mail.MetaAttachmentsData.Attachments.Count > 1;
            string format = manyAttachments ? localizer.GetString("HEADER_MULTIPLE_FILE_TITLE___P1_CLOUD_DRIVE")
                                        : localizer.GetString("HEADER_ONE_FILE_TITLE___P1_CLOUD_DRIVE");
            string headerBuilder = string.Format(format, localizer.GetString("CLOUD_DRIVE"));
            headerBuilder += ":\r\n";

            string invitationFormat = manyAttachments ? localizer.GetString("HEADER_INVITATION_MULTIPLE")
                                            : localizer.GetString("HEADER_INVITATION_ONE");

            // The invitation line ends with url as a placeholder that AddInvitationToHeader later
            // replaces.
            invitationFormat += " - " + url;
            header = headerBuilder;
            foreach (metaAttachmentsFile attachment in mail.MetaAttachmentsData.Attachments)
            {
                // Example: a file a.pdf adds the line '*a.pdf [ ' + its BytesToString size + ']'.
                this.header += ("*" + attachment.Name + " [ " + StringUtils.BytesToString(attachment.Size) + "]" + "\r\n");
            }
            this.header += invitationFormat;
            this.mail.Body = this.header + this.bodyAfterHeader;
        }

        public void AddInvitationToHeader(string invitation)
        {
            // Replace swaps every occurrence of url in the header, and the body is rebuilt from
            // the header and the saved rest.
            this.header = this.header.Replace(url, invitation);
            this.mail.Body = header + bodyAfterHeader;
        }
    }
}
