/*
 * Holds the cloud sync mode read from a server XML element and can tell subscribers when it
 * changes. Deserialize does not raise Changed; the caller has to invoke OnChange.
 */
using System;
using System.Xml.Linq;

namespace AgentOutlookAddIn.NetworkObjects
{
    public class CloudSyncMode : IDeserializable
    {
        public ModeEnum Mode { get; set; }
        public event EventHandler Changed;

        public delegate void EventHandler(object sender, System.EventArgs e);

        public void Deserialize(XElement element)
        {
            try
            {
                // Any failure, including text that names no member, sets the mode to disabled
                // instead of throwing.
                Mode = (ModeEnum)Enum.Parse(typeof (ModeEnum), DataSetParser.GetVal(element));
            }
            catch (Exception)
            {
                Mode = ModeEnum.disabled;
            }
        }

        public virtual void OnChange()
        {
            if (Changed != null)
                Changed(this, new System.EventArgs());
        }

        public enum ModeEnum
        {
            enabled, disabled
        }
    }
}
