/*
 * Rewrites an Outlook mail's HTML body so that it carries a header table with shared files, an
 * invitation link and an expiry note, or carries an error block instead. Analyze parses the
 * current body into mailHtml and finds an existing header, either by its mail-specific table id or
 * as the table around a file row. BuildHeader, AddInvitationToHeader and RemoveHeader then edit
 * that parsed document and write its OuterHtml back to mail.HTMLBody, so Analyze or
 * BuildErrorHeader must have loaded it first. BuildErrorHeader reloads the body itself. The found
 * or built header stays in a field between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using HtmlAgilityPack;

namespace AgentOutlookAddIn
{
    public class HtmlMailFormatter : MailFormatter
    {
        /// <summary>
        /// Element ids used in the templates and mail bodies; in a mail body only the table and
        /// file-row ids get the mail-id suffix from UniqueId, while the name, size, image,
        /// invitation, expires and files-shared ids keep their template values.
        /// </summary>
        private const string idTable = "com.beltaza.addin.table",
            idFile = "com.beltaza.addin.file",
            idFileName = "com.beltaza.addin.file.name",
            idFileSize = "com.beltaza.addin.file.size",
            idFileImage = "com.beltaza.addin.file.image",
            idInvitation = "com.beltaza.addin.invitationLink",
            idExpires = "com.beltaza.addin.expires",
            idFilesShared = "com.beltaza.addin.filesshared";

        public const string invitationLinkPlaceHolder = "www.beltaza.com";

        /// <summary>
        /// Header table found by Analyze or placed by BuildHeader; null when the body has none,
        /// which is what HasValidHeader reports.
        /// </summary>
        private HtmlNode header;
        /// <summary>
        /// Parsed copy of mail.HTMLBody that all edits go to; the mail changes only when OuterHtml
        /// is written back.
        /// </summary>
        private HtmlDocument mailHtml;
        private ComAccessors.MailItemAccessor mail;
        private ApplicationConfig applicationConfig;
        private IMailFormatterLocalizer localizer;

        public HtmlMailFormatter(ComAccessors.MailItemAccessor _mail, ApplicationConfig _applicationConfig,
                IMailFormatterLocalizer _localizer)
        {
            this.applicationConfig = _applicationConfig;
            this.localizer = _localizer;
            mail = _mail;
        }

        public void Analyze()
        {
            mailHtml = new HtmlDocument();
            mailHtml.LoadHtml(mail.HTMLBody);

            // Ids are looked up with the current mail-id suffix, so a header whose suffix carries
            // another mail id is not matched.
            var MyTableNode = mailHtml.GetElementbyId(UniqueId(idTable));
            var MyFileNode = mailHtml.GetElementbyId(UniqueId(idFile));

            if (MyTableNode != null)
            {
                header = MyTableNode; //good already
            }
            else if (MyFileNode != null)
            {
                // No table id matched but a file row did: take the nearest table above the row's
                // first child as the header; First throws if no table encloses it.
                var TableNode = MyFileNode.FirstChild.Ancestors("table").First();
                // Gets the plain idTable value, without the suffix UniqueId adds.
                TableNode.Id = idTable;
                header = TableNode;
            }
            else
            {
                header = null;
            }
        }


        public bool HasValidHeader()
        {
            return header != null;
        }

        public void RemoveHeader()
        {
            if (header != null)
            {
                header.Remove();
                // The body is written back only when a header was removed; header is cleared
                // either way, so HasValidHeader returns false afterwards.
                mail.HTMLBody = mailHtml.DocumentNode.OuterHtml;
            }

            header = null;
        }

        public void BuildErrorHeader(string error)
        {
            // Reloads the body instead of using Analyze's copy, so the error block goes into the
            // mail's current HTML.
            mailHtml = new HtmlDocument();
            mailHtml.LoadHtml(mail.HTMLBody);

            HtmlDocument errorHoc = new HtmlDocument();
            // Five cells of errorTemplate.html, each found by its td id, get new text through
            // their first child, which must be a text node or the cast throws.
            errorHoc.Load(Path.Combine(InstallationConfig.GetAppPath(), "errorTemplate.html"));
            ((HtmlTextNode)errorHoc.DocumentNode.SelectSingleNode("//td[@id='beltaza.com.error.error']").FirstChild).Text =
                string.Format(Resources.LocaleLanguage.PROBLEM_WHILE_UPLOADING___P1_CLOUD_DRIVE, Resources.LocaleLanguage.CLOUD_DRIVE) 
                + ".<br/> " + string.Format(Resources.LocaleLanguage.SERVER_GAVE_ERROR___P1_SERVER_ERROR, error);
            ((HtmlTextNode)errorHoc.DocumentNode.SelectSingleNode("//td[@id='beltaza.com.error.subject']").FirstChild).Text
                = Resources.LocaleLanguage.SUBJECT + ": " + mail.Subject;
            ((HtmlTextNode)errorHoc.DocumentNode.SelectSingleNode("//td[@id='beltaza.com.error.from']").FirstChild).Text 
                = Resources.LocaleLanguage.FROM + ": " + mail.SentOnBehalfOfName;
            ((HtmlTextNode)errorHoc.DocumentNode.SelectSingleNode("//td[@id='beltaza.com.error.to']").FirstChild).Text 
                = Resources.LocaleLanguage.TO + ": " + mail.To;
            ((HtmlTextNode)errorHoc.DocumentNode.SelectSingleNode("//td[@id='beltaza.com.error.sent']").FirstChild).Text 
                = Resources.LocaleLanguage.CREATED + ": " + mail.CreationTime.ToString("HH:mm MMM dd/yyyy", Resources.LocaleLanguage.Culture);

            var OldHeader = mailHtml.DocumentNode.SelectSingleNode("//body");
            var NewHeader = errorHoc.DocumentNode.SelectSingleNode("//table");

            // The template's first table becomes the body's first child so it shows above the
            // existing content; an empty body gets it appended.
            if (OldHeader.FirstChild != null)
            {
                OldHeader.InsertBefore(NewHeader, OldHeader.FirstChild);
            }
            else
            {
                OldHeader.AppendChild(NewHeader);
            }

            RefreshDoc(mailHtml);

            mail.HTMLBody = mailHtml.DocumentNode.OuterHtml;

        }

        public void BuildHeader()
        {
            HtmlDocument emailHtml = new HtmlDocument();
            // Starts from emailTemplate.html: its file row is a model cloned once per attachment
            // and removed afterwards, and its table becomes the new header.
            emailHtml.Load(Path.Combine(InstallationConfig.GetAppPath(), "emailTemplate.html"));

            var file = emailHtml.GetElementbyId(idFile);
            var table = emailHtml.GetElementbyId(idTable);

            string ClassOrder = "bgcolorOdd";

            // file infomration
            foreach (metaAttachmentsFile singleFileMetaData in mail.MetaAttachmentsData.Attachments)
            {
                var Row = file.CloneNode(true);
                // Rows take the model row's bgcolorOdd and bgcolorEven values in turn, or #ffffff
                // if that attribute is missing; three attachments give odd, even, odd.
                Row.SetAttributeValue("bgcolor", Row.GetAttributeValue(ClassOrder, "#ffffff"));
                ClassOrder = ClassOrder == "bgcolorOdd" ? "bgcolorEven" : "bgcolorOdd";

                ((HtmlTextNode)Row.Descendants().First(x => x.Id.Equals(idFileName)).FirstChild).Text = singleFileMetaData.Name;
                ((HtmlTextNode)Row.Descendants().First(x => x.Id.Equals(idFileSize)).FirstChild).Text
                    = StringUtils.BytesToString(singleFileMetaData.Size);

                // For "report.pdf" the extension becomes "pdf", the classifier maps it to an image
                // name, and that file under res/outlook/fileExt is embedded in the mail and
                // referenced by its cid.
                string extStub = new FileExtensionClassifier(new FileInfo(singleFileMetaData.Name).Extension.TrimStart('.')).GetImageName();

                FileInfo imageFile = new FileInfo(StringUtils.CombinePaths(InstallationConfig.GetAppPath(), "res", "outlook", "fileExt", extStub));
                Cid cid = new ImageRenderer(mail).Add(imageFile);
                Row.Descendants().First(x => x.Id.Equals(idFileImage)).SetAttributeValue("src", "cid:" + cid.Id);

                Row.Id = UniqueId(idFile);
                // Each clone goes right before the model row, so rows keep attachment order and
                // the model stays last until it is removed.
                table.InsertBefore(Row, file);
            }

            // invitation link
            var linkElement = table.Descendants().First(x => x.Id.Equals(idInvitation));
            // This share=-1 path is also what SetInvitationLink searches anchors for when a header
            // lacks the invitation id.
            linkElement.SetAttributeValue("href", applicationConfig.TheServerType.TheName + "/invitations?share=-1");


            table.Id = UniqueId(idTable);
            file.Remove();

            //old header or invite link
            HtmlNode Body = mailHtml.DocumentNode.SelectSingleNode("//body");
            // An existing header is replaced in place; otherwise the table goes first in the body,
            // or is appended to an empty body.
            if (header != null)
            {
                header.ParentNode.ReplaceChild(table, header);
            }
            else if (Body.FirstChild != null)
            {
                Body.InsertBefore(table, Body.FirstChild);
            }
            else
            {
                Body.AppendChild(table);
            }
            // Stored as header so Translate and a later AddInvitationToHeader edit this new table.
            header = table;

            // Expiry is now plus the configured FilesExpiry days, so a setting of 30 shows a date
            // 30 days ahead.
            Translate(DateTime.Now.AddDays(applicationConfig.ThePluginSettings.FilesExpiry));

            RefreshDoc(mailHtml);
            mail.HTMLBody = mailHtml.DocumentNode.OuterHtml;

        }

        public void AddInvitationToHeader(string invitation)
        {
            // Works on header as left by Analyze or BuildHeader.
            SetInvitationLink(invitation);

            RefreshDoc(mailHtml);
            mail.HTMLBody = mailHtml.DocumentNode.OuterHtml;
        }

        private void SetExpiresText(DateTime expiresTime)
        {
            var expires = header.Descendants().First(x => x.Id.Equals(idExpires));
            HtmlTextNode TextNode = (HtmlTextNode)expires.Descendants().First(x => x is HtmlTextNode);
            // Overwrites the first text node under the expires element; the localizer is both the
            // resource lookup and the date's format provider.
            TextNode.Text = String.Format(localizer.GetString("SHARING_EXPIRES_ON___P1_EXPIRATION_DATE"), expiresTime.ToString("MMM dd, yyyy", localizer));
        }

        private void SetFilesSharedText()
        {
            var expires = header.Descendants().First(x => x.Id.Equals(idFilesShared));
            HtmlTextNode TextNode = (HtmlTextNode)expires.Descendants().First(x => x is HtmlTextNode);
            TextNode.Text = String.Format(localizer.GetString("FILES_SHARED____P1_CLOUD_DRIVE"), localizer.GetString("CLOUD_DRIVE"));
        }

        private void SetInvitationText()
        {
            var invite = header.Descendants().First(x => x.Id.Equals(idInvitation));
            HtmlTextNode TextNode = (HtmlTextNode)invite.Descendants().First(x => x is HtmlTextNode);
            TextNode.Text = localizer.GetString("VIEW_FILES");
        }

        private void SetInvitationLink(string invitation)
        {
            // FirstOrDefault here, unlike the other setters, because a header found through a file
            // row may lack the invitation id.
            var invite = header.Descendants().FirstOrDefault(x => x.Id.Equals(idInvitation));
            if (invite == null) // wind up here => autoDetected table, search for the invitation link
            {
                try
                {
                    // Fallback: the first anchor whose href contains the share=-1 path; if there
                    // is none, First throws, the header HTML is logged, and the link stays
                    // unchanged.
                    invite = header.Descendants().First(x =>
                        x.Name == "a" && x.Attributes["href"] != null && x.Attributes["href"].Value.Contains("/invitations?share=-1"));
                }
                catch (Exception ex)
                {
                    AddinLogger.Instance.Log(AddinLogger.LogPriority.Error,
                        "Failed Finding the link inside the HTML header: \n" + header.OuterHtml + "\n" + ex.Message);
                }

            }

            if (invite != null)
                invite.SetAttributeValue("href", invitation);
        }

        /// <summary>
        /// Each setter uses First on its element id, so a header missing any of the three ids
        /// throws here.
        /// </summary>
        private void Translate(DateTime expiresTime)
        {
            SetFilesSharedText();
            SetInvitationText();
            SetExpiresText(expiresTime);
        }

        //this is needed because HtmlAgility keeps a cached copy of the html and
        //ignores changes to it, because the html really didn't change :-/
        private void RefreshDoc(HtmlDocument doc)
        {
            // Sets the node's non-public _changed field by reflection so OuterHtml is rebuilt; if
            // the field is absent, GetField returns null and SetValue throws.
            Type myType = doc.DocumentNode.GetType();
            FieldInfo FieldInnerChanged = myType.GetField("_changed", BindingFlags.Instance | BindingFlags.NonPublic);
            FieldInnerChanged.SetValue(doc.DocumentNode, true);
            FieldInfo FieldChanged = myType.GetField("_changed", BindingFlags.Instance | BindingFlags.NonPublic);
            FieldChanged.SetValue(doc.DocumentNode, true);
        }

        /// <summary>
        /// The += changes only the local parameter, so the constants keep their values.
        /// </summary>
        private string UniqueId(string id)
        {
            // For example "com.beltaza.addin.table" becomes "com.beltaza.addin.table.<MailId>".
            return id += "." + mail.MetaAttachmentsData.MailId;
        }
    }
}
