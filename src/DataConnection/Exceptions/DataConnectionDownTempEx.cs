/*
 * Exception for a data connection that is down for now, built either from a message or from
 * another exception.
 */
using System;

namespace AgentOutlookAddIn.DataConnection.Exceptions
{
    /// <summary>
    /// The wrapping constructor copies only ex.Message and sets no inner exception.
    /// </summary>
    internal class DataConnectionDownTempEx : Exception
    {
        /// <summary>
        /// Constructr
        /// </summary>
        /// <param name="message">exception message</param>
        public DataConnectionDownTempEx(String message)
            :
                base(message)
        {

        }

        //Constructr
        public DataConnectionDownTempEx(Exception ex)
            :
                base(ex.Message)
        {

        }
    }
}
