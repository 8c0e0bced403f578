/*
 * Holds one Excel workbook and worksheet entry bound to a branch, and works out where its workbook
 * lives on disk. The main constructor hands the raw workbook text to SetExcelFilePath. That method
 * splits the text into a folder and a file name, or marks the file as sitting in the model folder
 * when the text has no backslash. GerExcelFilePath later rebuilds the full path and uses the
 * supplied model path only for files marked as in the model folder. The copy constructor copies
 * the already-resolved fields without resolving them again.
 */
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class PIMSAssayExcelFileData
    {
        private string _BindBranchName = string.Empty;
        private string _Description = string.Empty;
        private string _WorkbookName = string.Empty;
        private string _WorksheetName = string.Empty;
        private bool _IsEnabled = false;
        private bool _IsExcelFileInModelFolder = true;
        private string _FilePath = string.Empty;

        public string BindBranchName
        {
            get { return _BindBranchName; }
            set { _BindBranchName = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public string WorkbookName
        {
            get { return _WorkbookName; }
            set { _WorkbookName = value; }
        }
        public string WorksheetName
        {
            get { return _WorksheetName; }
            set { _WorksheetName = value; }
        }
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; }
        }
        public bool IsExcelFileInModelFolder
        {
            get { return _IsExcelFileInModelFolder; }
            set { _IsExcelFileInModelFolder = value; }
        }
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }

        public PIMSAssayExcelFileData(string branch, string des, string wb, string ws, bool active, string modelPath)
        {
            this.BindBranchName = branch;
            this.Description = des;
            this.WorksheetName = ws;
            this.IsEnabled = active;
            // WorkbookName is set here, from wb after any folder part is split off. wb must not be
            // null, because Contains is called on it.
            this.SetExcelFilePath(wb, modelPath);
        }

        public PIMSAssayExcelFileData(PIMSAssayExcelFileData excelfile)
        {
            this.BindBranchName = excelfile.BindBranchName;
            this.Description = excelfile.Description;
            this.WorkbookName = excelfile.WorkbookName;
            this.WorksheetName = excelfile.WorksheetName;
            this.IsEnabled = excelfile.IsEnabled;
            this.IsExcelFileInModelFolder = excelfile.IsExcelFileInModelFolder;
            this.FilePath = excelfile.FilePath;
        }

        public void SetExcelFilePath(string fileName, string modelPath)
        {
            // Starts false so that every text containing a backslash records an explicit FilePath.
            // Only a bare file name sets it back to true.
            IsExcelFileInModelFolder = false;
            if (fileName.Contains('\\'))        //Path contains a drive and folder name.
            {
                // The last backslash separates the folder from the file name in the branches that
                // use plain substrings.
                int lastSlash = fileName.LastIndexOf('\\');

                // A UNC path is kept whole as the folder, with no model path added.
                if (fileName.StartsWith("\\\\"))                         //we have \\servername\....
                {
                    FilePath = fileName.Substring(0, lastSlash);
                    WorkbookName = fileName.Substring(lastSlash + 1);
                }
                else if (fileName.StartsWith("."))                       //we have .\logic\name.xlsx.   
                {
                    // Example: modelPath "c:\model" with ".\logic\name.xlsx" resolves to
                    // "c:\model\logic\name.xlsx". GetFullPath collapses "." and "..", which gives
                    // folder "c:\model\logic" and file "name.xlsx".
                    string path = System.IO.Path.GetFullPath(
                                    System.IO.Path.Combine(modelPath, fileName));

                    FilePath = System.IO.Path.GetDirectoryName(path);
                    WorkbookName = System.IO.Path.GetFileName(path);
                }
                else if (!fileName.Contains(':'))                //we have \logic\....
                {
                    // Example: "logic\name.xlsx" with modelPath "c:\model" has no colon, so it
                    // gives folder "c:\model\logic" and file "name.xlsx".
                    FilePath = modelPath + "\\" + fileName.Substring(0, lastSlash);
                    WorkbookName = fileName.Substring(lastSlash + 1);
                }
                else                                              //we have c:\......
                {
                    // Example: "c:\data\a.xlsx" gives folder "c:\data" and file "a.xlsx"; the
                    // model path is ignored.
                    FilePath = fileName.Substring(0, lastSlash);
                    WorkbookName = fileName.Substring(lastSlash + 1);
                }
            }
            else
            {
                // A bare file name is taken to sit in the model folder. FilePath is cleared
                // because GerExcelFilePath does not read it in this case.
                IsExcelFileInModelFolder = true;
                WorkbookName = fileName;
                FilePath = string.Empty;
            }
        }
        public string GerExcelFilePath(string modelPath)
        {
            // Files in the model folder are joined to whatever model path is passed on this call.
            // Other files use the stored FilePath and ignore modelPath.
            if (IsExcelFileInModelFolder)
            {
                return modelPath + "\\" + WorkbookName;
            }
            else
            {
                return FilePath + "\\" + WorkbookName;
            }
        }
    }
}
