/*
 * Finds and reads rectangular tables in Excel worksheets through FlexCel's XlsFile. Each table
 * kind derives from TableBase and supplies a marker text plus row and column offsets.
 * CalculateIndexes uses these to search the worksheet for the table's first row, last row and last
 * column; it stores the indexes on success, and on the first failure records a message and clears
 * IsBelneLiaFormat. GetDataTable copies the bounded block into a DataTable, so it depends on
 * CalculateIndexes having succeeded. The subclasses' static index properties give positions inside
 * that copied block.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Collections.Generic;
using System.Data;

namespace BelneLia.TorroRex.Utility
{
    public class ValvariaBelneLiaFormat
    {
        #region Inner class

        /// <summary>
        /// Shared search and copy logic. The shown subclasses set Xls and SheetIndex in their
        /// constructors and override only Sign and the offset properties.
        /// </summary>
        public class TableBase
        {
            #region inner classes

            public enum TableNextCellType
            {
                NextRow,
                NextCol,
            }


            #endregion

            #region instance fields

            private XlsFile xls = null;
            private int sheetIndex = 0;

            private List<string> _errorMessages = new List<string>();

            protected int _rowStartIndex = 0;
            protected int _rowEndIndex = 0;
            protected int _colEndIndex = 0;

            protected bool _isBelneLiaFormat = false;

            #endregion

            #region properties

            protected XlsFile Xls { get => xls; set => xls = value; }
            protected int SheetIndex { get => sheetIndex; set => sheetIndex = value; }

            /// <summary>
            /// Upper bound for every scan, rows and columns alike; a search that reaches it counts
            /// as not found.
            /// </summary>
            public virtual int MaxRowIndex { get => 1000; }
            protected virtual string Sign { get => string.Empty; }
            protected virtual int RowEndIndexRowAddition { get => 0; }
            protected virtual int ColEndIndexRowAddition { get => 0; }
            protected virtual int ColEndIndexColAddition { get => 0; }

            public int RowStartIndex { get => _rowStartIndex; }
            public int RowEndIndex { get => _rowEndIndex; }
            /// <summary>
            /// Every table is read from sheet column 2 rightwards, and the marker is searched for
            /// only in this column.
            /// </summary>
            public int ColStartIndex { get => 2; }
            public int ColEndIndex { get => _colEndIndex; }
            public bool IsBelneLiaFormat { get => _isBelneLiaFormat; }
            public List<string> ErrorMessages { get => _errorMessages; }

            #endregion

            #region Public methods

            /// <summary>
            /// Runs the three searches in order and stops at the first failure, so the stored
            /// indexes change only when all three succeed and otherwise keep their previous values.
            /// A start of 0 means no file was set, and MaxRowIndex means the marker was never met.
            /// The later searches rescan the start themselves and check it only for 0, so they rely
            /// on this check having already excluded MaxRowIndex.
            /// </summary>
            public virtual void CalculateIndexes()
            {
                int rsi = GetRowStartIndex();

                var sheetName = Xls.GetSheetName(SheetIndex);

                if (rsi == 0 || rsi == MaxRowIndex)
                {
                    _isBelneLiaFormat = false;

                    ErrorMessages.Add($"There is no '{Sign}' in worksheet {sheetName} which is a sign of BelneLia format. Please check.");

                    return;
                }

                int rei = GetRowEndIndex();

                if (rei == 0 || rei == MaxRowIndex)
                {
                    _isBelneLiaFormat = false;

                    ErrorMessages.Add($"Row end index can't be found in worksheet {sheetName}. Please check.");

                    return;
                }

                int cei = GetColEndIndex();

                if (cei == 0 || cei == MaxRowIndex)
                {
                    _isBelneLiaFormat = false;

                    ErrorMessages.Add($"Column end index can't be found in worksheet {sheetName}. Please check.");

                    return;
                }

                _rowStartIndex = rsi;
                _rowEndIndex = rei;
                _colEndIndex = cei;

                _isBelneLiaFormat = true;
            }

            /// <summary>
            /// Walks down column ColStartIndex from row 1 until a cell holds exactly the Sign text,
            /// and returns that row. Rows 1 to 999 are tested, and 1000 comes back when none
            /// matches. Only string cells can match, because the as cast turns any other cell value
            /// into null.
            /// </summary>
            protected virtual int GetRowStartIndex()
            {
                #region argument validation

                if (Xls == null)
                {
                    return 0;
                }



                #endregion

                int ri = 1;

                do
                {
                    int type = -1;

                    object range = Xls.GetCellValue(SheetIndex, ri, ColStartIndex, ref type);

                    if (range != null && range as string == Sign)
                    {
                        break;
                    }

                    ri++;

                } while (ri != MaxRowIndex);

                return ri;
            }

            /// <summary>
            /// Starts RowEndIndexRowAddition rows below the marker and moves down while the next
            /// row's first-column cell is filled, returning the last filled row. For the input
            /// summary (offset 2) with its marker at row 10, if rows 12 to 30 are filled and row 31
            /// is blank, the result is 30.
            /// </summary>
            protected virtual int GetRowEndIndex()
            {
                #region argument validation

                if (Xls == null)
                {
                    return 0;
                }

                #endregion

                int rowStartIndex = GetRowStartIndex();

                if (rowStartIndex == 0)
                {
                    return 0;
                }

                int ri = rowStartIndex + RowEndIndexRowAddition;

                do
                {
                    if (IsNextCellEmpty(Xls, SheetIndex, ri, ColStartIndex, TableNextCellType.NextRow))
                    {
                        break;
                    }

                    ri++;

                } while (ri != MaxRowIndex);

                return ri;
            }

            /// <summary>
            /// Reads the cell one row below or one column right of the given cell; a null file or
            /// any non-positive index counts as empty.
            /// </summary>
            private bool IsNextCellEmpty(XlsFile xls, int sheetIndex, int rowIndex, int colIndex, TableNextCellType type)
            {
                if (xls == null)
                {
                    return true;
                }

                if (rowIndex <= 0)
                {
                    return true;
                }

                if (colIndex <= 0)
                {
                    return true;
                }

                #region Set nc and range

                int nc = -1;

                object range = null;

                switch (type)
                {
                    case TableNextCellType.NextRow:

                        int nr = rowIndex + 1;

                        range = Xls.GetCellValue(sheetIndex, nr, colIndex, ref nc);

                        break;

                    case TableNextCellType.NextCol:

                        int nci = colIndex + 1;

                        range = Xls.GetCellValue(sheetIndex, rowIndex, nci, ref nc);

                        break;

                    default: break;
                }

                #endregion

                if (IsRangeEmpty(range))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// A cell counts as filled when it holds a number, a non-empty string, a formula, or
            /// anything whose text parses as a number; null, empty strings and any other values
            /// count as empty.
            /// </summary>
            private static bool IsRangeEmpty(object range)
            {
                bool bIsEmpty = true;

                double val = 0;

                if (range != null)
                {
                    if (range is double)
                    {
                        bIsEmpty = false;
                    }

                    else if (range is string && !string.IsNullOrEmpty(range as string))
                    {
                        bIsEmpty = false;
                    }

                    else if (range is TFormula)
                    {
                        bIsEmpty = false;
                    }

                    if (double.TryParse(range.ToString(), out val))
                    {
                        if (bIsEmpty)
                        {
                            bIsEmpty = false;
                        }
                    }
                }

                return bIsEmpty;
            }

            /// <summary>
            /// Moves right along the row ColEndIndexRowAddition below the marker, starting
            /// ColEndIndexColAddition columns right of column 2, while the next column is filled,
            /// and returns the last filled column. For the input summary this scans the row after
            /// the marker from column 6: if columns 6 to 9 are filled and column 10 is blank, the
            /// result is 9, giving four cut columns.
            /// </summary>
            protected virtual int GetColEndIndex()
            {
                #region argument validation

                if (Xls == null)
                {
                    return 0;
                }

                #endregion

                int rowStartIndex = GetRowStartIndex();

                if (rowStartIndex == 0)
                {
                    return 0;
                }

                int ci = ColStartIndex + ColEndIndexColAddition;

                do
                {
                    if (IsNextCellEmpty(Xls, SheetIndex, rowStartIndex + ColEndIndexRowAddition, ci, TableNextCellType.NextCol))
                    {
                        break;
                    }

                    ci++;

                } while (ci != MaxRowIndex);

                return ci;
            }

            /// <summary>
            /// Copies the sheet block from RowStartIndex to RowEndIndex and from column 2 to
            /// ColEndIndex into unnamed columns, one DataRow per sheet row. Row 0 is the marker
            /// row, column j holds sheet column j + 2, and empty cells stay DBNull. The bounds come
            /// from CalculateIndexes, so call this only after it succeeds.
            /// </summary>
            public virtual DataTable GetDataTable()
            {
                int type = -1;

                DataTable dt = new DataTable();

                for (int j = ColStartIndex; j <= ColEndIndex; j++)
                {
                    dt.Columns.Add();
                }

                for (int i = RowStartIndex; i <= RowEndIndex; i++)
                {
                    DataRow dr = dt.NewRow();

                    for (int j = 0; j <= ColEndIndex - ColStartIndex; j++)
                    {
                        var range = Xls.GetCellValue(SheetIndex, i, j + ColStartIndex, ref type);

                        if (range != null)
                        {
                            dr[j] = range;
                        }
                    }

                    dt.Rows.Add(dr);
                }

                return dt;
            }


            #endregion
        }

        /// <summary>
        /// Input summary layout: the marker 'Property Names' sits in column 2, the row-end search
        /// starts two rows below it, and cuts are counted along the next row starting four columns
        /// to the right.
        /// </summary>
        public class InputSummary : TableBase
        {
            #region ctor

            public InputSummary(XlsFile xls, int sheetIndex)
            {
                Xls = xls;
                SheetIndex = sheetIndex;
            }

            #endregion

            #region properties

            protected override string Sign { get => "Property Names"; }
            protected override int RowEndIndexRowAddition { get => 2; }
            protected override int ColEndIndexRowAddition { get => 1; }
            protected override int ColEndIndexColAddition { get => 4; }

            /// <summary>
            /// Positions inside the block GetDataTable returns. Row 0 is the marker row, rows 1 to
            /// 3 carry the cut name and both boiling points, and properties start at row 4. Columns
            /// 0 to 3 hold the descriptors and cuts begin at column 4, which
            /// VALVARIAAssayTable.Show also uses.
            /// </summary>
            public static int CutNameRowIndex { get { return 1; } }
            public static int IBPRowIndex { get { return 2; } }
            public static int FBPRowIndex { get { return 3; } }
            public static int PropertyStartRowIndex { get { return 4; } }

            public static int PropertyNameColIndex { get { return 0; } }
            public static int PropertyUnitColIndex { get { return 1; } }
            public static int ParameterValueColIndex { get { return 2; } }
            public static int ParameterUnitColIndex { get { return 3; } }
            public static int CutStartColIndex { get { return 4; } }

            #endregion
        }

        /// <summary>
        /// Same search as the input summary but with the marker 'Component Names', and cuts start
        /// only two columns right of column 2, after a name column and a unit column.
        /// </summary>
        public class PureComponent : TableBase
        {
            #region ctor

            public PureComponent(XlsFile xls, int sheetIndex)
            {
                Xls = xls;
                SheetIndex = sheetIndex;
            }

            #endregion

            #region properties

            protected override string Sign { get => "Component Names"; }
            protected override int RowEndIndexRowAddition { get => 2; }
            protected override int ColEndIndexRowAddition { get => 1; }
            protected override int ColEndIndexColAddition { get => 2; }

            /// <summary>
            /// Cut names and units share row 1 of the block.
            /// </summary>
            public static int CutNameRowIndex { get { return 1; } }
            public static int PropertyUnitRowIndex { get { return 1; } }
            public static int IBPRowIndex { get { return 2; } }
            public static int FBPRowIndex { get { return 3; } }
            public static int ComponentStartRowIndex { get { return 4; } }

            public static int ComponenetNameColIndex { get { return 0; } }
            public static int PropertyUnitColIndex { get { return 1; } }
            public static int CutStartColIndex { get { return 2; } }

            #endregion
        }

        /// <summary>
        /// Keeps the base offsets, all zero, so the last row is searched from the marker row down
        /// and the last column along the marker row from column 2.
        /// </summary>
        public class Distillation : TableBase
        {
            #region ctor

            public Distillation(XlsFile xls, int sheetIndex)
            {
                Xls = xls;
                SheetIndex = sheetIndex;
            }

            #endregion

            #region properties

            protected override string Sign { get => "Curve Type"; }

            #endregion
        }

        #endregion
    }
}
