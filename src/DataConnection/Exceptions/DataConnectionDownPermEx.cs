using System;

namespace AgentOutlookAddIn.DataConnection.Exceptions
{
    /// <summary>
    /// An exception which means that the connection is down and will probably stay down.
    /// </summary>
    class DataConnectionDownPermEx : Exception
    {
        public DataConnectionDownPermEx(string message) : base(message) { }
        /// <summary>
        /// Only the message is kept; the original exception is not attached as InnerException.
        /// </summary>
        public DataConnectionDownPermEx(Exception ex) : base(ex.Message) { }
    }
}
