/*
 * Exception type that carries only a message, passed to the base Exception constructor.
 */
using System;

namespace AgentOutlookAddIn {
	public class SneServiceException : Exception {
		public SneServiceException(string message) : base(message) { }
	}
}
