/*
 * Appends a plain-text log of advanced analytical file loads to the file set by OpenFile. Every
 * writing method ends in AddLine, which prefixes one four-space tab per PushTab level, creates the
 * folder when missing and appends under a write lock. Nothing is written while the path is empty;
 * ClearFile deletes an existing file so later appends start anew. Error messages also go to a
 * static list that all instances share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class AFAMMCImportAdvancedAnalyticalDataLog
    {
        /// <summary>
        /// Indent depth for AddLine; PopTab keeps it at zero or above, so extra pops do nothing.
        /// </summary>
        private int tabcount = 0;
        /// <summary>
        /// Static, so errors from every instance collect in one list that nothing in this class
        /// clears.
        /// </summary>
        public static List<string> DisplayErrors = new List<string>();
        StringBuilder _innerData = new StringBuilder();
        /// <summary>
        /// Guards ClearFile and AddLine within this instance; each instance has its own lock.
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

        /// <summary>
        /// A missing file is skipped without taking the lock.
        /// </summary>
        public void ClearFile(string filepath)
        {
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

        public void OpenFile(string filepath)
        {
            _filepath = filepath;;
        }
        
        public void AddLine(string data)
        {
            // Example: at depth 2, 'X' becomes eight spaces followed by 'X'.
            for(int i=0;i<tabcount;i++)
                data = tab + data;
            try
            {
                _rwl.EnterWriteLock();
                // Returning here still runs the finally block, so the lock is released; with a
                // null or empty path every log call writes nothing.
                if (string.IsNullOrEmpty(_filepath)) return;
                var file = new FileInfo(_filepath);
                // Creates the folder on demand so a path in a new directory works on the first
                // write.
                if (!file.Directory.Exists) file.Directory.Create();
                // Opens, appends and closes the file on each call; the empty catch discards any
                // exception from these steps.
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

        public void AddLoadDataFromFileStart()
        {
            // Each banner piece is its own AddLine, so tab indentation also lands on the rule and
            // on the blank lines.
            AddEmptyLine();
            AddLine("======================================================================================================================");
            AddEmptyLine();
            AddEmptyLine();
            AddLine("User started Advance Analytical 'Load Data from Files'.................");
            AddEmptyLine();
            AddEmptyLine();
        }

        public void AddReloadDataFromFileStart()
        {
            AddEmptyLine();
            AddLine("======================================================================================================================");
            AddEmptyLine();
            AddEmptyLine();
            AddLine("User started Advance Analytical 'Reload Files'.................");
            AddEmptyLine();
            AddEmptyLine();
        }

        // Log the start or end time
        public void AddStartLog()
        {
            var local = System.DateTime.Now;
            string startStr = "Start: " + local.ToString();
            // The newline goes before the text, so at depth 1 the four spaces land on the blank
            // line and 'Start:' itself is not indented; DateTime.Now is formatted with the current
            // culture.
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
        public void AttemptingToLoad(string fileName)
        {
            // Null or empty input writes nothing; the input-taking methods below follow the same
            // rule.
            if (!string.IsNullOrEmpty(fileName))
            {
                AddLine("Attempting to Load: " + fileName);
            }
        }
        
        public void AddESIFile(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                AddLine( "ESI Loaded Successfully: " + message);        
                AddEmptyLine();
            }
        }

        public void RecordESIType(string _esiType)
        {
            // Seven leading spaces nest these detail lines under the preceding load line, in
            // addition to any tab depth.
            if (!string.IsNullOrEmpty(_esiType))
                AddLine("       DataType Set To: " + _esiType);
        }

        public void RecordESICutRange(string _cutName)
        {
            if (!string.IsNullOrEmpty(_cutName))
                AddLine("       Cut Range Set To: " + _cutName );
        }

        public void AddGCFIToFFile(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                AddLine("GC FI-ToF Loaded Successfully: " + message);        
                AddEmptyLine();
            }
        }

        public void RecordGCFIToFCutRange(string _cutName)
        {
            if (!string.IsNullOrEmpty(_cutName))
                AddLine("       Cut Range Set To: " + _cutName );
        }

        public void RecordClassFound(string classFound)
        {
            if (!string.IsNullOrEmpty(classFound))
                AddLine("       Class Found: " + classFound);
        }
        public void RecordClassWtComputed(string classFound)
        {
            if (!string.IsNullOrEmpty(classFound))
                AddLine("       Class Wt: " + classFound);
        }

        public void ReplaceFile(string dataType)
        {
            if (!string.IsNullOrEmpty(dataType))
            {
                AddLine("       " + dataType + " preexisting data for this cut will be overwritten with this file.");
            }
        }


        public void RecordTabIdentification(string TabName, string message)
        {
            if (!string.IsNullOrEmpty(TabName) && !string.IsNullOrEmpty(message))
            {
                // Each '|' becomes ' and ', e.g. 'A|B' is logged as 'A and B'.
                message = message.Replace("|", " and ");
                AddLine("       " + TabName + " " + message);
            }
        }
        

        //Helpers
        public void AddErrorMessage(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                // The message reaches the shared list before the write, so it is kept even when no
                // path is set or the append fails.
                DisplayErrors.Add(message);
                AddLine(message);
            }
        }


        string tab = "    ";

    }
}
