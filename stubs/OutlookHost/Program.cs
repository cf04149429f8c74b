// Plays Outlook's part for the add-in: creates the AddinModule, hands it the Outlook stand-in over
// the mail store folder given on the command line, raises AddinStartupComplete, then reads one
// command a line from standard input, raises the matching Outlook or ribbon event and prints what
// the add-in did. Commands are listed in the README.
using System;
using System.Linq;
using System.Threading;
using AddinExpress.MSO;
using AgentOutlookAddIn;
using Microsoft.Office.Interop.Outlook;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Exception = System.Exception;

namespace OutlookHost
{
    /// <summary>
    /// Drives the add-in as Outlook would. Host builds the AddinModule, points it at an Application
    /// over the mail store folder named by the first argument, and raises AddinStartupComplete;
    /// Main then feeds it standard input one line at a time. Run splits each line into a command
    /// and its argument and acts on the active inspector's mail or on a numbered mail of a folder.
    /// It then raises the matching item, explorer, inspector or ribbon event and writes the outcome
    /// to the given writer.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new Host(args.Length > 0 ? args[0] : "mailstore", Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
                host.Run(line);
            Environment.Exit(0);
        }
    }

    public class Host
    {
        private readonly Application app;
        private readonly AddinModule module;
        private readonly ADXOutlookAppEvents events;
        private readonly System.IO.TextWriter output;

        public Host(string store, System.IO.TextWriter output)
        {
            this.output = output;
            // Under Mono, HttpWebRequest.GetResponse waits on a task whose continuation goes to the
            // synchronization context of the waiting thread; a thread that created a form would
            // wait for itself. Outlook's threads have no such context.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            module = new AddinModule();
            events = module.GetContainer().Components.OfType<ADXOutlookAppEvents>().Single();
            app = new Application(store, Environment.GetEnvironmentVariable("OUTLOOK_USER") ?? "user@example.com");
            module.HostApplication = app;
            module.RaiseAddinStartupComplete();
            output.WriteLine("outlook host ready, mail store in " + store);
        }

        public Application App { get { return app; } }
        public AddinModule Module { get { return module; } }

        /// <summary>
        /// Runs one command line; an exception out of the add-in is printed and the host goes on.
        /// </summary>
        public void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0) return;
            try
            {
                Run(line.Split(new[] { ' ' }, 2)[0], line.Contains(" ") ? line.Substring(line.IndexOf(' ') + 1) : "");
            }
            catch (Exception e)
            {
                output.WriteLine("error: " + e);
            }
        }

        public MailItem Current
        {
            get
            {
                var inspector = app.ActiveInspector();
                if (inspector == null) throw new InvalidOperationException("no mail is open: compose first");
                return (MailItem)inspector.CurrentItem;
            }
        }

        private void Run(string command, string arg)
        {
            switch (command)
            {
                case "compose":
                case "mapi":
                    Open(app.CreateMailItem(arg == "plain" ? OlBodyFormat.olFormatPlain : arg == "rtf" ? OlBodyFormat.olFormatRichText : OlBodyFormat.olFormatHTML), command == "compose");
                    break;
                case "reply":
                    Open((app.ActiveInspector() != null ? Current : app.CreateMailItem(OlBodyFormat.olFormatHTML)).Reply());
                    break;
                case "to": Current.To = arg; break;
                case "cc": Current.CC = arg; break;
                case "subject": Current.Subject = arg; break;
                case "body": Current.Body = arg; break;
                case "attach":
                    var mail = Current;
                    ADXOutlookItemEvents.RaiseAttachmentAdd(mail, mail.Attachments.Add(arg));
                    output.WriteLine("attachments: " + mail.Attachments.Count);
                    break;
                case "click":
                    Button(arg).RaiseClick(app.ActiveInspector());
                    output.WriteLine("clicked " + arg);
                    break;
                case "send":
                    Send();
                    break;
                case "move":
                    var item = Item("outbox", arg);
                    ADXOutlookItemsEvents.RaiseItemMove(ADXOlDefaultFolders.olFolderOutbox, item);
                    item.Move(Folder("drafts"));
                    output.WriteLine("moved to Drafts: " + item.Subject);
                    break;
                case "close":
                    Close();
                    break;
                case "select":
                    var parts = arg.Split(' ');
                    var explorer = app.Explorers[1];
                    explorer.Selection = new Selection(Item(parts[0], parts[1]));
                    events.RaiseExplorerSelectionChange(explorer);
                    output.WriteLine("selected " + arg);
                    break;
                case "explorer":
                    if (arg == "close")
                    {
                        var closing = app.Explorers[1];
                        app.Explorers.Remove(closing);
                        events.RaiseExplorerClose(closing);
                    }
                    else
                    {
                        if (app.Explorers.Count == 0) app.Explorers.Add(new Explorer());
                        events.RaiseExplorerActivate(app.Explorers[1]);
                    }
                    output.WriteLine("explorers: " + app.Explorers.Count);
                    break;
                case "ribbon":
                    PrintRibbon();
                    break;
                case "list":
                    int n = 0;
                    foreach (MailItem m in Folder(arg).Items)
                        output.WriteLine(++n + ". " + m.Subject + " | to: " + m.To + " | attachments: " + m.Attachments.Count);
                    output.WriteLine(arg + ": " + n + " mail(s)");
                    break;
                case "show":
                    var a = arg.Split(' ');
                    Show(Item(a[0], a[1]));
                    break;
                case "wait":
                    Thread.Sleep((int)(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) * 1000));
                    break;
                case "quit":
                    Environment.Exit(0);
                    break;
                default:
                    output.WriteLine("unknown command: " + command);
                    break;
            }
        }

        /// <summary>
        /// A Simple MAPI caller's window (activate false) gets no InspectorActivate before the tab's Enabled check.
        /// </summary>
        private void Open(MailItem mail, bool activate = true)
        {
            var inspector = app.Display(mail);
            if (activate) events.RaiseInspectorActivate(inspector, "Drafts");
            module.adxRibbonTab.RaisePropertyChanging(ADXRibbonControlPropertyType.Enabled, inspector, true);
            output.WriteLine("composing " + mail.BodyFormat + " mail " + mail.EntryID);
        }

        /// <summary>
        /// Raises ItemSend; when no handler cancels it, the mail is sent. The compose window closes
        /// once the mail has left Drafts.
        /// </summary>
        private void Send()
        {
            var mail = Current;
            bool cancelled = events.RaiseItemSend(mail);
            if (!cancelled) mail.Send();
            var drafts = Folder("drafts");
            bool left = !drafts.Items.Cast<MailItem>().Contains(mail);
            output.WriteLine(cancelled ? "send cancelled by the add-in" : "sent");
            if (left) Close();
        }

        private void Close()
        {
            var inspector = app.ActiveInspector();
            events.RaiseInspectorClose(inspector, "Drafts");
            app.CloseInspector(inspector);
            output.WriteLine("closed");
        }

        public ADXRibbonButton Button(string name)
        {
            var group = (ADXRibbonGroup)module.adxRibbonTab.Controls[0];
            var menu = (ADXRibbonMenu)group.Controls[0];
            switch (name)
            {
                case "frompc": return (ADXRibbonButton)menu.Controls[0];
                case "settings": return (ADXRibbonButton)menu.Controls[2];
                case "convert": return (ADXRibbonButton)group.Controls[1];
            }
            throw new ArgumentException("no such button: " + name);
        }

        private void PrintRibbon()
        {
            var group = (ADXRibbonGroup)module.adxRibbonTab.Controls[0];
            var menu = (ADXRibbonMenu)group.Controls[0];
            output.WriteLine("tab: " + module.adxRibbonTab.Caption);
            output.WriteLine("group: " + group.Caption + (group.Visible ? " (visible)" : " (hidden)"));
            output.WriteLine("menu: " + menu.Caption + ": " + string.Join(", ", menu.Controls.OfType<ADXRibbonButton>().Select(x => x.Caption)));
            output.WriteLine("button: " + group.Controls[1].Caption);
        }

        private void Show(MailItem mail)
        {
            output.WriteLine("subject: " + mail.Subject);
            output.WriteLine("to: " + mail.To + " | cc: " + mail.CC + " | on behalf of: " + mail.SentOnBehalfOfName);
            output.WriteLine("format: " + mail.BodyFormat);
            output.WriteLine("body:\n" + mail.Body);
            output.WriteLine("html:\n" + mail.HTMLBody);
            int i = 0;
            foreach (Attachment attachment in mail.Attachments)
                output.WriteLine("attachment " + ++i + ": " + attachment.FileName + " (" + attachment.Size + " bytes)");
            var meta = MailMetaDataDb.Get(mail);
            output.WriteLine(meta == null ? "metadata: none" : "metadata: mail " + meta.MailId + ", files: "
                + string.Join(", ", meta.Attachments.Select(x => x.Name + " (" + x.Size + ")")) + (meta.Sent ? ", sent" : ""));
        }

        public MAPIFolder Folder(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "drafts": return app.Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts);
                case "outbox": return app.Session.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
                case "sent": return app.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
                case "deleted": return app.Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            }
            throw new ArgumentException("folders: drafts, outbox, sent, deleted");
        }

        public MailItem Item(string folder, string number)
        {
            return (MailItem)Folder(folder).Items[int.Parse(number)];
        }
    }
}
