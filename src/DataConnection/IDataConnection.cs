using System;

namespace AgentOutlookAddIn.DataConnection
{
    public delegate void EventHandler(object sender, EventArgs e);

    /// <summary>
    /// The add-in's connection to the agent: requests, and whether it is up.
    /// </summary>
    public interface IDataConnection
    {
        event EventHandler ConnectionStateUp;
        event EventHandler ConnectionStateDown;
        void Init();
        bool IsUp();
        string Get(string uri);
        string Post(string uri, string content);
        string Put(string uri, string content);
    }

    /// <summary>
    /// What the connection states see of the connection that holds them.
    /// </summary>
    public interface IDataConnectionContext
    {
        ConnectionInfoApi TheConnectionInfoApi { get; set; }
        ConnectionInfo TheConnectionInfo { get; set; }
        System.Net.WebProxy Proxy { get; set; }
        DataConnectionState UpState { get; }
        DataConnectionState DownState { get; }
        void SetState(DataConnectionState newState);
    }

    public interface DataConnectionState
    {
        void Init();
        string Get(string uri);
        string Post(string uri, string content);
        string Put(string uri, string content);
    }

    /// <summary>
    /// Logs in to the agent; throws ConnectionInfoException when no connection info can be had.
    /// </summary>
    public interface ConnectionInfoApi
    {
        ConnectionInfo GetConnectionInfo();
    }
}
