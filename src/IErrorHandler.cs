using System;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// Receives the errors of work that runs away from the caller, such as the server events
    /// thread.
    /// </summary>
    public interface IErrorHandler
    {
        void handleError(Exception e);
    }
}
