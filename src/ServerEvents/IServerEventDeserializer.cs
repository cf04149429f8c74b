using System.Xml.Linq;

namespace AgentOutlookAddIn.ServerEvents
{
    /// <summary>
    /// Turns a server event's params into its payload object.
    /// </summary>
    public interface IServerEventDeserializer
    {
        object Deserialize(XElement theParams);
    }

    /// <summary>
    /// Hands a server event's payload to its subscribers.
    /// </summary>
    public interface IServerEventNotifier
    {
        void FireEvent(object eventData);
    }
}
