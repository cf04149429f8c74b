/*
 * Contract for server events: each one reports its id and handles its XML parameters.
 */
using System.Xml.Linq;

namespace AgentOutlookAddIn.ServerEvents
{
    public interface ServerEvent
    {
        void handleEvent(XElement theParams);
        string getId();
    }
}
