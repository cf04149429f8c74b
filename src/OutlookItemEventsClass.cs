using System;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// Events of the mail the add-in is connected to; AttachmentAdd is raised with the added
    /// Outlook attachment as sender.
    /// </summary>
    public class OutlookItemEventsClass : AddinExpress.MSO.ADXOutlookItemEvents
    {
        public event EventHandler AttachmentAdd;

        public OutlookItemEventsClass(AddinExpress.MSO.ADXAddinModule module) : base(module)
        {
        }

        public override void ProcessAttachmentAdd(object attachment)
        {
            if (AttachmentAdd != null)
                AttachmentAdd(attachment, EventArgs.Empty);
        }
    }
}
