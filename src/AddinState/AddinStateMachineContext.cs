/*
 * Holds one current AddinState object, chosen from the data connection, the application config
 * mirrors and the supported flag, and forwards the Outlook and GUI events below to that object.
 * Init subscribes ServerParams_Changed to connection up and down and to the Changed event of each
 * config mirror, so any of them reruns RefreshState. RefreshState tests conditions in a fixed
 * priority order and calls SetState, which logs the change, calls Enter on the new state with the
 * old one, and raises StateChanged. The Handle methods forward to the current state and turn the
 * two connection exceptions into a RefreshState instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AgentOutlookAddIn.Gui;
using AgentOutlookAddIn.DataConnection;
using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn.AddinState
{
    using Logger = AgentOutlookAddIn.AddinLogger;

    public class AddinStateMachineContext
    {
        /// <summary>
        /// Null until the first RefreshState, which Init triggers; every Handle method calls
        /// through it, so Init must run before any event is forwarded.
        /// </summary>
        private AddinState currentState;
        /// <summary>
        /// Raised by SetState after the new state's Enter has returned; it carries an empty
        /// EventArgs, so it signals only that a transition happened.
        /// </summary>
        public event EventHandler StateChanged;
        public delegate void EventHandler(object sender, EventArgs e);

        public GuiCollection TheGui
        {
            get;
            set;
        }

        public IDataConnection TheDataConnection
        {
            get;
            set;
        }

        public ApplicationConfig TheApplicationConfig
        {
            get;
            set;
        }

        /// <summary>
        /// Checked first by RefreshState and overrides every other condition when false; setting it
        /// does not refresh the state by itself, so a caller must call RefreshState afterwards.
        /// </summary>
        public Boolean IsAddinSupported
        {
            get;
            set;
        }

        public ServerMirrors.ServerCommunicationImpl TheServerCommunication
        {
            get;
            set;
        }

        public AddinStateMachineContext(GuiCollection gui, IDataConnection dataConnection, ApplicationConfig applicationConfig, ServerMirrors.ServerCommunicationImpl serverCommunication)
        {
            this.TheGui = gui;
            this.TheDataConnection = dataConnection;
            this.TheApplicationConfig = applicationConfig;
            this.TheServerCommunication = serverCommunication;
            this.IsAddinSupported = true;
        }

        public void Init()
        {
            // Connection up and down and the Changed event of each config mirror below all route
            // to ServerParams_Changed; calling Init a second time would add every handler again
            // and refresh once per copy.
            TheDataConnection.ConnectionStateUp += new DataConnection.EventHandler(ServerParams_Changed);
            TheDataConnection.ConnectionStateDown += new DataConnection.EventHandler(ServerParams_Changed);
            TheApplicationConfig.ThePortalConnectionState.Changed += new NetworkObjects.PortalConnectionState.EventHandler(ServerParams_Changed);
            TheApplicationConfig.TheServerType.Changed += new NetworkObjects.ServerType.EventHandler(ServerParams_Changed);
            TheApplicationConfig.TheCloudFolderService.Changed += new NetworkObjects.CloudFolderService.EventHandler(ServerParams_Changed);
            TheApplicationConfig.ThePluginSettings.Changed += new NetworkObjects.PluginSettings.EventHandler(ServerParams_Changed);
            TheApplicationConfig.TheCloudSyncMode.Changed += new NetworkObjects.CloudSyncMode.EventHandler(ServerParams_Changed);
            TheApplicationConfig.TheInvitationPublicLinkAllowedMode.Changed += new NetworkObjects.InvitationsAllowedMode.EventHandler(ServerParams_Changed);
            TheApplicationConfig.TheSyncStatusMirror.Changed += new NetworkObjects.SyncStatus.EventHandler(ServerParams_Changed);
            TheApplicationConfig.TheSyncFolderStatusMirror.Changed += new NetworkObjects.SyncFolderStatus.EventHandler(ServerParams_Changed);
            
            // With currentState still null no type test matches, so this first refresh always runs
            // SetState and Enter receives null as the old state.
            RefreshState();
        }

        /// <summary>
        /// Tests conditions in priority order and takes the first that holds: not supported,
        /// connection down, disabled by config, portal not connected, sync suspended, sync error,
        /// otherwise Ok. For example, with the connection up, server mode portal, folder service
        /// OK, plugin and both invitation modes enabled, but portal state not Connected, the result
        /// is AddinStatePortalDisconnection even if sync mode is disabled. Most branches skip
        /// SetState when the current object already has the target type, so repeated change events
        /// do not re-enter it.
        /// </summary>
        public void RefreshState()
        {
            if (!IsAddinSupported)
            {
                if (!(this.currentState is AddinStateNotSupported))
                {
                    SetState(new AddinStateNotSupported(this));
                }
            }
            else if (!(TheDataConnection.IsUp()))
            {
                if (!(this.currentState is AddinStateUnstable))
                {
                    SetState(new AddinStateUnstable(this));
                }
            }
            else if (TheApplicationConfig.TheServerType.TheMode != NetworkObjects.ServerType.Mode.portal ||
                TheApplicationConfig.TheCloudFolderService.CurrentState != NetworkObjects.CloudFolderService.State.OK ||
                !TheApplicationConfig.ThePluginSettings.enabled ||                
                !TheApplicationConfig.TheInvitationPublicLinkAllowedMode.InvitationsAllowedEnabled ||
                !TheApplicationConfig.TheInvitationPublicLinkAllowedMode.PublicInvitationsAllowedEnabled)
            {
                // Reached when the server mode is not portal, the cloud folder service is not OK,
                // the plugin is disabled, or either invitation mode is off; any one of these is
                // enough.
                if (!(this.currentState is AddinStateDisabled))
                {
                    SetState(new AddinStateDisabled(this));
                }
            }
            else if (TheApplicationConfig.ThePortalConnectionState.CurrentState != NetworkObjects.PortalConnectionState.ServicesConnectionState.Connected)
            {
                if (!(this.currentState is AddinStatePortalDisconnection))
                {
                    SetState(new AddinStatePortalDisconnection(this));
                }
            }
            else if (TheApplicationConfig.TheCloudSyncMode.Mode == NetworkObjects.CloudSyncMode.ModeEnum.disabled)
            {
                if (!(this.currentState is AddinStateSyncSuspended))
                {
                    SetState(new AddinStateSyncSuspended(this));
                }
            }
            else if (!TheApplicationConfig.TheSyncStatusMirror.Ok || (TheServerCommunication.IsFolderSynced(new AttachmentsFs(TheServerCommunication).FolderAttachedfilesPath) && !TheApplicationConfig.TheSyncFolderStatusMirror.Ok))
            {
                // Chosen when the overall sync status is not Ok, or when the attachments folder is
                // synced and its own status is not Ok; IsFolderSynced runs only when the overall
                // status is Ok. This branch has no type test, so each refresh that lands here
                // builds a new state, calls Enter again and raises StateChanged.
                SetState(new AddinStatePredictableSyncError(this));
            }
            else
            {
                if (!(this.currentState is AddinStateOk))
                {
                    SetState(new AddinStateOk(this));
                }
            }
        }

        /// <summary>
        /// The field is swapped before Enter, so code that Enter triggers already sees the new
        /// state; if Enter throws, the new state stays current and StateChanged is not raised.
        /// </summary>
        private void SetState(AddinState newState)
        {
            AddinState oldState = this.currentState;
            this.currentState = newState;
            Logger.Instance.Log(Logger.LogPriority.Info, "Change State from " + ((oldState != null) ? oldState.GetType().ToString() : "null") + " to " +
                this.currentState.GetType().ToString());
            this.currentState.Enter(oldState);

            if (this.StateChanged != null)
            {
                this.StateChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Shared by every subscription made in Init; it ignores which source fired and recomputes
        /// the whole state from current values.
        /// </summary>
        private void ServerParams_Changed(object sender, EventArgs e)
        {
            RefreshState();
        }

        #region Event Handling

        /// <summary>
        /// Each Handle method forwards to the current state and catches only
        /// DataConnectionDownTempEx and NotConnectedToPortalException, passing them to
        /// HandleException so the state is refreshed and the call returns normally; any other
        /// exception is rethrown by the bare throw with its stack trace intact.
        /// </summary>
        public void HandleUploadWithCloudDriveOnClick(InspectorAccessor inspector, MailItemAccessor mail)
        {
            try
            {
                this.currentState.HandleUploadWithCloudDriveOnClick(inspector, mail);
            }
            catch (Exception ex)
            {
                if (ex is DataConnection.Exceptions.DataConnectionDownTempEx ||
                    ex is DataConnection.NotConnectedToPortalException)
                {
                    this.HandleException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void HandleAttachFilesByList(string[] fileNames, MailItemAccessor mail)
        {
            try
            {
                this.currentState.HandleAttachFilesByList(fileNames, mail);
            }
            catch (Exception ex)
            {
                if (ex is DataConnection.Exceptions.DataConnectionDownTempEx ||
                    ex is DataConnection.NotConnectedToPortalException)
                {
                    this.HandleException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern; the reminder and the per-mail status lists are handed to the state as
        /// given.
        /// </summary>
        public void HandleUnsentMailsExist(UnsentMailsReminder unsentMailsReminder, List<List<SyncStatus>> allMailsStatuses)
        {
            try
            {
                this.currentState.HandleUnsentMailsExist(unsentMailsReminder, allMailsStatuses);
            }
            catch (Exception ex)
            {
                if (ex is DataConnection.Exceptions.DataConnectionDownTempEx ||
                    ex is DataConnection.NotConnectedToPortalException)
                {
                    this.HandleException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void HandleUnsentMailsDontExist(UnsentMailsReminder unsentMailsReminder)
        {
            try
            {
                this.currentState.HandleUnsentMailsDontExist(unsentMailsReminder);
            }
            catch (Exception ex)
            {
                if (ex is DataConnection.Exceptions.DataConnectionDownTempEx ||
                    ex is DataConnection.NotConnectedToPortalException)
                {
                    this.HandleException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void HandleCovertAttachmentsOnClick(MailItemAccessor mail)
        {
            try
            {
                this.currentState.HandleConvertAttachmentsOnClick(mail);
            }
            catch (Exception ex)
            {
                if (ex is DataConnection.Exceptions.DataConnectionDownTempEx ||
                    ex is DataConnection.NotConnectedToPortalException)
                {
                    this.HandleException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void HandleOutlookItemEventsAttachmentAdd(MailItemAccessor mail, AttachmentAccessor attachment)
        {
            try
            {
                this.currentState.HandleOutlookItemEventsAttachmentAdd(mail, attachment);
            }
            catch (Exception ex)
            {
                if (ex is DataConnection.Exceptions.DataConnectionDownTempEx ||
                    ex is DataConnection.NotConnectedToPortalException)
                {
                    this.HandleException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void HandleOutlookEventsItemSend(MailItemAccessor mail, UserSessionAccessor session, FolderAccessor folderOutbox, FolderAccessor folderDeleted, out bool delayMail, out bool addMailtoList, out MailItemAccessor movedMail)

        {
            // Defaults set before the call: the outputs are passed by reference, so if a handled
            // exception stops the state early the caller gets whatever was assigned last, falling
            // back to these values (mail unchanged, delay and add both true).
            movedMail = mail;
            delayMail = true;
            addMailtoList = true;

            try
            {
                this.currentState.HandleOutlookEventsItemSend(mail, session, folderOutbox, folderDeleted, out delayMail, out addMailtoList, out movedMail);
            }
            catch (Exception ex)
            {
                if (ex is DataConnection.Exceptions.DataConnectionDownTempEx ||
                    ex is DataConnection.NotConnectedToPortalException)
                {
                    this.HandleException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void HandleTimerSendMailOnTick(MailItemAccessor mail, UserSessionAccessor session, out List<SyncStatus> mailSyncStatus, out bool isMailSent)
        {
            try
            {
                this.currentState.HandleTimerSendMailOnTick(mail, session, out mailSyncStatus, out isMailSent);
            }
            catch (Exception ex)
            {
                // A handled exception returns normally, so both outputs need values here: the mail
                // counts as not sent with an empty status list. They are also set before a
                // rethrow, where the caller never reads them.
                isMailSent = false;
                mailSyncStatus = new List<SyncStatus>();
                if (ex is DataConnection.Exceptions.DataConnectionDownTempEx ||
                    ex is DataConnection.NotConnectedToPortalException)
                {
                    this.HandleException(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public void HandleSettingsOnClick()
        {
            try
            {
                this.currentState.HandleSettingsOnClick();
            }
            catch (Exception ex)
            {
                if (ex is DataConnection.Exceptions.DataConnectionDownTempEx ||
                    ex is DataConnection.NotConnectedToPortalException)
                {
                    this.HandleException(ex);
                }
                else
                {
                    throw;
                }
            }
        }
        #endregion

        #region Exception Handler
        /// <summary>
        /// Public so exceptions can be passed in from outside the Handle methods. Both connection
        /// exception types just rerun RefreshState, which rereads IsUp and the portal state, so the
        /// next forwarded event goes to the state chosen from current values; any other type is
        /// thrown again from here.
        /// </summary>
        public void HandleException(Exception ex)
        {
            if (ex is DataConnection.Exceptions.DataConnectionDownTempEx)
            {
                RefreshState();
            }
            else if (ex is DataConnection.NotConnectedToPortalException)
            {
                RefreshState();
            }
            else
            {
                throw ex;
            }
        }
        #endregion
    }
}
