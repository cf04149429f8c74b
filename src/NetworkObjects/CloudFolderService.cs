/*
 * Holds the state of the cloud folders service, read from a server XML element, and raises Changed
 * when OnChange is called.
 */
using System;
using System.Xml.Linq;
using System.Runtime.CompilerServices;

namespace AgentOutlookAddIn.NetworkObjects
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class CloudFolderService : IDeserializable
	{
		#region IDeserializable Members

		public enum State
		{
			OK = 0,
			Expired = 1,
			Disabled = 2,
			Error = 3,
			Unlicensed = 4
		}

		public State CurrentState { get; set; }

		public void Deserialize(XElement element)
		{
			var serviceElement = DataSetParser.GetElementWithAtt(element, "serviceName", "Cloud folders");
			if (serviceElement != null)
			{
				// serviceState is read from the parent of the matching element and must parse as a
				// State, e.g. "Expired" gives State.Expired; an unknown name makes Enum.Parse
				// throw.
				CurrentState =
					(State)
					Enum.Parse(typeof(State), DataSetParser.GetValByAtt(serviceElement.Parent, "serviceState"));
			}
			else
			{
				// No entry for the service means it is treated as disabled.
				CurrentState = State.Disabled;
			}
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
