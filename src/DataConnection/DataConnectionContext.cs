/*
 * Keeps an HTTP data connection in one of two states and forwards every Get, Post and Put to
 * whichever state is current. DataConnectionContext owns one up and one down state object,
 * switches between them through SetState, and raises its callback and events after the new state's
 * Init has run. The up state builds each request from the connection info's port and session and
 * attaches the last token the server returned. When the session is missing or the server answers
 * that it is not logged in, it logs in again and retries once. Failures it cannot recover from
 * switch the context to the down state.
 */
using System.Text;
using AgentOutlookAddIn.DataConnection.Exceptions;
using System.Net;
using System.IO;
using System;
using System.Threading;

namespace AgentOutlookAddIn.DataConnection
{
    public class DataConnectionContext : IDataConnectionContext, IDataConnection
    {
        public ConnectionInfoApi TheConnectionInfoApi
        {
            get;
            set;
        }


        public ConnectionInfo TheConnectionInfo
        {
            get;
            set;
        }

        public WebProxy Proxy
        {
            get;
            set;
        }

        private readonly Action onConnectionStateUp;
        /// <summary>
        /// Null until Init or the first SetState; Get, Post and Put dereference it, so Init must
        /// run before any request.
        /// </summary>
        private DataConnectionState currentState;
        /// <summary>
        /// Created once and reused on every switch to up, so the same object and its lock serve all
        /// requests; its Init clears the token on each switch.
        /// </summary>
        private readonly DataConnectionStateUp upState;
        private readonly DataConnectionStateDown downState;

        public DataConnectionState UpState
        {
            get { return upState; }
        }

        public DataConnectionState DownState
        {
            get{return downState;}
        }

        public event EventHandler ConnectionStateUp;
        public event EventHandler ConnectionStateDown;

        public DataConnectionContext(ConnectionInfoApi connectionInfoApi, WebProxy proxy, Action OnConnectionStateUp)
        {
            onConnectionStateUp = OnConnectionStateUp;
            Proxy = proxy;
            TheConnectionInfoApi = connectionInfoApi;
            upState = new DataConnectionStateUp(this);
            downState = new DataConnectionStateDown(this);
        }

        public void Init()
        {
            // Starts in the down state; since currentState is still null here, the type check in
            // SetState passes and the down event fires.
            SetState(downState);
        }

        public bool IsUp()
        {
            return currentState is DataConnectionStateUp;
        }

        public void SetState(DataConnectionState newState)
        {
            // Switching to the state that is already current does nothing: no Init and no event,
            // so a second SetState(DownState) while down stays silent.
            if ((currentState != null) && newState.GetType() == currentState.GetType())
            { return; }
            currentState = newState;
            // Init runs before listeners are told, so up handlers see the token and connection
            // info that Init fetched; if Init throws, the state has already changed but no event
            // is raised.
            this.currentState.Init();
            NotifyNewState(newState);
        }

        private void NotifyNewState(DataConnectionState newState)
        {
            if (newState is DataConnectionStateUp)
            {
                // The constructor callback runs before the ConnectionStateUp subscribers.
                if (this.onConnectionStateUp != null)
                {
                    this.onConnectionStateUp();
                }
                if (this.ConnectionStateUp != null)
                {
                    ConnectionStateUp(this, new EventArgs());
                }
            }
            if ((newState is DataConnectionStateDown) && (this.ConnectionStateDown != null))
            {
                ConnectionStateDown(this, new EventArgs());
            }
        }


        public string Get(string uri)
        {
            return currentState.Get(uri);
        }

        public string Post(string uri, string content)
        {
            return currentState.Post(uri, content);
        }

        public string Put(string uri, string content)
        {
            return currentState.Put(uri, content);
        }
    }

