/*
 * Collects timestamped messages in a process-wide list and writes them to a file together with the
 * gap between consecutive entries. Log appends an item. Write first runs SetTimeSpan, which passes
 * each item its predecessor (the first item is passed itself), and then replaces the target file
 * with one line per item. The list is never cleared here, so each Write includes every item logged
 * so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Helper class for loging
    /// </summary>
    public static class VALVARIALogHelper2
    {
        #region Methods

        /// <summary>
        /// Log
        /// </summary>
        /// <param name="msg"></param>
        public static void Log(string msg)
        {
            _logItems.Add(new VALVARIALogItem(DateTime.Now, msg));
        }

        /// <summary>
        /// Set time span of each log item
        /// </summary>
        public static void SetTimeSpan()
        {
            foreach (var item in _logItems)
            {
                // The item's position in the list decides which item is passed as its predecessor.
                var index = _logItems.IndexOf(item);

                if (index == 0)
                {
                    item.SetTimeSpan(item);
                }
                else
                {
                    item.SetTimeSpan(_logItems.ElementAt(index - 1));
                }
            }
        }

        /// <summary>
        /// Write information to log file
        /// </summary>
        public static void Write(string filePath)
        {
            // The gaps are worked out again on every write, so items logged since the last write
            // get theirs.
            SetTimeSpan();

            // Any existing file is removed first; an empty list still produces an empty file.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                StreamWriter sw = new StreamWriter(fs);
                foreach (var item in _logItems)
                {
                    sw.WriteLine(string.Format("{0},{1},{2}", item.Time, item.TimeSpan, item.Message));
                }

                sw.Close();
            }
        }
        #endregion

        #region Private Members
        private static List<VALVARIALogItem> _logItems = new List<VALVARIALogItem>();

        #endregion
    }
}
