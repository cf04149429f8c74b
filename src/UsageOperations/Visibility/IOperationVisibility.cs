/*
 * Switches visibility; each add-in state supplies an implementation.
 */
namespace AgentOutlookAddIn.UsageOperations.Visibility
{
    public interface IOperationVisibility
    {
        void Toggle();
    }
}
