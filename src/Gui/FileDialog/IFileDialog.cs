/*
 * Hides a file picker behind a dialog result and the chosen file names.
 */
namespace AgentOutlookAddIn.Gui.FileDialog
{
    public interface IFileDialog
    {
        bool ShowDialog();
        string[] FileNames { get; }
    }
}
