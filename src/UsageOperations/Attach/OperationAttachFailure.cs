/*
 * Attach operation for the disabled state. Uploading, attaching by list and converting attachments
 * each ignore their arguments and only show a message box saying the cloud drive add-in is
 * disabled, titled with the add-in name. NativeAttachment does nothing at all, so native
 * attachments pass without any message.
 */
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.Resources;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Windows.Forms;

namespace AgentOutlookAddIn.UsageOperations.Attach
{
    class OperationAttachFailure:IOperationAttach
    {
        /// <summary>
        /// handleSelectedFiles is never invoked here, so the caller's file-selection callback does
        /// not run in this state.
        /// </summary>
        public void UploadWithCloudDrive(InspectorAccessor inspector, MailItemAccessor mail, Action<string[], MailItemAccessor> handleSelectedFiles)
        {
            MessageBox.Show(string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE) + " " + LocaleLanguage.IS_DISABLED + ".",
                 string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE));
        }

        public void AttachFilesByList(string[] fileNames, MailItemAccessor mail)
        {
             MessageBox.Show(string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE) + " " + LocaleLanguage.IS_DISABLED + ".",
                 string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE));
        }

        public OperationAttachFailure()
        {
        }

        public void ConvertAttachments(MailItemAccessor mail)
        {
            MessageBox.Show(string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE) + " " + LocaleLanguage.IS_DISABLED + ".",
                string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE));
        }


        public void NativeAttachment(MailItemAccessor mail, AttachmentAccessor attachment)
        {
        }
    }
}
