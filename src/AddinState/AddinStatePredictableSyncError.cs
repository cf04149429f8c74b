/*
 * Builds the operations that apply while the agent reports a sync error. One warning validator is
 * created around a single ask-warn form and passed to both validator slots of the attach operation
 * and to the send operation, so all three ask through the same object. The other operations are
 * created beside it without any shared state. Each call to CreateOperations replaces every
 * operation field with new objects.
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
    /// <summary>
    /// Operation set while the agent reports a sync error. Attaching and sending stay available
    /// behind a warning, outbox mails wait, and unsent mails are reminded with the agent's sync
    /// status.
    /// </summary>
    internal class AddinStatePredictableSyncError : AddinState
    {
        public AddinStatePredictableSyncError(AddinStateMachineContext context)
            : base(context)
        {
        }

        public override void CreateOperations()
        {
            // The form's texts are localized strings with the cloud drive name put in. SyncError
            // tells the factory which state the warning belongs to.
            IFormValidator syncErrorValidator = new AskMeIfWarningValidator(
                context.TheGui.FormFactory.CreateAskWarnForm(
                    LocaleLanguage.SYNC_IS_UNAVAILABLE,
                    string.Format(LocaleLanguage.CLOUD_ATTACHMENT_PROBLEM___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE),
                    string.Format(LocaleLanguage.USE_PRODUCT_ANYWAY__P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE),
                    LocaleLanguage.YES, LocaleLanguage.NO,
                    IFormFactoryStatusEnum.SyncError));
            operationAttach = new OperationAttachOk(context.TheGui, context.TheServerCommunication,
                context.TheApplicationConfig, syncErrorValidator, syncErrorValidator);
            operationSettings = new OperationSettingsOk(context.TheGui, context.TheApplicationConfig);
            operationSend = new OperationSendOk(context.TheGui, context.TheApplicationConfig, syncErrorValidator);
            operationInOutbox = new OperationInOutboxIgnore();
            operationVisibility = new OperationVisibilityShow(context.TheGui);
            // The reminder text is built once, here, from the sync status mirror's ToString. A
            // later change of that status is not reflected until CreateOperations runs again.
            operationRemindUnsentMails = new OperationRemindUnsentMailsConstant(LocaleLanguage.MAILS_CANT_BE_DELIVERD + ", " +
                                                                                context.TheApplicationConfig.TheSyncStatusMirror.ToString());
        }
    }
}
