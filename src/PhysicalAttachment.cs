/*
 * Adapts an Outlook attachment accessor to the Attachment interface, passing copy, size and
 * file-name requests straight through to the wrapped accessor.
 */
using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn
{
    public class PhysicalAttachment : Attachment
    {
        private readonly AttachmentAccessor physicalAttachment;

        public PhysicalAttachment(AttachmentAccessor _physicalAttachment)
        {
            physicalAttachment = _physicalAttachment;
        }

        public void CopyTo(string path)
        {
            physicalAttachment.SaveAsFile(path);
        }

        public long GetSize()
        {
            return physicalAttachment.Size;
        }

        public string GetFileName()
        {
            return physicalAttachment.FileName;
        }
    }
}
