/*
 * Toggle always hides the main ribbon, whatever its current state.
 */
using AgentOutlookAddIn.Gui;

namespace AgentOutlookAddIn.UsageOperations.Visibility
{
    public class OperationVisibilityHide : IOperationVisibility
    {
        private GuiCollection gui;

        public OperationVisibilityHide(GuiCollection _gui)
        {
            gui = _gui;
        }

        public void Toggle()
        {
                gui.MainRibbon.Visible = false;
        }
    }
}
