/*
 * Holds a server's name and mode read from an XML element, and raises Changed only when OnChange
 * is called; Deserialize never raises it.
 */
using System;
using System.Xml.Linq;

namespace AgentOutlookAddIn.NetworkObjects
{
    public class ServerType : IDeserializable
    {
        public delegate void EventHandler(object sender, EventArgs e);
        public event EventHandler Changed;

        public enum Mode
        {
            nas,
            portal,
            none
        } ;

        public Mode TheMode
        {
            get;
            set;
        }

        public string TheName
        {
            get;
            set;
        }

        public void Deserialize(XElement element)
        {

            // A null element resets both values.
            if (element == null)
            {
                TheMode = ServerType.Mode.none;
                TheName = null;
                return;
            }
            TheName = DataSetParser.GetValByAtt(element, "serverName");
            try
            {
                // A missing or unknown serverType makes Enum.Parse throw and falls back to none,
                // keeping the name; the parse is case-sensitive, so "Portal" also gives none.
                TheMode = (Mode)Enum.Parse(typeof(Mode), DataSetParser.GetValByAtt(element, "serverType"));
            }
            catch (Exception)
            {
                TheMode = Mode.none;
            }
        }

        public virtual void OnChange()
        {
            if (this.Changed != null)
            {
                this.Changed(this, new EventArgs());
            }

        }
    }
}
