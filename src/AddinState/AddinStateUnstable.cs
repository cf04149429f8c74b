/*
 * Builds the operations for the unstable state. Attach and settings become variants that only
 * report the cloud drive add-in as disabled, and outbox handling is the variant that ignores
 * pending mail. Visibility and reminders use their hide and none variants. Sending goes through a
 * failure variant that is handed a warning form, so the user is asked before a mail leaves.
 */
using AgentOutlookAddIn.Gui.Forms;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn.AddinState
{
    public class AddinStateUnstable : AddinState
    {
        public AddinStateUnstable(AddinStateMachineContext context)
            : base(context)
        {
        }
        override public void CreateOperations()
        {
            // The warning form is built from localized strings saying the add-in is disabled, with
            // send-anyway and cancel buttons and the sync-error status.
            UsageOperations.IFormValidator validator = new UsageOperations.AskMeIfWarningValidator(
                            context.TheGui.FormFactory.CreateAskWarnForm(
                            string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE) + " " + LocaleLanguage.IS_DISABLED,
                            string.Format(LocaleLanguage.ATTACH_ERROR_AGENT_SERVICE_ERR___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE),
                            string.Format(LocaleLanguage.ARE_YOU_SURE_NO_ATTACH___P1_CLOUD, LocaleLanguage.CLOUD_DRIVE),
                            LocaleLanguage.YES_SEND_ANYWAY, LocaleLanguage.CANCEL, IFormFactoryStatusEnum.SyncError));
            operationAttach = new UsageOperations.Attach.OperationAttachFailure();
            operationSettings = new UsageOperations.Settings.OperationSettingsFailure();
            operationSend = new UsageOperations.Send.OperationSendFailure(context.TheGui, context.TheApplicationConfig, validator);
            operationInOutbox = new UsageOperations.InOutbox.OperationInOutboxIgnore();
            operationVisibility = new UsageOperations.Visibility.OperationVisibilityHide(context.TheGui);
            operationRemindUnsentMails = new UsageOperations.RemindUnsentMails.OperationRemindUnsentMailsNone();
        }
    }
}