    public class DataConnectionStateUp : DataConnectionState
    {
        private const int NUMBER_OF_RETRIES = 2;
        private const string urlBase = "http://localhost.";
        private readonly IDataConnectionContext context;
        /// <summary>
        /// Token last returned by the server in a response header; sent with each later request.
        /// </summary>
        private string token;
        /// <summary>
        /// Guards TheConnectionInfo while ReLogin replaces it and CreateRequest reads it; C# locks
        /// are re-entrant, so the token fetch inside ReLogin can take it again on the same thread,
        /// while other threads wait until the login ends.
        /// </summary>
        private readonly object _useSession = new object();
        private bool reLoggingIn;
        private const string ERROR_MESSAGE_NOT_LOGGED_IN = "Not logged in";
        private const string ERROR_MESSAGE_NOT_CONNECTED_TO_PORTAL = "Not connected to portal";

        public DataConnectionStateUp(IDataConnectionContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Called by SetState on each switch to up. With no connection info it logs in, which also
        /// fetches a token; otherwise it only fetches a token.
        /// </summary>
        public void Init()
        {
            this.token = null;
            if (null == this.context.TheConnectionInfo)
            {
                ReLogin();
            }
            if (null == this.token)
            {
                FetchToken();
            }
        }

        // The likelihood of more than one of these methods happening is low and 
        // so we may allow more than one ReLogin.
        private bool ReLogin()
        {
            try
            {
                lock (_useSession)
                {
                    // A token fetch that is refused again does not log in once more inside this
                    // login: the fetch goes down instead of nesting logins without end.
                    if (reLoggingIn)
                        return false;
                    reLoggingIn = true;
                    try
                    {
                        context.TheConnectionInfo = context.TheConnectionInfoApi.GetConnectionInfo();
                        FetchToken();
                        return true;
                    }
                    finally
                    {
                        reLoggingIn = false;
                    }
                }
            }
            catch (ConnectionInfoException)
            {
                // Only a failure to get connection info switches to down here; other exceptions,
                // such as DataConnectionDownTempEx from a failed token fetch, pass on to the
                // caller.
                context.SetState(context.DownState);
            }
            return false;
        }

        private void FetchToken()
        {
            // The token comes from this request's response header, stored by DoHttpMethod; the
            // body is discarded.
            this.Get("/admingui/api/config/agent/serverType");
        }

        public string Post(string uri, string content)
        {
            return MakeRequest("POST", uri, content);
        }

        public string Put(string uri, string content)
        {
            return MakeRequest("PUT", uri, content);
        }

        public string Get(string uri)
        {
            return MakeRequest("GET", uri, String.Empty);
        }

        private string MakeRequest(string method, string uri, string content)
        {
            int i;
            // On a failure, HandleException gets i - 1, so the first attempt (i = 2) may be
            // retried but the second (i = 1) never is.
            for (i = NUMBER_OF_RETRIES; i > 0; i--)
            {
                try
                {
                    // Covers connection info cleared since Init; ReLogin's result is ignored, and
                    // a session still missing surfaces as NoSessionException from CreateRequest.
                    if (context.TheConnectionInfo == null)
                    {
                        ReLogin();
                    }
                    return DoHttpMethod(method, uri, content);
                }
                catch (Exception ex)
                {
                    // With two attempts, the first failure passes 1, which may retry; the second
                    // passes 0, which always returns false, leading to the down state and
                    // DataConnectionDownTempEx. Exceptions thrown by HandleException itself leave
                    // without that switch.
                    if (HandleException(ex, i - 1))
                    {
                        // retry
                        continue;
                    }
                    context.SetState(context.DownState);
                    throw new DataConnectionDownTempEx("Couldn't connect to far server");
                }
            }
            return String.Empty;
        }

        private string DoHttpMethod(string method, string uri, string content)
        {
            WebRequest webReq = CreateRequest(method, uri, content);
            using (WebResponse webResp = webReq.GetResponse())
            {
                if (webResp == null)
                {
                    throw new WebException("Response is empty");
                }
                // Any response carrying the token header replaces the stored token, including the
                // one from FetchToken.
                if (webResp.Headers["X-BELTAZA-TOKEN"] != null)
                    token = webResp.Headers["X-BELTAZA-TOKEN"];
                return new StreamReader(webResp.GetResponseStream()).ReadToEnd().Trim();
            }
        }

        private WebRequest CreateRequest(string method, string uri, string content)
        {
            string theUrl = "";
            lock (_useSession)
            {
                // Checked under the lock so Port and Session come from the same connection info
                // that ReLogin may be replacing.
                if (context.TheConnectionInfo == null || context.TheConnectionInfo.Session == null)
                {
                    throw new NoSessionException("Session is null");
                }
                theUrl = urlBase + ":" + this.context.TheConnectionInfo.Port + uri + "?_beltazaSessionId_="
                    + this.context.TheConnectionInfo.Session;
            }
            WebRequest webReq = WebRequest.Create(theUrl);
            // A timeout of -1 means no limit, so a request can wait indefinitely.
            webReq.Timeout = -1;
            webReq.Proxy = context.Proxy;
            webReq.ContentType = "text/xml; charset=UTF-8";
            if (token != null)
                webReq.Headers.Add("X-BELTAZA-TOKEN", token);
            webReq.Method = method;
            // GET passes String.Empty and so sends no body; ContentLength counts UTF-8 bytes, so
            // "é" counts as 2.
            if (content != String.Empty)
            {
                byte[] stringBytes = Encoding.UTF8.GetBytes(content);
                webReq.ContentLength = stringBytes.Length;
                Stream stream = webReq.GetRequestStream();
                stream.Write(stringBytes, 0, stringBytes.Length);
                stream.Close();
            }
            return webReq;
        }

        private bool HandleException(Exception ex, int retries)
        {
            // retries is the number of attempts left after this one; at 0 nothing is retried.
            if (retries > 0)
            {
                // A missing session is retried only if ReLogin succeeds.
                if (ex is NoSessionException)
                {
                    return ReLogin();
                }
                if (ex is WebException)
                {
                    String errMessage = "";
                    try
                    {
                        string strResponse;
                        // A WebException without a response, or a body that cannot be read or
                        // parsed, lands in the catch below and ends retrying.
                        using (WebResponse errorResp = ((WebException)ex).Response)
                            strResponse = new StreamReader(errorResp.GetResponseStream()).ReadToEnd().Trim();
                        errMessage = DataSetParser.GetValByAtt(System.Xml.Linq.XDocument.Parse(strResponse),
                                                                    "msg");
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    if (errMessage.Equals(ERROR_MESSAGE_NOT_LOGGED_IN))
                    {
                        return ReLogin();
                    }
                    if (errMessage.Equals(ERROR_MESSAGE_NOT_CONNECTED_TO_PORTAL))
                    {
                        // These two exceptions leave MakeRequest directly, so the context stays up
                        // and the caller gets the server's message.
                        throw new NotConnectedToPortalException((WebException)ex);
                    }
                    throw new ProtocolErrorException(errMessage, (WebException)ex);
                }
            }
            // The last attempt's error body is not read, but its response is still closed.
            else if (ex is WebException && ((WebException)ex).Response != null)
            {
                ((WebException)ex).Response.Close();
            }
            return false;
        }
    }


    public class HttpServerDown : Exception
    {
        public HttpServerDown(string message) : base(message) { }
        /// <summary>
        /// Keeps only the message, not the inner exception.
        /// </summary>
        public HttpServerDown(Exception ex) : base(ex.Message) { }
    }

    public class NotConnectedToPortalException : WebException
    {
        public NotConnectedToPortalException(WebException ex)
            : base("Not connected to portal", ex)
        { }
    }

    public class ProtocolErrorException : WebException
    {
        public ProtocolErrorException(string message, WebException ex)
            : base(message, ex)
        { }
    }

    public class NoSessionException : Exception
    {
        public NoSessionException(string message) : base(message) { }
    }
}
