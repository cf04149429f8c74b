/*
 * Declares a warning dialog that reports its outcome as a bool.
 */
namespace AgentOutlookAddIn.Gui.Forms {
    public interface IFormWarn {
        bool ShowDialog();
    }
}
