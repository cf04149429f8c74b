/*
 * Lays out and keeps a local folder tree under the working directory reported by the server: one
 * root folder, with a folder for sent attachments and one for pending files beneath it. The
 * constructor computes all three paths and creates any folder that is missing, so the path
 * properties are set once an instance exists. ClearExpiredMailsFromUnsentMails walks the
 * pending-files folder and removes each subfolder whose expiry data is present and already past. A
 * small exception type for missing pending files is declared alongside.
 */
using System;
using System.IO;

namespace AgentOutlookAddIn
{
    public class AttachmentsFs
    {
        private const string FOLDER_ROOT_NAME = ".outlookPlugin";
        private const string FOLDER_ATTACHED_FILES_NAME = "Sent Attachments";
        private const string FOLDER_PENDING_FILES_NAME = "pendingFiles";
        private ServerMirrors.ServerCommunicationImpl serverCommunication;

        /// <summary>
        /// Static, so the directory is fetched from the server once per process and reused by every
        /// later instance, even one built with a different server connection.
        /// </summary>
        private static string workingDir;
        private string GetWorkingDir()
        {
                if (workingDir == null)
                {
                    workingDir = serverCommunication.GetWorkingDir();
                }
                return workingDir;
        }

        public string FolderRootPath { get; set; }
        public string FolderPendingfilesPath { get; set; }
        public string FolderAttachedfilesPath { get; set; }

        public AttachmentsFs(ServerMirrors.ServerCommunicationImpl serverCommunication)
        {
            this.serverCommunication = serverCommunication;
            this.CreateDefaultFolders();
        }

        public void CreateDefaultFolders()
        {
            FolderRootPath = Path.Combine(GetWorkingDir(), FOLDER_ROOT_NAME);
            FolderAttachedfilesPath = Path.Combine(FolderRootPath, FOLDER_ATTACHED_FILES_NAME);
            FolderPendingfilesPath = Path.Combine(FolderRootPath, FOLDER_PENDING_FILES_NAME);

            try
            {
                if (!Directory.Exists(FolderRootPath))
                {
                    Directory.CreateDirectory(FolderRootPath);
                }

                if (!Directory.Exists(FolderAttachedfilesPath))
                {
                    Directory.CreateDirectory(FolderAttachedfilesPath);
                }
                if (!Directory.Exists(FolderPendingfilesPath))
                {
                    Directory.CreateDirectory(FolderPendingfilesPath);
                }
            }
            catch (Exception exception)
            {
                // Any failure is logged and rethrown, so constructing an instance fails when a
                // folder cannot be created.
                AddinLogger.Instance.Log(AddinLogger.LogPriority.Error, "Failed creating default folders " + exception.ToString());
                throw exception;
            }
        }
        public void ClearExpiredMailsFromUnsentMails()
        {

            DirectoryInfo revisionsDirsInfo = new DirectoryInfo(FolderPendingfilesPath);

            // Only direct subfolders are examined; plain files lying in the pending folder are
            // left alone.
            foreach (var versionDir in revisionsDirsInfo.GetDirectories())
            {
                ExpiryData expiryData = new ExpiryData(versionDir.FullName);
                // A subfolder without expiry data is kept, and the comparison is made in local
                // time.
                if (expiryData.Exists() && DateTime.Now > expiryData.ExpiryTime)
                {
                        // Deletes recursively, taking every file and nested folder with it.
                        versionDir.Delete(true);
                }
            }
        }
    }
    public class PendingFilesDontExistException : Exception
    {
        public PendingFilesDontExistException(string message)
            : base(message)
        {
           
        }

    }
}
