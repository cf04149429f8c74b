/*
 * Drives the add-in end to end through the shared AddinFixture, which runs scripted host commands
 * such as compose, attach and click and also changes the agent's settings. Each test builds a
 * draft and acts on it. It then checks the mail body, the attachments, the record returned by
 * MailMetaDataDb and the files copied under the agent's working directory. Tests that change agent
 * settings restore them in finally blocks and wait until the add-in's config shows the restored
 * values, because one fixture and its state serve every test in the collection.
 */
using System.IO;
using System.Linq;
using AgentOutlookAddIn;
using AgentOutlookAddIn.Resources;
using Microsoft.Office.Interop.Outlook;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The attach issue's jobs, through the add-in as the host drives it, with the agent stand-in.
    /// </summary>
    [Collection("addin")]
    public class AttachTests
    {
        /// <summary>
        /// xUnit injects this fixture for the "addin" collection, so one instance serves every
        /// test, and any setting a test leaves behind carries into the next one.
        /// </summary>
        private readonly AddinFixture addin;

        public AttachTests(AddinFixture addin)
        {
            this.addin = addin;
            // Each test starts with no popup open and the add-in back in its Ok state, whatever
            // the previous test left behind.
            Wait.ForPopupsToClose();
            addin.WaitForState("AddinStateOk");
        }

        /// <summary>
        /// Builds the folder where a mail's copied files wait: the agent's working directory, then
        /// .outlookPlugin/pendingFiles, then the mail id from its metadata. If Get returns null, as
        /// it does for the RTF case below, the MailId access throws.
        /// </summary>
        private string PendingFolder(MailItem mail)
        {
            return Path.Combine(addin.Agent.WorkingDir, ".outlookPlugin", "pendingFiles", MailMetaDataDb.Get(mail).MailId);
        }

        /// <summary>
        /// Counts the attachments whose file name starts with the classifier's prefix. These are
        /// the embedded type icons, not the user's own files.
        /// </summary>
        private static int Icons(MailItem mail)
        {
            return mail.Attachments.Cast<Attachment>().Count(a => a.FileName.StartsWith(FileExtensionClassifier.DomainBeltazaFileName));
        }

        [Fact]
        public void FromPcCopiesTheFilesAndListsThemInTheHtmlHeader()
        {
            addin.Run("compose html");
            // The files are chosen before the click, so the frompc click has them to take.
            addin.ChooseFiles(addin.NewFile("report.pdf", 3000), addin.NewFile("notes.txt", 100));
            addin.Run("click frompc");

            var mail = addin.Host.Current;
            string pending = PendingFolder(mail);
            Assert.True(File.Exists(Path.Combine(pending, "report.pdf")));
            Assert.True(File.Exists(Path.Combine(pending, "notes.txt")));
            Assert.True(new ExpiryData(pending).Exists());
            Assert.Contains("report.pdf", mail.HTMLBody);
            // 3000 bytes is shown in kilobytes with one decimal: 3000 / 1024 = 2.93, which prints
            // as 2.9KB.
            Assert.Contains("2.9KB", mail.HTMLBody);
            // The header refers to the type icon by content id. That is why the icons are counted
            // as attachments of the mail.
            Assert.Contains("cid:com_beltaza_outlook_pdf.png@beltaza.com", mail.HTMLBody);
            Assert.Contains("https://cloud.example.com/invitations?share=-1", mail.HTMLBody);
            Assert.Contains("Files shared with Cloud Drive", mail.HTMLBody);
            Assert.Contains("Sharing expires on", mail.HTMLBody);
            // The two files have different types, pdf and txt, so they give two icons. In
            // SecondFileOfAListedTypeEmbedsNoSecondIcon a repeated type adds no icon.
            Assert.Equal(2, Icons(mail));
            // The drafts folder's item count is passed as the index of the draft to show. The
            // listed sizes are raw byte counts.
            Assert.Contains("files: report.pdf (3000), notes.txt (100)", addin.Run("show drafts " + addin.Host.Folder("drafts").Items.Count));
        }

        [Fact]
        public void FromPcOnAPlainMailWritesThePlainHeader()
        {
            addin.Run("compose plain");
            addin.Run("body Hello there");
            addin.ChooseFiles(addin.NewFile("notes.txt", 100));
            addin.Run("click frompc");

            // A plain mail gets a text header in front of the user's text: a one-file title, a
            // starred line with the name and its size in bytes, then the link line. The typed text
            // stays at the end.
            Assert.StartsWith("File shared with Cloud Drive:\r\n*notes.txt [ 100 bytes]\r\nClick to view the file - https://cloud.example.com/invitations?share=-1",
                addin.Host.Current.Body);
            Assert.EndsWith("Hello there", addin.Host.Current.Body);
        }

        [Fact]
        public void FromPcOnAnRtfMailIsRefused()
        {
            addin.Run("compose rtf");
            addin.ChooseFiles(addin.NewFile("notes.txt", 100));
            // Dialogs.Close closes each dialog opened inside the using block and keeps what it saw
            // in Seen, so the refusal text can be checked afterwards.
            var dialogs = new Dialogs(Dialogs.Close);
            using (dialogs)
                addin.Run("click frompc");

            Assert.Contains(LocaleLanguage.RTF_NOT_SUPPORTED, dialogs.Seen[0]);
            // No metadata record means the mail was refused before any file was copied or listed.
            Assert.Null(MailMetaDataDb.Get(addin.Host.Current));
        }

        [Fact]
        public void AskMeFirstNoWithDontAskAgainLeavesTheAttachmentAndSetsNeverAtTheAgent()
        {
            addin.Agent.Set("askMe", "true");
            Wait.Until(() => addin.Config.ThePluginSettings.AskMe, 10);
            // The Ok state reads the setting when it is entered.
            addin.Agent.Set("syncMode", "disabled");
            addin.WaitForState("AddinStateSyncSuspended");
            addin.Agent.Set("syncMode", "enabled");
            addin.WaitForState("AddinStateOk");
            try
            {
                addin.Run("compose html");
                // The handler ticks the don't-ask-again box and then answers No. The mail keeps
                // its native attachment, and the choice goes back to the agent as useMode never.
                var dialogs = new Dialogs(form =>
                {
                    Dialogs.Find<System.Windows.Forms.CheckBox>(form, "cbDontAskAgain").Checked = true;
                    Dialogs.Click(form, "btnNo");
                });
                using (dialogs)
                    addin.Run("attach " + addin.NewFile("notes.txt", 100));

                // The first dialog seen must be the configured-ask form.
                Assert.StartsWith("FormAskConfigured", dialogs.Seen[0]);
                // Outlook collections are 1-based, so Attachments[1] is the first attachment. It
                // keeps its own name instead of an icon name.
                Assert.Equal("notes.txt", ((Attachment)addin.Host.Current.Attachments[1]).FileName);
                Assert.DoesNotContain("notes.txt", addin.Host.Current.HTMLBody);
                // The agent takes the change asynchronously, so the test polls its show output
                // until useMode reads never. askMe is then expected to read false as well.
                Wait.Until(() => addin.Agent.Show().Contains("\"useMode\": \"never\""), 10);
                Assert.Contains("\"askMe\": \"false\"", addin.Agent.Show());
            }
            finally
            {
                // Restores always and askMe false and waits for the config to agree. Sync is then
                // cycled again so the Ok state reads the restored settings before the next test.
                addin.Agent.Set("useMode", "always");
                addin.Agent.Set("askMe", "false");
                Wait.Until(() => !addin.Config.ThePluginSettings.AskMe && addin.Config.ThePluginSettings.UseMode == AgentOutlookAddIn.NetworkObjects.PluginSettings.UseModeSettings.always, 10);
                addin.Agent.Set("syncMode", "disabled");
                addin.WaitForState("AddinStateSyncSuspended");
                addin.Agent.Set("syncMode", "enabled");
                addin.WaitForState("AddinStateOk");
            }
        }

        [Fact]
        public void ConvertTurnsNativeAttachmentsIntoCloudFiles()
        {
            // With useMode never, new attachments stay native, which gives convert two plain
            // attachments to work on.
            addin.Agent.Set("useMode", "never");
            Wait.Until(() => addin.Config.ThePluginSettings.UseMode == AgentOutlookAddIn.NetworkObjects.PluginSettings.UseModeSettings.never, 10);
            try
            {
                addin.Run("compose html");
                addin.Run("attach " + addin.NewFile("a.txt", 10));
                addin.Run("attach " + addin.NewFile("b.xml", 20));
                Assert.Equal(2, addin.Host.Current.Attachments.Count);
                // Convert replaces each native file with a cloud file. The attachment count stays
                // at two, but now both are icons (txt and xml) and both files sit in the pending
                // folder.
                addin.Run("click convert");

                var mail = addin.Host.Current;
                Assert.Equal(2, Icons(mail));
                Assert.Equal(2, mail.Attachments.Count);
                Assert.True(File.Exists(Path.Combine(PendingFolder(mail), "a.txt")));
                Assert.True(File.Exists(Path.Combine(PendingFolder(mail), "b.xml")));
                Assert.Contains("b.xml", mail.HTMLBody);
            }
            finally
            {
                addin.Agent.Set("useMode", "always");
                Wait.Until(() => addin.Config.ThePluginSettings.UseMode == AgentOutlookAddIn.NetworkObjects.PluginSettings.UseModeSettings.always, 10);
            }
        }

        /// <summary>
        /// The cases place the totalling threshold. With totallingMin 2, a file of 2 * 1048576 =
        /// 2097152 bytes is converted, and one of 2097151 bytes stays native.
        /// </summary>
        [Theory]
        [InlineData("always", 10, true)]
        [InlineData("totalling", 2 * 1048576 - 1, false)]
        [InlineData("totalling", 2 * 1048576, true)]
        [InlineData("never", 10, false)]
        public void NewAttachmentFollowsTheUseMode(string useMode, int size, bool converted)
        {
            addin.Agent.Set("totallingMin", "2");
            addin.Agent.Set("useMode", useMode);
            // Waits until both values have reached the add-in's config before attaching.
            Wait.Until(() => addin.Config.ThePluginSettings.UseMode.ToString() == useMode && addin.Config.ThePluginSettings.TotallingMin == 2, 10);
            try
            {
                addin.Run("compose html");
                addin.Run("attach " + addin.NewFile("big.zip", size));
                var meta = MailMetaDataDb.Get(addin.Host.Current);
                // Converted means a metadata record holding exactly one cloud file. Otherwise Get
                // gives null or a record without it.
                Assert.Equal(converted, meta != null && meta.Attachments.Count == 1);
                // A converted zip is replaced by the package icon; a file that is not converted
                // keeps its own name.
                Assert.Equal(converted ? "com_beltaza_outlook_package.png" : "big.zip", ((Attachment)addin.Host.Current.Attachments[1]).FileName);
            }
            finally
            {
                addin.Agent.Set("useMode", "always");
                // Puts totallingMin back to 5 for later tests; only useMode is waited on.
                addin.Agent.Set("totallingMin", "5");
                Wait.Until(() => addin.Config.ThePluginSettings.UseMode == AgentOutlookAddIn.NetworkObjects.PluginSettings.UseModeSettings.always, 10);
            }
        }

        [Fact]
        public void NewIconAttachmentIsNeverConverted()
        {
            addin.Run("compose html");
            // The file name begins with the icon prefix, so the add-in takes it for one of its own
            // icons and creates no metadata record.
            addin.Run("attach " + addin.NewFile(FileExtensionClassifier.DomainBeltazaFileName + "x.png", 10));
            Assert.Null(MailMetaDataDb.Get(addin.Host.Current));
        }

        [Fact]
        public void SecondFileOfAListedTypeEmbedsNoSecondIcon()
        {
            addin.Run("compose html");
            // Both files are .txt, so the second click lists two.txt in the header but reuses the
            // icon already embedded, leaving one icon in all.
            addin.ChooseFiles(addin.NewFile("one.txt", 10));
            addin.Run("click frompc");
            addin.ChooseFiles(addin.NewFile("two.txt", 10));
            addin.Run("click frompc");

            Assert.Equal(1, Icons(addin.Host.Current));
            Assert.Contains("two.txt", addin.Host.Current.HTMLBody);
        }
    }
}
