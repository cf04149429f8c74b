/*
 * Holds the session, port and server type strings passed to the constructor as settable
 * properties. Values are stored as given, including null, with no parsing or checks.
 */
namespace AgentOutlookAddIn.DataConnection
{
    public class ConnectionInfo
    {
        public ConnectionInfo(string session, string port, string serverType)
        {
            Session = session;
            Port = port;
            ServerType = serverType;
        }

        public string Session
        {
            get;
            set;
        }

        public string Port
        {
            get;
            set;
        }

        public string ServerType
        {
            get;
            set;
        }
    }
}
