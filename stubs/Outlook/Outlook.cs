// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the members the add-in
// calls, over a mail store kept in a folder on disk (one folder per Outlook folder, one folder per
// mail holding mail.xml and its attachment files), so that mails survive a restart. The objects
// are plain .NET objects, not COM objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Keeps an Outlook-like mail store in plain folders on disk. A MailStore creates the Drafts,
    /// Outbox, Sent Items and Deleted Items folders under its root, loads the saved mails from each
    /// folder's mail.xml files once, and hands the same MailItem objects to every caller. Each
    /// MailItem setter, PropertyAccessor change and attachment add or remove calls Persist, which
    /// rewrites mail.xml under a lock on the store; a move shifts the mail's directory between
    /// folders. Application ties together one session, one explorer and at most one active
    /// inspector for the host.
    /// </summary>
    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderDrafts = 16 }

    public interface _Application
    {
        Inspector ActiveInspector();
        NameSpace GetNamespace(string type);
        NameSpace Session { get; }
        Explorers Explorers { get; }
    }

    public class Application : _Application
    {
        private readonly NameSpace session;
        private readonly Explorers explorers = new Explorers();
        private Inspector activeInspector;

        public Application(string storePath, string userAddress)
        {
            session = new NameSpace(new MailStore(storePath), new Recipient(new AddressEntry("SMTP", userAddress)));
            explorers.Add(new Explorer());
        }

        public Inspector ActiveInspector()
        {
            return activeInspector;
        }

        /// <summary>
        /// Opens the item in a new inspector, which becomes the active one.
        /// </summary>
        public Inspector Display(MailItem item)
        {
            activeInspector = new Inspector(item);
            return activeInspector;
        }

        public void CloseInspector(Inspector inspector)
        {
            if (activeInspector == inspector) activeInspector = null;
        }

        public MailItem CreateMailItem(OlBodyFormat format)
        {
            // The new mail goes into Drafts and onto disk at once, whereas Outlook's CreateItem
            // gives an unsaved item that reaches Drafts only when Save is called.
            var item = session.Store.Create(session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts) as Folder);
            item.BodyFormat = format;
            return item;
        }

        public NameSpace GetNamespace(string type)
        {
            // The type argument is ignored and the one session is returned for any value; Outlook
            // supports only "MAPI".
            return session;
        }

        public NameSpace Session { get { return session; } }
        public Explorers Explorers { get { return explorers; } }
    }

    public class NameSpace
    {
        internal readonly MailStore Store;

        internal NameSpace(MailStore store, Recipient currentUser)
        {
            Store = store;
            CurrentUser = currentUser;
        }

        public Recipient CurrentUser { get; private set; }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            return Store.Folder(folder);
        }
    }

    public class Recipient
    {
        public Recipient(AddressEntry entry)
        {
            AddressEntry = entry;
        }

        public AddressEntry AddressEntry { get; private set; }
    }

    public class AddressEntry
    {
        public AddressEntry(string type, string address)
        {
            Type = type;
            Address = address;
        }

        public string Type { get; private set; }
        public string Address { get; private set; }

        public ExchangeUser GetExchangeUser()
        {
            // The Exchange user's name is the address itself, where Outlook gives the user's
            // display name.
            return Type == "EX" ? new ExchangeUser(Address, Address) : null;
        }
    }

    public interface _ExchangeUser
    {
        string Name { get; }
        string PrimarySmtpAddress { get; }
    }

    public class ExchangeUser : _ExchangeUser
    {
        public ExchangeUser(string name, string address)
        {
            Name = name;
            PrimarySmtpAddress = address;
        }

        public string Name { get; private set; }
        public string PrimarySmtpAddress { get; private set; }
    }

    public class Inspector
    {
        public Inspector(object item)
        {
            CurrentItem = item;
        }

        public object CurrentItem { get; private set; }
    }

    public interface _Explorers
    {
        int Count { get; }
    }

    public class Explorers : _Explorers
    {
        private readonly List<Explorer> list = new List<Explorer>();

        public int Count { get { return list.Count; } }
        public Explorer this[int index] { get { return list[index - 1]; } }
        public void Add(Explorer explorer) { list.Add(explorer); }
        public void Remove(Explorer explorer) { list.Remove(explorer); }
    }

    public interface _Explorer
    {
        Selection Selection { get; }
    }

    public class Explorer : _Explorer
    {
        public Explorer()
        {
            Selection = new Selection();
        }

        public Selection Selection { get; set; }
    }

    public class Selection
    {
        private readonly List<object> items;

        public Selection(params object[] items)
        {
            this.items = new List<object>(items);
        }

        public int Count { get { return items.Count; } }
        public object this[int index] { get { return items[index - 1]; } }
    }

    public interface MAPIFolder
    {
        string Name { get; }
        Items Items { get; }
    }

    public class Folder : MAPIFolder
    {
        internal readonly MailStore Store;
        internal readonly string Path;

        internal Folder(MailStore store, string name)
        {
            Store = store;
            Name = name;
            Path = System.IO.Path.Combine(store.Root, name);
            Directory.CreateDirectory(Path);
        }

        public string Name { get; private set; }
        public Items Items { get { return new Items(Store.ItemsOf(this)); } }
    }

    public class Items : IEnumerable
    {
        private readonly List<MailItem> items;

        internal Items(List<MailItem> items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }
        public object this[int index] { get { return items[index - 1]; } }
        public object GetLast() { return items.LastOrDefault(); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class PropertyAccessor
    {
        private readonly Dictionary<string, object> properties;
        private readonly Action changed;

        internal PropertyAccessor(Dictionary<string, object> properties, Action changed)
        {
            this.properties = properties;
            this.changed = changed;
        }

        /// <summary>
        /// A string property (type 001E or 001F) that was never set reads as empty; any other
        /// missing property throws, as Outlook does.
        /// </summary>
        public object GetProperty(string schemaName)
        {
            lock (properties)
            {
                object value;
                if (properties.TryGetValue(schemaName, out value)) return value;
            }
            if (schemaName.EndsWith("001E") || schemaName.EndsWith("001F")) return string.Empty;
            throw new System.Exception("The property \"" + schemaName + "\" is unknown or cannot be found.");
        }

        public void SetProperty(string schemaName, object value)
        {
            lock (properties) properties[schemaName] = value;
            changed();
        }

        public void DeleteProperty(string schemaName)
        {
            lock (properties) properties.Remove(schemaName);
            changed();
        }
    }

    public interface Attachment
    {
        string FileName { get; }
        int Size { get; }
        PropertyAccessor PropertyAccessor { get; }
        void SaveAsFile(string path);
        void Delete();
    }

    internal class StoredAttachment : Attachment
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
        internal readonly MailItem Parent;
        internal string StoredName;

        internal StoredAttachment(MailItem parent, string fileName, string storedName)
        {
            Parent = parent;
            FileName = fileName;
            StoredName = storedName;
        }

        internal string FullPath { get { return Path.Combine(Parent.Dir, StoredName); } }
        public string FileName { get; private set; }
        public int Size { get { return (int)new FileInfo(FullPath).Length; } }
        public PropertyAccessor PropertyAccessor { get { return new PropertyAccessor(Properties, Parent.Persist); } }

        public void SaveAsFile(string path)
        {
            // File.Copy throws when the target file already exists, where Outlook's SaveAsFile
            // overwrites it.
            File.Copy(FullPath, path);
        }

        public void Delete()
        {
            Parent.RemoveAttachment(this);
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly MailItem parent;

        internal Attachments(MailItem parent)
        {
            this.parent = parent;
        }

        public int Count { get { return parent.AttachmentList.Count; } }
        public Attachment this[int index] { get { return parent.AttachmentList[index - 1]; } }
        public IEnumerator GetEnumerator() { return parent.AttachmentList.ToList().GetEnumerator(); }

        /// <summary>
        /// Copies the file into the mail. The type, position and display name are accepted as
        /// Outlook accepts them; the attachment keeps the source's file name.
        /// </summary>
        public Attachment Add(object source, object type = null, object position = null, object displayName = null)
        {
            // The source must be a file path here, while Outlook also accepts an Outlook item. The
            // display name is dropped, whereas Outlook shows it for the attachment.
            return parent.AddAttachment((string)source);
        }

        public void Remove(int index)
        {
            parent.RemoveAttachment(parent.AttachmentList[index - 1]);
        }
    }

    public interface _MailItem
    {
        string EntryID { get; }
        string Subject { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
    }

    public class MailItem : _MailItem
    {
        private const string PR_CONVERSATION_INDEX = "http://schemas.microsoft.com/mapi/proptag/0x00710102";
        private readonly MailStore store;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        internal readonly List<StoredAttachment> AttachmentList = new List<StoredAttachment>();
        private string to = "", cc = "", bcc = "", subject = "", sentOnBehalfOfName = "", body = "", htmlBody = HtmlOf("");
        private OlBodyFormat bodyFormat = OlBodyFormat.olFormatHTML;
        internal Folder Parent;
        internal long Sequence;
        private bool loading;

        internal MailItem(MailStore store, Folder folder, string entryId)
        {
            this.store = store;
            Parent = folder;
            EntryID = entryId;
            CreationTime = DateTime.Now;
        }

        internal string Dir { get { return Path.Combine(Parent.Path, EntryID); } }

        public string EntryID { get; private set; }
        public DateTime CreationTime { get; private set; }
        public string To { get { return to; } set { to = value ?? ""; Persist(); } }
        public string CC { get { return cc; } set { cc = value ?? ""; Persist(); } }
        public string BCC { get { return bcc; } set { bcc = value ?? ""; Persist(); } }
        public string Subject { get { return subject; } set { subject = value ?? ""; Persist(); } }
        public string SentOnBehalfOfName { get { return sentOnBehalfOfName; } set { sentOnBehalfOfName = value ?? ""; Persist(); } }
        public OlBodyFormat BodyFormat { get { return bodyFormat; } set { bodyFormat = value; Persist(); } }
        public Attachments Attachments { get { return new Attachments(this); } }
        public PropertyAccessor PropertyAccessor { get { return new PropertyAccessor(properties, Persist); } }

        /// <summary>
        /// The plain text and the HTML body are kept in step: setting one rewrites the other.
        /// </summary>
        public string Body
        {
            get { return body; }
            set
            {
                body = value ?? "";
                htmlBody = HtmlOf(body);
                Persist();
            }
        }

        public string HTMLBody
        {
            get { return htmlBody; }
            set
            {
                htmlBody = value ?? "";
                body = TextOf(htmlBody);
                Persist();
            }
        }

        public void Save()
        {
            Persist();
        }

        /// <summary>
        /// Delivers the mail: it moves to Sent Items.
        /// </summary>
        public void Send()
        {
            // The mail moves straight to Sent Items with no transport, whereas Outlook first
            // queues it in the Outbox and moves it after delivery.
            store.MoveTo(this, store.Folder(OlDefaultFolders.olFolderSentMail) as Folder);
        }

        public object Move(MAPIFolder destination)
        {
            store.MoveTo(this, (Folder)destination);
            return this;
        }

        public object Copy()
        {
            var copy = store.Create(Parent);
            lock (properties)
            {
                foreach (var p in properties) copy.properties[p.Key] = p.Value;
            }
            copy.to = to; copy.cc = cc; copy.bcc = bcc; copy.subject = subject;
            copy.sentOnBehalfOfName = sentOnBehalfOfName; copy.body = body; copy.htmlBody = htmlBody;
            copy.bodyFormat = bodyFormat;
            foreach (var a in AttachmentList)
            {
                var added = copy.AddAttachment(a.FullPath, a.FileName);
                foreach (var p in a.Properties) added.Properties[p.Key] = p.Value;
            }
            copy.Persist();
            return copy;
        }

        /// <summary>
        /// Moves the mail to Deleted Items; a mail already there is removed for good.
        /// </summary>
        public void Delete()
        {
            var deleted = store.Folder(OlDefaultFolders.olFolderDeletedItems) as Folder;
            if (Parent == deleted)
                store.Remove(this);
            else
                store.MoveTo(this, deleted);
        }

        /// <summary>
        /// A reply in Drafts: its conversation index extends this mail's by five bytes.
        /// </summary>
        public MailItem Reply()
        {
            // Unlike Outlook's Reply, the body stays empty instead of quoting the original. The
            // reply is addressed to the on-behalf-of name rather than the sender.
            var reply = store.Create(store.Folder(OlDefaultFolders.olFolderDrafts) as Folder);
            reply.bodyFormat = bodyFormat;
            reply.to = sentOnBehalfOfName;
            reply.subject = "RE: " + subject;
            byte[] index = (byte[])PropertyAccessor.GetProperty(PR_CONVERSATION_INDEX);
            reply.properties[PR_CONVERSATION_INDEX] = index.Concat(new byte[5]).ToArray();
            reply.Persist();
            return reply;
        }

        internal void InitNew()
        {
            // The header is a fresh GUID followed by six zero bytes, whereas Outlook's header
            // begins with a reserved byte and a time stamp before the GUID.
            properties[PR_CONVERSATION_INDEX] = Guid.NewGuid().ToByteArray().Concat(new byte[6]).ToArray();
        }

        internal StoredAttachment AddAttachment(string source, string fileName = null)
        {
            Directory.CreateDirectory(Dir);
            string stored = "att" + Guid.NewGuid().ToString("N");
            File.Copy(source, Path.Combine(Dir, stored));
            var attachment = new StoredAttachment(this, fileName ?? Path.GetFileName(source), stored);
            lock (AttachmentList) AttachmentList.Add(attachment);
            Persist();
            return attachment;
        }

        internal void RemoveAttachment(StoredAttachment attachment)
        {
            lock (AttachmentList) AttachmentList.Remove(attachment);
            File.Delete(attachment.FullPath);
            Persist();
        }

        internal void Persist()
        {
            if (loading) return;
            lock (store)
            {
                if (!store.Contains(this)) return;
                Directory.CreateDirectory(Dir);
                new XElement("mail",
                    new XAttribute("sequence", Sequence),
                    new XAttribute("created", CreationTime.Ticks),
                    new XAttribute("format", (int)bodyFormat),
                    new XElement("to", to), new XElement("cc", cc), new XElement("bcc", bcc),
                    new XElement("subject", subject), new XElement("sentOnBehalfOfName", sentOnBehalfOfName),
                    new XElement("body", body), new XElement("htmlBody", htmlBody),
                    PropertiesXml(properties),
                    AttachmentList.Select(a => new XElement("attachment", new XAttribute("fileName", a.FileName),
                        new XAttribute("stored", a.StoredName), PropertiesXml(a.Properties))))
                    .Save(Path.Combine(Dir, "mail.xml"));
            }
        }

        internal static MailItem Load(MailStore store, Folder folder, string dir)
        {
            var x = XElement.Load(Path.Combine(dir, "mail.xml"));
            var item = new MailItem(store, folder, Path.GetFileName(dir));
            item.loading = true;
            item.Sequence = (long)x.Attribute("sequence");
            item.CreationTime = new DateTime((long)x.Attribute("created"));
            item.bodyFormat = (OlBodyFormat)(int)x.Attribute("format");
            item.to = (string)x.Element("to");
            item.cc = (string)x.Element("cc");
            item.bcc = (string)x.Element("bcc");
            item.subject = (string)x.Element("subject");
            item.sentOnBehalfOfName = (string)x.Element("sentOnBehalfOfName");
            item.body = (string)x.Element("body");
            item.htmlBody = (string)x.Element("htmlBody");
            ReadProperties(x, item.properties);
            foreach (var a in x.Elements("attachment"))
            {
                var attachment = new StoredAttachment(item, (string)a.Attribute("fileName"), (string)a.Attribute("stored"));
                ReadProperties(a, attachment.Properties);
                item.AttachmentList.Add(attachment);
            }
            item.loading = false;
            return item;
        }

        private static XElement PropertiesXml(Dictionary<string, object> properties)
        {
            lock (properties)
            {
                return new XElement("properties", properties.Select(p => new XElement("property",
                    new XAttribute("name", p.Key), new XAttribute("type", p.Value.GetType().Name),
                    p.Value is byte[] ? Convert.ToBase64String((byte[])p.Value) : Convert.ToString(p.Value))));
            }
        }

        private static void ReadProperties(XElement parent, Dictionary<string, object> properties)
        {
            foreach (var p in parent.Element("properties").Elements())
            {
                string type = (string)p.Attribute("type");
                object value = type == "Byte[]" ? Convert.FromBase64String(p.Value)
                    : type == "String" ? p.Value
                    : Convert.ChangeType(p.Value, Type.GetType("System." + type));
                properties[(string)p.Attribute("name")] = value;
            }
        }

        private static string HtmlOf(string text)
        {
            return "<html><head></head><body>" + WebUtility.HtmlEncode(text).Replace("\r\n", "<br>") + "</body></html>";
        }

        private static string TextOf(string html)
        {
            string text = Regex.Replace(html, "<head.*?</head>|<style.*?</style>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<br\\s*/?>|</p>|</tr>|</div>", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            return WebUtility.HtmlDecode(text).Trim();
        }
    }

    /// <summary>
    /// The folders and mails on disk. Each mail is loaded once, so every caller works on the same
    /// object.
    /// </summary>
    internal class MailStore
    {
        internal readonly string Root;
        private readonly Dictionary<OlDefaultFolders, Folder> folders = new Dictionary<OlDefaultFolders, Folder>();
        private readonly Dictionary<string, MailItem> loaded = new Dictionary<string, MailItem>();
        private long sequence;

        internal MailStore(string root)
        {
            Root = root;
            folders[OlDefaultFolders.olFolderDrafts] = new Folder(this, "Drafts");
            folders[OlDefaultFolders.olFolderOutbox] = new Folder(this, "Outbox");
            folders[OlDefaultFolders.olFolderSentMail] = new Folder(this, "Sent Items");
            folders[OlDefaultFolders.olFolderDeletedItems] = new Folder(this, "Deleted Items");
            foreach (var folder in folders.Values)
            {
                foreach (var dir in Directory.GetDirectories(folder.Path))
                {
                    var item = MailItem.Load(this, folder, dir);
                    loaded[item.EntryID] = item;
                    sequence = Math.Max(sequence, item.Sequence);
                }
            }
        }

        internal Folder Folder(OlDefaultFolders kind)
        {
            // Only the four folders made in the constructor exist, so any other kind, such as the
            // Inbox, throws KeyNotFoundException where Outlook returns the folder.
            return folders[kind];
        }

        internal bool Contains(MailItem item)
        {
            return loaded.ContainsKey(item.EntryID);
        }

        internal List<MailItem> ItemsOf(Folder folder)
        {
            lock (this)
            {
                return loaded.Values.Where(x => x.Parent == folder).OrderBy(x => x.Sequence).ToList();
            }
        }

        internal MailItem Create(Folder folder)
        {
            var item = new MailItem(this, folder, Guid.NewGuid().ToString("N").ToUpperInvariant());
            item.InitNew();
            lock (this)
            {
                item.Sequence = ++sequence;
                loaded[item.EntryID] = item;
            }
            item.Persist();
            return item;
        }

        internal void MoveTo(MailItem item, Folder folder)
        {
            lock (this)
            {
                string from = item.Dir;
                item.Parent = folder;
                item.Sequence = ++sequence;
                if (Directory.Exists(from)) Directory.Move(from, item.Dir);
                item.Persist();
            }
        }

        internal void Remove(MailItem item)
        {
            lock (this)
            {
                loaded.Remove(item.EntryID);
                if (Directory.Exists(item.Dir)) Directory.Delete(item.Dir, true);
            }
        }
    }
}
