/*
 * Handles the server event for changed add-in settings. Deserialize builds a new PluginSettings
 * from the event's XML. FireEvent passes that object to the subscribers of the static
 * HandlePluginSettingsChanged event.
 */
using System.Xml.Linq;
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    public class EventPluginSettingsChanged : IServerEventDeserializer, IServerEventNotifier
    {
        #region public members

        /// <summary>
        /// EventsParser matches this value with an exact, case-sensitive comparison.
        /// </summary>
        public const string Id = "OutlookSettingsChanged";

        public delegate void EventHandler(object sender, EventArgsDeserializable<PluginSettings> e);

        /// <summary>
        /// The event is static, so one subscription covers every instance that EventsParser
        /// creates.
        /// </summary>
        public static event EventHandler HandlePluginSettingsChanged;

        #endregion

        #region IServerEventNotifier

        public void FireEvent(object eventData)
        {
            // eventData has to be the PluginSettings returned by Deserialize. Any other type makes
            // the cast throw.
            var ps = (PluginSettings) eventData;

            if (HandlePluginSettingsChanged != null)
            {
                HandlePluginSettingsChanged(this, new EventArgsDeserializable<PluginSettings>(ps));
            }
        }

        #endregion

        #region IServerEventDeserializer 

        /// <summary>
        /// Each call returns a fresh PluginSettings filled only from theParams.
        /// </summary>
        public object Deserialize(XElement theParams)
        {
            var newPluginSettings = new PluginSettings();
            newPluginSettings.Deserialize(theParams);
            return newPluginSettings;
        }

        #endregion
    }
}
