using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AgentOutlookAddIn;
using OutlookHost;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The agent stand-in on a free port of 127.0.0.1, with its own conf.xml, data and log file.
    /// </summary>
    public sealed class AgentProcess : IDisposable
    {
        public static readonly string Repo = FindRepo();
        public readonly string Home = Path.Combine(Path.GetTempPath(), "agent-test-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        private Process process;

        public AgentProcess()
        {
            Directory.CreateDirectory(Home);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.WriteAllText(Path.Combine(Home, "conf.xml"), "<conf><obj id=\"outlookAddin\">" +
                "<att id=\"debugLevel\"><val>3</val></att><att id=\"logToFile\"><val>" + LogFile + "</val></att>" +
                "<att id=\"proxyPort\"><val>" + Port + "</val></att></obj></conf>");
            foreach (var name in new[] { "agentcli", "agent.py", "res" })
                Run("ln", "-s", Path.Combine(Repo, "stubs", "agent", name), Path.Combine(Home, name));
            Start();
        }

        public string LogFile { get { return Path.Combine(Home, "addin.log"); } }
        public string WorkingDir { get { return Path.Combine(Home, "data", "work"); } }

        public void Start()
        {
            process = Process.Start(Info("serve"));
            Wait.Until(() => { try { using (new TcpClient("127.0.0.1", Port)) return true; } catch (SocketException) { return false; } }, 10);
        }

        public void Stop()
        {
            process.Kill();
            process.WaitForExit();
        }

        public string Set(string key, string value) { return Agent("set", key, value); }
        public string Show() { return Agent("show"); }

        private string Agent(params string[] args)
        {
            var info = Info(args);
            info.RedirectStandardOutput = true;
            using (var p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        private ProcessStartInfo Info(params string[] args)
        {
            var info = new ProcessStartInfo("python3", Path.Combine(Home, "agent.py") + " " + string.Join(" ", args)) { UseShellExecute = false };
            info.EnvironmentVariables["AGENT_APP_PATH"] = Home;
            info.EnvironmentVariables["AGENT_DATA"] = Path.Combine(Home, "data");
            return info;
        }

        private static void Run(string file, params string[] args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false }))
                p.WaitForExit();
        }

        private static string FindRepo()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "agent", "agent.py"))) dir = dir.Parent;
            return dir.FullName;
        }

        public void Dispose()
        {
            if (!process.HasExited) Stop();
        }
    }

    /// <summary>
    /// The agent and the Outlook host with the add-in loaded, as the start command runs them.
    /// </summary>
    public sealed class AddinFixture : IDisposable
    {
        public readonly AgentProcess Agent = new AgentProcess();
        public readonly StringWriter Output = new StringWriter();
        public readonly Host Host;

        public AddinFixture()
        {
            Environment.SetEnvironmentVariable("AGENT_APP_PATH", Agent.Home);
            // The add-in keeps the first working dir it was told in a static; this one is the agent's.
            typeof(AttachmentsFs).GetField("workingDir", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Host = new Host(Path.Combine(Agent.Home, "mailstore"), TextWriter.Synchronized(Output));
            WaitForState("AddinStateOk");
        }

        public string State
        {
            get
            {
                object context = typeof(AddinModule).GetField("addinStateContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Host.Module);
                object state = context.GetType().GetField("currentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context);
                return state == null ? null : state.GetType().Name;
            }
        }

        public T Field<T>(string name)
        {
            return (T)typeof(AddinModule).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Host.Module);
        }

        public ApplicationConfig Config { get { return Field<ApplicationConfig>("applicationConfig"); } }

        /// <summary>
        /// The files the next file dialog gives.
        /// </summary>
        public void ChooseFiles(params string[] files)
        {
            var gui = Field<AgentOutlookAddIn.Gui.GuiCollection>("guiCollection");
            gui.FileDialog = new FakeGui { FileNames = files, Agree = true };
        }

        /// <summary>
        /// A file of the given size in a folder of its own.
        /// </summary>
        public string NewFile(string name, int size)
        {
            string dir = Path.Combine(Agent.Home, "files", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        public void WaitForState(string state, int seconds = 20)
        {
            Wait.Until(() => State == state, seconds, () => "state " + State + ", expected " + state);
        }

        /// <summary>
        /// Runs a host command and returns what the host printed for it.
        /// </summary>
        public string Run(string command)
        {
            int start = Output.ToString().Length;
            Host.Run(command);
            return Output.ToString().Substring(start);
        }

        public void Dispose()
        {
            Agent.Dispose();
        }
    }

    [CollectionDefinition("addin")]
    public class AddinCollection : ICollectionFixture<AddinFixture>
    {
    }

    public static class Wait
    {
        /// <summary>
        /// Cuts the popups' stay short and waits until they are gone: each runs on a thread of its
        /// own, and libgdiplus does not lay out text on two threads at once safely. A popup opens a
        /// moment after it is made; with opening, one is waited for first.
        /// </summary>
        public static void ForPopupsToClose(bool opening = false)
        {
            Func<FormPopup[]> popups = () => Application.OpenForms.Cast<Form>().OfType<FormPopup>().ToArray();
            if (opening) Until(() => popups().Length > 0, 15);
            Until(() =>
            {
                var open = popups();
                foreach (var popup in open) popup.timerStayOpenedAnimation.Interval = 10;
                return open.Length == 0;
            }, 15);
        }


        public static void Until(Func<bool> condition, int seconds, Func<string> failure = null)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    Assert.Fail("timed out" + (failure == null ? "" : ": " + failure()));
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// Answers the add-in's modal dialogs as a user would: a WinForms timer on the test's own
    /// thread, which the dialogs' message loop runs, gives each answer to the topmost form unless
    /// that form had the last answer, and keeps what the forms showed.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly Queue<Action<Form>> answers;
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
        private Form lastAnswered;
        public readonly List<string> Seen = new List<string>();

        public Dialogs(params Action<Form>[] answers)
        {
            this.answers = new Queue<Action<Form>>(answers);
            timer.Tick += Answer;
            timer.Start();
        }

        private void Answer(object sender, EventArgs e)
        {
            var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !(f is FormPopup));
            if (form == null || form == lastAnswered || answers.Count == 0) return;
            lastAnswered = form;
            Seen.Add(Text(form));
            answers.Dequeue()(form);
        }

        public static string Text(Form form)
        {
            var message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return form.GetType().Name + ": " + form.Text + ": " + (message != null ? message.GetValue(form) : string.Join(" | ", All(form).Select(c => c.Text)));
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var child in All(c)) yield return child;
            }
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)All(form).First(c => c.Name == name);
        }

        public static void Close(Form form) { form.Close(); }
        public static void Click(Form form, string button) { Find<Button>(form, button).PerformClick(); }

        public void Dispose()
        {
            timer.Dispose();
            Assert.True(answers.Count == 0, answers.Count + " dialog(s) never opened");
        }
    }
}
