/*
 * Static helpers for joining path parts and formatting byte counts.
 */
using System;
using System.Linq;
using System.IO;

namespace AgentOutlookAddIn
{
    internal class StringUtils
    {
        public static string CombinePaths(params string[] paths)
        {
            if (paths == null)
            {
                throw new ArgumentNullException("paths");
            }
            // Aggregate joins pairwise from the left; an empty array throws
            // InvalidOperationException.
            return paths.Aggregate(Path.Combine);
        }

        public static string BytesToString(long byteCount)
        {
            string[] suf = { " bytes", "KB", "MB", "GB", "TB", "PB", "EB" }; //Longs run out around EB
            if (byteCount == 0)
            {
                return "0" + suf[0];
            }
            long bytes = Math.Abs(byteCount);
            // place is the power of 1024: 1536 gives a log of about 1.06, floor 1, so 1536/1024 =
            // 1.5 and the result is "1.5KB"; negative counts keep their sign.
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * num).ToString() + suf[place];
        }
    }
}
