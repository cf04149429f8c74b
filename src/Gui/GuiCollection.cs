/*
 * Groups the file dialog, the main ribbon group and the form factory so that all GUI parts can be
 * passed as one object.
 */
using AgentOutlookAddIn.Gui.FileDialog;
using AgentOutlookAddIn.Gui.Forms;
using AgentOutlookAddIn.Gui.Ribbon;

namespace AgentOutlookAddIn.Gui
{
    public class GuiCollection
    {
        public IFileDialog FileDialog { get; set; }
        public IRibbonGroup MainRibbon { get; set; }
        public IFormFactory FormFactory { get; set; }
    }
}
