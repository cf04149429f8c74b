/*
 * Splits a backslash-separated path into segments and pulls out a drive as a lowercase letter. It
 * can then rebuild the path in Cygwin form or Windows form, with an optional trailing separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AgentOutlookAddIn
{
    class GeneralPath
    {
        private List<String> pathSplit;
        private string drive = "";

        public GeneralPath(string path)
        {
            pathSplit = path.Split('\\').ToList();
            // The first segment containing a colon is taken as the drive, and only its first colon
            // is removed. For example, "C:\Users\a" yields drive "c" and segments Users and a,
            // which give "/c/Users/a" or "C:\Users\a".
            int driveIndex = pathSplit.FindIndex(x => x.Contains(":"));
            if (driveIndex != -1)
            {
                drive = pathSplit[driveIndex].Remove(pathSplit[driveIndex].IndexOf(":"), 1).ToLower();
                pathSplit.RemoveAt(driveIndex);
            }
        }

        public String ToCygwin(bool lastSeparator)
        {
            return "/" + (drive != "" ? drive + "/" : "" ) + string.Join("/", pathSplit.ToArray()) + (lastSeparator ? "/" : "");
        }

        public String ToWin(bool driveUpperCase, bool lastSeparator)
        {
            return (drive != "" ? (driveUpperCase ? drive.ToUpper() : drive) + ":" : "") + "\\" + string.Join("\\", pathSplit.ToArray())  + (lastSeparator ? "\\" : "");
        }
    }
}
