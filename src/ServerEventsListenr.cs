/*
 * Subscribes the "outlook" client to a fixed set of server event ids at construction. When
 * startListening is called, it blocks in a loop that posts consume requests. Each reply is parsed
 * into an event id and params, then dispatched to the event that the parser creates for that id. A
 * temporarily-down connection ends listening quietly, and during registration it skips only the
 * affected id.
 */
using System;
using System.Xml.Linq;
using AgentOutlookAddIn.ServerEvents;
using AgentOutlookAddIn.ServerEvents.Events;
using AgentOutlookAddIn.DataConnection;
using AgentOutlookAddIn.DataConnection.Exceptions;

namespace AgentOutlookAddIn
{
    public class ServerEventsListenr
    {
        /// <summary>
        /// Client id sent with every registration request.
        /// </summary>
        private const String id = "outlook";
        private EventsParser eventsParser;
        private DataConnectionContext dataConnection;

        public ServerEventsListenr(DataConnectionContext _dataConnection)
        {
            this.dataConnection = _dataConnection;
            eventsParser = new EventsParser();
            registerAllEvents();
        }

        public void startListening()
        {
            // Returns only when DataConnectionDownTempEx escapes the loop; any other exception
            // propagates to the caller.
            try
            {
                loopEvents();
            }
            catch (DataConnectionDownTempEx)
            {
            }
        }
        /// <summary>
        /// Should never return
        /// </summary>
        private void loopEvents()
        {
            while (true)
            {
                consumeOneEvent();
            }
        }
        private void consumeOneEvent()
        {
            String res = "";
            // Each pass makes one Post call that waits for a reply holding one event.
            res = dataConnection.Post("/admingui/api/status/agent/", XmlBuilder.FormatConsumeEvents().ToString());            
            XDocument doc = XDocument.Parse(res);
            String eventId = XmlBuilder.GetValByAttInDs(doc.Root, "eventId");
            XElement theParams = XmlBuilder.GetElementByAttInDs(doc.Root, "params");            
            ServerEvent theEvent = eventsParser.CreateEvent(eventId);
            // A null from CreateEvent means no handler, so the event is dropped and the loop
            // continues.
            if (theEvent != null)
            {
                theEvent.handleEvent(theParams);
            }
        }
        private void registerEvent(String eventId)
        {
            try
            {
                dataConnection.Post("/admingui/api/status/agent/", XmlBuilder.FormatRegisterEventXml(id, eventId, true).ToString());
            }
            catch (DataConnectionDownTempEx)
            {
            }
        }
        private void registerAllEvents()
        {
            // Short-lived instances are created only to read each event's id.
            registerEvent((new EventPluginSettingsChanged()).getId());
            registerEvent((new EventPortalConnectionStateChanged() ).getId());
            registerEvent((new EventLanguageChanged()).getId());
            registerEvent((new EventServerTypeChanged()).getId());
            registerEvent((new EventSubscribedServices()).getId());
        }
    }
}
