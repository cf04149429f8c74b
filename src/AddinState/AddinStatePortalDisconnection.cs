/*
 * Sets up the operations for the state where the portal connection is lost. Attach, settings and
 * send use their Ok variants and the add-in stays visible. Sending needs no confirmation.
 * Attaching is checked against a form that depends on configuration. The unsent-mail reminder
 * shows fixed text that gives disconnection as the reason. Everything is built from the shared
 * context.
 */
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
    internal class AddinStatePortalDisconnection : AddinState
    {
        #region constructor

        public AddinStatePortalDisconnection(AddinStateMachineContext context) : base(context)
        {
        }

        #endregion

        #region public functions

        public override void CreateOperations()
        {
            // Pairs the ask form built from the configuration with the AskMe value read from the
            // plugin settings when CreateOperations runs.
            IFormValidator attachWhenNoConnectvalidator = new AskMeIfConfiguredValidator(
                context.TheGui.FormFactory.CreateAskConfiguredForm(context.TheApplicationConfig),
                context.TheApplicationConfig.ThePluginSettings.AskMe);
            // The attach operation takes two validators. The configured ask check goes first and
            // AlwaysValidator goes second.
            operationAttach = new OperationAttachOk(context.TheGui, context.TheServerCommunication,
                context.TheApplicationConfig, attachWhenNoConnectvalidator, new AlwaysValidator());
            operationSettings = new OperationSettingsOk(context.TheGui, context.TheApplicationConfig);

            // Unlike the sync-suspended state, sending here uses AlwaysValidator and shows no
            // warning form.
            operationSend = new OperationSendOk(context.TheGui, context.TheApplicationConfig, new AlwaysValidator());
            operationInOutbox = new OperationInOutboxIgnore();
            operationVisibility = new OperationVisibilityShow(context.TheGui);
            // The reminder text is built once, here, by joining the "cannot be delivered" text and
            // the disconnection reason with ", ".
            operationRemindUnsentMails =
                new OperationRemindUnsentMailsConstant(LocaleLanguage.MAILS_CANT_BE_DELIVERD + ", " +
                                                       LocaleLanguage.REASON_SYNC_DISCONNECTED);
        }

        #endregion
    }
}
