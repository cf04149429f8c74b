/*
 * Attach behavior that each add-in state supplies, covering the cloud drive upload, file lists,
 * conversion and native attachments.
 */
using System;
using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn.UsageOperations.Attach
{
    public interface IOperationAttach
    {
        /// <summary>
        /// The callback receives the selected file names together with the mail.
        /// </summary>
        void UploadWithCloudDrive(InspectorAccessor inspector, MailItemAccessor mail, Action<string[], MailItemAccessor> handleSelectedFiles);
        void AttachFilesByList(string[] fileNames, MailItemAccessor mail);
        void ConvertAttachments(MailItemAccessor mail);
        void NativeAttachment(MailItemAccessor mail, AttachmentAccessor attachment);
    }
}
