/*
 * Records, on a PIMS table assay branch, one entry per Excel worksheet in two dictionaries sharing
 * the same key: an integer flag and the workbook's last write time on disk. The extension method
 * returns without changes for a null branch, a null file description or an empty model path. It
 * creates either dictionary if it is missing, then overwrites both entries for the key.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.IO;


namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsAssayBranchExtenstions
    {
        public static void CreateExcelFileInfo(this IValvariaPIMSTableAssays engineAssayBranch,
       PSCAssayContract.AssayExcelFile assayExcelFile, string pimsModelPath)
        {
            if (engineAssayBranch == null)
            {
                return;
            }
            if (assayExcelFile == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(pimsModelPath))
            {
                return;
            }
            if (engineAssayBranch.PIMSTableExcelSheets == null)
            {
                engineAssayBranch.PIMSTableExcelSheets = new Dictionary<string, int>();
            }
            if (engineAssayBranch.PIMSTableExcelTime == null)
            {
                engineAssayBranch.PIMSTableExcelTime = new Dictionary<string, DateTime>();
            }

            // The key is the model path, separator, workbook, then the worksheet in brackets; on
            // Windows, path "M", workbook "A.xlsx" and sheet "S" give "M\A.xlsx[S]".
            var excelPath = pimsModelPath + Path.DirectorySeparatorChar + assayExcelFile.Workbook + "[" + assayExcelFile.Worksheet + "]";
            if (!engineAssayBranch.PIMSTableExcelSheets.ContainsKey(excelPath))
            {
                engineAssayBranch.PIMSTableExcelSheets.Add(excelPath, 0);
            }
            if (!engineAssayBranch.PIMSTableExcelTime.ContainsKey(excelPath))
            {
                engineAssayBranch.PIMSTableExcelTime.Add(excelPath, DateTime.MinValue);
            }
            // The stored flag is inverted relative to Enabled: an enabled file stores 0, a
            // disabled one stores 1.
            int enable = 0;
            if (!assayExcelFile.Enabled)
            {
                enable = 1;
            }
            engineAssayBranch.PIMSTableExcelSheets[excelPath] = enable;
            var excelWriteTime = GetExcelFileLastWriteTime(assayExcelFile, pimsModelPath);
            engineAssayBranch.PIMSTableExcelTime[excelPath] = excelWriteTime;
        }

        /// <summary>
        /// Joins path and workbook with a literal backslash and reads the local last write time. It
        /// returns DateTime.MinValue when no file exists at that path.
        /// </summary>
        private static DateTime GetExcelFileLastWriteTime(PSCAssayContract.AssayExcelFile assayExcelFile, string pimsModelPath)
        {
            DateTime time = DateTime.MinValue;
            var filepath = string.Format(@"{0}\{1}", pimsModelPath, assayExcelFile.Workbook);
            if (System.IO.File.Exists(filepath))
            {
                var fileInfo = new System.IO.FileInfo(filepath);
                time = fileInfo.LastWriteTime;
            }
            return time;
        }
    }

}
