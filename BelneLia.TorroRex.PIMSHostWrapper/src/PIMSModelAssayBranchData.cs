/*
 * Groups a branch name with the Excel file entries bound to it. The one-argument constructor keeps
 * the empty list from the field initialiser. The two-argument constructor stores the caller's list
 * itself, so later changes made through either reference are shared.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class PIMSModelAssayBranchData
    {
        public string BranchName
        {
            get { return _BranchName; }
            set { _BranchName = value; }
        }
        public List<PIMSAssayExcelFileData> ExcelFileList
        {
            get { return _ExcelFileList; }
            set { _ExcelFileList = value; }
        }

        private string _BranchName = string.Empty;
        private List<PIMSAssayExcelFileData> _ExcelFileList = new List<PIMSAssayExcelFileData>();
        


        public PIMSModelAssayBranchData(string branch, List<PIMSAssayExcelFileData> excelFiles)
        {
            this.BranchName = branch;
            // A null argument replaces the default empty list with null.
            this.ExcelFileList = excelFiles;
        }

        public PIMSModelAssayBranchData(string branch)
        {
            this.BranchName = branch;
        }
    }
}
