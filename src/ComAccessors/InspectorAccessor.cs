/*
 * Wraps an Outlook inspector so it can be compared and used as a key. Two accessors are equal only
 * when they hold the very same inspector reference, and the hash code comes from that inspector.
 * CurrentItem passes the inspector's current item through untyped.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.CompilerServices;

namespace AgentOutlookAddIn.ComAccessors
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class InspectorAccessor : IEquatable<InspectorAccessor>
	{
		private readonly Inspector inspector;

		public InspectorAccessor(Inspector _inspector)
		{
			inspector = _inspector;
		}

		#region Object Members

		public override bool Equals(object obj)
		{
			if (obj == null) return false;

			var o = obj as InspectorAccessor;
			return (o != null) && Equals(o);
		}

		public override int GetHashCode()
		{
			return inspector.GetHashCode();
		}

		#endregion

		#region IEquatable<InspectorAccessor> Members

		public bool Equals(InspectorAccessor other)
		{
			if (other == null) return false;
			return ReferenceEquals(inspector,other.inspector);
		}

		#endregion

		public object CurrentItem
		{
			get { return inspector.CurrentItem; }
		}

	}
}
