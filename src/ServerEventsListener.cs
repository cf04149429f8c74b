/*
 * Subscribes the add-in to server events, then reads them in a loop on a background thread.
 * Registration posts one registerEvent request per event id under the consumer id "outlook", plus
 * a SyncFolderStatus registration filtered to the attachment folder. The loop then keeps posting
 * consumeEvent and reads eventId and params from each reply. EventsParser chooses a deserializer
 * and a notifier for that id, and the notifier fires. The loop ends only when an exception
 * escapes.
 */
using System;
using System.Threading;
using System.Xml.Linq;
using AgentOutlookAddIn.DataConnection;
using AgentOutlookAddIn.DataConnection.Exceptions;
using AgentOutlookAddIn.Network.DataProtocols;
using AgentOutlookAddIn.ServerEvents;

namespace AgentOutlookAddIn
{
    public class ServerEventsListener
    {
        /// <summary>
        /// This must match the consumer id in consume requests, which DataSetBuilder sets as the
        /// literal "outlook".
        /// </summary>
        private const string id = "outlook";

        private readonly EventsParser eventsParser;
        private readonly IDataConnection dataConnection;
        private readonly IErrorHandler errorHandler;

        public ServerEventsListener(IDataConnection _dataConnection, IErrorHandler _errorHandler)
        {
            dataConnection = _dataConnection;
            errorHandler = _errorHandler;
            eventsParser = new EventsParser();
        }

        public void RegisterToServerEvents(string attachedFilesPath)
        {
            registerAllEvents(dataConnection, attachedFilesPath);
        }

        /// <summary>
        /// This is the thread body. A temporary connection drop ends the loop silently, and any
        /// other exception goes to the error handler. In both cases the thread then exits without
        /// retrying.
        /// </summary>
        public void startListening() //Called when thread starts
        {
            try
            {
                loopEvents();
            }
            catch (DataConnectionDownTempEx)
            {
                //server probably on hold... no need to nothing.
            }
            catch (Exception e) // for other reasons thread will exit.
            {
                errorHandler.handleError(e);
            }
        }

        private void loopEvents()
        {
            // Each pass makes one consume post with no delay between passes, so how long the
            // server takes to reply sets the pace.
            while (true)
            {
                consumeOneEvent();
            }
        }

        private void consumeOneEvent()
        {
            XDocument eventRawData = ReadRawEventData();
            string eventId = DataSetParser.GetValByAtt(eventRawData.Root, "eventId");
            XElement theParams = DataSetParser.GetElementByAtt(eventRawData.Root, "params");
            // If EventsParser gives no deserializer for the id, the payload stays null and
            // FireEvent skips it, so such events are consumed and then dropped.
            object theEvent = DesrializePayload(eventId, theParams);
            FireEvent(eventId, theEvent);
        }

        private void FireEvent(string eventId, object payload)
        {
            if (payload != null)
            {
                // A notifier is requested only for ids that produced a payload.
                IServerEventNotifier eventNotifier = eventsParser.CreateEventNotifier(eventId);
                eventNotifier.FireEvent(payload);
            }
        }

        private object DesrializePayload(string eventId, XElement theParams)
        {
            object theEvent = null;
            IServerEventDeserializer eventDeserializer = eventsParser.CreateEventDeserializer(eventId);
            if (eventDeserializer != null)
                theEvent = eventDeserializer.Deserialize(theParams);
            return theEvent;
        }

        private XDocument ReadRawEventData()
        {
            string theXml = "";
            // The whole reply is parsed as one XML document. Malformed text throws here, and
            // startListening then hands the exception to the error handler.
            theXml = dataConnection.Post("/admingui/api/status/serverEvents", DataSetBuilder.FormatConsumeEvents().ToString());
            return XDocument.Parse(theXml);
        }

        private void registerEvent(string eventId, IDataConnection connection)
        {
            connection.Post("/admingui/api/status/serverEvents", DataSetBuilder.FormatRegisterEventXml(id, eventId).ToString());
        }

        /// <summary>
        /// A temporary connection drop stops registration at the request that failed. Earlier
        /// registrations stay in place, later ones are skipped, and nothing is retried.
        /// </summary>
        private void registerAllEvents(IDataConnection connection, string attachedFilesPath)
        {
            try
            {
                registerEvent("OutlookSettingsChanged", connection);
                registerEvent("PortalConnectionStateChanged", connection);
                registerEvent("languageChanged", connection);
                registerEvent("ServerTypeChanged", connection);
                registerEvent("SubscribedServicesChanged", connection);
                registerEvent("cloudSyncModeChanged", connection);
                registerEvent("invitationsAllowedModeChanged", connection);
                registerEvent("SyncStatus", connection);
                
                // SyncFolderStatus is registered on its own because its request carries a path
                // filter.
                connection.Post("/admingui/api/status/serverEvents", DataSetBuilder.FormatRegisterEventCloudSync(id, "SyncFolderStatus", attachedFilesPath).ToString());

            }
            catch (DataConnectionDownTempEx)
            {
            }
        }

        /// <summary>
        /// Differs from startListening only in letter case. This method registers on the calling
        /// thread and only then starts the thread, so the first consume already covers the
        /// registered ids.
        /// </summary>
        public void StartListening(string attachedFilesPath)
        {
            RegisterToServerEvents(attachedFilesPath);
            // A background thread, so the endless listening loop does not keep the host's process
            // alive when it closes.
            Thread eventListeningThread = new Thread(startListening);
            eventListeningThread.IsBackground = true;
            eventListeningThread.Start();
        }
    }
}
