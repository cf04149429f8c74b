/*
 * Configures the disabled state. Attaching and settings use failure operations. Sending goes
 * through a failure operation that uses a sync-error warning form to ask whether to send anyway.
 * Pending outbox mails are bounced with a disabled message, the add-in UI is hidden, and no
 * unsent-mail reminders are made.
 */
using AgentOutlookAddIn.Gui.Forms;
using AgentOutlookAddIn.Resources;
using AgentOutlookAddIn.UsageOperations;
using AgentOutlookAddIn.UsageOperations.Attach;
using AgentOutlookAddIn.UsageOperations.InOutbox;
using AgentOutlookAddIn.UsageOperations.RemindUnsentMails;
using AgentOutlookAddIn.UsageOperations.Send;
using AgentOutlookAddIn.UsageOperations.Settings;
using AgentOutlookAddIn.UsageOperations.Visibility;
namespace AgentOutlookAddIn.AddinState
{
    internal class AddinStateDisabled : AddinState
    {
        public AddinStateDisabled(AddinStateMachineContext _context) : base(_context) { }
        
        public override void CreateOperations()
        {
            // The validator wraps one warning form, created when the state is built, whose text
            // combines the localized add-in name with the disabled and no-attach messages.
            IFormValidator formValidator = new AskMeIfWarningValidator(
                context.TheGui.FormFactory.CreateAskWarnForm(
                    string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE) + " " + LocaleLanguage.IS_DISABLED,
                    string.Format(LocaleLanguage.ATTACH_ERROR_AGENT_SERVICE_ERR___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE),
                    string.Format(LocaleLanguage.ARE_YOU_SURE_NO_ATTACH___P1_CLOUD, LocaleLanguage.CLOUD_DRIVE),
                    LocaleLanguage.YES_SEND_ANYWAY,
                    LocaleLanguage.CANCEL,
                    IFormFactoryStatusEnum.SyncError)
            );

            operationAttach = new OperationAttachFailure();
            operationSettings = new OperationSettingsFailure();
            operationSend = new OperationSendFailure(context.TheGui, context.TheApplicationConfig, formValidator);
            // The bounce message matches the warning header: the formatted add-in name followed by
            // the disabled text.
            operationInOutbox = new OperationInOutboxBounce(context.TheApplicationConfig,
                string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE) + " " + LocaleLanguage.IS_DISABLED);
            operationVisibility = new OperationVisibilityHide(context.TheGui);
            operationRemindUnsentMails = new OperationRemindUnsentMailsNone();
        }  
    }
}
