/*
 * Tests the state machine and the configuration directly, without the host. Agent requests are
 * answered from a dictionary by a connection that records each key asked, and one GUI object plays
 * every form, the ribbon group and the file dialog. RefreshState is driven through its conditions
 * by changing config mirrors one at a time, and the current state's class name is read by
 * reflection. A second test raises the connection-up event to see what the config asks for with a
 * nas server type and with a portal server type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Xml.Linq;
using AgentOutlookAddIn;
using AgentOutlookAddIn.AddinState;
using AgentOutlookAddIn.DataConnection;
using AgentOutlookAddIn.Gui;
using AgentOutlookAddIn.Gui.FileDialog;
using AgentOutlookAddIn.Gui.Forms;
using AgentOutlookAddIn.Gui.Ribbon;
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerMirrors;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An agent connection that answers from a table and records what was asked.
    /// </summary>
    public class FakeConnection : IDataConnection
    {
        /// <summary>
        /// The value IsUp reports. Tests set it directly or through RaiseUp.
        /// </summary>
        public bool Up;
        /// <summary>
        /// Keys in the order they were asked. Get and Put record the URI; Post records the name
        /// taken from its request body.
        /// </summary>
        public readonly List<string> Asked = new List<string>();
        /// <summary>
        /// Answers keyed by URI for Get and Put and by operation name for Post. A key missing here
        /// makes Answer throw KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<string, string> Answers = new Dictionary<string, string>
        {
            { "/admingui/api/config/agent/serverType", "<obj><att id=\"serverType\"><val>portal</val></att><att id=\"serverName\"><val>https://cloud.example.com</val></att></obj>" },
            { "/admingui/api/config/gui/language", "<val>en</val>" },
            { "/admingui/api/status/services/sla/subscribedServices", "<list><obj><att id=\"serviceName\"><val>Cloud folders</val></att><att id=\"serviceState\"><val>OK</val></att></obj></list>" },
            { "/admingui/api/config/agent/outlookAddin", "<obj><att id=\"useMode\"><val>always</val></att><att id=\"totallingMin\"><val>5</val></att><att id=\"askMe\"><val>false</val></att><att id=\"filesExpiry\"><val>30</val></att><att id=\"enabled\"><val>true</val></att><att id=\"emailLanguage\"><val>en</val></att></obj>" },
            { "/admingui/api/config/cloudsync/mode", "<val>enabled</val>" },
            { "/admingui/api/status/services/BELTAZAPortal/connectionState", "<val>Connected</val>" },
            { "/admingui/api/status/agent/env/workingDir", "<val>" + System.IO.Path.GetTempPath() + "</val>" },
            { "getCloudSyncStatus", "<val>Connected</val>" },
            { "getCloudSyncParams", "<obj><att id=\"invitationsAllowed\"><val>true</val></att><att id=\"invitationPublicLinkAllowed\"><val>true</val></att></obj>" },
            { "getCloudSyncFolderStatus", "<obj><att id=\"status\"><val>Connected</val></att></obj>" },
            { "getFileSynced", "<obj><att id=\"FileOverlayIcon\"><val>FileIconNone</val></att></obj>" },
        };

        public event AgentOutlookAddIn.DataConnection.EventHandler ConnectionStateUp;
        public event AgentOutlookAddIn.DataConnection.EventHandler ConnectionStateDown;

        public void Init() { }
        public bool IsUp() { return Up; }

        /// <summary>
        /// Up is set before the event is raised, so handlers that call IsUp already see true. The
        /// event is invoked without a null check, so it needs at least one subscriber.
        /// </summary>
        public void RaiseUp()
        {
            Up = true;
            ConnectionStateUp(this, EventArgs.Empty);
        }

        public string Get(string uri) { return Answer(uri); }
        public string Put(string uri, string content) { return Answer(uri); }

        /// <summary>
        /// Skips the body's first att element and takes the val of the element right after it as
        /// the key. For example, a body with
        /// &lt;att/&gt;&lt;att&gt;&lt;val&gt;getFileSynced&lt;/val&gt;&lt;/att&gt; is answered from
        /// the getFileSynced entry.
        /// </summary>
        public string Post(string uri, string content)
        {
            return Answer(XElement.Parse(content).Element("att").ElementsAfterSelf().First().Element("val").Value);
        }

        private string Answer(string key)
        {
            // The key is recorded, under a lock on the list, before the lookup, so a key with no
            // answer still shows up in Asked.
            lock (Asked) Asked.Add(key);
            return Answers[key];
        }
    }

    /// <summary>
    /// One object plays every GUI role. Each factory method returns the object itself, ShowDialog
    /// answers with Agree, and Visible keeps what the state machine sets on the ribbon group.
    /// </summary>
    public class FakeGui : IFormFactory, IRibbonGroup, IFormAskMe, IFormSettings, IFileDialog
    {
        public bool Visible { get; set; }
        public bool Agree = true;
        public string[] FileNames { get; set; }
        public IFormSettings CreateSettingsForm(ApplicationConfig applicationConfig) { return this; }
        public IFormAskMe CreateAskConfiguredForm(ApplicationConfig applicationConfig) { return this; }
        public IFormAskMe CreateAskWarnForm(string header, string text, string question, string yes, string no, IFormFactoryStatusEnum status) { return this; }
        public bool ShowDialog() { return Agree; }

        public GuiCollection Collection()
        {
            return new GuiCollection { FormFactory = this, MainRibbon = this, FileDialog = this };
        }
    }

    public class StateTests
    {
        /// <summary>
        /// Rethrows every error, so a failure inside the communication layer fails the test instead
        /// of being handled.
        /// </summary>
        private class Errors : IErrorHandler
        {
            public void handleError(Exception e) { throw e; }
        }

        /// <summary>
        /// Reads the private currentState field and returns the name of its runtime class, for
        /// example AddinStateOk.
        /// </summary>
        private static string State(AddinStateMachineContext context)
        {
            return context.GetType().GetField("currentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context).GetType().Name;
        }

        [Fact]
        public void RefreshStateTakesTheFirstConditionThatHolds()
        {
            var connection = new FakeConnection();
            var communication = new ServerCommunicationImpl(connection, new Errors());
            var config = new ApplicationConfig(communication);
            var gui = new FakeGui();
            var context = new AddinStateMachineContext(gui.Collection(), connection, config, communication);
            // A context that is not supported goes straight to AddinStateNotSupported on Init.
            // Once supported, a connection that is down gives Unstable and hides the group.
            context.IsAddinSupported = false;
            context.Init();
            Assert.Equal("AddinStateNotSupported", State(context));

            context.IsAddinSupported = true;
            context.RefreshState();
            Assert.Equal("AddinStateUnstable", State(context));
            Assert.False(gui.Visible);

            // All later conditions get failing values at once as the connection comes up. Each
            // following step fixes one of them, and the state moves one place down the list.
            config.ThePortalConnectionState.CurrentState = PortalConnectionState.ServicesConnectionState.Disconnected;
            config.TheCloudSyncMode.Mode = CloudSyncMode.ModeEnum.disabled;
            config.TheSyncStatusMirror.Status = AgentOutlookAddIn.NetworkObjects.SyncStatus.StatusEnum.Off;
            connection.Up = true;
            context.RefreshState();
            Assert.Equal("AddinStateDisabled", State(context));

            config.TheInvitationPublicLinkAllowedMode.InvitationsAllowedEnabled = true;
            config.TheInvitationPublicLinkAllowedMode.PublicInvitationsAllowedEnabled = true;
            config.ThePluginSettings.enabled = true;
            context.RefreshState();
            // The state stays Disabled after the settings and invitations are enabled, and only
            // moves on once the server type is portal.
            Assert.Equal("AddinStateDisabled", State(context));

            config.TheServerType.TheMode = ServerType.Mode.portal;
            context.RefreshState();
            Assert.Equal("AddinStatePortalDisconnection", State(context));
            // From PortalDisconnection on, the group is shown.
            Assert.True(gui.Visible);

            config.ThePortalConnectionState.CurrentState = PortalConnectionState.ServicesConnectionState.Connected;
            context.RefreshState();
            Assert.Equal("AddinStateSyncSuspended", State(context));

            config.TheCloudSyncMode.Mode = CloudSyncMode.ModeEnum.enabled;
            context.RefreshState();
            Assert.Equal("AddinStatePredictableSyncError", State(context));

            config.TheSyncStatusMirror.Status = AgentOutlookAddIn.NetworkObjects.SyncStatus.StatusEnum.Synced;
            context.RefreshState();
            Assert.Equal("AddinStateOk", State(context));

            // After sync status is Synced, a folder status of NoDiskSpace alone brings back
            // PredictableSyncError.
            connection.Answers["getFileSynced"] = "<obj><att id=\"FileOverlayIcon\"><val>FileIconSynced</val></att></obj>";
            config.TheSyncFolderStatusMirror.Status = SyncFolderStatus.StatusEnum.NoDiskSpace;
            context.RefreshState();
            Assert.Equal("AddinStatePredictableSyncError", State(context));
        }

        [Fact]
        public void MirrorsRefreshOnlyInPortalMode()
        {
            var connection = new FakeConnection();
            // With a nas server type, raising connection-up reads the server type and asks for
            // nothing else.
            connection.Answers["/admingui/api/config/agent/serverType"] = "<obj><att id=\"serverType\"><val>nas</val></att><att id=\"serverName\"><val>nas</val></att></obj>";
            var config = new ApplicationConfig(new ServerCommunicationImpl(connection, new Errors()));
            connection.RaiseUp();
            Assert.Equal(ServerType.Mode.nas, config.TheServerType.TheMode);
            Assert.Equal(new[] { "/admingui/api/config/agent/serverType" }, connection.Asked);

            // Once the server type is portal, a second connection-up also refreshes the other
            // mirrors, among them the plugin settings and the folder status, and the disabled sync
            // mode is read in.
            connection.Answers["/admingui/api/config/agent/serverType"] = "<obj><att id=\"serverType\"><val>portal</val></att><att id=\"serverName\"><val>https://cloud.example.com</val></att></obj>";
            connection.Answers["/admingui/api/config/cloudsync/mode"] = "<val>disabled</val>";
            connection.RaiseUp();
            Assert.Equal(CloudSyncMode.ModeEnum.disabled, config.TheCloudSyncMode.Mode);
            Assert.Contains("/admingui/api/config/agent/outlookAddin", connection.Asked);
            Assert.Contains("getCloudSyncFolderStatus", connection.Asked);
        }
    }
}
