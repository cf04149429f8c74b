/*
 * Stores MetaAttachments as one line of XML in a single named string property of the mail, through
 * its PropertyAccessor. Set writes the whole object each time, Get rebuilds it element by element,
 * and Clear deletes the property. Get and Set must use the same element and attribute names,
 * because Get looks each one up by name. Get returns null only when the property cannot be read or
 * is empty. Data that is present but malformed makes Get throw.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Interop.Outlook;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// Keeps a mail's MetaAttachments in one named property of the mail, so the data follows Move
    /// and Copy and survives a restart.
    /// </summary>
    public static class MailMetaDataDb
    {
        /// <summary>
        /// A named property in the MAPI string namespace, given in the proptag URL form that
        /// PropertyAccessor accepts. Changing this name makes the data already stored on mails
        /// unreachable.
        /// </summary>
        private const string PROPERTY_NAME = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/AgentOutlookAddIn.MetaAttachments";

        /// <summary>
        /// Null when the mail carries no data.
        /// </summary>
        public static MetaAttachments Get(MailItem mail)
        {
            string data;
            // Any exception from the read, such as for a mail that never got the property, is
            // treated as "no data".
            try
            {
                data = mail.PropertyAccessor.GetProperty(PROPERTY_NAME) as string;
            }
            catch (System.Exception)
            {
                return null;
            }
            if (string.IsNullOrEmpty(data))
                return null;

            // From here on nothing is caught. Bad XML makes Parse throw. A missing Size or Sent
            // element makes its explicit cast throw. A missing history element gives Enum.Parse a
            // null. A missing Attachments element throws on the Elements call.
            XElement root = XElement.Parse(data);
            MetaAttachments meta = new MetaAttachments();
            meta.MailId = (string)root.Element("MailId");
            meta.PendingFolderName = (string)root.Element("PendingFolderName");
            meta.AttachedFolderName = (string)root.Element("AttachedFolderName");
            meta.Size = (long)root.Element("Size");
            meta.Sent = (bool)root.Element("Sent");
            meta.AskMeIfConfiguredHistory = (MetaAttachments.AskMeOptions)Enum.Parse(typeof(MetaAttachments.AskMeOptions), (string)root.Element("AskMeIfConfiguredHistory"));
            meta.AskMeIfWarningHistory = (MetaAttachments.AskMeOptions)Enum.Parse(typeof(MetaAttachments.AskMeOptions), (string)root.Element("AskMeIfWarningHistory"));
            // Each File element gives one entry from its Name and Size attributes. An empty
            // Attachments element gives an empty list.
            meta.Attachments = root.Element("Attachments").Elements("File")
                .Select(x => new metaAttachmentsFile((string)x.Attribute("Name"), (long)x.Attribute("Size"))).ToList();
            return meta;
        }

        public static void Set(MailItem mail, MetaAttachments meta)
        {
            // Enums are written by name, which Enum.Parse in Get reads back. Long and bool values
            // are written in XML form, which the explicit casts in Get accept.
            XElement root = new XElement("MetaAttachments",
                new XElement("MailId", meta.MailId),
                new XElement("PendingFolderName", meta.PendingFolderName),
                new XElement("AttachedFolderName", meta.AttachedFolderName),
                new XElement("Size", meta.Size),
                new XElement("Sent", meta.Sent),
                new XElement("AskMeIfConfiguredHistory", meta.AskMeIfConfiguredHistory),
                new XElement("AskMeIfWarningHistory", meta.AskMeIfWarningHistory),
                new XElement("Attachments", meta.Attachments.Select(x =>
                    new XElement("File", new XAttribute("Name", x.Name), new XAttribute("Size", x.Size)))));
            // DisableFormatting writes the XML without indentation or line breaks.
            mail.PropertyAccessor.SetProperty(PROPERTY_NAME, root.ToString(SaveOptions.DisableFormatting));
        }

        public static void Clear(MailItem mail)
        {
            mail.PropertyAccessor.DeleteProperty(PROPERTY_NAME);
        }
    }
}
