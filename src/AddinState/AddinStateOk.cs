/*
 * Builds the working set of operations for the normal state. Attach, settings, send, outbox
 * handling, visibility and unsent-mail reminders each get their working variant. Each variant is
 * wired to the shared GUI, server communication and configuration that the state machine context
 * holds.
 */
namespace AgentOutlookAddIn.AddinState
{
    public class AddinStateOk : AddinState
    {
        public AddinStateOk(AddinStateMachineContext context) : base(context)
        {

        }
        override public void CreateOperations()
        {
            // One ask-configured form is created here and passed to the attach operation together
            // with the ask-me setting read from the plugin settings.
            UsageOperations.IFormValidator validator = new UsageOperations.AskMeIfConfiguredValidator(context.TheGui.FormFactory.CreateAskConfiguredForm(context.TheApplicationConfig), context.TheApplicationConfig.ThePluginSettings.AskMe);
            operationAttach = new UsageOperations.Attach.OperationAttachOk(context.TheGui, context.TheServerCommunication, context.TheApplicationConfig, validator,new UsageOperations.AlwaysValidator());
            operationSettings = new UsageOperations.Settings.OperationSettingsOk(context.TheGui, context.TheApplicationConfig);
            operationSend = new UsageOperations.Send.OperationSendOk(context.TheGui, context.TheApplicationConfig,new UsageOperations.AlwaysValidator());
            operationInOutbox = new UsageOperations.InOutbox.OperationInOutboxOk(context.TheServerCommunication,context.TheApplicationConfig);
            operationVisibility = new UsageOperations.Visibility.OperationVisibilityShow(context.TheGui);
            operationRemindUnsentMails = new UsageOperations.RemindUnsentMails.OperationRemindUnsentMailsSyncStatus();
        }
    }
}
