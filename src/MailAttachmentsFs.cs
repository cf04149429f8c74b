using System;
using System.Globalization;
using System.IO;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// Class managing the work witht he mail attachments and the local file system
    /// </summary>
    public class MailAttachmentsFs
    {
        /// <summary>
        /// Time to wait until local files are deleted when there are attached to a mail (in days)
        /// </summary>
        private const int gracePeriodInDays = 14;

        /// <summary>
        /// Keeps a mail's files in a pending folder named by the mail id. After sending, they move
        /// to an attached folder with a dated name.
        /// </summary>
        private ComAccessors.MailItemAccessor mail;
        private ApplicationConfig applicationConfig;
        public string FolderPendingMailPath { get; set; }
        public string FolderAttachedMailPath { get; set; }

        public AttachmentsFs AttachmentsFs { get; set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="serverCommunication"></param>
        /// <param name="mail"></param>
        /// <param name="applicationConfig"></param>
        public MailAttachmentsFs(ServerMirrors.ServerCommunicationImpl serverCommunication,
            ComAccessors.MailItemAccessor mail, ApplicationConfig applicationConfig)
        {
            AttachmentsFs = new AttachmentsFs(serverCommunication);
            this.mail = mail;
            this.applicationConfig = applicationConfig;

            FolderPendingMailPath = Path.Combine(AttachmentsFs.FolderPendingfilesPath, mail.MetaAttachmentsData.MailId);
            FolderAttachedMailPath = Path.Combine(AttachmentsFs.FolderAttachedfilesPath, mail.MetaAttachmentsData.AttachedFolderName);
        }


        /// <summary>
        /// Copies a file defined by attachments user selection to the pending folder
        /// </summary>
        /// <param name="attachment"></param>
        /// <returns></returns>
        public string CopyToPendingMailFiles(Attachment attachment)
        {
            // Expiry data is written only when the folder is created, so files added later do not
            // push the date back.
            if (!Directory.Exists(FolderPendingMailPath))
            {
                Directory.CreateDirectory(FolderPendingMailPath);
                
                //Add Expiry Data
                ExpiryData expiryData = new ExpiryData(FolderPendingMailPath);
                // The local files outlive the cloud share by the grace period. For example, 30
                // expiry days gives 44 days.
                expiryData.ExpiryTime = DateTime.Now.AddDays(applicationConfig.ThePluginSettings.FilesExpiry + gracePeriodInDays);
            }

            string fileName = RenameIfExists(FolderPendingMailPath, attachment.GetFileName());
            attachment.CopyTo(Path.Combine(FolderPendingMailPath, fileName));

            return fileName;
        }

        /// <summary>
        /// If there are files, the mail is attached!
        /// </summary>
        /// <returns></returns>
        public bool isAttached()
        {
            // The folder name is empty until MoveFromPendingToAttached sets it.
            return mail.MetaAttachmentsData.AttachedFolderName != "";

        }

        /// <summary>
        /// Moves from the pending folder to the attached folder
        /// </summary>
        public void MoveFromPendingToAttached()
        {
            if (Directory.Exists(FolderPendingMailPath))
            {
                //Remove Expiry Data
                var expiryData = new ExpiryData(FolderPendingMailPath);
                expiryData.Clear();

                mail.MetaAttachmentsData.AttachedFolderName =
                    RenameIfExists(AttachmentsFs.FolderAttachedfilesPath,
                        "Sent on " + DateTime.Now.ToString("MMM dd, yyyy hh mmtt", CultureInfo.CreateSpecificCulture("en-US")));
                FolderAttachedMailPath = Path.Combine(AttachmentsFs.FolderAttachedfilesPath, mail.MetaAttachmentsData.AttachedFolderName);
                // Metadata is saved before the move, so the saved name matches the folder it moves
                // into.
                mail.SaveMetaAttachments();
                Directory.Move(FolderPendingMailPath, FolderAttachedMailPath);
            }
            else
                throw new PendingFilesDontExistException(Resources.LocaleLanguage.ATTACHED_FILES_DONT_EXISTS);
        }

        /// <summary>
        /// Renames file if it already exists
        /// </summary>
        /// <param name="folder">defined folder path</param>
        /// <param name="name">original name</param>
        /// <returns>return the original name of it doesnt exists or the renamed file</returns>
        private string RenameIfExists(string folder, string name)
        {
            string ret = name;
            int counter = 0;

            // Counts up until no file or folder has the name. For example, "a.txt" becomes "a
            // (1).txt", then "a (2).txt". The number goes between the base name and the extension.
            while (Directory.Exists(Path.Combine(folder, ret))
                || File.Exists(Path.Combine(folder, ret)))
            {
                string insert = " (" + Convert.ToString(++counter) + ")";
                ret = Path.GetFileNameWithoutExtension(name) + insert + Path.GetExtension(name);
            }

            return ret;
        }

        /// <summary>
        /// Deletes only pending files; attached folders are left alone.
        /// </summary>
        public void CleanMail()
        {
            if (Directory.Exists(FolderPendingMailPath))
                Directory.Delete(FolderPendingMailPath, true);
        }
    }
}
