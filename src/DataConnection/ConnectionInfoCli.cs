/*
 * Gets the connection info by running the agent's command-line client with the argument "login"
 * from the agent's install folder. It reads the client's whole standard output, parses it as XML
 * and takes the session, port and server type from it. Every failure leaves as a
 * ConnectionInfoException: a missing client, a nonzero exit code or an empty session is thrown
 * directly, and any other exception is wrapped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using AgentOutlookAddIn.DataConnection.Exceptions;

namespace AgentOutlookAddIn.DataConnection
{
    /// <summary>
    /// Gets the connection info from the agent's command-line client, which logs in and prints
    /// the session, port and server type in the agent's att/val XML.
    /// </summary>
    public class ConnectionInfoCli : ConnectionInfoApi
    {
        private const string CLI_NAME = "agentcli";

        public ConnectionInfo GetConnectionInfo()
        {
            // When AGENT_APP_PATH is unset the base path is empty, so the client is looked up as a
            // bare relative "agentcli".
            string cliPath = Path.Combine(InstallationConfig.GetBeltazaAppPath(), CLI_NAME);
            if (!File.Exists(cliPath))
            {
                throw new ConnectionInfoException("Agent client not found: " + cliPath);
            }
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(cliPath, "login");
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardOutput = true;
                using (Process cli = Process.Start(startInfo))
                {
                    // The output is read to the end before WaitForExit. This order keeps the
                    // client from blocking on a full output pipe while this process waits for it
                    // to exit.
                    string output = cli.StandardOutput.ReadToEnd();
                    cli.WaitForExit();
                    if (cli.ExitCode != 0)
                    {
                        throw new ConnectionInfoException("Agent client failed with exit code " + cli.ExitCode);
                    }
                    XDocument answer = XDocument.Parse(output);
                    string session = DataSetParser.GetValByAtt(answer, "session");
                    // Only the session is required. Port and serverType are passed on as
                    // GetValByAtt returns them, even when they are missing.
                    if (string.IsNullOrEmpty(session))
                    {
                        throw new ConnectionInfoException("Agent client gave no session");
                    }
                    return new ConnectionInfo(session, DataSetParser.GetValByAtt(answer, "port"), DataSetParser.GetValByAtt(answer, "serverType"));
                }
            }
            catch (ConnectionInfoException)
            {
                // Exceptions that are already ConnectionInfoException are rethrown unchanged, so
                // the general catch below does not wrap them a second time.
                throw;
            }
            catch (Exception ex)
            {
                throw new ConnectionInfoException(ex);
            }
        }
    }
}
