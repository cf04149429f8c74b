/*
 * Opens the settings; each add-in state supplies an implementation.
 */
namespace AgentOutlookAddIn.UsageOperations.Settings
{
    public interface IOperationSettings
    {
        void ShowDialog();
    }
}
