/*
 * Signals that connection info could not be fetched. DataConnectionStateDown catches it to retry
 * with a longer interval.
 */
using System;

namespace AgentOutlookAddIn.DataConnection.Exceptions
{
    public class ConnectionInfoException : Exception
    {
        #region constructor

        public ConnectionInfoException(string message) : base(message)
        {
        }

        /// <summary>
        /// Only the message is copied from ex. It is not kept as the inner exception.
        /// </summary>
        public ConnectionInfoException(Exception ex) : base(ex.Message)
        {
        }

        #endregion
    }
}
