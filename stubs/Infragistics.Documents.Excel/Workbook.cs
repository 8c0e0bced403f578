// Stand-in for the vendor's Excel document library (Infragistics.Documents.Excel), which no package
// registry serves. The workbook, sheets, rows, cells, formats, merged regions and pictures the code
// uses, handing on to NPOI: Save writes a real .xls (Excel 97-2003) or .xlsx file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Infragistics.Documents.Excel
{
    /// <summary>The file format of a workbook.</summary>
    public enum WorkbookFormat
    {
        Excel97To2003,
        Excel2007
    }

    /// <summary>A yes/no setting that may also be left to the default.</summary>
    public enum ExcelDefaultableBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>The line of a cell border.</summary>
    public enum CellBorderLineStyle
    {
        Default,
        None,
        Thin,
        Medium,
        Dashed,
        Dotted,
        Thick,
        Double
    }

    /// <summary>The horizontal alignment of a cell's text.</summary>
    public enum HorizontalCellAlignment
    {
        Default,
        General,
        Left,
        Center,
        Right,
        Fill,
        Justify
    }

    /// <summary>A colour; made from a System.Drawing colour.</summary>
    public class WorkbookColorInfo
    {
        public WorkbookColorInfo(System.Drawing.Color color)
        {
            Color = color;
        }

        public System.Drawing.Color Color { get; private set; }

        public static explicit operator WorkbookColorInfo(System.Drawing.Color color)
        {
            return new WorkbookColorInfo(color);
        }
    }

    /// <summary>The fill of a cell.</summary>
    public class CellFill
    {
        private CellFill(WorkbookColorInfo color)
        {
            Color = color;
        }

        /// <summary>The solid fill colour, or null for no fill.</summary>
        public WorkbookColorInfo Color { get; private set; }

        public static CellFill CreateSolidFill(WorkbookColorInfo color)
        {
            return new CellFill(color);
        }
    }

    /// <summary>A workbook: sheets of cells, loaded from and saved to a file.</summary>
    public class Workbook
    {
        private readonly Dictionary<string, ICellStyle> _styles = new Dictionary<string, ICellStyle>();

        public Workbook(WorkbookFormat format)
        {
            Inner = format == WorkbookFormat.Excel97To2003 ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            Worksheets = new WorksheetCollection(this);
        }

        private Workbook(IWorkbook inner)
        {
            Inner = inner;
            Worksheets = new WorksheetCollection(this);
        }

        internal IWorkbook Inner { get; private set; }

        public WorksheetCollection Worksheets { get; private set; }

        /// <summary>Reads a .xls or .xlsx file.</summary>
        public static Workbook Load(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return new Workbook(WorkbookFactory.Create(stream));
            }
        }

        /// <summary>Writes the workbook to a file.</summary>
        public void Save(string fileName)
        {
            // A workbook with no sheets gets one empty sheet added here before it is written, so
            // Save goes ahead, whereas Infragistics throws an InvalidOperationException when a
            // workbook without worksheets is saved.
            if (Inner.NumberOfSheets == 0)
            {
                Inner.CreateSheet();
            }
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                Inner.Write(stream, false);
            }
        }

        /// <summary>One style per distinct format, shared by the cells that have it.</summary>
        internal ICellStyle GetStyle(CellFormatSettings settings)
        {
            string key = settings.Key();
            ICellStyle style;
            if (_styles.TryGetValue(key, out style))
            {
                return style;
            }
            style = Inner.CreateCellStyle();
            style.BorderTop = ToBorder(settings.TopBorderStyle);
            style.BorderBottom = ToBorder(settings.BottomBorderStyle);
            style.BorderLeft = ToBorder(settings.LeftBorderStyle);
            style.BorderRight = ToBorder(settings.RightBorderStyle);
            style.Alignment = ToAlignment(settings.Alignment);
            if (settings.Bold == ExcelDefaultableBoolean.True)
            {
                IFont font = Inner.CreateFont();
                font.IsBold = true;
                style.SetFont(font);
            }
            if (settings.Fill != null && settings.Fill.Color != null)
            {
                System.Drawing.Color c = settings.Fill.Color.Color;
                style.FillPattern = FillPattern.SolidForeground;
                XSSFCellStyle xstyle = style as XSSFCellStyle;
                if (xstyle != null)
                {
                    xstyle.SetFillForegroundColor(new XSSFColor(new byte[] { c.R, c.G, c.B }));
                }
                else
                {
                    NPOI.HSSF.Util.HSSFColor similar = ((HSSFWorkbook)Inner).GetCustomPalette().FindSimilarColor(c.R, c.G, c.B);
                    style.FillForegroundColor = similar.Indexed;
                }
            }
            _styles.Add(key, style);
            return style;
        }

        private static BorderStyle ToBorder(CellBorderLineStyle line)
        {
            switch (line)
            {
                case CellBorderLineStyle.Thin: return BorderStyle.Thin;
                case CellBorderLineStyle.Medium: return BorderStyle.Medium;
                case CellBorderLineStyle.Dashed: return BorderStyle.Dashed;
                case CellBorderLineStyle.Dotted: return BorderStyle.Dotted;
                case CellBorderLineStyle.Thick: return BorderStyle.Thick;
                case CellBorderLineStyle.Double: return BorderStyle.Double;
                default: return BorderStyle.None;
            }
        }

        private static HorizontalAlignment ToAlignment(HorizontalCellAlignment alignment)
        {
            switch (alignment)
            {
                case HorizontalCellAlignment.Left: return HorizontalAlignment.Left;
                case HorizontalCellAlignment.Center: return HorizontalAlignment.Center;
                case HorizontalCellAlignment.Right: return HorizontalAlignment.Right;
                case HorizontalCellAlignment.Fill: return HorizontalAlignment.Fill;
                case HorizontalCellAlignment.Justify: return HorizontalAlignment.Justify;
                default: return HorizontalAlignment.General;
            }
        }
    }

    /// <summary>The sheets of a workbook.</summary>
    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook _book;
        private readonly List<Worksheet> _sheets = new List<Worksheet>();

        internal WorksheetCollection(Workbook book)
        {
            _book = book;
            for (int i = 0; i < book.Inner.NumberOfSheets; i++)
            {
                _sheets.Add(new Worksheet(book, book.Inner.GetSheetAt(i)));
            }
        }

        public int Count
        {
            get { return _sheets.Count; }
        }

        public Worksheet this[int index]
        {
            get { return _sheets[index]; }
        }

        /// <summary>Adds a sheet at the end.</summary>
        public Worksheet Add(string name)
        {
            Worksheet sheet = new Worksheet(_book, _book.Inner.CreateSheet(name));
            _sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return _sheets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One sheet of a workbook.</summary>
    public class Worksheet
    {
        private IDrawing _drawing;

        internal Worksheet(Workbook book, ISheet sheet)
        {
            Workbook = book;
            Inner = sheet;
            Rows = new WorksheetRowCollection(this);
            Columns = new WorksheetColumnCollection(this);
            MergedCellsRegions = new WorksheetMergedCellsRegionCollection(this);
            Shapes = new WorksheetShapeCollection(this);
        }

        internal Workbook Workbook { get; private set; }

        internal ISheet Inner { get; private set; }

        public string Name
        {
            get { return Inner.SheetName; }
        }

        public WorksheetRowCollection Rows { get; private set; }

        public WorksheetColumnCollection Columns { get; private set; }

        public WorksheetMergedCellsRegionCollection MergedCellsRegions { get; private set; }

        public WorksheetShapeCollection Shapes { get; private set; }

        internal IDrawing Drawing
        {
            get { return _drawing ?? (_drawing = Inner.CreateDrawingPatriarch()); }
        }
    }

    /// <summary>The rows of a sheet, made on first use.</summary>
    public class WorksheetRowCollection
    {
        private readonly Worksheet _sheet;
        private readonly Dictionary<int, WorksheetRow> _rows = new Dictionary<int, WorksheetRow>();

        internal WorksheetRowCollection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public WorksheetRow this[int index]
        {
            get
            {
                WorksheetRow row;
                if (!_rows.TryGetValue(index, out row))
                {
                    row = new WorksheetRow(_sheet, index);
                    _rows.Add(index, row);
                }
                return row;
            }
        }
    }

    /// <summary>One row of a sheet.</summary>
    public class WorksheetRow
    {
        private readonly Dictionary<int, WorksheetCell> _cells = new Dictionary<int, WorksheetCell>();

        internal WorksheetRow(Worksheet sheet, int index)
        {
            Worksheet = sheet;
            Index = index;
            Cells = new WorksheetCellCollection(this);
        }

        internal Worksheet Worksheet { get; private set; }

        public int Index { get; private set; }

        public WorksheetCellCollection Cells { get; private set; }

        internal WorksheetCell GetCell(int column)
        {
            WorksheetCell cell;
            if (!_cells.TryGetValue(column, out cell))
            {
                cell = new WorksheetCell(this, column);
                _cells.Add(column, cell);
            }
            return cell;
        }

        internal IRow InnerRow()
        {
            return Worksheet.Inner.GetRow(Index) ?? Worksheet.Inner.CreateRow(Index);
        }
    }

    /// <summary>The cells of a row, made on first use.</summary>
    public class WorksheetCellCollection
    {
        private readonly WorksheetRow _row;

        internal WorksheetCellCollection(WorksheetRow row)
        {
            _row = row;
        }

        public WorksheetCell this[int index]
        {
            get { return _row.GetCell(index); }
        }
    }

    /// <summary>One cell: its value and format.</summary>
    public class WorksheetCell
    {
        internal WorksheetCell(WorksheetRow row, int column)
        {
            Row = row;
            ColumnIndex = column;
            CellFormat = new CellFormatSettings(this);
        }

        internal WorksheetRow Row { get; private set; }

        public int RowIndex
        {
            get { return Row.Index; }
        }

        public int ColumnIndex { get; private set; }

        public CellFormatSettings CellFormat { get; private set; }

        public object Value
        {
            get
            {
                ICell cell = Row.InnerRow().GetCell(ColumnIndex);
                if (cell == null)
                {
                    return null;
                }
                CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                switch (type)
                {
                    case CellType.Numeric: return cell.NumericCellValue;
                    case CellType.Boolean: return cell.BooleanCellValue;
                    case CellType.String: return cell.StringCellValue;
                    default: return null;
                }
            }
            set
            {
                ICell cell = Inner();
                if (value == null)
                {
                    cell.SetBlank();
                }
                else if (value is bool)
                {
                    cell.SetCellValue((bool)value);
                }
                else if (value is DateTime)
                {
                    cell.SetCellValue((DateTime)value);
                }
                else if (value is IConvertible && IsNumber(value))
                {
                    cell.SetCellValue(Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    // Any value that is not null, bool, DateTime or a numeric type is written as
                    // its ToString text here, whereas Infragistics throws NotSupportedException
                    // for a value type it does not support.
                    cell.SetCellValue(value.ToString());
                }
            }
        }

        internal ICell Inner()
        {
            IRow row = Row.InnerRow();
            return row.GetCell(ColumnIndex) ?? row.CreateCell(ColumnIndex);
        }

        private static bool IsNumber(object value)
        {
            return value is double || value is float || value is decimal || value is int || value is long
                || value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte;
        }
    }

    /// <summary>The format of a cell (or of every cell of a merged region).</summary>
    public class CellFormatSettings
    {
        private readonly Action _apply;
        private CellBorderLineStyle _top, _bottom, _left, _right;
        private HorizontalCellAlignment _alignment;
        private CellFill _fill;

        internal CellFormatSettings(WorksheetCell cell)
        {
            _apply = () => cell.Inner().CellStyle = cell.Row.Worksheet.Workbook.GetStyle(this);
            Font = new WorkbookFontSettings(() => _apply());
        }

        internal CellFormatSettings(IEnumerable<WorksheetCell> cells)
        {
            List<WorksheetCell> list = cells.ToList();
            _apply = () =>
            {
                foreach (WorksheetCell cell in list)
                {
                    cell.CellFormat.CopyFrom(this);
                }
            };
            Font = new WorkbookFontSettings(() => _apply());
        }

        public CellBorderLineStyle TopBorderStyle { get { return _top; } set { _top = value; _apply(); } }

        public CellBorderLineStyle BottomBorderStyle { get { return _bottom; } set { _bottom = value; _apply(); } }

        public CellBorderLineStyle LeftBorderStyle { get { return _left; } set { _left = value; _apply(); } }

        public CellBorderLineStyle RightBorderStyle { get { return _right; } set { _right = value; _apply(); } }

        public HorizontalCellAlignment Alignment { get { return _alignment; } set { _alignment = value; _apply(); } }

        public CellFill Fill { get { return _fill; } set { _fill = value; _apply(); } }

        public WorkbookFontSettings Font { get; private set; }

        internal ExcelDefaultableBoolean Bold
        {
            get { return Font.Bold; }
        }

        internal void CopyFrom(CellFormatSettings other)
        {
            _top = other._top;
            _bottom = other._bottom;
            _left = other._left;
            _right = other._right;
            _alignment = other._alignment;
            _fill = other._fill;
            Font.SetBold(other.Font.Bold);
            _apply();
        }

        internal string Key()
        {
            System.Drawing.Color? color = _fill == null || _fill.Color == null ? (System.Drawing.Color?)null : _fill.Color.Color;
            return string.Join("|", _top, _bottom, _left, _right, _alignment, Bold, color.HasValue ? color.Value.ToArgb().ToString() : "-");
        }
    }

    /// <summary>The font of a cell format.</summary>
    public class WorkbookFontSettings
    {
        private readonly Action _changed;
        private ExcelDefaultableBoolean _bold;

        internal WorkbookFontSettings(Action changed)
        {
            _changed = changed;
        }

        public ExcelDefaultableBoolean Bold
        {
            get { return _bold; }
            set { _bold = value; _changed(); }
        }

        internal void SetBold(ExcelDefaultableBoolean bold)
        {
            _bold = bold;
        }
    }

    /// <summary>The columns of a sheet.</summary>
    public class WorksheetColumnCollection
    {
        private readonly Worksheet _sheet;

        internal WorksheetColumnCollection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public WorksheetColumn this[int index]
        {
            get { return new WorksheetColumn(_sheet, index); }
        }
    }

    /// <summary>One column of a sheet.</summary>
    public class WorksheetColumn
    {
        private readonly Worksheet _sheet;
        private readonly int _index;

        internal WorksheetColumn(Worksheet sheet, int index)
        {
            _sheet = sheet;
            _index = index;
        }

        /// <summary>The width in 1/256 of a character.</summary>
        public int Width
        {
            get { return (int)_sheet.Inner.GetColumnWidth(_index); }
            set { _sheet.Inner.SetColumnWidth(_index, value); }
        }
    }

    /// <summary>The merged cell regions of a sheet.</summary>
    public class WorksheetMergedCellsRegionCollection : IEnumerable<WorksheetMergedCellsRegion>
    {
        private readonly Worksheet _sheet;
        private readonly List<WorksheetMergedCellsRegion> _regions = new List<WorksheetMergedCellsRegion>();

        internal WorksheetMergedCellsRegionCollection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public int Count
        {
            get { return _regions.Count; }
        }

        public WorksheetMergedCellsRegion this[int index]
        {
            get { return _regions[index]; }
        }

        /// <summary>Merges the cells from the first to the last row and column, both included.</summary>
        public WorksheetMergedCellsRegion Add(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            _sheet.Inner.AddMergedRegion(new CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn));
            List<WorksheetCell> cells = new List<WorksheetCell>();
            for (int r = firstRow; r <= lastRow; r++)
            {
                for (int c = firstColumn; c <= lastColumn; c++)
                {
                    cells.Add(_sheet.Rows[r].Cells[c]);
                }
            }
            WorksheetMergedCellsRegion region = new WorksheetMergedCellsRegion(cells);
            _regions.Add(region);
            return region;
        }

        public IEnumerator<WorksheetMergedCellsRegion> GetEnumerator()
        {
            return _regions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A block of merged cells; its format applies to each of them.</summary>
    public class WorksheetMergedCellsRegion
    {
        internal WorksheetMergedCellsRegion(IEnumerable<WorksheetCell> cells)
        {
            CellFormat = new CellFormatSettings(cells);
        }

        public CellFormatSettings CellFormat { get; private set; }
    }

    /// <summary>A picture placed over a block of cells.</summary>
    public class WorksheetImage
    {
        /// <summary>Takes the picture as PNG.</summary>
        public WorksheetImage(System.Drawing.Image image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                PngData = stream.ToArray();
            }
        }

        internal byte[] PngData { get; private set; }

        public WorksheetCell TopLeftCornerCell { get; set; }

        public WorksheetCell BottomRightCornerCell { get; set; }

        /// <summary>The frame drawn around the picture; null draws none.</summary>
        public object Outline { get; set; }
    }

    /// <summary>The pictures of a sheet.</summary>
    public class WorksheetShapeCollection
    {
        private readonly Worksheet _sheet;

        internal WorksheetShapeCollection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>Puts the picture into the sheet, stretched from its top-left to its bottom-right cell.</summary>
        public void Add(WorksheetImage image)
        {
            // The image's Outline is never read, so no frame is drawn whatever it holds, unlike
            // Infragistics, which draws a set outline around the picture.
            int index = _sheet.Workbook.Inner.AddPicture(image.PngData, PictureType.PNG);
            WorksheetCell from = image.TopLeftCornerCell;
            WorksheetCell to = image.BottomRightCornerCell ?? from;
            IClientAnchor anchor = _sheet.Workbook.Inner.GetCreationHelper().CreateClientAnchor();
            anchor.Col1 = from == null ? 0 : from.ColumnIndex;
            anchor.Row1 = from == null ? 0 : from.RowIndex;
            anchor.Col2 = (to == null ? 0 : to.ColumnIndex) + 1;
            anchor.Row2 = (to == null ? 0 : to.RowIndex) + 1;
            _sheet.Drawing.CreatePicture(anchor, index);
        }
    }
}
