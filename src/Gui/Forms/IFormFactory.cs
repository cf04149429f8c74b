/*
 * Creates the add-in's dialogs behind interfaces, and each dialog is shown with ShowDialog.
 */
namespace AgentOutlookAddIn.Gui.Forms
{
    public enum IFormFactoryStatusEnum { Ok, SyncError, SyncSuspended }

    public interface IFormFactory
    {
        IFormSettings CreateSettingsForm(ApplicationConfig applicationConfig);
        IFormAskMe CreateAskConfiguredForm(ApplicationConfig applicationConfig);
        /// <summary>
        /// Every text comes from the caller. The status names the add-in state the warning belongs
        /// to; the sync-error state passes SyncError.
        /// </summary>
        IFormAskMe CreateAskWarnForm(string header, string text, string question, string yes, string no, IFormFactoryStatusEnum status);
    }

    public interface IFormSettings
    {
        bool ShowDialog();
    }

    /// <summary>
    /// True when the user agrees.
    /// </summary>
    public interface IFormAskMe
    {
        bool ShowDialog();
    }
}
