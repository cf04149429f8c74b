/*
 * Holds the current language, taken from an XML element whose text names a Language.ServerId
 * value, and raises Changed when OnChange is called.
 */
using System;
using System.Xml.Linq;

namespace AgentOutlookAddIn.NetworkObjects
{
    public class ApplicationLanguage: IDeserializable
    {
        public delegate void EventHandler(object sender, EventArgs e);
        public event EventHandler Changed;

        public virtual void OnChange()
        {
            // Do not remove the check. Check is necessary.
            if (Changed != null)
            {
                Changed(this, new EventArgs());
            }
        }

        public Language CurrentLanguage
        {
            get;
            set;
        }

        public void Deserialize(XElement element)
        {
            try
            {
                // Any failure, such as text naming no ServerId member or a null element, falls
                // back to en. Deserialize does not raise Changed itself.
                CurrentLanguage = new Language((Language.ServerId)Enum.Parse(typeof(Language.ServerId), DataSetParser.GetVal(element)));
            }
            catch
            {
                CurrentLanguage = new Language(Language.ServerId.en);
            }
        }

    }
}
