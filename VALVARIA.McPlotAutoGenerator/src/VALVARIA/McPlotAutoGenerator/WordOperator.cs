/*
 * Wraps one Word automation session that builds a single document at a fixed path. CreateApp must
 * be called first: it moves aside any existing file, starts Word, creates and saves the document,
 * and sets the margins. WriteText, PasteData and InsertBreak each write into the last paragraph
 * and then append a fresh one, and QuitApp saves and shuts Word down. Until CreateApp has created
 * the document, the writing methods and QuitApp return without doing anything.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

namespace VALVARIA.McPlotAutoGenerator
{
    public class WordOperator
    {
        /// <summary>
        /// The path is kept as an object because SaveAs2 takes the file name by reference.
        /// </summary>
        private object _path;
        private Microsoft.Office.Interop.Word._Application _app;
        private Microsoft.Office.Interop.Word._Document _doc;

        private WordOperator() { }

        public WordOperator(object path)
        {
            _path = path;
        }

        public bool CreateApp()
        {
            object Nothing = Missing.Value;
            if (File.Exists(_path as string))
            {
                // An existing file that cannot be opened for reading is treated as open elsewhere,
                // and the run stops with a message.
                if (FileHelper.IsOpen(_path as string))
                {
                    MessageBox.Show("File is alread open! Please close it.");
                    return false;
                }
                // The backup name is the path plus ".backup." and a timestamp: a four-digit year,
                // then two-digit month, day, hour, minute and second. File.Copy overwrites a
                // backup made in the same second, and the original is then deleted so that SaveAs2
                // writes a new file.
                string backupStr = string.Format("{0}.backup.{1}{2:D2}{3:D2}{4:D2}{5:D2}{6:D2}",
                    _path as string, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                File.Copy(_path as string, backupStr, true);
                File.Delete(_path as string);
            }
            _app = new Microsoft.Office.Interop.Word.Application();
            _doc = _app.Documents.Add(ref Nothing, ref Nothing, ref Nothing, ref Nothing);
            object fileFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument;
            // Saving right after creation fixes the document's path and Word document format, so
            // the later Save in QuitApp writes to the same file.
            _doc.SaveAs2(ref _path, ref fileFormat, ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                        ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                        ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing, ref Nothing);
            // Word margins are measured in points, so 36 gives half an inch on each side.
            _doc.PageSetup.TopMargin = 36;
            _doc.PageSetup.BottomMargin = 36;
            _doc.PageSetup.LeftMargin = 36;
            _doc.PageSetup.RightMargin = 36;
            return true;
        }

        public void InsertBreak()
        {
            if (_doc == null)
                return;
            object Nothing = Missing.Value;
            // The break goes into the last paragraph, and then an empty paragraph is added so the
            // next write lands after the break.
            _doc.Paragraphs.Last.Range.InsertBreak(ref Nothing);
            Nothing = Missing.Value;
            _doc.Paragraphs.Add(ref Nothing);
        }

        public void WriteText(string text)
        {
            if(_doc == null)
                return;
            // Setting the last paragraph's text keeps writes in order, because every writer here
            // leaves an empty paragraph at the end.
            _doc.Paragraphs.Last.Range.Text = text;
            object Nothing = Missing.Value;
            _doc.Paragraphs.Add(ref Nothing);
        }

        public void PasteData()
        {
            if (_doc == null)
                return;
            _doc.Paragraphs.Last.Range.Paste();
            object Nothing = Missing.Value;
            _doc.Paragraphs.Add(ref Nothing);
        }

        public void QuitApp()
        {
            if (_doc == null || _app == null)
                return;
            object Nothing = Missing.Value;
            // The content is saved to the path fixed by SaveAs2 before Close, which is given no
            // save option.
            _doc.Save();
            _doc.Close(ref Nothing, ref Nothing, ref Nothing);
            _app.Quit(ref Nothing, ref Nothing, ref Nothing);
            // Releasing both COM objects after Quit drops this process's references to Word.
            Marshal.ReleaseComObject(_doc);
            Marshal.ReleaseComObject(_app);
        }
    }

    public static class FileHelper
    {
        public static bool IsOpen(string filePath)
        {
            bool isOpen = false;
            FileStream fs = null;
            // Any exception while opening the file for reading counts as open, whatever its cause.
            // If the stream did open, the finally block closes it again.
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            }
            catch (Exception )
            {
                isOpen = true;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Flush();
                    fs.Close();
                }
            }
            return isOpen;           
        }
    }
}
