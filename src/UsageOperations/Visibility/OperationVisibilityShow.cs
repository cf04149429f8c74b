/*
 * Visibility operation for the working state: Toggle flips nothing and always sets the main ribbon
 * visible.
 */
using AgentOutlookAddIn.Gui;
using AgentOutlookAddIn.Gui.Ribbon;

namespace AgentOutlookAddIn.UsageOperations.Visibility
{
    public class OperationVisibilityShow : IOperationVisibility
    {
        private GuiCollection gui;


        public OperationVisibilityShow(GuiCollection _gui)
        {
            gui = _gui;
        }

        public void Toggle()
        {
            gui.MainRibbon.Visible=true;
        }
    }
}
