/*
 * Adapts an Add-in Express ribbon group to IRibbonGroup by forwarding Visible reads and writes
 * straight to the wrapped group.
 */
using AgentOutlookAddIn.Gui.Ribbon;
namespace AgentOutlookAddIn.Gui.Ribbon
{
    public class RibbonGroupAdx:IRibbonGroup
    {

        private AddinExpress.MSO.ADXRibbonGroup ribbonGroup;
        public RibbonGroupAdx(AddinExpress.MSO.ADXRibbonGroup _ribbonGroup)
        {
            ribbonGroup = _ribbonGroup;
        }

        public bool Visible
        {
            get
            {
                return ribbonGroup.Visible;
            }
            set
            {
                ribbonGroup.Visible = value;
            }
        }


    }
}
