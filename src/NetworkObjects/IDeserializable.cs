/*
 * Lets network objects be read from and written to XML elements.
 */
using System.Xml.Linq;

namespace AgentOutlookAddIn.NetworkObjects
{
    public interface IDeserializable
    {
        void Deserialize(XElement element);
    }

    public interface ISerializeable
    {
        XElement Serialize();
    }
}
