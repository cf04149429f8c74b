/*
 * Handles the server's languageChanged event in two steps. Deserialize turns the params element
 * into an ApplicationLanguage, and FireEvent casts that object back and raises the static
 * HandleLanguageChanged event. Because the event is static, every subscriber receives it whichever
 * instance fires it.
 */
using System;
using AgentOutlookAddIn.NetworkObjects;
using System.Xml.Linq;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    public class EventLanguageChanged : IServerEventDeserializer, IServerEventNotifier
    {
        public const string Id = "languageChanged";
        public static event EventHandler HandleLanguageChanged;

        public delegate void EventHandler(object sender, EventArgsDeserializable<ApplicationLanguage> langArgs);

        public void FireEvent(object eventData)
        {
            // The cast throws for any other type, so FireEvent has to receive Deserialize's
            // result.
            ApplicationLanguage appLang = (ApplicationLanguage) eventData;
            EventArgsDeserializable<ApplicationLanguage> lang = new EventArgsDeserializable<ApplicationLanguage>(appLang);
            if (HandleLanguageChanged != null)
                HandleLanguageChanged(this, lang);
        }

        public object Deserialize(XElement theParams)
        {
            ApplicationLanguage appLang = new ApplicationLanguage();
            appLang.Deserialize(theParams);
            return appLang;
        }
    }
}
