/*
 * Lets callers show or hide a ribbon group through Visible.
 */
namespace AgentOutlookAddIn.Gui.Ribbon
{
    public interface IRibbonGroup
    {
        bool Visible { get; set; }
    }
}
