// Stand-in for the commercial FlexCel Excel reader (FlexCel.Core / FlexCel.XlsAdapter).
// Only the members the code calls; the workbook (.xls or .xlsx) is read through NPOI.
// Sheets, rows and columns are counted from 1, as the callers do.
using System.IO;
using NPOI.SS.UserModel;

namespace FlexCel.Core
{
    /// <summary>A formula cell: its text and the value last calculated for it.</summary>
    public class TFormula
    {
        public TFormula(string text, object result)
        {
            Text = text;
            Result = result;
        }

        public string Text { get; private set; }
        public object Result { get; private set; }

        public override string ToString()
        {
            return Result == null ? string.Empty : Result.ToString();
        }
    }
}

namespace FlexCel.XlsAdapter
{
    using FlexCel.Core;

    /// <summary>An open Excel workbook.</summary>
    public class XlsFile
    {
        private IWorkbook _workbook;

        public XlsFile()
        {
        }

        public XlsFile(string fileName)
        {
            Open(fileName);
        }

        public void Open(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                _workbook = WorkbookFactory.Create(fs);
            }
        }

        public string GetSheetName(int sheetIndex)
        {
            return _workbook.GetSheetName(sheetIndex - 1);
        }

        /// <summary>
        /// Value of a cell: null when empty, a double, string or bool, or a TFormula for a formula
        /// cell. XF is set to the cell's style index (-1 when there is no cell).
        /// </summary>
        public object GetCellValue(int sheet, int row, int col, ref int XF)
        {
            XF = -1;
            IRow r = _workbook.GetSheetAt(sheet - 1).GetRow(row - 1);
            ICell c = r == null ? null : r.GetCell(col - 1);
            if (c == null) return null;
            XF = c.CellStyle == null ? -1 : c.CellStyle.Index;
            if (c.CellType == CellType.Formula)
                return new TFormula("=" + c.CellFormula, ReadValue(c, c.CachedFormulaResultType));
            return ReadValue(c, c.CellType);
        }

        private static object ReadValue(ICell c, CellType type)
        {
            switch (type)
            {
                case CellType.Numeric: return c.NumericCellValue;
                case CellType.String:
                    string s = c.StringCellValue;
                    return string.IsNullOrEmpty(s) ? null : s;
                case CellType.Boolean: return c.BooleanCellValue;
                default: return null;
            }
        }
    }
}
