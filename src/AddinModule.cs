/*
 * Runs the add-in inside Outlook. It builds the ribbon and the Outlook event hooks, then on
 * startup completion or the first event it builds, once, the configuration, data connection,
 * server communication and a state-machine context, and hands ribbon clicks and Outlook events to
 * that context. Mails with meta attachments are kept in mailsOnSync and retried by timerSendMails,
 * whose interval starts at one second and doubles each tick. The queue and that timer are shared
 * with the send, move and state-change handlers and are guarded by lockTimer. Most handlers call
 * TryInit first, because the context is null until Init has run. Failures are logged and reported
 * in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Outlook = Microsoft.Office.Interop.Outlook;
using AddinExpress.MSO;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.Gui.Forms;
using AgentOutlookAddIn.Gui;
using AgentOutlookAddIn.AddinState;
using System.Runtime.InteropServices;
using System.Threading;
using EventHandler = System.EventHandler;
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.DataConnection;
using AgentOutlookAddIn.ServerMirrors;
using System.Net;
using System.Diagnostics;
using AgentOutlookAddIn.Resources;
using System.Globalization;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// Fixed COM identity under which AddinRegister registers this module through the library.
    /// </summary>
    [Guid("9371ED16-B0B3-40B2-80AE-B1CAEEA5AFD7"), ProgId("AgentOutlookAddIn.AddinModule")]
    public class AddinModule : AddinExpress.MSO.ADXAddinModule, IErrorHandler
    {
        /// <summary>
        /// Set only after Init returns, and read and written only under onlyOneInit. If Init
        /// throws, it stays false and the next event runs Init again.
        /// </summary>
        private bool isInitiated = false;

        /// <summary>
        /// Interval in milliseconds. It is reset to MIN_TIMER_INTERVAL whenever a mail is queued or
        /// the state changes, and it doubles on every tick until it passes MAX_TIMER_INTERVAL.
        /// </summary>
        public System.Timers.Timer timerSendMails = new System.Timers.Timer(1000);
        /// <summary>
        /// 86400000 ms is 24 hours. Each tick clears expired mails from the unsent-mails store.
        /// </summary>
        public System.Timers.Timer dailyOperationsTimer = new System.Timers.Timer(86400000);
        /// <summary>
        /// Interval of 3600 ms. This timer is enabled only when sending a plain outbox mail fails
        /// in LoadAddinMails, and its tick stops it after one pass without error.
        /// </summary>
        public System.Timers.Timer timerForRegularEmailSenderFromOutbox = new System.Timers.Timer(3600);
        /// <summary>
        /// Cleared when ExplorerClose finds no explorers left, and set again by
        /// ConnectToSelectedItem. InspectorActivate hooks item events only while it is true.
        /// </summary>
        private bool canConnect = true;
        /// <summary>
        /// Guards mailsOnSync and the interval and start of timerSendMails. Timer ticks run on pool
        /// threads, so without it a tick could walk the queue while ItemSend or ItemMove changes
        /// it.
        /// </summary>
        private object lockTimer = new object();
        private object onlyOneInit = new object(); //outlook enters startupComplete and remote events on addin simutansly, we want it to execute only once
        private OutlookItemEventsClass outlookItemEvents;
        private OutlookItemsEventsClass outlookOutboxEvents;
        /// <summary>
        /// Outbox mails whose meta attachments still await sync. The list is created by
        /// LoadAddinMails, so it stays null until Init reaches runTimers. Entries are matched by
        /// MetaAttachmentsData.MailId.
        /// </summary>
        private List<MailItemAccessor> mailsOnSync;
        private ApplicationConfig applicationConfig;
        private IDataConnection dataConnection;
        /// <summary>
        /// Receives almost every user action. It is null until Init has built it.
        /// </summary>
        private AddinStateMachineContext addinStateContext;
        private ConnectionInfoApi connectionInfoApi;
        private GuiCollection guiCollection;
        private UnsentMailsReminder unsentMailsReminder;
        /// <summary>
        /// The same instance the holder carries. The daily timer uses it to build AttachmentsFs.
        /// </summary>
        private ServerCommunicationImpl serverCommunication;
        /// <summary>
        /// list of all open explorers and inspactor in outlook
        /// we use this to find if state (connect/login...) is on or off
        /// </summary>
        private List<InspectorAccessor> inspectors = new List<InspectorAccessor>();

        /// <summary>
        /// Owns the ribbon controls, image lists and the Outlook events component. Dispose releases
        /// them through it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup;
        private System.Windows.Forms.ImageList imageListLarge;
        public AddinExpress.MSO.ADXRibbonTab adxRibbonTab;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton2;
        private System.Windows.Forms.OpenFileDialog fileDialogChooseFileForUpload;
        private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
        private System.ComponentModel.BackgroundWorker WorkerCopyFile;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButtonConvertAttachments;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonAttachPc;
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator1;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonSettings;
        private AddinExpress.MSO.ADXRibbonMenu adxRibbonAttachFiles;
        private System.Windows.Forms.ImageList imageListRegular;

        // Required by Add-in Express - do not modify
        // the following string should be placed in the Declarations section
        private const int MIN_TIMER_INTERVAL = 1000;
        /// <summary>
        /// 600000 ms is ten minutes. It is only a threshold for further doubling, so the real
        /// interval can exceed it once (see timerSendMails_OnTick).
        /// </summary>
        private const int MAX_TIMER_INTERVAL = 600000;
        /// <summary>
        /// Does no connection or configuration work. Everything that needs the host or the config
        /// file waits for TryInit.
        /// </summary>
        public AddinModule()
        {
            System.Windows.Forms.Application.EnableVisualStyles();

            //logging and settings are the obly things that can be created harmlsly, don't wait for connection to establish
            InitializeComponent();

            // Runs after InitializeComponent so the localized name replaces the name the designer
            // set.
            this.AddinName = String.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
        }

        // Required by Add-in Express - do not modify
        // the method body must look like this
        public override System.ComponentModel.IContainer GetContainer()
        {
            // Creates the container on first request if the designer has not made one yet.
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            // Registration and unregistration are left entirely to the library.
            AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
        }
        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
        }
        // END of Add-in Express code

        public override void UninstallControls()
        {
            base.UninstallControls();
        }
        /// <summary>
        /// Null when the library's current module is not an AddinModule, because of the as cast.
        /// </summary>
        public static AddinModule CurrentInstance { get { return AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule; } }
        /// <summary>
        /// Null when the host is not Outlook, because of the as cast.
        /// </summary>
        public Outlook._Application OutlookApp { get { return HostApplication as Outlook._Application; } }

        /// <summary>
        /// Logs the exception first, so the message box can point the user to the log file path.
        /// </summary>
        private void HandleMainException(Exception ex)
        {
            AddinLogger.Instance.Log(ex);
            MessageBox.Show(String.Format(LocaleLanguage.MAIN_EXCEPTION_ERROR__P1_CLOUD_DRIVE__P2_PATH_TO_FILE, LocaleLanguage.CLOUD_DRIVE, AddinLogger.Instance.CurrentPath), String.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE));
        }

        /// <summary>
        /// IErrorHandler entry point. Init passes this module to ServerCommunicationImpl, so its
        /// errors reach the same log and message box.
        /// </summary>
        public void handleError(Exception e)
        {
            HandleMainException(e);
        }
        //ribbon
        #region handle ribbon button actions
        private void adxRibbonButtonUpload_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                // Ensures addinStateContext exists before it is used below.
                TryInit(false);
                // The ribbon context is cast to an Inspector and its item to a MailItem. A context
                // of another type throws, and the catch below reports it.
                InspectorAccessor selectedInspector = new InspectorAccessor((Outlook.Inspector)control.Context);

                MailItemAccessor selectedMail = new MailItemAccessor((Outlook.MailItem)selectedInspector.CurrentItem);

                // Hands both the window and the mail to the state context, which decides what the
                // upload does in the current state.
                addinStateContext.HandleUploadWithCloudDriveOnClick(selectedInspector, selectedMail);


            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }


        private void adxRibbonButtonAttachFromCloud_OnClick(object sender, IRibbonControl control, bool pressed)
        {
        }

        private void adxRibbonButtonSettings_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                TryInit(false);
                // Settings behaviour depends on the current state, so the click is only forwarded.
                addinStateContext.HandleSettingsOnClick();
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }

        //auto convert attachments to meta attachments
        private void adxRibbonButtonConvertAttachments_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                TryInit(false);
                // Takes the mail from the active inspector rather than from control.Context,
                // unlike the upload handler.
                Outlook.MailItem mailItem = OutlookApp.ActiveInspector().CurrentItem as Outlook.MailItem;
                MailItemAccessor selectedMail = new MailItemAccessor(mailItem);



                // Conversion is decided by the state context for the current state.
                addinStateContext.HandleCovertAttachmentsOnClick(selectedMail);


            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }
        #endregion

        /// <summary>
        /// The state context decides whether Outlook's send is cancelled and whether the mail was
        /// moved for later sync. Only a moved mail is queued for timerSendMails.
        /// </summary>
        private void adxOutlookEvents_ItemSend(object sender, AddinExpress.MSO.ADXOlItemSendEventArgs e)
        {
            try
            {
                TryInit(false);
                //IMPORTANT: we want the last item that was sent (with send all after save event)
                Outlook.MailItem mailItem = e.Item as Outlook.MailItem;
                // The Outbox and Deleted Items default folders are wrapped and passed to the state
                // context, which may move the mail between folders.
                FolderAccessor outbox = new FolderAccessor(OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderOutbox) as Outlook.Folder);
                FolderAccessor deletedItems = new FolderAccessor(OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems) as Outlook.Folder);

                if (mailItem != null)
                {
                    MailItemAccessor mail = new MailItemAccessor(mailItem);
                    MailItemAccessor movedMail;
                    bool isCanceled;
                    bool issMailMoved;
                    addinStateContext.HandleOutlookEventsItemSend(mail,new UserSessionAccessor(OutlookApp.Session.CurrentUser), outbox, deletedItems, out isCanceled, out issMailMoved, out movedMail);
                    // Copying isCanceled to e.Cancel stops Outlook's own send of this item.
                    e.Cancel = isCanceled;
                    if (issMailMoved && movedMail != null)
                    {
                        // The queue and the timer are changed under lockTimer so neither changes
                        // while a tick is still running.
                        lock (lockTimer)
                        {
                            // Matching by MailId keeps a mail that is sent again from getting a
                            // second entry in the queue.
                            if (!mailsOnSync.Exists(x => x.MetaAttachmentsData.MailId == movedMail.MetaAttachmentsData.MailId))
                            {
                                mailsOnSync.Add(movedMail);
                            }
                            // Resets any back-off, so the new mail is tried within about a second
                            // even if the interval had grown to minutes.
                            timerSendMails.Interval = MIN_TIMER_INTERVAL;
                            timerSendMails.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }

        /// <summary>
        /// Subscribed in Init. It restarts fast polling so queued mails are retried soon after any
        /// state change.
        /// </summary>
        private void HandleStateChanged(object sender,EventArgs e)
        {
            lock (lockTimer)
            {
                timerSendMails.Interval = MIN_TIMER_INTERVAL;
                timerSendMails.Start();
            }
        }
        /// <summary>
        /// Runs on a pool thread without lockTimer. Any failure is reported and the timer keeps its
        /// daily schedule.
        /// </summary>
        private void dailyOperationsTimer_OnTick(Object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // A fresh AttachmentsFs is built on every tick from the shared server
                // communication.
                new AttachmentsFs(serverCommunication).ClearExpiredMailsFromUnsentMails();
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }
        /// <summary>
        /// TimerTick that sends mails
        /// server communiation must be initiated because this occurs after unsent mail was created!!!!
        /// </summary>
        private void timerSendMails_OnTick(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a pool thread. The whole tick holds lockTimer, so the queue and the interval
            // cannot change under it.
            try
            {
                lock (lockTimer)//few ticks cant be running the same time, because of their meandering
                {
                    // The interval doubles before the mails are handled. From 1000 ms it goes
                    // 2000, 4000 and so on up to 512000, which is still below 600000, so it
                    // becomes 1024000 and then stays there.
                    if (timerSendMails.Interval < MAX_TIMER_INTERVAL)
                        timerSendMails.Interval *= 2;

                    Outlook.Folder outbox = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderOutbox) as Outlook.Folder;
                    AddinLogger.Instance.Log(AddinLogger.LogPriority.Debug, "Looking for mail with attachments");

                    // Holds one inner list per processed mail. Because the loop runs backward, the
                    // outer order is the reverse of mailsOnSync.
                    List<List<SyncStatus>> mailsMetaAttachmentStatus = new List<List<SyncStatus>>(); //outer lisr are mails, inner is attachment

                    // Running backward means removing a sent mail does not shift the indices still
                    // to be visited.
                    for (int i = mailsOnSync.Count - 1; i >= 0; i--)//iterate backward, we delete inside loop
                    {
                        var mail = mailsOnSync[i];
                        List<SyncStatus> mailStatus;
                        bool sent;
                        // The state context returns the per-attachment statuses and whether the
                        // mail has now been sent.
                        addinStateContext.HandleTimerSendMailOnTick(mail, new UserSessionAccessor(OutlookApp.Session.CurrentUser), out mailStatus, out sent);
                        mailsMetaAttachmentStatus.Add(mailStatus);
                        if (sent)
                            this.mailsOnSync.Remove(mail);
                    }
                    // An empty queue clears the reminder and stops the timer. ItemSend or
                    // HandleStateChanged start it again.
                    if (this.mailsOnSync.Count == 0)
                    {
                        addinStateContext.HandleUnsentMailsDontExist(this.unsentMailsReminder);

                        timerSendMails.Stop();
                    }
                    else
                    {
                        // The reminder gets the statuses of every mail processed on this tick,
                        // including those just sent.
                        addinStateContext.HandleUnsentMailsExist(this.unsentMailsReminder, mailsMetaAttachmentStatus);
                    }

                }
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }

        /// <summary>
        /// Raised by item events hooked to a mail. The sender is the attachment, but the mail is
        /// taken from the active inspector, and nothing happens when no inspector or no mail is
        /// open.
        /// </summary>
        public void outlookItemEvents_AttachmentAdd(object sender, EventArgs e)
        {
            try
            {
                TryInit(false);
                if (OutlookApp.ActiveInspector() != null)
                {
                    Outlook.MailItem mailItem = OutlookApp.ActiveInspector().CurrentItem as Outlook.MailItem;
                    if (mailItem != null)
                    {
                        MailItemAccessor mail = new MailItemAccessor(mailItem);
                        AttachmentAccessor attachment = new AttachmentAccessor(sender as Outlook.Attachment);
                        addinStateContext.HandleOutlookItemEventsAttachmentAdd(mail, attachment);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }
        /// <summary>
        /// Hooked to the Outbox items in InitOutlookEvents, so this runs when an item leaves the
        /// Outbox.
        /// </summary>
        public void outlookItemEvents_ItemMove(object item, EventArgs e)
        {
            //when moving mail from outbox to other folder, and send is pending
            //(after it pends for a few secunds) we want to remove it from mailsOnSync so we won't try to sync it
            try
            {
                TryInit(false);
                if (item is Outlook.MailItem)
                {
                    MailItemAccessor mail = new MailItemAccessor(item as Outlook.MailItem);
                    if (mail.MetaAttachmentsData != null)
                    {
                        // Removes every queued entry with the same MailId, so a duplicate entry
                        // cannot be left behind.
                        lock (lockTimer)
                            mailsOnSync.RemoveAll(x => mail.MetaAttachmentsData.MailId == x.MetaAttachmentsData.MailId);
                    }
                }

                // Clears the reminder whenever the queue is empty after a move, even if the moved
                // item was never queued.
                if (mailsOnSync.Count == 0)
                {
                    addinStateContext.HandleUnsentMailsDontExist(this.unsentMailsReminder);
                }
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }
        /// <summary>
        /// Hooks item events only when exactly one mail is selected. A single item of another kind
        /// is released, and the selection is always released in the finally block.
        /// </summary>
        private void ConnectToSelectedItem(object explorer)
        {
            canConnect = true;
            Outlook.Selection currentSelection = null;
            try
            {
                Outlook._Explorer currentExplorer = explorer as Outlook._Explorer;
                currentSelection = currentExplorer.Selection;

                if (currentSelection.Count == 1)
                {
                    // Outlook collections are 1-based, so index 1 is the only selected item.
                    object currentItem = currentSelection[1];
                    if (currentItem is Outlook._MailItem)
                        outlookItemEvents.ConnectTo(currentItem, true);
                    else
                        Marshal.ReleaseComObject(currentItem);
                }
            }
            finally
            {
                if (currentSelection != null)
                    Marshal.ReleaseComObject(currentSelection);

            }
        }
        private void adxOutlookEvents_ExplorerActivate(object sender, object explorer)
        {
            TryInit(false);

        }

        private void adxOutlookEvents_ExplorerSelectionChange(object sender, object explorer)
        {
            TryInit(false);
            ConnectToSelectedItem(explorer);
        }
        /// <summary>
        /// Counts the explorers that remain. If reading the count fails, cnt stays 0 and canConnect
        /// is also cleared.
        /// </summary>
        private void adxOutlookEvents_ExplorerClose(object sender, object explorer)
        {
            TryInit(false);
            int cnt = 0;
            Outlook._Explorers explorers = null;
            try
            {
                explorers = OutlookApp.Explorers;
                cnt = explorers.Count;
            }
            catch { }
            finally
            {
                if (explorers != null)
                    Marshal.ReleaseComObject(explorers);
            }
            if (cnt == 0)
                canConnect = false;
        }
        /// <summary>
        /// Records the window so later ribbon checks can recognise it, and hooks item events on its
        /// mail while canConnect is true.
        /// </summary>
        private void adxOutlookEvents_InspectorActivate(object sender, object inspector, string folderName)
        {
            try
            {
                TryInit(false);
                var inspectorAccessor = new InspectorAccessor((Outlook.Inspector)inspector);
                // Duplicates are found through InspectorAccessor equality, not by reference,
                // because a new wrapper is created on every call.
                if (!inspectors.Contains(inspectorAccessor))
                {
                    inspectors.Add(inspectorAccessor);
                }
                if (canConnect)
                {
                    object currentItem = inspectorAccessor.CurrentItem;
                    if (currentItem is Outlook._MailItem)
                        outlookItemEvents.ConnectTo(currentItem, true);
                }
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }
        private void adxOutlookEvents_InspectorClose(object sender, object inspector, string folderName)
        {
            try
            {
                TryInit(false);
                // Removal works with a new wrapper, which relies on the same InspectorAccessor
                // equality.
                inspectors.Remove(new InspectorAccessor((Outlook.Inspector)inspector));
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }

        }

        /// <summary>
        /// return if item is reading/editing and state is not parallel, don't initialize state to not distrup user's session
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void adxRibbonTab_PropertyChanging(object sender, ADXRibbonPropertyChangingEventArgs e)
        {
            try
            {
                TryInit(false);
                // Only requests for the Enabled property trigger the check. Other property changes
                // pass through untouched.
                if (e.PropertyType == ADXRibbonControlPropertyType.Enabled)
                {
                    var inspector = new InspectorAccessor((Outlook.Inspector)e.Context);
                    // The add-in counts as supported only in a window that InspectorActivate has
                    // recorded.
                    addinStateContext.IsAddinSupported = inspectors.Exists(x => x.Equals(inspector));
                    AddinLogger.Instance.Log(AddinLogger.LogPriority.Info, "Check if addin is opened as ad-hook service: " + (!addinStateContext.IsAddinSupported ? "true" : "false"));
                    // Re-evaluates the state so the ribbon reflects the new IsAddinSupported
                    // value.
                    addinStateContext.RefreshState();
                }
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }

        

        /// <summary>
        /// Called once from Init. LoadAddinMails runs under lockTimer, so the queue is filled
        /// before a tick, which takes the same lock, can read it. The Elapsed handlers are attached
        /// here with +=.
        /// </summary>
        private void runTimers()
        {
            this.dailyOperationsTimer.Enabled = true;
            this.dailyOperationsTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.dailyOperationsTimer_OnTick);
            this.dailyOperationsTimer.AutoReset = true;
            timerSendMails.Start(); 
            lock (lockTimer)
            {
                
                LoadAddinMails();
                this.timerSendMails.Enabled = true;
                this.timerSendMails.Elapsed += new System.Timers.ElapsedEventHandler(this.timerSendMails_OnTick);
                this.timerSendMails.AutoReset = true;
                timerSendMails.Interval = MIN_TIMER_INTERVAL;
                timerSendMails.Start();
                
            }
        }

        /// <summary>
        /// Passes true so TryInit does not log the start as an error.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            try
            {
                this.TryInit(true);
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }

        /// <summary>
        /// The lock makes startup and concurrent Outlook events run Init only once. The flag only
        /// affects logging.
        /// </summary>
        private void TryInit(bool fromStartupComplete)
        {
            lock (onlyOneInit)
            {
                if (!isInitiated)
                {
                    if (!fromStartupComplete)
                        AddinLogger.Instance.Log(AddinLogger.LogPriority.Error, "Program was not initiated via the StartupComplete event");
                    Init();
                    this.isInitiated = true;
                }
            }
        }


        /// <summary>
        /// The order matters. Logging comes first so later steps use the configured level and path.
        /// The handlers are subscribed before dataConnection.Init, and the timers start last, once
        /// the state context exists.
        /// </summary>
        private void Init()
        {
            WebProxy proxy = null;
            InitLoggingFromConf(out proxy);
            InitOutlookEvents();
           
           
            ImageController imageController = new ImageController(Path.Combine(InstallationConfig.GetOutlookResPath(), "ribbon\\"));
            imageController.ReloadDynamicImages(this.imageListRegular);
            imageController.ReloadDynamicImages(this.imageListLarge);

            guiCollection = new GuiCollection();
            guiCollection.FileDialog = new AgentOutlookAddIn.Gui.FileDialog.FileDialogDotNet(this.fileDialogChooseFileForUpload);
            guiCollection.FormFactory = new FormFactoryDotNet();
            guiCollection.MainRibbon = new AgentOutlookAddIn.Gui.Ribbon.RibbonGroupAdx(this.adxRibbonGroup);
            unsentMailsReminder = new UnsentMailsReminder();
            // The holder lets DataConnectionContext take StartListening as a callback before the
            // ServerCommunicationImpl it calls has been created, since that object itself needs
            // dataConnection.
            ServerCommunicationHolder holder = new ServerCommunicationHolder();
            connectionInfoApi = new ConnectionInfoCli();

            // The proxy stays null when conf.xml gives no usable proxyPort.
            dataConnection = new DataConnectionContext(connectionInfoApi, proxy, holder.StartListening);
            holder.ServerCommunication = new ServerCommunicationImpl(dataConnection, this);
            applicationConfig = new ApplicationConfig(holder.ServerCommunication);
            applicationConfig.TheAppLanguage.Changed+= new ApplicationLanguage.EventHandler(TheAppLanguage_Changed);
            applicationConfig.ThePluginSettings.Changed+=new PluginSettings.EventHandler(ThePluginSettings_Changed);
            this.addinStateContext = new AddinStateMachineContext(guiCollection, dataConnection, applicationConfig, holder.ServerCommunication);
            addinStateContext.StateChanged += new AddinStateMachineContext.EventHandler(this.HandleStateChanged);
            this.serverCommunication = holder.ServerCommunication;
            // Called after holder.ServerCommunication is set, so a StartListening callback finds
            // an instance.
            dataConnection.Init();
            
            addinStateContext.Init();
            runTimers();
        }


        /// <summary>
        /// The Outbox items are hooked right away. The item events object starts unconnected and is
        /// attached later to each selected or opened mail.
        /// </summary>
        private void InitOutlookEvents()
        {
            this.outlookOutboxEvents = new OutlookItemsEventsClass(this);
            this.outlookOutboxEvents.ConnectTo(AddinExpress.MSO.ADXOlDefaultFolders.olFolderOutbox, true);
            this.outlookOutboxEvents.ItemMove += new EventHandler(this.outlookItemEvents_ItemMove);

            this.outlookItemEvents = new OutlookItemEventsClass(this);
            this.outlookItemEvents.AttachmentAdd += new EventHandler(this.outlookItemEvents_AttachmentAdd);
        }
        /// <summary>
        /// The culture must change before UpdateGuiLanguage reads the localized captions.
        /// </summary>
        private void TheAppLanguage_Changed(object sender, EventArgs e)
        {
            ChangeLanguage();
            UpdateGuiLanguage();
        }
        private void ChangeLanguage()
        {
            // Builds a specific culture from the configured language and sets it as the culture of
            // the localized resources.
            LocaleLanguage.Culture = CultureInfo.CreateSpecificCulture(applicationConfig.TheAppLanguage.CurrentLanguage.toCulture());
        }
        /// <summary>
        /// Replaces the English captions that InitializeComponent set with the current culture's
        /// text.
        /// </summary>
        private void UpdateGuiLanguage()
        {
            this.adxRibbonTab.Caption = LocaleLanguage.PRODUCT_NAME;
            this.adxRibbonGroup.Caption = LocaleLanguage.CLOUD_DRIVE;
            this.adxRibbonAttachFiles.Caption = LocaleLanguage.ATTACH_FILES;
            this.adxRibbonAttachPc.Caption = LocaleLanguage.FROM_PC;
            this.adxRibbonSettings.Caption = LocaleLanguage.SETTINGS;
            this.adxRibbonButtonConvertAttachments.Caption = LocaleLanguage.CONVERT_ATTACHMENTS;
            this.fileDialogChooseFileForUpload.Title= LocaleLanguage.CHOOSE_FILE_FOR_UPLOAD;
        }
        private void ThePluginSettings_Changed(object sender, EventArgs e)
        {
            // Mail text uses its own language setting, separate from the interface language.
            MailFormatterLocalizer.getLocalizer().setMailFormatterLocale(applicationConfig.ThePluginSettings.EmailLanguage.toCulture());
           
        }
        /// <summary>
        /// Rebuilds the queue from the Outbox at startup. Mails with meta attachments are queued,
        /// other mails are sent at once, and items whose wrapper cannot be built are skipped.
        /// </summary>
        private void LoadAddinMails()
        {
            mailsOnSync = new List<MailItemAccessor>();
            Outlook.Folder outbox = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderOutbox) as Outlook.Folder;
            foreach (object item in outbox.Items)
            {
                if (item is Outlook.MailItem)
                {
                    MailItemAccessor mail;
                    try
                    {
                        mail = new MailItemAccessor(item as Outlook.MailItem);
                    }
                    catch (Exception)
                    {
                        //catch mail of out of office assistent, the addin will crash without this

                        continue;
                    }
                    // Only meta attachments decide queuing here. Ordinary Outlook attachments are
                    // not counted.
                    if (mail.MetaAttachmentsData.Attachments.Count != 0)
                    {
                        // A missing pending folder is only logged. The mail is still queued.
                        if (mail.MetaAttachmentsData.PendingFolderName == String.Empty)
                            AddinLogger.Instance.Log(AddinLogger.LogPriority.Error, "A mail exists in outbox with no pending folder. mail was probably not saved properly " + mail.MetaAttachmentsData.MailId);
                        mailsOnSync.Add(mail);
                    }
                    else
                    {
                        //avoid bugs of outlook sync problems on new installation of addin
                        try
                        {
                            mail.Send();
                        }
                        catch (Exception)
                        {
                            AddinLogger.Instance.Log(AddinLogger.LogPriority.Debug, "Got error on email send of regular email.");
                            // The Elapsed handler is taken off before it is added, so several
                            // failures still leave one handler per tick.
                            this.timerForRegularEmailSenderFromOutbox.Enabled = true;
                            this.timerForRegularEmailSenderFromOutbox.Elapsed -= new System.Timers.ElapsedEventHandler(this.timerForRegularEmailSenderFromOutbox_OnTick);
                            this.timerForRegularEmailSenderFromOutbox.Elapsed += new System.Timers.ElapsedEventHandler(this.timerForRegularEmailSenderFromOutbox_OnTick);
                            this.timerForRegularEmailSenderFromOutbox.Start();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Tries again to send every plain Outbox mail. If any step throws, Stop is skipped, so the
        /// timer keeps retrying every 3600 ms until a full pass succeeds.
        /// </summary>
        private void timerForRegularEmailSenderFromOutbox_OnTick(Object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Outlook.Folder outbox = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderOutbox) as Outlook.Folder;
                foreach (object item in outbox.Items)
                {
                    if (item is Outlook.MailItem)
                    {
                        MailItemAccessor mail = new MailItemAccessor(item as Outlook.MailItem);
                        if (mail.MetaAttachmentsData.Attachments.Count == 0)
                        {
                            mail.Send();
                        }
                    }
                }
                this.timerForRegularEmailSenderFromOutbox.Stop();
            }
            catch (Exception ex)
            {
                AddinLogger.Instance.Log(ex);

            }

        }
        /// <summary>
        /// Init logging and proxy from conf.xml file
        /// </summary>
        /// <param name="proxy"></param>
        private void InitLoggingFromConf(out WebProxy proxy)
        {
            // Assigned first so the out parameter is set even when loading fails.
            proxy = null;
            try
            {
                //if program crashes in this method, program wont function
                //load settings from conf.xml
                string configPath = Path.Combine(InstallationConfig.GetBeltazaAppPath(), "conf.xml");
                // Reads conf.xml from the application path given by InstallationConfig.
                XDocument confi = XDocument.Load(configPath);
                // First throws when no element has id "outlookAddin". The catch below then leaves
                // the logger defaults and no proxy.
                XElement cloudConf = confi.Root.Elements().First(x => x.Attribute("id").Value == "outlookAddin");

                string debugLevel = DataSetParser.GetValByAtt(cloudConf, "debugLevel");
                string logToFile = DataSetParser.GetValByAtt(cloudConf, "logToFile");
                string proxyPort = DataSetParser.GetValByAtt(cloudConf, "proxyPort");
                // An empty value means the setting is not configured, so the logger keeps its
                // current level.
                if (debugLevel != String.Empty)//outlook conf.xml may not exist, and level not configuarble from there
                {
                    // The number in the file is cast directly to the LogPriority enum.
                    AddinLogger.LogPriority lvl = (AddinLogger.LogPriority)Convert.ToInt32(debugLevel);
                    AddinLogger.Instance.CurrentPriority = lvl;
                }


                if (logToFile != String.Empty)
                {
                    // The log path is used only if its directory already exists. Otherwise logging
                    // stays at its default path.
                    if (Directory.Exists(new FileInfo(logToFile).DirectoryName))
                        AddinLogger.Instance.CurrentPath= logToFile;
                }
                int portnum;
                // The proxy is built on the loopback address, only when the port parses as an int.
                if (proxyPort != String.Empty && int.TryParse(proxyPort, out portnum))
                    proxy = new WebProxy("127.0.0.1", portnum);
                AddinLogger.Instance.Log(AddinLogger.LogPriority.Info, "Addin startup");
            }
            catch (Exception)
            {
               //we cant do much here because we didnt init connection to program yet
            }
        }



        #region UL Register


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Releases the components only on an explicit dispose, then lets the base class clean
            // up.
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }


        /// <summary>
        /// Builds a tab on the compose window's TabNewMailMessage ribbon. Its group holds an Attach
        /// Files menu (From PC, a separator, Settings) and a large Convert Attachments button. Each
        /// Image value is an index into the image list assigned next to it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.adxRibbonTab = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonAttachFiles = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonAttachPc = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
            this.adxRibbonMenuSeparator1 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.adxRibbonSettings = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButtonConvertAttachments = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton2 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.fileDialogChooseFileForUpload = new System.Windows.Forms.OpenFileDialog();
            this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.WorkerCopyFile = new System.ComponentModel.BackgroundWorker();
            this.imageListRegular = new System.Windows.Forms.ImageList(this.components);
            // 
            // adxRibbonTab
            // 
            this.adxRibbonTab.Caption = "Beltaza Agent";
            this.adxRibbonTab.Controls.Add(this.adxRibbonGroup);
            this.adxRibbonTab.Id = "adxRibbonTab_4b357258075e4ea28d60e821c5463f19";
            this.adxRibbonTab.IdMso = "TabNewMailMessage";
            this.adxRibbonTab.PropertyChanging += new AddinExpress.MSO.ADXRibbonPropertyChanging_EventHandler(this.adxRibbonTab_PropertyChanging);
            this.adxRibbonTab.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            // 
            // adxRibbonGroup
            // 
            this.adxRibbonGroup.Caption = "Cloud Drive";
            this.adxRibbonGroup.Controls.Add(this.adxRibbonAttachFiles);
            this.adxRibbonGroup.Controls.Add(this.adxRibbonButtonConvertAttachments);
            this.adxRibbonGroup.Id = "adxRibbonGroup_abf88aa6ae714c9db1cb8e65d910b673";
            this.adxRibbonGroup.Image = 0;
            this.adxRibbonGroup.ImageList = this.imageListLarge;
            this.adxRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            // 
            // adxRibbonAttachFiles
            // 
            this.adxRibbonAttachFiles.Caption = "Attach Files";
            this.adxRibbonAttachFiles.Controls.Add(this.adxRibbonAttachPc);
            this.adxRibbonAttachFiles.Controls.Add(this.adxRibbonMenuSeparator1);
            this.adxRibbonAttachFiles.Controls.Add(this.adxRibbonSettings);
            this.adxRibbonAttachFiles.Id = "adxRibbonMenu_803e12eae05e435a9a671fa8a084e38e";
            this.adxRibbonAttachFiles.Image = 0;
            this.adxRibbonAttachFiles.ImageList = this.imageListLarge;
            this.adxRibbonAttachFiles.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonAttachFiles.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            this.adxRibbonAttachFiles.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            // 
            // adxRibbonAttachPc
            // 
            this.adxRibbonAttachPc.Caption = "From PC";
            this.adxRibbonAttachPc.Id = "adxRibbonButton_4882ef56ddcd4ecbb5dcb928901103c9";
            this.adxRibbonAttachPc.Image = 0;
            this.adxRibbonAttachPc.ImageList = this.imageListRegular;
            this.adxRibbonAttachPc.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonAttachPc.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonUpload_OnClick);
            this.adxRibbonAttachPc.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            // 
            // imageListLarge
            // 
            this.imageListLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLarge.ImageStream")));
            this.imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListLarge.Images.SetKeyName(0, "attach.ico");
            this.imageListLarge.Images.SetKeyName(1, "convert.ico");
            // 
            // adxRibbonMenuSeparator1
            // 
            this.adxRibbonMenuSeparator1.Id = "adxRibbonMenuSeparator_833c805079af47c1a6a36c6bc8691070";
            this.adxRibbonMenuSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            // 
            // adxRibbonSettings
            // 
            this.adxRibbonSettings.Caption = "Settings";
            this.adxRibbonSettings.Id = "adxRibbonButton_4fbb00fcbd6248b89efd4739ced19289";
            this.adxRibbonSettings.Image = 1;
            this.adxRibbonSettings.ImageList = this.imageListRegular;
            this.adxRibbonSettings.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonSettings.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonSettings_OnClick);
            this.adxRibbonSettings.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            // 
            // adxRibbonButtonConvertAttachments
            // 
            this.adxRibbonButtonConvertAttachments.Caption = "Convert Attachments";
            this.adxRibbonButtonConvertAttachments.Id = "adxRibbonButton_82ba054659ac46c68c16f4caac1f66cb";
            this.adxRibbonButtonConvertAttachments.Image = 1;
            this.adxRibbonButtonConvertAttachments.ImageList = this.imageListLarge;
            this.adxRibbonButtonConvertAttachments.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButtonConvertAttachments.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonConvertAttachments_OnClick);
            this.adxRibbonButtonConvertAttachments.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            this.adxRibbonButtonConvertAttachments.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            // 
            // adxRibbonButton2
            // 
            this.adxRibbonButton2.Id = "adxRibbonButton_593822325ade482682d31fc3d3533af6";
            this.adxRibbonButton2.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // fileDialogChooseFileForUpload
            // 
            this.fileDialogChooseFileForUpload.DereferenceLinks = false;
            this.fileDialogChooseFileForUpload.FileName = "fileDialogChooseFileForUpload";
            this.fileDialogChooseFileForUpload.Multiselect = true;
            this.fileDialogChooseFileForUpload.Title = "Choose File For Upload";
            // 
            // adxOutlookEvents
            // 
            this.adxOutlookEvents.InspectorActivate += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookEvents_InspectorActivate);
            this.adxOutlookEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.adxOutlookEvents_ItemSend);
            this.adxOutlookEvents.ExplorerActivate += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerActivate);
            this.adxOutlookEvents.ExplorerSelectionChange += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerSelectionChange);
            this.adxOutlookEvents.InspectorClose += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookEvents_InspectorClose);
            this.adxOutlookEvents.ExplorerClose += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerClose);
            // 
            // imageListRegular
            // 
            this.imageListRegular.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListRegular.ImageStream")));
            this.imageListRegular.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListRegular.Images.SetKeyName(0, "attachPc.ico");
            this.imageListRegular.Images.SetKeyName(1, "settings.ico");
            this.imageListRegular.Images.SetKeyName(2, "attachCloud.ico");
            // 
            // AddinModule
            // 
            this.AddinName = "AgentOutlookAddIn";
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);

        }
        #endregion

        /// <summary>
        /// Carries the offending format string alongside the message.
        /// </summary>
        public class WrongFormatException : Exception
        {
            public string format { get; set; }

            public WrongFormatException(String message, String _format)
                : base(message)
            {
                this.format = _format;
            }
        }

        /// <summary>
        /// ServerCommunication must be set before StartListening is called, because the call goes
        /// straight to it.
        /// </summary>
        private class ServerCommunicationHolder
        {
            public ServerCommunicationImpl ServerCommunication { get; set; }
            public void StartListening()
            {
                ServerCommunication.StartListening();
            }
        }
    }
}
