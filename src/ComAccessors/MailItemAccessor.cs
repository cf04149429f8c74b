/*
 * Wraps an Outlook MailItem, exposing its fields, two MAPI properties, and attachment metadata
 * kept in MailMetaDataDb. A static table counts how many accessors wrap each MailItem. Each
 * constructor increments that count and each finalizer decrements it; only the finalizer that
 * finds the count at one calls FinalReleaseComObject and removes the entry. Copy and Move return
 * new accessors around the resulting items, and those join the same count. Metadata is loaded on
 * construction and reaches the store only through SaveMetaAttachments.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AgentOutlookAddIn.Resources;
using TListId = System.String;
using TAttachmentConvertId = System.String;

namespace AgentOutlookAddIn.ComAccessors
{
    public class MailItemAccessor
    {
        /// <summary>
        /// Read as an int by icon and cast to IconType; IsReply reads the conversation index tag
        /// below as a byte array.
        /// </summary>
        const string PR_ICON_INDEX = "http://schemas.microsoft.com/mapi/proptag/0x10800003";
        const string PR_CONVERSATION_INDEX = "http://schemas.microsoft.com/mapi/proptag/0x00710102";
        
        /// <summary>
        /// unchecked is needed because 0x8004010A exceeds int.MaxValue, so the HRESULT bit pattern
        /// is stored as a negative int.
        /// </summary>
        public static int MAPI_E_OBJECT_DELETED = unchecked((int)0x8004010A);

        /// <summary>
        /// Each member equals its OlBodyFormat value, so BodyFormat converts both ways with plain
        /// casts.
        /// </summary>
        public enum FormatType { Html = OlBodyFormat.olFormatHTML, PlainText = OlBodyFormat.olFormatPlain, Rtf = OlBodyFormat.olFormatRichText };
        /// <summary>
        /// icon casts the raw property value, so a value not listed here still converts but matches
        /// neither name.
        /// </summary>
        public enum IconType { Envelope = 0, Error = 266 };

        /// <summary>
        /// Locked on itself, because finalizers run on the finalizer thread while constructors run
        /// elsewhere.
        /// </summary>
        static Dictionary<MailItem, int> objectCollector = new Dictionary<MailItem, int>();

        /// <summary>
        /// This COM item may be shared with other accessors built on the same MailItem, and it is
        /// released only by the last of them.
        /// </summary>
        MailItem outlookMailItem;

        public MailItemAccessor(MailItem _outlookMailItem)
        {
            // The lock covers only the if/else that follows, so checking and updating the count
            // happen together. A first wrapper starts the count at 1, and a second raises it to 2.
            lock (objectCollector)
            if(objectCollector.ContainsKey(_outlookMailItem))
            {
                objectCollector[_outlookMailItem] = objectCollector[_outlookMailItem] + 1;
            }
            else
            {
                objectCollector.Add(_outlookMailItem, 1);
            }
            outlookMailItem = _outlookMailItem;
            // Get may return null, so an empty MetaAttachments is substituted and callers such as
            // NativeAttachment can read Size directly.
            MetaAttachmentsData = MailMetaDataDb.Get(outlookMailItem);
            if (MetaAttachmentsData == null)
            {
                MetaAttachmentsData = new MetaAttachments();
            }
        }

        public void Send()
        {
            outlookMailItem.Send();
        }

        public MailItemAccessor Copy()
        {
            // The copy is a separate Outlook item, and this accessor keeps wrapping the original.
            return new MailItemAccessor( outlookMailItem.Copy() as MailItem );
        }

        public MailItemAccessor Move( FolderAccessor folder )
        {
            // If moving throws, the exception is swallowed and this same accessor is returned, so
            // the result alone doesn't show whether the item moved.
            try
            {
                return new MailItemAccessor(outlookMailItem.Move(folder.OutlookFolder) as MailItem);
            }
            catch (System.Exception)
            {
                return this;
            }
        }
        
        public void Delete( FolderAccessor folder )
        {
            // After deleting the item, this deletes whatever GetLast returns from the given
            // folder's Items. The cast throws if that last item is not a MailItem.
            outlookMailItem.Delete();
            MailItem last = (MailItem)((MAPIFolder)folder.OutlookFolder).Items.GetLast();
            last.Delete();
        }
		
        public FormatType BodyFormat
        {
            get
            {
                return (FormatType)outlookMailItem.BodyFormat;
            }
            set
            {
                outlookMailItem.BodyFormat = (OlBodyFormat)value;
            }
        }

        public AttachmentsAccessor Attachments
        {
            get
            {
                // Each read wraps the Attachments collection in a new AttachmentsAccessor, so a
                // loop that reads this property on every pass creates one wrapper per read.
                return new AttachmentsAccessor(outlookMailItem.Attachments);
            }
        }

        public string EntryId
        {
            get
            {
                return outlookMailItem.EntryID;
            }
        }

        public string SentOnBehalfOfName
        {
            get
            {
                return outlookMailItem.SentOnBehalfOfName;
            }
            set
            {
                outlookMailItem.SentOnBehalfOfName = value;
            }
        }

        public string To
        {
            get
            {
                return outlookMailItem.To;
            }
            set
            {
                outlookMailItem.To = value;
            }
        }

        public string CC
        {
            get
            {
                return outlookMailItem.CC;
            }
            set
            {
                outlookMailItem.CC = value;
            }
        }

        public string BCC
        {
            get
            {
                return outlookMailItem.BCC;
            }
            set
            {
                outlookMailItem.BCC = value;
            }
        }

        public string Subject
        {
            get
            {
                return outlookMailItem.Subject;
            }
            set
            {
                outlookMailItem.Subject = value;
            }
        }

        public string Body
        {
            get
            {
                // A null body is returned as an empty string; the setter passes values through
                // unchanged.
                if (outlookMailItem.Body == null)
                {
                    return string.Empty;
                }

                return outlookMailItem.Body;
            }
            set
            {
                outlookMailItem.Body = value;
            }
        }

        public string HTMLBody
        {
            get
            {
                return outlookMailItem.HTMLBody;
            }
            set
            {
                outlookMailItem.HTMLBody = value;
            }
        }

        public DateTime CreationTime
        {
            get
            {
                return outlookMailItem.CreationTime;
            }
        }

        /// <summary>
        /// Non-null right after construction, but LoadMetaAttachments can set it back to null and
        /// ClearMetaAttachments always does.
        /// </summary>
        public MetaAttachments MetaAttachmentsData
        {
            get;
            set;
        }

        public void LoadMetaAttachments()
        {
            // Unlike the constructor, this assigns Get's result without replacing null by an empty
            // object.
            MetaAttachmentsData = MailMetaDataDb.Get(outlookMailItem);
        }

        public void SaveMetaAttachments()
        {
            // Edits to MetaAttachmentsData are kept only in memory until this call writes them,
            // keyed by the mail item.
            MailMetaDataDb.Set(outlookMailItem, MetaAttachmentsData);
        }

        public void ClearMetaAttachments()
        {
            // Leaves the property null, so readers need a reload or a new value before they use
            // it.
            MetaAttachmentsData = null;
            MailMetaDataDb.Clear(outlookMailItem);
        }


        public IconType icon 
        {
            get
            {
                // Unboxing works because the property comes back as a boxed int, which converts
                // directly to an int-based enum.
                return (IconType)outlookMailItem.PropertyAccessor.GetProperty(PR_ICON_INDEX);
            }
            set
            {
                outlookMailItem.PropertyAccessor.SetProperty(PR_ICON_INDEX, (int)value);
            }
        }

        public bool IsReply()
        {
            // A conversation index longer than 22 bytes counts as a reply: 22 bytes gives false
            // and 27 gives true. The cast throws if the property is missing or not binary.
            byte[] conversationIndex = (byte[])outlookMailItem.PropertyAccessor.GetProperty(PR_CONVERSATION_INDEX);
            return conversationIndex.Length > 22;
        }

        public void Save()
        {
            outlookMailItem.Save();
        }

        public void TurnBackToSender(UserSessionAccessor session)
        {
            // This addresses the mail only to the session's sender, clears CC and BCC, and sets
            // the error icon. The subject "Report" becomes UNDELIVERABLE + ": Report". The changes
            // stay on the item until Save or Send.
            SentOnBehalfOfName = session.GetSender();
            To = SentOnBehalfOfName;
            CC = string.Empty;
            BCC = string.Empty;
            Subject = Resources.LocaleLanguage.UNDELIVERABLE + ": " + Subject;
            icon = IconType.Error;

        }

        ~MailItemAccessor()
        {
            // With a count of 2, the count drops to 1. With a count of 1, the COM object is
            // finally released and its entry removed. Items missing from the table are left alone.
            if (outlookMailItem != null)
            {
                lock (objectCollector)
                if (objectCollector.ContainsKey(outlookMailItem))
                {
                    if (objectCollector[outlookMailItem] == 1)
                    {
                        Marshal.FinalReleaseComObject(outlookMailItem);
                        objectCollector.Remove(outlookMailItem);
                    }
                    else
                    {
                        objectCollector[outlookMailItem] = objectCollector[outlookMailItem] - 1;
                    }
                }
                // Runs for every finalized accessor that holds an item, even when the count was
                // only decremented.
                GC.Collect();
            }
        }

    }
}
