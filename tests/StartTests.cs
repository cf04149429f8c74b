/*
 * Checks how the add-in starts and how it follows the agent. Ribbon captions come from the
 * resources, state changes are logged, and each agent setting moves the state machine to a
 * matching state that shows or hides the ribbon group. Other tests cover logging in again after
 * sessions are lost, language changes reaching the ribbon and the mail formatter, and the settings
 * dialog writing to the agent and refusing non-numeric input. The last tests cover which
 * inspectors keep the add-in supported. Tests that change a setting put it back so the shared
 * fixture ends in AddinStateOk.
 */
using System.IO;
using AgentOutlookAddIn.Resources;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The start issue's jobs, through the add-in as the host drives it, with the agent stand-in.
    /// </summary>
    [Collection("addin")]
    public class StartTests
    {
        private readonly AddinFixture addin;

        public StartTests(AddinFixture addin)
        {
            this.addin = addin;
            // Only popups are waited out here; tests that need a given state wait for it
            // themselves.
            Wait.ForPopupsToClose();
        }

        [Fact]
        public void StartsOkWithCaptionsFromTheResourcesAndLogsTheStates()
        {
            // The ribbon command returns a text dump of the ribbon: the tab caption, the group
            // with its visibility, and the menu with its items.
            string ribbon = addin.Run("ribbon");
            Assert.Contains("tab: " + LocaleLanguage.PRODUCT_NAME, ribbon);
            Assert.Contains("group: Cloud Drive (visible)", ribbon);
            Assert.Contains("menu: Attach Files: From PC, Settings", ribbon);
            // The log must show the first change, from no state to Unstable, and a later change to
            // Ok.
            string log = File.ReadAllText(addin.Agent.LogFile);
            Assert.Contains("Change State from null to AgentOutlookAddIn.AddinState.AddinStateUnstable", log);
            Assert.Contains("to AgentOutlookAddIn.AddinState.AddinStateOk", log);
        }

        [Fact]
        public void AgentStoppedHidesTheGroupAndItsRestartBringsOkBack()
        {
            // Stopping the agent makes the add-in Unstable and hides the group. Starting it again
            // returns the add-in to Ok and shows the group.
            addin.Agent.Stop();
            addin.WaitForState("AddinStateUnstable");
            Assert.Contains("(hidden)", addin.Run("ribbon"));

            addin.Agent.Start();
            addin.WaitForState("AddinStateOk");
            Assert.Contains("(visible)", addin.Run("ribbon"));
        }

        /// <summary>
        /// Each row sets one agent key, waits for the matching state and group visibility, then
        /// restores the key and waits for Ok. Rows that lead to AddinStateDisabled hide the group;
        /// the others keep it visible.
        /// </summary>
        [Theory]
        [InlineData("syncMode", "disabled", "enabled", "AddinStateSyncSuspended", "visible")]
        [InlineData("portal", "Disconnected", "Connected", "AddinStatePortalDisconnection", "visible")]
        [InlineData("enabled", "false", "true", "AddinStateDisabled", "hidden")]
        [InlineData("invitationsAllowed", "false", "true", "AddinStateDisabled", "hidden")]
        [InlineData("syncStatus", "Off", "Connected", "AddinStatePredictableSyncError", "visible")]
        public void AgentStateReachesTheAddinAsAnEvent(string key, string value, string back, string state, string visibility)
        {
            addin.Agent.Set(key, value);
            addin.WaitForState(state);
            Assert.Contains("(" + visibility + ")", addin.Run("ribbon"));

            addin.Agent.Set(key, back);
            addin.WaitForState("AddinStateOk");
        }

        [Fact]
        public void SessionLossLogsInAgain()
        {
            // With the sessions gone, the next state change has to log in again, so afterwards the
            // agent no longer reports zero sessions.
            addin.Agent.Set("sessions", "none");
            addin.Agent.Set("syncMode", "disabled");
            addin.WaitForState("AddinStateSyncSuspended");
            addin.Agent.Set("syncMode", "enabled");
            addin.WaitForState("AddinStateOk");
            Assert.DoesNotContain("\"sessions\": 0", addin.Agent.Show());
        }

        [Fact]
        public void LanguageChangesReachTheRibbonAndTheMailFormatter()
        {
            // Captions are read from the French and German resources and checked against English
            // first, so the later waits cannot pass on untranslated text.
            var french = LocaleLanguage.ResourceManager.GetString("ATTACH_FILES", new System.Globalization.CultureInfo("fr"));
            var german = string.Format(LocaleLanguage.ResourceManager.GetString("FILES_SHARED____P1_CLOUD_DRIVE", new System.Globalization.CultureInfo("de")), LocaleLanguage.CLOUD_DRIVE);
            Assert.NotEqual("Attach Files", french);
            Assert.NotEqual("Files shared with Cloud Drive", german);
            try
            {
                addin.Agent.Set("language", "fr");
                Wait.Until(() => addin.Run("ribbon").Contains("menu: " + french + ":"), 10);

                addin.Agent.Set("emailLanguage", "de");
                // MonthNames[2] is the third month. The formatter's localizer must report the
                // German name before a file is attached, so the attachment text in the body is the
                // German one.
                var month = new System.Globalization.CultureInfo("de-DE").DateTimeFormat.MonthNames[2];
                Wait.Until(() => ((System.Globalization.DateTimeFormatInfo)AgentOutlookAddIn.MailFormatterLocalizer.getLocalizer()
                    .GetFormat(typeof(System.Globalization.DateTimeFormatInfo))).MonthNames[2] == month, 10);
                addin.Run("compose html");
                addin.Run("attach " + addin.NewFile("report.pdf", 10));
                Assert.Contains(german, addin.Host.Current.HTMLBody);
            }
            finally
            {
                // Both languages go back to English, and the test waits for the resource culture
                // to be en-US so later tests see English captions.
                addin.Agent.Set("language", "en");
                addin.Agent.Set("emailLanguage", "en");
                Wait.Until(() => LocaleLanguage.Culture.Name == "en-US", 10);
            }
        }

        [Fact]
        public void SettingsDialogPutsItsValuesToTheAgentAndRefusesASizeThatIsNoNumber()
        {
            addin.Run("compose html");
            // Runs when the settings dialog opens: it checks that the current minimum is 5,
            // switches to totalling with 9 and an expiry of 21, and saves.
            using (new Dialogs(form =>
            {
                Assert.Equal("5", Dialogs.Find<System.Windows.Forms.TextBox>(form, "tbTotallingMin").Text);
                Dialogs.Find<System.Windows.Forms.RadioButton>(form, "radioTotalling").Checked = true;
                Dialogs.Find<System.Windows.Forms.TextBox>(form, "tbTotallingMin").Text = "9";
                Dialogs.Find<System.Windows.Forms.TextBox>(form, "tbExpiryDays").Text = "21";
                Dialogs.Click(form, "btnSave");
            }))
                addin.Run("click settings");
            Wait.Until(() => addin.Agent.Show().Contains("\"totallingMin\": \"9\""), 10);
            string agent = addin.Agent.Show();
            Assert.Contains("\"useMode\": \"totalling\"", agent);
            Assert.Contains("\"filesExpiry\": \"21\"", agent);

            // Values are restored on the agent. The add-in's private config, read by reflection,
            // is then polled until it has taken them up, so the next dialog opens with them.
            addin.Agent.Set("filesExpiry", "30");
            addin.Agent.Set("useMode", "always");
            addin.Agent.Set("totallingMin", "5");
            var config = (AgentOutlookAddIn.ApplicationConfig)typeof(AgentOutlookAddIn.AddinModule)
                .GetField("applicationConfig", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(addin.Host.Module);
            Wait.Until(() => config.ThePluginSettings.FilesExpiry == 30 && config.ThePluginSettings.TotallingMin == 5, 10);

            // Handlers take the dialogs in the order they appear. The first types abc and
            // validates, which brings up a message. The second closes that message. The third
            // enters 7 and cancels, so the agent keeps 5.
            var dialogs = new Dialogs(form =>
            {
                Dialogs.Find<System.Windows.Forms.TextBox>(form, "tbTotallingMin").Text = "abc";
                // Validation is queued on the form with BeginInvoke, so it runs after this handler
                // returns rather than inside it.
                form.BeginInvoke((System.Action)(() => form.ValidateChildren()));
            }, Dialogs.Close, form =>
            {
                Dialogs.Find<System.Windows.Forms.TextBox>(form, "tbTotallingMin").Text = "7";
                Dialogs.Click(form, "btnCancel");
            });
            using (dialogs)
                addin.Run("click settings");
            // Seen[1] is the text of the second dialog, the message shown for the non-numeric
            // size.
            Assert.Contains(LocaleLanguage.MB_MUST_BE_NUMERIC, dialogs.Seen[1]);
            Assert.Contains("\"totallingMin\": \"5\"", addin.Agent.Show());
        }

        [Fact]
        public void SettingsClickInTheDisabledStateShowsTheDisabledMessage()
        {
            addin.Run("compose html");
            addin.Agent.Set("enabled", "false");
            addin.WaitForState("AddinStateDisabled");
            // In the disabled state the settings click shows only a message. It is closed, and its
            // text must be the add-in caption, the disabled word and a full stop.
            var dialogs = new Dialogs(Dialogs.Close);
            using (dialogs)
                addin.Run("click settings");
            addin.Agent.Set("enabled", "true");
            Assert.Contains(string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE) + " " + LocaleLanguage.IS_DISABLED + ".", dialogs.Seen[0]);
            addin.WaitForState("AddinStateOk");
        }

        [Fact]
        public void OnlyInspectorsSeenActivatingKeepTheAddinSupported()
        {
            // An inspector opened by compose keeps the state Ok. An item opened through the mapi
            // command makes the state NotSupported and hides the group, until a composed inspector
            // brings Ok back.
            addin.Run("compose html");
            Assert.Equal("AddinStateOk", addin.State);

            addin.Run("mapi html");
            Assert.Equal("AddinStateNotSupported", addin.State);
            Assert.Contains("(hidden)", addin.Run("ribbon"));

            addin.Run("compose html");
            Assert.Equal("AddinStateOk", addin.State);
        }

        [Fact]
        public void SelectingAMailConnectsTheItemEventsToIt()
        {
            // A plain draft is saved by closing it and then selected as the last draft. The
            // add-in's private item-events object, read by reflection, must point at that same
            // item.
            addin.Run("compose plain");
            addin.Run("subject selected");
            addin.Run("close");
            int last = addin.Host.Folder("drafts").Items.Count;
            addin.Run("select drafts " + last);
            var events = (AddinExpress.MSO.ADXOutlookItemEvents)typeof(AgentOutlookAddIn.AddinModule)
                .GetField("outlookItemEvents", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(addin.Host.Module);
            Assert.Same(addin.Host.Item("drafts", last.ToString()), events.ItemObj);
        }
    }
}
