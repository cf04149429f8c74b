/*
 * Holds the add-in user settings that are exchanged with the server as XML. Serialize writes an
 * obj element of class OutlookAddinSettings with one att element per setting, each holding a val,
 * and Deserialize reads the same ids back. Changed is raised only by OnChange, never by
 * serializing or deserializing. The base Save throws, so saving works only through an override.
 */
using AgentOutlookAddIn.ServerEvents;

namespace AgentOutlookAddIn.NetworkObjects
{
    public class PluginSettings : IDeserializable, ISerializeable
    {
        public enum UseModeSettings { always, totalling, never };
        public delegate void EventHandler(object sender, System.EventArgs e);
        public event EventHandler Changed;
        
        public UseModeSettings UseMode { get; set; }
        public int TotallingMin { get; set; }
        public bool AskMe { get; set; }
        public int FilesExpiry { get; set; }
        public Language EmailLanguage { get; set; }
        public bool enabled { get; set; }

        public virtual void Save()
        {
            throw new System.Exception("not supported");
        }

        public virtual void OnChange()
        {
            if (Changed != null) Changed(this, new System.EventArgs());
        }

        public System.Xml.Linq.XElement Serialize()
        {
            // The result of ToString is discarded, so this check changes nothing; a null
            // EmailLanguage is written below as an empty val.
            if (EmailLanguage != null)
                EmailLanguage.ToString();

            return new System.Xml.Linq.XElement("obj", new System.Xml.Linq.XAttribute("class","OutlookAddinSettings"),
                    new System.Xml.Linq.XElement("att", new System.Xml.Linq.XAttribute("id","useMode"),  
                        new System.Xml.Linq.XElement("val", UseMode)
                    ),
                    new System.Xml.Linq.XElement("att", new System.Xml.Linq.XAttribute("id","totallingMin"),  
                        new System.Xml.Linq.XElement("val", TotallingMin)
                    ),
                    new System.Xml.Linq.XElement("att", new System.Xml.Linq.XAttribute("id","askMe"),  
                        new System.Xml.Linq.XElement("val", AskMe)
                    ),
                    new System.Xml.Linq.XElement("att", new System.Xml.Linq.XAttribute("id","filesExpiry"),  
                        new System.Xml.Linq.XElement("val", FilesExpiry)
                    ),
                    new System.Xml.Linq.XElement("att", new System.Xml.Linq.XAttribute("id","enabled"),  
                        new System.Xml.Linq.XElement("val", enabled)
                    ),
                    new System.Xml.Linq.XElement("att", new System.Xml.Linq.XAttribute("id","emailLanguage"),  
                        new System.Xml.Linq.XElement("val", EmailLanguage == null ? null : (object)EmailLanguage.Id)
                    )
                );
        }
                   
        public void Deserialize(System.Xml.Linq.XElement element)
        {
            // Enum.Parse and the Convert calls throw on text they cannot read, and any properties
            // set before the failing one keep their new values.
            UseMode = (UseModeSettings)System.Enum.Parse(typeof(UseModeSettings), DataSetParser.GetValByAtt(element, "useMode"));
            TotallingMin = System.Convert.ToInt32(DataSetParser.GetValByAtt(element, "totallingMin"));
            AskMe = System.Convert.ToBoolean(DataSetParser.GetValByAtt(element, "askMe"));
            FilesExpiry = System.Convert.ToInt32(DataSetParser.GetValByAtt(element, "filesExpiry"));
            enabled = System.Convert.ToBoolean(DataSetParser.GetValByAtt(element, "enabled"));
            Language l = GetLanguage(element);
                EmailLanguage = l;
        }
        private static Language GetLanguage(System.Xml.Linq.XElement element)
        {
            try
            {
                // Any failure, including a missing or unknown language, is swallowed and returns
                // null, so EmailLanguage may be null after deserializing.
                return new Language((Language.ServerId)System.Enum.Parse(typeof(Language.ServerId), DataSetParser.GetValByAtt(element, "emailLanguage")));
            }
            catch { }
            return null;
        }
    }
}
