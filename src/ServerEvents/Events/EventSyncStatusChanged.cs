/*
 * Handles the server event whose identifier is SyncStatus. Deserialize turns the event's XML
 * parameters into a SyncStatus object. FireEvent casts that object back, wraps it and raises the
 * static HandleSyncStatusChanged event with it. Handlers sit in one static delegate shared by all
 * instances, and adding or removing them is serialized by synchronized accessors.
 */
using AgentOutlookAddIn.NetworkObjects;
using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    class EventSyncStatusChanged : IServerEventDeserializer, IServerEventNotifier
    {
        public delegate void EventHandler(object sender, EventArgsDeserializable<NetworkObjects.SyncStatus> syncStatusArgs);
        public const string Id = "SyncStatus";

        private static EventHandler syncStatusChangedHandlers;
        public static event EventHandler HandleSyncStatusChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { syncStatusChangedHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { syncStatusChangedHandlers -= value; }
        }
        public void FireEvent(Object eventData)
        {
            // eventData must be the SyncStatus that Deserialize produced; any other type throws an
            // InvalidCastException.
            NetworkObjects.SyncStatus syncStatus = (NetworkObjects.SyncStatus)eventData;
            EventArgsDeserializable<NetworkObjects.SyncStatus> syncStatusArgs = new EventArgsDeserializable<NetworkObjects.SyncStatus>(syncStatus);
            // The delegate is copied to a local before the null check, so a handler removed on
            // another thread in between cannot lead to a call on null.
            EventHandler bh = syncStatusChangedHandlers;
            if (bh != null)
            {
                bh(this, syncStatusArgs);
            }
        }
        public Object Deserialize(XElement theParams)
        {
            NetworkObjects.SyncStatus syncStatus = new NetworkObjects.SyncStatus();
            syncStatus.Deserialize(theParams);
            return syncStatus;
        }

        
    }
}
