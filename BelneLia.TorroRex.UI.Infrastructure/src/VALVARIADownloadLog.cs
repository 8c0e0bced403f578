/*
 * Appends a plain-text log of assay download and import runs, laid out in sections for
 * downloading, converting, adding assays to a case and building a user library. Header and
 * per-assay methods compose text and pass it to AddLine, which indents by PushTab depth, creates
 * the folder if needed and appends under a write lock once OpenFile has set a path. Error entries
 * go to a static list shared by all instances, and warnings go to a list kept per instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using BelneLia.TorroRex.Localization;
using System.Linq;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIADownloadLog
    {
        /// <summary>
        /// Indent depth for AddLine; PopTab stops at zero.
        /// </summary>
        private int tabcount = 0;
        /// <summary>
        /// Static, so entries from every instance collect here; nothing in this class clears it.
        /// </summary>
        public static List<string> DisplayErrors = new List<string>();
        StringBuilder _innerData = new StringBuilder();
        /// <summary>
        /// Guards ClearFile and AddLine for this instance only.
        /// </summary>
        ReaderWriterLockSlim _rwl = new ReaderWriterLockSlim();
        public static string ErrorSign
        {
            get { return "Error@ "; }
        }

        public static string WarningSign
        {
            get { return "Warning: "; }
        }

        string _filepath = string.Empty;
        public string FilePath
        {
            get { return _filepath; }
        }
        public void PushTab()
        {
            tabcount++;
        }

        public void PopTab()
        {
            tabcount--;
            if (tabcount < 0)
                tabcount = 0;
        }

        public void OpenFile(string filepath)
        {
            _filepath = filepath;
        }
        
        public void AddLine(string data)
        {
            // Example: at depth 1, 'X' becomes four spaces then 'X'.
            for(int i=0;i<tabcount;i++)
                data = tab + data;
            try
            {
                _rwl.EnterWriteLock();
                // Returning here still runs finally and releases the lock, so with no path every
                // log call writes nothing.
                if (string.IsNullOrEmpty(_filepath)) return;
                var file = new FileInfo(_filepath);
                if (!file.Directory.Exists) file.Directory.Create();
                // Each call opens, appends and closes the file; the empty catch discards any
                // exception from the folder or file step.
                File.AppendAllText(_filepath, data + Environment.NewLine);
            }
            catch (Exception)
            {     
            }
            finally
            {
                _rwl.ExitWriteLock();
            }
        }

        public void ClearFile(string filepath)
        {
            // A missing file is skipped without taking the lock; the path need not be FilePath.
            if (File.Exists(filepath))
            {
                _rwl.EnterWriteLock();
                try
                {
                    File.Delete(filepath);
                }
                finally
                {
                    _rwl.ExitWriteLock();
                }
            }
        }

        public void AddDownloadStart()
        {
            AddEmptyLine();
            AddLine("======================================================================================================================");
            AddEmptyLine();
            AddEmptyLine();
            AddLine("User started Download Assays.................");
            AddEmptyLine();
            AddEmptyLine();
        }

        /// <summary>
        /// Writes only four blank lines as padding, with no closing text.
        /// </summary>
        public void AddDownloadEnd()
        {
            AddEmptyLine();
            AddEmptyLine();
            AddEmptyLine();
            AddEmptyLine();
        }

        public void AddImportStart()
        {
            AddEmptyLine();
            AddLine("======================================================================================================================");
            AddEmptyLine();
            AddEmptyLine();
            AddLine("User started Import Assays.................");
            AddEmptyLine();
            AddEmptyLine();
        }

        public void AddImportEnd()
        {
            AddEmptyLine();
            AddEmptyLine();
            AddEmptyLine();
            AddEmptyLine();
        }

        // Log the start or end time
        public void AddStartLog()
        {
            var local = System.DateTime.Now;
            string startStr = "Start: " + local.ToString();
            // The newline comes before the text, so tab indentation lands on the blank line rather
            // than on 'Start:'.
            this.AddLine(Environment.NewLine + startStr);
        }

        public void AddEndLog()
        {
            var local = System.DateTime.Now;
            string startStr = "End: " + local.ToString();
            this.AddEmptyLine();
            this.AddLine(startStr + Environment.NewLine);
        }

        // Add an empty line to the log output
        public void AddEmptyLine()
        {
            this.AddLine("");
        }

        // Add a header indicating how many assays are being processed
        public void AddProcessAssayNumberInfo(int assayNumber)
        {
            AddEmptyLine();
            // Example: 12 logs a blank line and 'Processing 12 Assays...', and the embedded
            // newline then adds another blank line.
            this.AddLine("Processing " + assayNumber.ToString() + " Assays..." + Environment.NewLine);
        }

        // Add a line indicating the Assay Name, URL, Status and Datasource
        public void AddDownloadInfo(string datasource, string assayname, string url, string status, string errormessage)
        {
            // Builds two lines: 'source\t - name, Downloading from URL: url', then spaces matching
            // the source length followed by '\t ...status', so the second line is indented past
            // the source name; e.g. source 'ABC' gets three spaces. datasource must be non-null
            // since its Length is read.
            StringBuilder builder = new StringBuilder();
            builder.Append(datasource);
            builder.Append("\t - ");

            builder.Append(assayname + ", Downloading from URL: " + url);
            builder.AppendLine();

            int tlen = datasource.Length;
            builder.Append(' ', tlen);
            builder.Append("\t ...");
            builder.Append(status);

            if (!String.IsNullOrEmpty(errormessage))
            {
                builder.AppendLine();
                // Only CRLF breaks are indented, e.g. 'a\r\nb' gets four spaces before 'a' and
                // before 'b'.
                errormessage = errormessage.Replace("\r\n", "\r\n" + tab);
                builder.Append(tab + errormessage);
                // The whole composed entry, not just the error text, goes to the shared list, and
                // only when an error is present.
                DisplayErrors.Add(builder.ToString());
            }

            this.AddLine(builder.ToString());
        }

        // Add a line indicating the conversion method and status
        public void AddConvertInfo(string datasource, string assayname, string status, string errormessage)
        {
            // Unlike AddDownloadInfo, source and name are each omitted when empty, so a call with
            // only a status logs just the status.
            StringBuilder builder = new StringBuilder();

            if (!String.IsNullOrEmpty(datasource))
            {
                builder.Append(datasource);
                builder.Append("\t - ");
            }

            if (!String.IsNullOrEmpty(assayname))
            {
                builder.Append(assayname);
                builder.Append("...");
            }

            builder.Append(status);

            if (!String.IsNullOrEmpty(errormessage))
            {
                builder.AppendLine();
                errormessage = errormessage.Replace("\r\n", "\r\n" + tab);
                builder.Append(tab + errormessage);
                DisplayErrors.Add(builder.ToString());
            }

            this.AddLine(builder.ToString());
        }

        // Add a line indicating the datasource, assay name, status, error messages, and unsupported qualities
        public void AddAssayInfo(string datasource, string assayname, string status, string errormessage, List<string> notsupported)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(datasource);
            builder.Append("\t - ");
            // len is the width of 'datasource\t - ', with the tab counting as one character, and
            // serves as the indent for error and quality lines.
            int len = builder.Length;
            builder.Append(assayname);
            builder.Append("...");
            builder.Append(status);

            if (!String.IsNullOrEmpty(errormessage))
            {
                builder.AppendLine();

                // Splits on CR and LF and drops empty pieces, so CRLF endings leave no blank
                // entries; each piece is preceded by len spaces.
                string[] lines = errormessage.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string s in lines)
                {
                    builder.Append(' ', len);
                    builder.Append(s);
                }
            }

            // A null or empty list adds nothing; otherwise a heading at indent len, then each
            // quality on its own line three spaces deeper.
            if (notsupported != null && notsupported.Count > 0)
            {
                builder.Append(' ', len);
                builder.AppendLine("Qualities not supported");

                foreach (string s in notsupported)
                {
                    builder.Append(' ', len + 3);
                    builder.AppendLine(s);
                }
            }

            this.AddLine(builder.ToString());
        }

        // Add a line indicating success or failure of characterization
        public void AddCharacterizeInfo(string assayname, string status, List<string> errormessage)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(assayname);
            builder.Append("...");
            // start is the length of 'assayname...', so the failure notes line up under the
            // status.
            int start = builder.Length;
            builder.Append(status);
            if (errormessage != null)
            {
                // An empty list is handled like null: only 'name...status' is logged.
                if (errormessage.Count > 0)
                {
                    builder.AppendLine();
                    builder.Append(' ', start);
                    builder.AppendLine("Characterization failed.");
                    foreach (String s in errormessage)
                    {
                        // Entries containing 'Warning' are skipped; the others are split on '@'
                        // and kept only when there is exactly one '@', logging the part after it,
                        // e.g. 'Error@ bad cut' logs ' bad cut' with its leading space.
                        if (!s.Contains("Warning"))
                        {
                            string[] warnings = s.Split('@');
                            if (warnings.Count() == 2)
                            {
                                builder.Append(' ', start + 3);
                                builder.AppendLine(warnings[1]);
                            }
                        }
                    }
                }
            }
            this.AddLine(builder.ToString());
        }

        //Helpers

        public void AddDownloadHeader()
        {
            AddEmptyLine();
            // Title and rule share one AddLine, so only the title gets tab indentation; the other
            // headers below work the same way.
            this.AddLine("Downloading files" + Environment.NewLine + "=============================");
        }

        public void AddConvertHeader()
        {
            AddEmptyLine();
            this.AddLine("Converting data" + Environment.NewLine + "=============================");
        }

        public void AddAssayHeader()
        {
            AddEmptyLine();
            this.AddLine("Adding assay to case" + Environment.NewLine + "=============================");
        }

        public void AddCharacterizeHeader()
        {
            AddEmptyLine();
            this.AddLine("Building user library" + Environment.NewLine + "=============================");
        }
        
        public string GetLogFile()
        {
            return this._filepath;
        }

        public void AddErrorMessage(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                DisplayErrors.Add(message);
                AddLine(message);
            }
        }

        /// <summary>
        /// Per-instance, unlike DisplayErrors; only AddWarningLine adds to it, and nothing here
        /// clears it.
        /// </summary>
        List<string> _warningMessages = new List<string>();
        public List<string> WarningMessages
        {
            get { return this._warningMessages; }
        }

        public void AddWarningLine(string warningMessage)
        {
            // This local shadows the four-space field, so warnings start with a tab character and
            // 'Warning: ', after any depth indent.
            string tab = "\t";
            WarningMessages.Add(warningMessage);
            AddLine(String.Format("{0}{1}{2}", tab, WarningSign, warningMessage));
        }

        /// <summary>
        /// Indent unit for AddLine depth levels and for error-message continuation lines.
        /// </summary>
        string tab = "    ";
        StringBuilder _downloadInfo = new StringBuilder();
        ReaderWriterLockSlim _drwl = new ReaderWriterLockSlim();
        StringBuilder _convertInfo = new StringBuilder();
        ReaderWriterLockSlim _crwl = new ReaderWriterLockSlim();
        StringBuilder _assayInfo = new StringBuilder();
        ReaderWriterLockSlim _arwl = new ReaderWriterLockSlim();
    }
}
