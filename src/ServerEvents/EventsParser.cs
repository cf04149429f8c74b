/*
 * Maps server event ids to handler objects. One method returns a deserializer for the event's XML
 * and the other returns a notifier that raises the event. Both use the same chain of id
 * comparisons and create a new instance on every call. The deserializer and the notifier for one
 * event are therefore separate objects. Anything passed between them goes through the data object
 * that Deserialize returns. Adding a new event needs a branch in both methods.
 */
using AgentOutlookAddIn.ServerEvents.Events;

namespace AgentOutlookAddIn.ServerEvents
{
    public class EventsParser
    {
        /// <summary>
        /// Ids are compared in order with ==, which is exact and case-sensitive, and the first
        /// match wins. For example, "OutlookSettingsChanged" gives an EventPluginSettingsChanged,
        /// while "outlooksettingschanged" gives null.
        /// </summary>
        public IServerEventDeserializer CreateEventDeserializer(string eventId)
        {
            if (eventId == EventLanguageChanged.Id)
            {
                return new EventLanguageChanged();
            }
            else if (eventId == EventPortalConnectionStateChanged.Id)
            {
                return new EventPortalConnectionStateChanged();
            }
            else if (eventId == EventPluginSettingsChanged.Id)
            {
                return new EventPluginSettingsChanged();
            }
            else if (eventId == EventServerTypeChanged.Id)
            {
                return new EventServerTypeChanged();
            }
            else if (eventId == EventSubscribedServices.Id)
            {
                return new EventSubscribedServices();
            }
            else if (eventId == EventCloudSyncModeChanged.Id)
            {
                return new EventCloudSyncModeChanged();
            }
            else if (eventId == EventInvitationsAllowedModeChanged.Id)
            {
                return new EventInvitationsAllowedModeChanged();
            }
            else if (eventId == EventSyncStatusChanged.Id)
            {
                return new EventSyncStatusChanged();
            }
            else if (eventId == EventSyncFolderStatusChanged.Id)
            {
                return new EventSyncFolderStatusChanged();
            }
            else
            {
                // For an unknown id the result is null and no exception is thrown, so callers have
                // to check for null before using it.
                return null;
            }
        }

        /// <summary>
        /// This mirrors CreateEventDeserializer branch for branch. If one method gets an id the
        /// other lacks, that event can be parsed but not raised, or raised but not parsed.
        /// </summary>
        public IServerEventNotifier CreateEventNotifier(string eventId)
        {

            if (eventId == EventLanguageChanged.Id)
            {
                return new EventLanguageChanged();
            }
            else if (eventId == EventPortalConnectionStateChanged.Id)
            {
                return new EventPortalConnectionStateChanged();
            }
            else if (eventId == EventPluginSettingsChanged.Id)
            {
                return new EventPluginSettingsChanged();
            }

            else if (eventId == EventServerTypeChanged.Id)
            {
                return new EventServerTypeChanged();
            }

            else if (eventId == EventSubscribedServices.Id)
            {
                return new EventSubscribedServices();
            }
            else if (eventId == EventCloudSyncModeChanged.Id)
            {
                return new EventCloudSyncModeChanged();
            }
            else if (eventId == EventInvitationsAllowedModeChanged.Id)
            {
                return new EventInvitationsAllowedModeChanged();
            }
            else if (eventId == EventSyncStatusChanged.Id)
            {
                return new EventSyncStatusChanged();
            }
            else if (eventId == EventSyncFolderStatusChanged.Id)
            {
                return new EventSyncFolderStatusChanged();
            }
            else
            {
                // As with the deserializer, an unrecognised id gives null.
                return null;
            }
        }
    }
}
