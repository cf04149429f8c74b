/*
 * Handles SyncFolderStatus events, which the listener registers with a path filter for the
 * attachment folder. Deserialize builds a SyncFolderStatus from the params element. FireEvent
 * wraps it and raises the static HandleSyncFolderStatusChanged event; with no subscribers it only
 * builds the arguments.
 */
using System.Xml.Linq;
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    class EventSyncFolderStatusChanged : IServerEventDeserializer, IServerEventNotifier
    {
        public const string Id = "SyncFolderStatus";
        public static event EventHandler HandleSyncFolderStatusChanged;

        public delegate void EventHandler(object sender, EventArgsDeserializable<SyncFolderStatus> syncFolderStatusArgs);

        public void FireEvent(object eventData)
        {
            SyncFolderStatus syncStatus = (SyncFolderStatus) eventData;
            EventArgsDeserializable<SyncFolderStatus> syncStatusArs = new EventArgsDeserializable<SyncFolderStatus>(syncStatus);
            if (HandleSyncFolderStatusChanged != null)
                HandleSyncFolderStatusChanged(this, syncStatusArs);
        }

        public object Deserialize(XElement theParams)
        {
            SyncFolderStatus syncStatus = new SyncFolderStatus();
            syncStatus.Deserialize(theParams);
            return syncStatus;
        }
    }
}
