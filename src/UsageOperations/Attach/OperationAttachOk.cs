/*
 * Carries out attach actions for a mail: picking files to upload, attaching a given list of files,
 * converting existing attachments, and reacting when a native attachment is added. Each path hands
 * the work to a new MailAttacher built from the shared server connection and config. It does so
 * only after the matching ask-me validator's Execute returns true. Rich-text mails are refused,
 * with a message box for the upload and convert actions and silently for native attachments.
 */
using AgentOutlookAddIn.Gui;
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerMirrors;
using System;
using System.Windows.Forms;

namespace AgentOutlookAddIn.UsageOperations.Attach
{
    public class OperationAttachOk : IOperationAttach
    {
        GuiCollection gui;
        ServerCommunicationImpl serverCommunication;
        ApplicationConfig applicationConfig;
        IFormValidator askMeValidatorForNativeAttachments = null;
        IFormValidator askMeValidatorForAddinAttachments = null;
        
        public OperationAttachOk(GuiCollection gui, ServerCommunicationImpl serverCommunication, ApplicationConfig applicationConfig, IFormValidator askMeValidatorForNativeAttachments, IFormValidator askMeValidatorForAddinAttachments)
        {
            this.gui = gui;
            this.serverCommunication = serverCommunication;
            this.applicationConfig = applicationConfig;
            this.askMeValidatorForNativeAttachments = askMeValidatorForNativeAttachments;
            this.askMeValidatorForAddinAttachments = askMeValidatorForAddinAttachments;
        }

        /// <summary>
        /// handleSelectedFiles receives the chosen file names and this mail only when the dialog
        /// returns true; cancelling does nothing.
        /// </summary>
        public void UploadWithCloudDrive(InspectorAccessor inspector, MailItemAccessor mail, Action<string[], MailItemAccessor> handleSelectedFiles)
        {
            if (mail.BodyFormat == MailItemAccessor.FormatType.Rtf)
            {
                MessageBox.Show(Resources.LocaleLanguage.RTF_NOT_SUPPORTED, string.Format(Resources.LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, Resources.LocaleLanguage.CLOUD_DRIVE));
                return;
            }

            if (gui.FileDialog.ShowDialog())
            {
                handleSelectedFiles(gui.FileDialog.FileNames, mail);
            }
        }

        public void AttachFilesByList(string[] fileNames, MailItemAccessor mail)
        {
            MailAttacher mailAttacher = new MailAttacher(serverCommunication, mail, applicationConfig);
            // Local files are attached and the metadata saved only when the add-in validator
            // approves.
            if (askMeValidatorForAddinAttachments.Execute(mail, true))
            {
                mailAttacher.AttachLocalFiles(fileNames);
                mail.SaveMetaAttachments();
            }
        }

        public void ConvertAttachments(MailItemAccessor mail)
        {                
            if( mail.BodyFormat == MailItemAccessor.FormatType.Rtf)
            {
                MessageBox.Show(Resources.LocaleLanguage.RTF_NOT_SUPPORTED, string.Format(Resources.LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, Resources.LocaleLanguage.CLOUD_DRIVE));
                return;
            }

            if (askMeValidatorForAddinAttachments.Execute(mail, true))
            {
                MailAttacher mailAttacher = new MailAttacher(serverCommunication, mail, applicationConfig);
                mailAttacher.ConvertAllAttachments();
            }
        }

        public void NativeAttachment(MailItemAccessor mail, AttachmentAccessor attachment)
        {
            if (attachment.IsInline() == true)
            {
                return;
            }
            if (mail.BodyFormat == MailItemAccessor.FormatType.Rtf)
            {
                return;
            }
            // Starts from the stored metadata size and adds the sizes of non-inline Outlook
            // attachments below; the new attachment's size is added in the test that follows.
            long attechmentsSize = mail.MetaAttachmentsData.Size;

            MailFormatterFactory mailFormatterFactory = new MailFormatterFactory();
            MailFormatter mailFormatter = mailFormatterFactory.GetMailFormatter(mail, applicationConfig);
            mailFormatter.Analyze();

            // The reset happens before the mode check, so a mail without a valid header resets the
            // validator even in never mode.
            if (mailFormatter.HasValidHeader() == false)
            {
                askMeValidatorForNativeAttachments.Reset(mail);
            }

            if (applicationConfig.ThePluginSettings.UseMode == PluginSettings.UseModeSettings.never)
            {
                return;
            }

            // The loop runs from 1 to Count - 1 and leaves out the last attachment; the attachment
            // passed in is counted separately below.
            for (int i = 1; i < mail.Attachments.Count; i++)
            {
                if( mail.Attachments[i].IsInline() == false )
                {
                    attechmentsSize += mail.Attachments[i].Size;
                }
            }

            // Sizes are bytes, integer-divided into whole megabytes. For example, 3 MB stored plus
            // a 2.5 MB attachment is 5767168 bytes, which gives 5 and passes when TotallingMin is
            // 5 or less. In always mode, size is not checked at all.
            if (applicationConfig.ThePluginSettings.UseMode == PluginSettings.UseModeSettings.always
                || (applicationConfig.ThePluginSettings.UseMode == PluginSettings.UseModeSettings.totalling && (attechmentsSize + attachment.Size) / 1048576L >= applicationConfig.ThePluginSettings.TotallingMin))
            {
                if (this.askMeValidatorForNativeAttachments.Execute(mail, false) == true)
                {
                    MailAttacher mailAttacher = new MailAttacher(serverCommunication, mail, applicationConfig);
                    mailAttacher.ConvertAllAttachments();
                    mail.SaveMetaAttachments();
                }
            }
        }
    }
}
