/*
 * Keeps an in-memory list of timestamped messages, shared by every caller in the process, and
 * writes it out as a timing report. AddLog appends entries stamped with DateTime.Now. Export works
 * out, for each entry, the time since the previous entry and that gap's share of the whole run,
 * then writes one line per entry followed by a total. The list lives until ClearLog, so each
 * export also includes entries logged before earlier exports. GetFullLog returns only time and
 * message, without the computed timings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// VALVARIA log helper
    /// </summary>
    public static class VALVARIALogHelper
    {
        public class VALVARIALog
        {
            public DateTime Time { set; get; }
            public string Content { set; get; }
            /// <summary>
            /// The gap since the previous entry; it is filled only by SetupTimeSpan during Export.
            /// </summary>
            public TimeSpan TimeSpan { set; get; }

            /// <summary>
            /// The whole-number share of the total run that TimeSpan takes; the first entry's share
            /// is never computed and stays 0.
            /// </summary>
            public int Percentage { set; get; }
        }

        #region Private Members

        private static List<VALVARIALog> _logs = new List<VALVARIALog>();

        #endregion

        #region Methods

        /// <summary>
        /// Add log
        /// </summary>
        /// <param name="content"></param>
        public static void AddLog(string content)
        {
            var log = new VALVARIALog() { Time = DateTime.Now, Content = content };
            _logs.Add(log);
        }

        /// <summary>
        /// Export all logs to a file in the given folder
        /// </summary>
        /// <param name="entryFolder"></param>
        public static void Export(string entryFolder)
        {
            if (!Directory.Exists(entryFolder))
            {
                Directory.CreateDirectory(entryFolder);
            }

            // The report always goes to mylog.log in the given folder, and any existing file is
            // deleted first, so with no entries the old report is removed and no new file is
            // written.
            var filePath = entryFolder + Path.DirectorySeparatorChar + "mylog.log";
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            if (_logs.Count == 0)
            {
                return;
            }

            SetupTimeSpan();

            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
            {
                var sw = new StreamWriter(fs);
                foreach (var log in _logs)
                {
                    sw.WriteLine(string.Format("{0}, {1}, {2}, {3}", log.Time, log.TimeSpan, log.Content, log.Percentage + " %"));
                }

                // Total time runs from the first entry's timestamp to the last one's; entries at
                // 10:00:00 and 10:00:02.5 give 2.5 s.
                var timeSpan = _logs.Last().Time - _logs.First().Time;
                sw.WriteLine(string.Format("Total time: {0} s", timeSpan.TotalSeconds));

                sw.Flush();
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Set up the time span
        /// </summary>
        private static void SetupTimeSpan()
        {
            if (_logs.Count == 0)
            {
                return;
            }

            // The first entry has no predecessor, so its gap is zero.
            _logs.ElementAt(0).TimeSpan = new TimeSpan(0);
            var totalTime = _logs.Last().Time - _logs.First().Time;
            for (var i = 0; i < _logs.Count - 1; i++)
            {
                var current = _logs.ElementAt(i);
                var next = _logs.ElementAt(i + 1);
                next.TimeSpan = next.Time - current.Time;

                // Integer division keeps the share to whole percent: a 250 ms gap in a 1000 ms run
                // gives 250*10000/1000 = 2500, then 2500/100 = 25. When all entries share one
                // timestamp the total is zero and every share is 0, which avoids dividing by zero.
                next.Percentage = totalTime.TotalMilliseconds > 0
                    ? (int)(next.TimeSpan.TotalMilliseconds * 10000 / totalTime.TotalMilliseconds) / 100
                    : 0;
            }
        }

        /// <summary>
        /// Add warning messages
        /// </summary>
        /// <param name="msgs"></param>
        public static void AddLog(List<string> msgs)
        {
            msgs.ForEach(s =>
            {
                AddLog(s);
            });
        }

        /// <summary>
        /// Clear logs
        /// </summary>
        public static void ClearLog()
        {
            _logs.Clear();
        }

        /// <summary>
        /// Get full log information
        /// </summary>
        /// <returns></returns>
        public static string GetFullLog()
        {
            var builder = new StringBuilder();

            foreach (var item in _logs)
            {
                builder.Append(string.Format("{0} :, {1}", item.Time, item.Content));
                builder.Append(Environment.NewLine);
            }

            return builder.ToString();
        }

        #endregion
    }
}
