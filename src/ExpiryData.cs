using System;
using System.Globalization;
using System.IO;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// The date after which a pending folder may be deleted, kept in a small file inside it.
    /// </summary>
    public class ExpiryData
    {
        private const string FILE_NAME = ".expiry";
        private readonly string filePath;

        public ExpiryData(string folder)
        {
            filePath = Path.Combine(folder, FILE_NAME);
        }

        /// <summary>
        /// Setting it writes the file.
        /// </summary>
        public DateTime ExpiryTime
        {
            get { return DateTime.Parse(File.ReadAllText(filePath), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); }
            set { File.WriteAllText(filePath, value.ToString("o", CultureInfo.InvariantCulture)); }
        }

        public bool Exists()
        {
            return File.Exists(filePath);
        }

        public void Clear()
        {
            File.Delete(filePath);
        }
    }
}
