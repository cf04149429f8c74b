/*
 * Sets up the operations for the state where syncing is suspended. The Ok variants are used for
 * attach, settings and send, and the add-in stays visible. The difference from the disconnected
 * state is the warning forms. Sending shows a form that says mail will stay in the outbox. Both
 * attach checks share one form that asks whether to use the product anyway until sync resumes. The
 * reminder text gives the suspension as the reason.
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
    internal class AddinStateSyncSuspended : AddinState
    {
        #region constructor

        public AddinStateSyncSuspended(AddinStateMachineContext context)
            : base(context)
        {
            context = base.context;
        }

        #endregion

        #region public functions

        public override void CreateOperations()
        {
            // Sending shows this form with "yes, send anyway" and "cancel" buttons and the
            // SyncSuspended status. The user decides whether to send while sync cannot deliver.
            IFormValidator sendMailSuspendedValidor = new AskMeIfWarningValidator(
                context.TheGui.FormFactory.CreateAskWarnForm(LocaleLanguage.SYNC_IS_SUSPENDED,
                    LocaleLanguage.MAIL_REMAIN_IN_OUTBOX, LocaleLanguage.ARE_YOU_SURE,
                    LocaleLanguage.YES_SEND_ANYWAY, LocaleLanguage.CANCEL, IFormFactoryStatusEnum.SyncSuspended));

            // This form's buttons are plain Yes and No, not the send-anyway and cancel pair. Its
            // texts are filled in with the cloud-drive name.
            IFormValidator addinNotSupportedValidator = new AskMeIfWarningValidator(
                context.TheGui.FormFactory.CreateAskWarnForm(
                    LocaleLanguage.SYNC_IS_SUSPENDED,
                    string.Format(LocaleLanguage.IF_YOU_USE_MAILS_REMAIN_SYNC_RESUMED__P1_CLOUD_DRIVE,
                        LocaleLanguage.CLOUD_DRIVE), string.Format(LocaleLanguage.USE_PRODUCT_ANYWAY__P1_CLOUD_DRIVE,
                            LocaleLanguage.CLOUD_DRIVE),
                    LocaleLanguage.YES, LocaleLanguage.NO,
                    IFormFactoryStatusEnum.SyncSuspended));
            // The same validator instance is passed in both validator slots. Both attach checks
            // therefore use one form and one validator object.
            operationAttach = new OperationAttachOk(context.TheGui, context.TheServerCommunication,
                context.TheApplicationConfig, addinNotSupportedValidator, addinNotSupportedValidator);
            operationSettings = new OperationSettingsOk(context.TheGui, context.TheApplicationConfig);

            // The send operation uses the suspended-sync warning validator, not the one given to
            // attach.
            operationSend = new OperationSendOk(context.TheGui, context.TheApplicationConfig, sendMailSuspendedValidor);
            operationInOutbox = new OperationInOutboxIgnore();
            operationVisibility = new OperationVisibilityShow(context.TheGui);
            // The text is fixed when CreateOperations runs. It is the "cannot be delivered" text,
            // then ", ", then the suspension reason filled in with the cloud-drive name.
            operationRemindUnsentMails = new OperationRemindUnsentMailsConstant(LocaleLanguage.MAILS_CANT_BE_DELIVERD +
                                                                                ", " +
                                                                                string.Format(
                                                                                    LocaleLanguage.
                                                                                        REASON_SYNC_SUSPENDED__P1_CLOUD_DRIVE,
                                                                                    LocaleLanguage.CLOUD_DRIVE));
        }

        #endregion
    }
}
