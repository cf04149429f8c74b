/*
 * Exercises DataConnectionContext directly against its own AgentProcess, which is disposed after
 * each test. A scripted Login hands out failing or odd ConnectionInfo values first and then real
 * sessions from the agent's login answer. It counts every call, so tests can check how often the
 * connection asked to log in. Set calls on the agent change its behaviour mid-test, dropping
 * sessions or disconnecting the portal, to drive retries, error mapping, the down state and its
 * polling.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using AgentOutlookAddIn.DataConnection;
using AgentOutlookAddIn.DataConnection.Exceptions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The connection's rules against the agent stand-in: retry, log-in-again, error paths and the
    /// down state's polling.
    /// </summary>
    public class ConnectionTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets a fresh agent
        /// process.
        /// </summary>
        private readonly AgentProcess agent = new AgentProcess();

        /// <summary>
        /// Logs in to the test's agent; the given failures come first.
        /// </summary>
        private class Login : ConnectionInfoApi
        {
            private readonly AgentProcess agent;
            /// <summary>
            /// These answers are returned, in order, by the first calls before any real login is
            /// made.
            /// </summary>
            private readonly Func<ConnectionInfo>[] first;
            public int Calls;

            public Login(AgentProcess agent, params Func<ConnectionInfo>[] first)
            {
                this.agent = agent;
                this.first = first;
            }

            public ConnectionInfo GetConnectionInfo()
            {
                // Calls is incremented before indexing, so call n runs first[n-1]. With two
                // entries queued, the third call is the first real login.
                if (Calls++ < first.Length) return first[Calls - 1]();
                using (var client = new WebClient())
                {
                    // Posts an empty body to the agent's login endpoint and uses the first att/val
                    // value as the session, together with the agent's port and "portal".
                    var answer = XElement.Parse(client.UploadString("http://127.0.0.1:" + agent.Port + "/cli/login", ""));
                    return new ConnectionInfo(answer.Element("att").Element("val").Value, agent.Port.ToString(), "portal");
                }
            }
        }

        /// <summary>
        /// Waits for the up notification, which comes once the up state has fetched its token.
        /// </summary>
        private DataConnectionContext Connect(Login login)
        {
            bool up = false;
            // The third argument is the up callback. Setting a local flag lets Wait.Until see when
            // it fires. The proxy points at the agent's port.
            var connection = new DataConnectionContext(login, new WebProxy("127.0.0.1", agent.Port), () => up = true);
            connection.Init();
            Wait.Until(() => up, 15);
            return connection;
        }

        [Fact]
        public void NotLoggedInLogsInAgainAndRetries()
        {
            var login = new Login(agent);
            var connection = Connect(login);
            // With sessions dropped, the next request comes back not logged in. Get must log in
            // again and retry, which makes two login calls in all.
            agent.Set("sessions", "none");

            Assert.Equal("<val>en</val>", connection.Get("/admingui/api/config/gui/language"));
            Assert.Equal(2, login.Calls);
            Assert.True(connection.IsUp());
        }

        [Fact]
        public void PortalAndProtocolErrorsKeepTheConnectionUp()
        {
            var connection = Connect(new Login(agent));
            agent.Set("portal", "Disconnected");
            // The body of a copyLink request, which the disconnected portal turns into
            // NotConnectedToPortalException.
            string copyLink = "<obj><att id=\"type\"><val>user-defined</val></att><att id=\"name\"><val>copyLink</val></att><att id=\"param\"><obj>" +
                "<att id=\"path\"><val>/x</val></att><att id=\"mode\"><val>ReadOnly</val></att><att id=\"expiresOn\"><val>2030-01-01T00:00:00</val></att></obj></att></obj>";

            Assert.Throws<NotConnectedToPortalException>(() => connection.Post("/admingui/api/config/cloudsync", copyLink));
            // An unknown path gives Bad request as ProtocolErrorException. Neither error takes the
            // connection down.
            var error = Assert.Throws<ProtocolErrorException>(() => connection.Get("/admingui/api/nothing"));
            Assert.Contains("Bad request", error.Message);
            Assert.True(connection.IsUp());
        }

        [Fact]
        public void NoSessionLogsInAgainAndAFailedLoginGoesDown()
        {
            // The first login returns a null session, so the connection comes up only after a
            // second login.
            var login = new Login(agent, () => new ConnectionInfo(null, agent.Port.ToString(), "portal"));
            Assert.True(Connect(login).IsUp());
            Assert.Equal(2, login.Calls);

            var refused = new Login(agent, () => { throw new ConnectionInfoException("agent gone"); });
            var down = Connect(new Login(agent));
            // Swapping TheConnectionInfoApi after connecting makes only the login-again step fail.
            down.TheConnectionInfoApi = refused;
            agent.Set("sessions", "none");
            Assert.Throws<DataConnectionDownTempEx>(() => down.Get("/admingui/api/config/gui/language"));
            Assert.False(down.IsUp());

            // A login whose session the agent refuses as well goes down, without logging in again
            // inside that login.
            var stale = Connect(new Login(agent));
            // Twenty stale answers are queued, so each login asked for in this step returns a
            // session the agent rejects.
            stale.TheConnectionInfoApi = new Login(agent, Enumerable.Repeat<Func<ConnectionInfo>>(
                () => new ConnectionInfo("stale", agent.Port.ToString(), "portal"), 20).ToArray());
            agent.Set("sessions", "none");
            Assert.Throws<DataConnectionDownTempEx>(() => stale.Get("/admingui/api/config/gui/language"));
            Assert.False(stale.IsUp());
        }

        [Fact]
        public void DownStatePollsUntilConnectionInfoComes()
        {
            // Two failures come before a real login. The down state keeps polling, and the third
            // call brings it up, which the count of 3 checks.
            var login = new Login(agent,
                () => { throw new ConnectionInfoException("not yet"); },
                () => { throw new ConnectionInfoException("not yet"); });
            bool up = false;
            var connection = new DataConnectionContext(login, new WebProxy("127.0.0.1", agent.Port), () => up = true);
            connection.Init();
            Assert.False(connection.IsUp());
            Assert.Throws<DataConnectionDownTempEx>(() => connection.Get("/admingui/api/config/gui/language"));

            Wait.Until(() => up, 15);
            Assert.Equal(3, login.Calls);
        }

        public void Dispose()
        {
            agent.Dispose();
        }
    }
}
