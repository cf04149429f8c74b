/*
 * Embeds PNG files into a mail as hidden attachments identified by a content id, built from the
 * file name plus the domain constant. Add first calls Contains, which scans the attachments tagged
 * image/png for the same id. As a result, each file name is embedded at most once per mail.
 */
using System;
using System.Linq;
using AgentOutlookAddIn.Gui;
using AgentOutlookAddIn.ComAccessors;
using System.IO;

namespace AgentOutlookAddIn
{
    class ImageRenderer
    {
        const string domain = "@beltaza.com";

        MailItemAccessor mail;
        
        public ImageRenderer( MailItemAccessor _mail )
        {
            mail = _mail;
        }

        public bool Contains(Cid cid)
        {
            // Attachments are 1-based, and each read of mail.Attachments builds new wrappers.
            for (int i = 1; i <= mail.Attachments.Count; i++)
            {
                if ((mail.Attachments[i].MimeTag) == "image/png")
                {
                    if (mail.Attachments[i].CidData.Id == cid.Id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public Cid Add(FileInfo path)
        {
            // A file named photo.png gets the id "photo.png" plus the domain, so files with the
            // same name in different folders share one id.
            Cid cid = new Cid(path.Name + domain);
            if (this.Contains(cid) == false)
            {
                AttachmentAccessor newAttachment = mail.Attachments.AddEmbedded(path, cid);
                newAttachment.MimeTag = "image/png";
                newAttachment.CidData = cid;
                newAttachment.Hidden = true;
            }
            return cid;
        }
    }

    public class Cid
    {
        public string Id
        {
            get;
            set;
        }

        public Cid( string val )
        {
            Id = val;
        }

    }
}
