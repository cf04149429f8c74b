using System.IO;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// I am the local attachment.
    /// </summary>
    public class LocalAttachment : Attachment
    {
        /// <summary>
        /// The file
        /// </summary>
        private FileInfo localFile;

        /// <summary>
        /// Initializes a new instance of the LocalAttachment class.
        /// </summary>
        public LocalAttachment(FileInfo _localFile)
        {
            localFile = _localFile;
        }

        /// <summary>
        /// Copies the file at the defined path.
        /// </summary>
        public void CopyTo(string path)
        {
            // Throws if the target already exists; callers pick a free name first.
            System.IO.File.Copy(localFile.FullName, path);
        }

        /// <summary>
        /// Gets the size of the attachment.
        /// </summary>
        /// <returns></returns>
        public long GetSize()
        {
            return localFile.Length;
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <returns></returns>
        public string GetFileName()
        {
            return localFile.Name;
        }
    }
}
