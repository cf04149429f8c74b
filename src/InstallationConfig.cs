using System;
using System.IO;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// Where the add-in and the agent are installed.
    /// </summary>
    public static class InstallationConfig
    {
        /// <summary>
        /// The folder of the add-in assembly: the mail templates and res/outlook/fileExt.
        /// </summary>
        public static string GetAppPath()
        {
            return Path.GetDirectoryName(typeof(InstallationConfig).Assembly.Location);
        }

        /// <summary>
        /// Ribbon and form images; their callers fall back to the embedded resources.
        /// </summary>
        public static string GetOutlookResPath()
        {
            return Path.Combine(GetAppPath(), "res", "outlook");
        }

        /// <summary>
        /// The agent's installation folder (conf.xml, res/images and its command-line client),
        /// taken from the AGENT_APP_PATH environment variable.
        /// </summary>
        public static string GetBeltazaAppPath()
        {
            return Environment.GetEnvironmentVariable("AGENT_APP_PATH") ?? string.Empty;
        }
    }
}
