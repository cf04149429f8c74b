/*
 * Wraps one Outlook attachment COM object. Size, file name, saving and deletion pass straight
 * through, while the MIME tag, content id and hidden flag are read and written through the
 * attachment's PropertyAccessor. IsInline combines the icon check, the hidden flag and the content
 * id to classify an attachment as inline. The two getters it relies on turn a failed property read
 * into false or an empty id instead of throwing. The finalizer releases the wrapped COM reference.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.CompilerServices;

namespace AgentOutlookAddIn.ComAccessors
{
	using Attachment = Microsoft.Office.Interop.Outlook.Attachment;

	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class AttachmentAccessor
	{
		/// <summary>
		/// Owned by this accessor: the finalizer hands it to Marshal.ReleaseComObject.
		/// </summary>
		private readonly Attachment attachment;

		public AttachmentAccessor(Attachment _attachment)
		{
			attachment = _attachment;
		}

		public int Size
		{
			get { return attachment.Size; }
		}

		public void SaveAsFile(string path)
		{
			attachment.SaveAsFile(path);
		}

		public void Delete()
		{
			attachment.Delete();
		}

		public string FileName
		{
			get { return attachment.FileName; }
		}

		private const string PR_ATTACH_MIME_TAG = "http://schemas.microsoft.com/mapi/proptag/0x370E001E";

		public string MimeTag
		{
			get
			{
				return
					(string)
					attachment.PropertyAccessor.GetProperty(PR_ATTACH_MIME_TAG);
			}
			set
			{
				attachment.PropertyAccessor.SetProperty(PR_ATTACH_MIME_TAG, value);
			}
		}

		public bool IsIcon()
		{
			try
			{
				// True when the file name starts with the classifier's prefix; a failed FileName
				// read, or a null name making StartsWith throw, counts as not an icon.
				return attachment.FileName.StartsWith(FileExtensionClassifier.DomainBeltazaFileName);
			}
			catch (Exception)
			{
				return false;
			}
		}

		#region CID

		private const string PR_ATTACH_CONTENT_ID = "http://schemas.microsoft.com/mapi/proptag/0x3712001E";
		private const string PR_ATTACHMENT_HIDDEN =  "http://schemas.microsoft.com/mapi/proptag/0x7FFE000B";

		public bool IsInline()
		{
			// Evaluated in order: the icon check first, then Hidden, and only then the content id
			// read. Because CidData yields an empty id on failure, an attachment that meets none
			// of the three is not inline.
			return IsIcon() || Hidden  || CidData.Id != String.Empty;
		}

		public Cid CidData
		{
			get
			{
				// An attachment without a content id throws on the read; it counts as an empty id.
				try
				{
					return
						new Cid(
							(string)
							attachment.PropertyAccessor.GetProperty(PR_ATTACH_CONTENT_ID));
				}
				catch (Exception)
				{
					return new Cid(String.Empty);
				}
			}
			set
			{
				attachment.PropertyAccessor.SetProperty(PR_ATTACH_CONTENT_ID, value.Id);
			}
		}

        public bool Hidden
        {
            get
            {
                try
                {
                    // The cast unboxes the property value; a missing property or a value of
                    // another type lands in the catch and reads as not hidden.
                    var result = (bool)attachment.PropertyAccessor.GetProperty(PR_ATTACHMENT_HIDDEN);
                    
                    return result;
                }
                catch
                {
                    return false;
                }
            }

            set
            {
                attachment.PropertyAccessor.SetProperty(PR_ATTACHMENT_HIDDEN, value);
            }
        }

		#endregion CID

		~AttachmentAccessor()
		{
			if (attachment != null)
			{
				Marshal.ReleaseComObject(attachment);
			}
		}
	}
}
