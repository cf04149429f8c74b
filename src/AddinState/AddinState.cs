/*
 * Dispatches add-in UI and Outlook events to operation objects chosen by a concrete state. Each
 * subclass fills the six operation fields in CreateOperations, and every Handle method forwards to
 * one of them. The base constructor stores the shared context before it calls CreateOperations, so
 * subclasses can read the context there, but their own constructor bodies have not yet run. The
 * send and outbox-timer handlers catch failures and repeat the same call on a bounce operation
 * built from the error message, so the out results are still produced.
 */
using System;
using System.Collections.Generic;
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.DataConnection;
using AgentOutlookAddIn.Gui.Forms;
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.Resources;
using AgentOutlookAddIn.UsageOperations;
using AgentOutlookAddIn.UsageOperations.Attach;
using AgentOutlookAddIn.UsageOperations.RemindUnsentMails;
using AgentOutlookAddIn.UsageOperations.Send;
using AgentOutlookAddIn.UsageOperations.Settings;
using AgentOutlookAddIn.UsageOperations.InOutbox;
using AgentOutlookAddIn.UsageOperations.Visibility;
using System.Runtime.InteropServices;
using static AgentOutlookAddIn.AddinModule;

namespace AgentOutlookAddIn.AddinState
{
    public abstract class AddinState
    {
        protected AddinStateMachineContext context;

        protected IOperationAttach operationAttach;
        protected IOperationSettings operationSettings;
        protected IOperationSend operationSend;
        protected IOperationInOutbox operationInOutbox;
        protected IOperationVisibility operationVisibility;
        protected IOperationRemindUnsentMails operationRemindUnsentMails;
        
        /// <summary>
        /// Must assign all six operation fields, because the Handle methods call them directly.
        /// </summary>
        public abstract void CreateOperations();

        public AddinState(AddinStateMachineContext _context)
        {
            this.context = _context;
            // Runs after the context is set, because subclasses build their operations from the
            // context's GUI and configuration.
            CreateOperations();
        }

        /// <summary>
        /// The previous state is not used; entering only applies this state's visibility operation.
        /// </summary>
        public void Enter(AddinState oldState)
        {
            operationVisibility.Toggle();
        }

        public void HandleUploadWithCloudDriveOnClick(InspectorAccessor inspector, MailItemAccessor mail)
        {
            // The context's HandleAttachFilesByList is passed as the callback, so files chosen
            // during upload are attached through the context rather than by calling this state's
            // operation directly.
            operationAttach.UploadWithCloudDrive(inspector, mail, context.HandleAttachFilesByList);
        }

        public void HandleAttachFilesByList(string[] fileNames, MailItemAccessor mail)
        {
            operationAttach.AttachFilesByList(fileNames, mail);
        }

        public void HandleSettingsOnClick()
        {
            operationSettings.ShowDialog();
        }

        public void HandleConvertAttachmentsOnClick(MailItemAccessor mail)
        {
            operationAttach.ConvertAttachments(mail);
        }

        public void HandleOutlookItemEventsAttachmentAdd(MailItemAccessor mail, AttachmentAccessor attachment)
        {
            operationAttach.NativeAttachment(mail, attachment);
        }

        public void HandleOutlookEventsItemSend(MailItemAccessor mail, UserSessionAccessor session, FolderAccessor outboxFolder, FolderAccessor deletedFolder,
            out bool delayMail, out bool addMailtoList, out MailItemAccessor movedMail)
        {
            // Only exceptions thrown by TrySend are caught; each one, whatever its type, is
            // handled by the bounce below.
            try
            {
                operationSend.TrySend(mail, session, outboxFolder, deletedFolder,
                    out delayMail,
                    out addMailtoList,
                    out movedMail);
            }
            catch (Exception _e)
            {
                // The bounce operation carries the exception message and sets all three out values
                // for the caller.
                new OperationSendBounce(context.TheApplicationConfig, _e.Message).TrySend(
                    mail,
                    session,
                    outboxFolder,
                    deletedFolder,
                    out delayMail,
                    out addMailtoList,
                    out movedMail);
            }
        }

        public void HandleTimerSendMailOnTick(MailItemAccessor mail, UserSessionAccessor session, out List<SyncStatus> mailSyncStatus, out bool isMailSent)
        {
            // Assigned before the try so the out list is defined on the deleted-item path below,
            // which leaves it empty.
            mailSyncStatus = new List<SyncStatus>();

            // Only the three listed exception types and COMException are handled here; exceptions
            // of any other type propagate to the caller.
            try
            {
                operationInOutbox.HandlePendingMail(mail, session, out mailSyncStatus, out isMailSent);
            }
            catch (WrongFormatException _e)
            {
                new OperationInOutboxBounce(context.TheApplicationConfig, _e.Message).HandlePendingMail(mail, session, out mailSyncStatus, out isMailSent);
            }
            catch (ProtocolErrorException e)
            {
                new OperationInOutboxBounce(context.TheApplicationConfig, e.Message).HandlePendingMail(mail, session, out mailSyncStatus, out isMailSent);
            }
            catch (PendingFilesDontExistException _e)
            {
                new OperationInOutboxBounce(context.TheApplicationConfig, _e.Message).HandlePendingMail(mail, session, out mailSyncStatus, out isMailSent);
            }
            catch (COMException e)
            {
                // A deleted-object COM error counts as sent, so the caller stops treating the mail
                // as pending; any other COM error is bounced with its message.
                if (e.ErrorCode == MailItemAccessor.MAPI_E_OBJECT_DELETED)
                    //means that the user deleted the message before it was sent, but after is was put into the outbox
                    isMailSent = true;
                else
                    new OperationInOutboxBounce(context.TheApplicationConfig, e.Message).HandlePendingMail(mail, session, out mailSyncStatus, out isMailSent);
            }
        }

        public void HandleUnsentMailsExist(UnsentMailsReminder unsentMailsReminder, List<List<SyncStatus>> allMailsStatuses)
        {
            operationRemindUnsentMails.Update(unsentMailsReminder, allMailsStatuses);
        }

        public void HandleUnsentMailsDontExist(UnsentMailsReminder unsentMailsReminder)
        {
            operationRemindUnsentMails.ClearHistory(unsentMailsReminder);
        }
    }
}
