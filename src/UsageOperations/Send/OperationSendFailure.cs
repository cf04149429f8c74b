using AgentOutlookAddIn.Gui;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn.UsageOperations.Send
{
    /// <summary>
    /// I am OperationSendFailure, performing action on failure to send the mail
    /// </summary>
    public class OperationSendFailure : IOperationSend
    {
        /// <summary>
        /// I hold the application param.
        /// </summary>
        private ApplicationConfig applicationConfig;

        /// <summary>
        /// The gui
        /// </summary>
        private GuiCollection TheGui;

        private IFormValidator askMeValidator;

        public OperationSendFailure(
            GuiCollection theGui
            , ApplicationConfig applicationConfig
            , IFormValidator askMeValidator)
        {
            this.applicationConfig = applicationConfig;
            TheGui = theGui;
            this.askMeValidator = askMeValidator;
        }

        /// <summary>
        /// Try sending an especific mail
        /// </summary>
        /// <param name="mail">The email.</param>
        /// <param name="session">The session.</param>
        /// <param name="outboxFolder">The folder.</param>
        /// <param name="deletedFolder">The folder.</param>
        /// <param name="delayMail">if set to <c>true</c> [delay mail].</param>
        /// <param name="addMailtoList">if set to <c>true</c> [add mailto list].</param>
        /// <param name="movedMail">The moved mail.</param>
        public void TrySend(ComAccessors.MailItemAccessor mail, ComAccessors.UserSessionAccessor session,
            ComAccessors.FolderAccessor outboxFolder, ComAccessors.FolderAccessor deletedFolder,
            out bool delayMail, out bool addMailtoList, out ComAccessors.MailItemAccessor movedMail)
        {
            // The out values default to sending now with nothing added or moved.
            addMailtoList = false;
            movedMail = null;
            delayMail = false;

            // We don't Upload the attachments files, we send without attaching the cloud URL
            MailFormatter HtmlMailFormatter = new MailFormatterFactory().GetMailFormatter(mail, applicationConfig);
            HtmlMailFormatter.Analyze(); // this is efficient, no reload

            if (mail.MetaAttachmentsData.Attachments.Count > 0)
            {
                // Validation is forced even when the user setting would skip it. Declining delays
                // the mail instead of sending it.
                if (askMeValidator.Execute(mail, true)) // allow user to set visibliity, and copy attachemnts
                {
                    // A new formatter is needed because the user may have changed the body during
                    // validation.
                    HtmlMailFormatter = new MailFormatterFactory().GetMailFormatter(mail, applicationConfig);
                    HtmlMailFormatter.Analyze(); // Analyze again, to see the changes made by the user
                    HtmlMailFormatter.RemoveHeader(); // Don't upload the header for each file
                    // With the header and metadata removed, the mail goes out with no cloud
                    // upload.
                    mail.ClearMetaAttachments();  // Don't upload file for CTRL+SHIFT+S
                    delayMail = false;
                }
                else
                {
                    delayMail = true;
                }
            }
        }
    }
}
