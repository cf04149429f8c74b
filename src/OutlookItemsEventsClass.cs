using System;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// Events of the items of the connected folder; ItemMove is raised with the moved item as
    /// sender when an item leaves the folder.
    /// </summary>
    public class OutlookItemsEventsClass : AddinExpress.MSO.ADXOutlookItemsEvents
    {
        public event EventHandler ItemMove;

        public OutlookItemsEventsClass(AddinExpress.MSO.ADXAddinModule module) : base(module)
        {
        }

        public override void ProcessItemMove(object item)
        {
            if (ItemMove != null)
                ItemMove(item, EventArgs.Empty);
        }
    }
}
