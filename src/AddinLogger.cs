/*
 * Appends timestamped log lines to one file in the Temp folder under local application data,
 * through a single shared instance that is created on first use. Every Log overload first calls
 * ShouldLog, which needs a non-empty CurrentPath and a priority whose number is no greater than
 * CurrentPriority. The object-dump overload adds each object's dump to the message and then hands
 * it to the plain overload. That overload appends the caller's method, file and line before
 * writing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn
{
    public class AddinLogger
    {
        /// <summary>
        /// Created by the first read of Instance and returned by every later read.
        /// </summary>
        private static AddinLogger instance;

        public String CurrentPath { get; set; }
        public LogPriority CurrentPriority { get; set; }

        public static AddinLogger Instance
        {
            get
            {
                if (instance == null)
                    instance = new AddinLogger();
                return instance;
            }
        }

        private AddinLogger()
        {
            // Spaces are removed from the file name only, after the resource text is joined to the
            // suffix. With the default level of Error, only Error entries are written until
            // CurrentPriority is raised.
            CurrentPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)
                                , "Temp\\" + (LocaleLanguage.CLOUD_DRIVE  +  "_OutlookAddin.log").Replace(" ",string.Empty));
            CurrentPriority = LogPriority.Error;
        }

        public enum LogPriority
        {
            /// <summary>
            /// Lower numbers are more severe. With CurrentPriority set to Warning (2), Error (1)
            /// and Warning (2) are written, while Info (3) and Debug (4) are not.
            /// </summary>
            Debug = 4, Info = 3, Warning = 2, Error = 1
        }

        public void Log(LogPriority priority, string message)
        {
            if (ShouldLog(priority))
            {
                // Frame 1 is the direct caller of this method. When the object-dump overload calls
                // in, frame 1 is that overload, not the code that called it.
                StackFrame frame = new StackFrame(1, true);
                writeToFile(DateTime.Now.ToString("dd/MM HH:mm:ss") + " " + priority + ": " + message + " [" + frame.GetMethod().Name + " @ " + frame.GetFileName() + " " + frame.GetFileLineNumber() + " ]\r\n");
            }
        }
        public void Log(Exception e)
        {
            if (!ShouldLog(LogPriority.Error))
                return;
            // The exception's ToString supplies its type, message and stack trace; no caller frame
            // is added here.
            writeToFile(DateTime.Now.ToString("dd/MM HH:mm:ss") + " " + e + "\r\n");
        }

        public void Log(LogPriority priority, string message, List<object> objectToDump)
        {
            if (ShouldLog(priority))
            {
                message += "\r\n";
                foreach (object obj in objectToDump)
                    message += ObjectDumper.Dump(obj);
                Log(priority, message);
            }
        }

        private void writeToFile(string message)
        {
            // AppendText creates the file if it is missing, and the using block closes the file
            // after each message.
            using (StreamWriter w = File.AppendText(CurrentPath))
                w.Write(message);
        }

        private bool ShouldLog(LogPriority priority)
        {
            if (CurrentPath != string.Empty && priority <= CurrentPriority)
                return true;
            return false;
        }
    }
}
