/*
 * Calls the send, outbox and reminder operations directly against an in-memory Outlook store and a
 * FakeConnection whose Answers are keyed by request name. MailWithFile builds a saved mail
 * carrying one cloud file through MailAttacher. Send hands that mail to an operation together with
 * the outbox and deleted-items folders and returns the delay, queue and moved outputs. Outbox
 * tests change the getFileSynced answer to pick a sync state, then check whether the mail reaches
 * Sent Items with its link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AgentOutlookAddIn;
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.Resources;
using AgentOutlookAddIn.ServerMirrors;
using AgentOutlookAddIn.UsageOperations;
using AgentOutlookAddIn.UsageOperations.InOutbox;
using AgentOutlookAddIn.UsageOperations.RemindUnsentMails;
using AgentOutlookAddIn.UsageOperations.Send;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules the send jobs rest on: the send operations' out values, when a pending mail goes out,
    /// when the reminder pops up, and the bounce's error header.
    /// </summary>
    public class SendRulesTests
    {
        private class Errors : IErrorHandler
        {
            public void handleError(System.Exception e) { throw e; }
        }

        private readonly Application outlook = new Application(Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N")), "me@example.com");
        private readonly FakeConnection connection = new FakeConnection();
        private readonly ApplicationConfig config;
        private readonly ServerCommunicationImpl communication;
        private readonly FakeGui gui = new FakeGui();

        public SendRulesTests()
        {
            communication = new ServerCommunicationImpl(connection, new Errors());
            config = new ApplicationConfig(communication);
            // Adding the special folder answers with rc 0, and each copyLink returns one fixed
            // share link, which a sent mail is checked for.
            connection.Answers["addSpecialFolderToCloudSync"] = "<obj><att id=\"rc\"><val>0</val></att></obj>";
            connection.Answers["copyLink"] = "<obj><att id=\"linkUrl\"><val>https://cloud.example.com/invitations?share=42</val></att></obj>";
            connection.RaiseUp();
        }

        private FolderAccessor Folder(OlDefaultFolders folder)
        {
            return new FolderAccessor((Folder)outlook.Session.GetDefaultFolder(folder));
        }

        /// <summary>
        /// Writes a temporary text file and attaches it as a cloud file. It then saves the metadata
        /// so the operations, which read it from the mail, find it.
        /// </summary>
        private MailItemAccessor MailWithFile(OlBodyFormat format = OlBodyFormat.olFormatHTML)
        {
            var mail = new MailItemAccessor(outlook.CreateMailItem(format));
            mail.Subject = "report";
            mail.Body = "Hello";
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "data");
            new MailAttacher(communication, mail, config).AttachLocalFiles(new[] { file });
            mail.SaveMetaAttachments();
            return mail;
        }

        /// <summary>
        /// Supplies the current user, the outbox and deleted-items folders, and passes delay, queue
        /// and moved straight through.
        /// </summary>
        private void Send(IOperationSend operation, MailItemAccessor mail, out bool delay, out bool queue, out MailItemAccessor moved)
        {
            operation.TrySend(mail, new UserSessionAccessor(outlook.Session.CurrentUser), Folder(OlDefaultFolders.olFolderOutbox),
                Folder(OlDefaultFolders.olFolderDeletedItems), out delay, out queue, out moved);
        }

        [Fact]
        public void SendOkDelaysMailsWithCloudFilesAndQueuesThemOnce()
        {
            bool delay, queue;
            MailItemAccessor moved;
            // A mail without cloud files passes straight through: no delay, no queue, nothing
            // moved.
            Send(new OperationSendOk(gui.Collection(), config, new AlwaysValidator()), new MailItemAccessor(outlook.CreateMailItem(OlBodyFormat.olFormatHTML)), out delay, out queue, out moved);
            Assert.False(delay || queue || moved != null);

            var mail = MailWithFile();
            // A mail with a file is delayed and queued, and is moved to the outbox marked as sent.
            // It is the only item there.
            Send(new OperationSendOk(gui.Collection(), config, new AlwaysValidator()), mail, out delay, out queue, out moved);
            Assert.True(delay && queue && moved.MetaAttachmentsData.Sent);
            Assert.Equal(1, outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderOutbox).Items.Count);

            // Sending the already-queued mail again still delays it, but it is neither queued nor
            // moved a second time.
            Send(new OperationSendOk(gui.Collection(), config, new AlwaysValidator()), moved, out delay, out queue, out moved);
            Assert.True(delay);
            Assert.False(queue || moved != null);

            gui.Agree = false;
            // With the warning validator and a No answer, the send is delayed and nothing is
            // queued.
            Send(new OperationSendOk(gui.Collection(), config, new AskMeIfWarningValidator(gui)), MailWithFile(), out delay, out queue, out moved);
            Assert.True(delay);
            Assert.False(queue || moved != null);
        }

        [Fact]
        public void SendFailureSendsWithoutTheFilesOrHoldsTheMail()
        {
            bool delay, queue;
            MailItemAccessor moved;
            var mail = MailWithFile();
            gui.Agree = false;
            // After a failure, a No keeps the mail unsent, with its files.
            Send(new OperationSendFailure(gui.Collection(), config, new AskMeIfWarningValidator(gui)), mail, out delay, out queue, out moved);
            Assert.True(delay);
            Assert.False(queue || moved != null);

            gui.Agree = true;
            // A Yes sends it without the cloud files, with no delay. The metadata is dropped and
            // the .txt name is gone from the body.
            Send(new OperationSendFailure(gui.Collection(), config, new AskMeIfWarningValidator(gui)), mail, out delay, out queue, out moved);
            Assert.False(delay || queue || moved != null);
            Assert.Null(mail.MetaAttachmentsData);
            Assert.DoesNotContain(".txt", mail.HTMLBody);
        }

        /// <summary>
        /// Each case pairs the overlay icon and error id the agent reports with the SyncStatus
        /// expected from them. Only FileIconSynced sends the mail to Sent Items with its share
        /// link.
        /// </summary>
        [Theory]
        [InlineData("FileIconSynced", "", true, SyncStatus.StatusEnum.SYNCED, SyncStatus.ErrorEnum.NO_ERROR)]
        [InlineData("FileIconSyncing", "", false, SyncStatus.StatusEnum.SYNCING, SyncStatus.ErrorEnum.NO_ERROR)]
        [InlineData("FileIconSyncError", "OutOfQuota", false, SyncStatus.StatusEnum.ERROR, SyncStatus.ErrorEnum.OUT_OF_QUOTA)]
        public void PendingMailGoesOutOnlyWhenEveryFileIsSynced(string icon, string error, bool sent, SyncStatus.StatusEnum status, SyncStatus.ErrorEnum errorStatus)
        {
            var mail = MailWithFile();
            connection.Answers["getFileSynced"] = "<obj><att id=\"FileOverlayIcon\"><val>" + icon + "</val></att><att id=\"errorID\"><val>" + error + "</val></att></obj>";
            List<SyncStatus> statuses;
            bool isSent;
            new OperationInOutboxOk(communication, config).HandlePendingMail(mail, new UserSessionAccessor(outlook.Session.CurrentUser), out statuses, out isSent);

            Assert.Equal(sent, isSent);
            Assert.Equal(status, statuses[0].Status);
            Assert.Equal(errorStatus, statuses[0].Error);
            Assert.Equal(sent ? 1 : 0, outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Count);
            if (sent) Assert.Contains("https://cloud.example.com/invitations?share=42", mail.HTMLBody);
        }

        [Fact]
        public void ReminderPopsUpOnTheFirstErrorAndThenEveryEightHours()
        {
            // Points AGENT_APP_PATH at the repo's stubs/agent folder when the environment does not
            // already set it, before the reminder is created.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AGENT_APP_PATH")))
                Environment.SetEnvironmentVariable("AGENT_APP_PATH", Path.Combine(AgentProcess.Repo, "stubs", "agent"));
            var reminder = new UnsentMailsReminder();
            // lastReminder is private, so reflection reads and sets it to place the previous popup
            // at chosen times.
            var field = typeof(UnsentMailsReminder).GetField("lastReminder", BindingFlags.NonPublic | BindingFlags.Instance);
            var errors = new List<List<SyncStatus>> { new List<SyncStatus> { new SyncStatus { Status = SyncStatus.StatusEnum.ERROR, Error = SyncStatus.ErrorEnum.READ_ONLY } } };
            var operation = new OperationRemindUnsentMailsSyncStatus();
            var earlier = DateTime.Now.AddHours(-1);

            // With the history the reminder starts with, an error an hour after the last reminder
            // leaves lastReminder unchanged, so no popup is shown.
            field.SetValue(reminder, earlier);
            operation.Update(reminder, errors);
            Assert.Equal(earlier, field.GetValue(reminder));

            operation.ClearHistory(reminder);
            // After ClearHistory, the same error counts as new: Update shows the popup and moves
            // lastReminder forward.
            field.SetValue(reminder, earlier);
            operation.Update(reminder, errors);
            Assert.NotEqual(earlier, field.GetValue(reminder));
            // The popup's animation runs on its own thread, the one that runs its dialog loop.
            FormPopup popup = null;
            // Polls OpenForms for a visible popup whose handle exists, so the timer hook below
            // attaches to the window actually shown.
            Wait.Until(() => (popup = System.Windows.Forms.Application.OpenForms.OfType<FormPopup>().FirstOrDefault(f => f.IsHandleCreated && f.Visible)) != null, 15);
            int ticks = 0;
            bool elsewhere = false;
            // Counts close-animation ticks and notes whether any arrived on a thread other than
            // the popup's own.
            popup.timerCloseAnimation.Elapsed += (s, e) => { ticks++; elsewhere |= popup.InvokeRequired; };
            Wait.ForPopupsToClose(true);
            Assert.True(ticks > 0);
            Assert.False(elsewhere);

            // The error is in the history now, so an hour after the last reminder nothing pops up.
            field.SetValue(reminder, earlier);
            operation.Update(reminder, errors);
            Assert.Equal(earlier, field.GetValue(reminder));

            // Nine hours since the last reminder is past eight hours, so Update resets
            // lastReminder to about now even with an empty error list.
            field.SetValue(reminder, DateTime.Now.AddHours(-9));
            operation.Update(reminder, new List<List<SyncStatus>>());
            Assert.True(DateTime.Now - (DateTime)field.GetValue(reminder) < TimeSpan.FromMinutes(1));
            Wait.ForPopupsToClose(true);
        }

        [Theory]
        [InlineData(OlBodyFormat.olFormatHTML)]
        [InlineData(OlBodyFormat.olFormatPlain)]
        public void BounceGoesBackToTheSenderWithTheErrorHeader(OlBodyFormat format)
        {
            var mail = MailWithFile(format);
            List<SyncStatus> statuses;
            bool isSent;
            new OperationInOutboxBounce(config, "quota gone").HandlePendingMail(mail, new UserSessionAccessor(outlook.Session.CurrentUser), out statuses, out isSent);

            Assert.True(isSent);
            var bounced = (MailItem)outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items[1];
            Assert.Equal("me@example.com", bounced.To);
            Assert.Equal(LocaleLanguage.UNDELIVERABLE + ": report", bounced.Subject);
            Assert.StartsWith(string.Format(LocaleLanguage.PROBLEM_WHILE_UPLOADING___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE), bounced.Body);
            Assert.Contains(string.Format(LocaleLanguage.SERVER_GAVE_ERROR___P1_SERVER_ERROR, "quota gone"), bounced.Body);
            Assert.Null(MailMetaDataDb.Get(bounced));
        }
    }
}
