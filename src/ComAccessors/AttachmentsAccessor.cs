/*
 * Wraps an Outlook Attachments collection so callers get AttachmentAccessor objects instead of raw
 * COM items. Indexing and AddEmbedded each build a fresh AttachmentAccessor around the COM
 * attachment. The finalizer releases the wrapped collection's COM wrapper once this accessor is
 * collected.
 */
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AgentOutlookAddIn.ComAccessors
{
    public class AttachmentsAccessor
    {
        Attachments attachments;
        
		public AttachmentsAccessor( Attachments _attachments )
        {
            attachments = _attachments;
        }

        /// <summary>
        /// Outlook collections are 1-based, so valid keys run from 1 through Count.
        /// </summary>
        public AttachmentAccessor this[int key]
        {
            get
            {
                return new AttachmentAccessor( attachments[key] );
            }
        }

        public int Count
        {
            get
            {
                return attachments.Count;
            }
        }

        public AttachmentAccessor AddEmbedded(System.IO.FileInfo path, Cid cid)
        {
            // The arguments are source path, attachment type, position 0, and the Cid id as the
            // display name.
            return new AttachmentAccessor( attachments.Add(path.FullName, OlAttachmentType.olEmbeddeditem, 0, cid.Id) );
        }

        public void Remove( int index )
        {
            attachments.Remove( index );
        }

        ~AttachmentsAccessor()
        {
            if ( attachments != null)
            {
                Marshal.ReleaseComObject(attachments);
            }
        }

    }
}
