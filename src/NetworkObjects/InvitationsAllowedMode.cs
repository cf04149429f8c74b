/*
 * Carries two flags, read from attributes of a server XML element, saying whether invitations and
 * public invitation links are allowed. Raises Changed when OnChange is called.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace AgentOutlookAddIn.NetworkObjects
{
	public class InvitationsAllowedMode : IDeserializable
	{
		#region IDeserializable Members
		
		public bool InvitationsAllowedEnabled { get; set; }
        public bool PublicInvitationsAllowedEnabled { get; set; }

        public void Deserialize(XElement element)
		{
            // Only the exact lowercase string "true" enables a flag; any other value, such as
            // "True" or a missing attribute, leaves it false.
            InvitationsAllowedEnabled = DataSetParser.GetValByAtt(element, "invitationsAllowed") == "true";
            PublicInvitationsAllowedEnabled = DataSetParser.GetValByAtt(element, "invitationPublicLinkAllowed") == "true";
		}

		public virtual void OnChange()
		{
			var handler = Changed;
			if (handler != null) handler(this, new EventArgs());
		}

		#endregion

		public delegate void EventHandler(object sender, EventArgs e);

		public event EventHandler Changed;
	}
}
