/*
 * Sets up the add-in for its not-supported state. CreateOperations fills the operation fields
 * inherited from AddinState with their Failure, Ignore, Hide or None variants. Only the send
 * operation gets a confirmation form. That form tells the user the add-in is disabled and lets
 * them either send anyway or cancel. The objects it uses come from the shared context, which
 * supplies the GUI and the application configuration.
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
    public class AddinStateNotSupported : AddinState
    {
        #region constructor

        public AddinStateNotSupported(AddinStateMachineContext context) : base(context)
        {
        }

        #endregion

        #region public methods

        public override void CreateOperations()
        {
            // Only the send operation uses this validator. Its form uses the add-in title plus the
            // "is disabled" text as the header. Its buttons are "yes, send anyway" and "cancel",
            // and its status is SyncError.
            IFormValidator addinNotSupportedValidator = new AskMeIfWarningValidator(
                context.TheGui.FormFactory.CreateAskWarnForm(
                    string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE) + " " +
                    LocaleLanguage.IS_DISABLED,
                    string.Format(LocaleLanguage.ATTACH_ERROR_AGENT_SERVICE_ERR___P1_CLOUD_DRIVE,
                        LocaleLanguage.CLOUD_DRIVE),
                    string.Format(LocaleLanguage.ARE_YOU_SURE_NO_ATTACH___P1_CLOUD, LocaleLanguage.CLOUD_DRIVE),
                    LocaleLanguage.YES_SEND_ANYWAY, LocaleLanguage.CANCEL, IFormFactoryStatusEnum.SyncError));

            // These two operations take no context, so they cannot reach the GUI, the
            // configuration or the server.
            operationAttach = new OperationAttachFailure();
            operationSettings = new OperationSettingsFailure();

            // The send operation gets the GUI, the configuration and the warning validator, so
            // sending goes through the disabled-add-in form first.
            operationSend = new OperationSendFailure(context.TheGui, context.TheApplicationConfig,
                addinNotSupportedValidator);
            operationInOutbox = new OperationInOutboxIgnore();
            operationVisibility = new OperationVisibilityHide(context.TheGui);
            operationRemindUnsentMails = new OperationRemindUnsentMailsNone();
        }

        #endregion
    }
}
