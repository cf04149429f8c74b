/*
 * Drives the add-in through the test host to check what happens on send. Mails with uploaded files
 * wait in the outbox until the sync is done, then reach the sent folder with a share link. Quota,
 * suspended sync, a disabled add-in and a mail moved out of the outbox each change that path. Each
 * test builds its mail with ComposeIn, which issues host commands in a fixed order, then polls
 * folders through In and WaitIn. Tests that change an agent setting put it back in a finally
 * block, because the fixture is shared by the "addin" collection.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AgentOutlookAddIn;
using AgentOutlookAddIn.Resources;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The send issue's jobs, through the add-in as the host drives it, with the agent stand-in.
    /// </summary>
    [Collection("addin")]
    public class SendTests
    {
        /// <summary>
        /// Shared fixture giving access to the host, the agent and the add-in module. The
        /// collection attribute gives every test class in "addin" the same instance, so state left
        /// by one test carries over to the next.
        /// </summary>
        private readonly AddinFixture addin;

        public SendTests(AddinFixture addin)
        {
            this.addin = addin;
            // Each test starts only after popups from earlier tests are gone and the add-in
            // reports AddinStateOk, so one test's leftovers do not decide another's result.
            Wait.ForPopupsToClose();
            addin.WaitForState("AddinStateOk");
        }

        private MailItem Compose(string subject, params string[] files)
        {
            return ComposeIn("html", subject, files);
        }

        /// <summary>
        /// Commands run in this order: compose in the given format, recipient, subject, then a body
        /// line that contains the subject. The send test counts that line to check it appears once.
        /// Each file is created at 1000 bytes and picked through the file chooser before From PC is
        /// clicked. The host's current item is returned.
        /// </summary>
        private MailItem ComposeIn(string format, string subject, params string[] files)
        {
            addin.Run("compose " + format);
            addin.Run("to friend@example.com");
            addin.Run("subject " + subject);
            addin.Run("body Hello " + subject);
            if (files.Length > 0)
            {
                addin.ChooseFiles(files.Select(f => addin.NewFile(f, 1000)).ToArray());
                addin.Run("click frompc");
            }
            return addin.Host.Current;
        }

        /// <summary>
        /// Returns the first mail in the named folder whose subject matches exactly, or null when
        /// none does. Cast throws if the folder holds an item that is not a MailItem.
        /// </summary>
        private MailItem In(string folder, string subject)
        {
            return addin.Host.Folder(folder).Items.Cast<MailItem>().FirstOrDefault(m => m.Subject == subject);
        }

        /// <summary>
        /// Polls until the mail shows up in the folder, failing after the given seconds (20 by
        /// default) with a message that names the subject and the folder.
        /// </summary>
        private void WaitIn(string folder, string subject, int seconds = 20)
        {
            Wait.Until(() => In(folder, subject) != null, seconds, () => subject + " is not in " + folder);
        }

        /// <summary>
        /// Builds one string per open FormPopup by joining the texts of the controls Dialogs.All
        /// returns with " | ", so a test can search all shown popup text at once.
        /// </summary>
        private static string[] Popups()
        {
            return System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f is FormPopup).Select(f => string.Join(" | ", Dialogs.All(f).Select(c => c.Text))).ToArray();
        }

        [Theory]
        [InlineData("html")]
        [InlineData("plain")]
        public void SendWaitsForTheSyncAndGoesOutWithTheShareLink(string format)
        {
            string subject = "with link " + format;
            ComposeIn(format, subject, "plan.pdf");
            // With a file attached, the add-in cancels the host's own send and keeps the mail in
            // the outbox until the upload has synced.
            Assert.Contains("send cancelled by the add-in", addin.Run("send"));
            Assert.NotNull(In("outbox", subject));

            WaitIn("sent", subject);
            var sent = In("sent", subject);
            // The sent mail must carry the invitations link in its HTML body, must have no
            // share=-1 in its text body, and must contain the greeting exactly once, so the link
            // is added without duplicating the body.
            Assert.DoesNotContain("share=-1", sent.Body);
            Assert.Contains("https://cloud.example.com/invitations?share=", sent.HTMLBody);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(sent.Body, "Hello " + subject));
            // The uploaded copy is kept under the agent's working directory in .outlookPlugin/Sent
            // Attachments, in a folder whose name comes from the mail's metadata record and starts
            // with "Sent on ".
            string attached = Path.Combine(addin.Agent.WorkingDir, ".outlookPlugin", "Sent Attachments", MailMetaDataDb.Get(sent).AttachedFolderName);
            Assert.StartsWith("Sent on ", MailMetaDataDb.Get(sent).AttachedFolderName);
            Assert.True(File.Exists(Path.Combine(attached, "plan.pdf")));
            // The Replace turns a ReadOnly mode in the agent's dump into copyLink, so a single
            // Contains check accepts either form.
            Assert.Contains("copyLink", addin.Agent.Show().Replace("\"mode\": \"ReadOnly\"", "copyLink"));
        }

        [Fact]
        public void MailWithoutCloudFilesGoesOutAtOnce()
        {
            // Without attached files the send is not cancelled, and the mail reaches the sent
            // folder straight away.
            Compose("plain send");
            Assert.Contains("sent", addin.Run("send"));
            Assert.NotNull(In("sent", "plain send"));
        }

        [Fact]
        public void ReplyWithCloudFilesIsCopiedAndTheCopySent()
        {
            Compose("original");
            // The reply gets a file, so it is queued. The mail that reaches the sent folder must
            // be a different object from the reply, and no copy may stay in drafts or deleted
            // items.
            addin.Run("reply");
            addin.ChooseFiles(addin.NewFile("answer.txt", 100));
            addin.Run("click frompc");
            var reply = addin.Host.Current;
            addin.Run("send");

            WaitIn("sent", "RE: original");
            Assert.NotSame(reply, In("sent", "RE: original"));
            Assert.Null(In("drafts", "RE: original"));
            Assert.Null(In("deleted", "RE: original"));
        }

        [Fact]
        public void FilesOverTheQuotaWaitWithAReminderUntilTheQuotaIsRaised()
        {
            // A 10-byte quota is smaller than the 1000-byte file made by Compose, so the mail
            // waits in the outbox while a popup shows the out-of-quota reason.
            addin.Agent.Set("quota", "10");
            try
            {
                Compose("over quota", "big.zip");
                addin.Run("send");
                Wait.Until(() => Popups().Any(p => p.Contains(string.Format(LocaleLanguage.REASON_OUT_OF_QUOTA___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE))), 20,
                    () => string.Join(";", Popups()));
                Assert.NotNull(In("outbox", "over quota"));
            }
            finally
            {
                // Popups are closed before the quota is raised back to 1073741824 (1024 × 1024 ×
                // 1024). The held mail then has to go out within 40 seconds.
                Wait.ForPopupsToClose();
                addin.Agent.Set("quota", "1073741824");
            }
            WaitIn("sent", "over quota", 40);
        }

        [Fact]
        public void SuspendedSyncAsksFirstAndTheMailWaitsForTheSync()
        {
            Compose("suspended", "a.txt");
            // Suspending sync after composing makes the send ask first. The handler clicks Yes,
            // and Dialogs records the question text in Seen.
            addin.Agent.Set("syncMode", "disabled");
            addin.WaitForState("AddinStateSyncSuspended");
            try
            {
                var dialogs = new Dialogs(form => Dialogs.Click(form, "btnYes"));
                using (dialogs)
                    addin.Run("send");
                Assert.Contains(LocaleLanguage.SYNC_IS_SUSPENDED, dialogs.Seen[0]);
                // The fixed pause gives the add-in time to act on the answer, after which the mail
                // must still be held in the outbox while sync is off.
                System.Threading.Thread.Sleep(2500);
                Assert.NotNull(In("outbox", "suspended"));
            }
            finally
            {
                addin.Agent.Set("syncMode", "enabled");
            }
            WaitIn("sent", "suspended", 40);
        }

        [Fact]
        public void DisabledAddinSendsWithoutTheCloudFilesOrHoldsTheMail()
        {
            Compose("held", "b.txt");
            try
            {
                addin.Agent.Set("enabled", "false");
                addin.WaitForState("AddinStateDisabled");

                // With the add-in disabled, answering No cancels the send and leaves the mail in
                // drafts.
                using (new Dialogs(form => Dialogs.Click(form, "btnNo")))
                    Assert.Contains("send cancelled by the add-in", addin.Run("send"));
                Assert.NotNull(In("drafts", "held"));

                // Sending again and answering Yes sends the mail without the file: the name is
                // missing from its body and no metadata record exists for it.
                var dialogs = new Dialogs(form => Dialogs.Click(form, "btnYes"));
                using (dialogs)
                    Assert.Contains("sent", addin.Run("send"));
                var sent = In("sent", "held");
                Assert.DoesNotContain("b.txt", sent.HTMLBody);
                Assert.Null(MailMetaDataDb.Get(sent));
            }
            finally
            {
                addin.Agent.Set("enabled", "true");
                addin.WaitForState("AddinStateOk");
            }
        }

        [Fact]
        public void QueuedMailIsBouncedWhenTheAddinIsDisabled()
        {
            Compose("bounce me", "c.txt");
            addin.Agent.Set("syncMode", "disabled");
            addin.WaitForState("AddinStateSyncSuspended");
            try
            {
                // The mail is queued while sync is suspended. Disabling the add-in then brings it
                // back as an undeliverable notice whose body says the add-in is disabled.
                using (new Dialogs(form => Dialogs.Click(form, "btnYes")))
                    addin.Run("send");
                addin.Agent.Set("enabled", "false");
                WaitIn("sent", LocaleLanguage.UNDELIVERABLE + ": bounce me");
                var bounced = In("sent", LocaleLanguage.UNDELIVERABLE + ": bounce me");
                Assert.Equal("user@example.com", bounced.To);
                Assert.Contains(LocaleLanguage.IS_DISABLED, bounced.HTMLBody);
            }
            finally
            {
                addin.Agent.Set("enabled", "true");
                addin.Agent.Set("syncMode", "enabled");
                addin.WaitForState("AddinStateOk");
            }
        }

        [Fact]
        public void MailMovedOutOfTheOutboxIsNotSent()
        {
            // With the portal disconnected the mail stays in the outbox. The move command takes a
            // 1-based position, so the index found is shifted by one (index 0 becomes 1).
            addin.Agent.Set("portal", "Disconnected");
            addin.WaitForState("AddinStatePortalDisconnection");
            try
            {
                Compose("moved out", "d.txt");
                addin.Run("send");
                int n = addin.Host.Folder("outbox").Items.Cast<MailItem>().ToList().FindIndex(m => m.Subject == "moved out") + 1;
                addin.Run("move " + n);
            }
            finally
            {
                addin.Agent.Set("portal", "Connected");
                addin.WaitForState("AddinStateOk");
            }
            // After reconnecting, the pause gives the add-in time to work through the outbox. The
            // moved mail must stay in drafts and not be sent.
            System.Threading.Thread.Sleep(3000);
            Assert.Null(In("sent", "moved out"));
            Assert.NotNull(In("drafts", "moved out"));
        }

        [Fact]
        public void DailyCleanUpDeletesExpiredPendingFolders()
        {
            // Two pending folders get expiry data: one set a day in the past, the other a day
            // ahead.
            string pending = Path.Combine(addin.Agent.WorkingDir, ".outlookPlugin", "pendingFiles");
            string expired = Path.Combine(pending, "expired"), current = Path.Combine(pending, "current");
            Directory.CreateDirectory(expired);
            Directory.CreateDirectory(current);
            new ExpiryData(expired).ExpiryTime = System.DateTime.Now.AddDays(-1);
            new ExpiryData(current).ExpiryTime = System.DateTime.Now.AddDays(1);

            // The private timer handler is invoked by reflection with a null sender and null
            // arguments, so the cleanup runs at once. Only the folder whose expiry has passed may
            // be deleted.
            typeof(AddinModule).GetMethod("dailyOperationsTimer_OnTick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(addin.Host.Module, new object[] { null, null });
            Assert.False(Directory.Exists(expired));
            Assert.True(Directory.Exists(current));
        }
    }
}
