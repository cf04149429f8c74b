/*
 * Holds the portal connection phase read from server XML. Deserialize parses the element's value
 * as a ServicesConnectionState name and throws on unknown text without changing CurrentState.
 * Listeners hear of updates only when OnChange is called.
 */
using AgentOutlookAddIn.ServerEvents;

namespace AgentOutlookAddIn.NetworkObjects
{
    public class PortalConnectionState : IDeserializable
    {
        public enum ServicesConnectionState
        {
            ResolvingServers,
            Connecting,
            Connected,
            Attaching,
            Authenticating,
            Disconnected
        };

        public delegate void EventHandler(object sender, System.EventArgs e);
        public event EventHandler Changed;

        public ServicesConnectionState CurrentState
        {
            get; 
            set;
        }

        public void Deserialize(System.Xml.Linq.XElement element)
        {
            CurrentState = (ServicesConnectionState)System.Enum.Parse(typeof(ServicesConnectionState), DataSetParser.GetVal(element));
        }

        public virtual void OnChange()
        {
            if (Changed != null) Changed(this, new System.EventArgs());
        }
    }
}
