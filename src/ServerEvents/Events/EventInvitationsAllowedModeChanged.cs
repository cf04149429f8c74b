/*
 * Handles the server event that reports a change in the invitation public-link allowed mode.
 * Deserialize turns the event's XML parameters into an InvitationsAllowedMode. FireEvent takes
 * that object and raises the static HandleInvitationsAllowedModeChanged event with it.
 */
using System.Xml.Linq;
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn.ServerEvents.Events
{
    internal class EventInvitationsAllowedModeChanged : IServerEventDeserializer, IServerEventNotifier
    {
        #region public members

        /// <summary>
        /// EventsParser compares incoming event ids against this value with an exact,
        /// case-sensitive string match.
        /// </summary>
        public const string Id = "invitationsAllowedModeChanged";

        public delegate void EventHandler(object sender, EventArgsDeserializable<InvitationsAllowedMode> invitationPublicLinkAllowedMode);

        /// <summary>
        /// The event is static, so subscribers attach once. EventsParser creates a new instance per
        /// call, and subscribers hear events fired through any of them.
        /// </summary>
        public static event EventHandler HandleInvitationsAllowedModeChanged;

        #endregion

        #region IServerEventNotifier

        public void FireEvent(object eventData)
        {
            // eventData has to be an InvitationsAllowedMode, as returned by Deserialize. Anything
            // else makes the cast throw.
            var data = (InvitationsAllowedMode)eventData;
            var args = new EventArgsDeserializable<InvitationsAllowedMode>(data);

            // If no handler is subscribed, the event is dropped without an error.
            if (HandleInvitationsAllowedModeChanged != null)
            {
                HandleInvitationsAllowedModeChanged(this, args);
            }
        }

        #endregion

        #region IServerEventDeserializer

        public object Deserialize(XElement theParams)
        {
            var serverType = new InvitationsAllowedMode();
            serverType.Deserialize(theParams);
            return serverType;
        }

        #endregion

    }
}
