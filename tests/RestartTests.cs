/*
 * Runs OutlookHost.exe under mono twice against one store folder and feeds it commands on standard
 * input. The test checks that mails left in the outbox survive a restart and go out. Between the
 * runs it puts a plain mail straight into the outbox through the in-process Application and raises
 * the agent's quota.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Outlook host run twice over one mail store, as the start command runs it.
    /// </summary>
    public class RestartTests
    {
        /// <summary>
        /// Semicolons in the script become newlines and quit ends it, and stdin is closed so the
        /// host sees the end of input. Both output streams are read asynchronously before waiting,
        /// so a full pipe cannot stall the host. After 90000 ms the host is killed and whatever was
        /// read is returned.
        /// </summary>
        private static string Host(AgentProcess agent, string store, string commands)
        {
            var info = new ProcessStartInfo("mono", "OutlookHost.exe \"" + store + "\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory
            };
            info.EnvironmentVariables["AGENT_APP_PATH"] = agent.Home;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var host = Process.Start(info))
            {
                host.StandardInput.Write(commands.Replace(";", "\n") + "\nquit\n");
                host.StandardInput.Close();
                var output = host.StandardOutput.ReadToEndAsync();
                var errors = host.StandardError.ReadToEndAsync();
                if (!host.WaitForExit(90000)) host.Kill();
                return output.Result + errors.Result;
            }
        }

        [Fact]
        public void QueuedAndPlainOutboxMailsGoOutAfterARestart()
        {
            using (var agent = new AgentProcess())
            {
                string store = Path.Combine(agent.Home, "mailstore");
                string file = Path.Combine(agent.Home, "report.zip");
                File.WriteAllBytes(file, new byte[1000]);
                // The quota of 10 is below the file's 1000 bytes, and the first run's outbox
                // listing must still show the mail queued.
                agent.Set("quota", "10");
                string first = Host(agent, store, "wait 5;compose html;subject queued;attach " + file + ";send;wait 3;list outbox");
                Assert.Contains("1. queued", first);

                var outlook = new Application(store, "user@example.com");
                var plain = outlook.CreateMailItem(OlBodyFormat.olFormatPlain);
                plain.Subject = "left plain";
                plain.Move(outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderOutbox));

                // With the quota raised, the second run must move both mails to sent and leave the
                // outbox empty.
                agent.Set("quota", "1073741824");
                string second = Host(agent, store, "wait 8;list sent;list outbox");
                Assert.Contains(". queued |", second);
                Assert.Contains(". left plain |", second);
                Assert.Contains("outbox: 0 mail(s)", second);
            }
        }
    }
}
