/*
 * Finds the VALVARIADataTag metadata behind grid cells, rows and columns. A tag can sit on a
 * column's Tag or on the VALVARIADataRecord bound to a BindingDataRow. Row lookups go from row to
 * DataItem to Tag and return null at the first cast that fails. IsCellType and GetCellDataContext
 * check the column first and then fall back to the row, while IsCellRowType looks only at the row.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using System;
using System.Runtime.CompilerServices;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAGridCellHelp
    {

        /// <summary>
        /// Only the row's tag counts here, so a cell whose column tag has the requested type but
        /// whose row tag does not (or has none) returns false.
        /// </summary>
        public static bool IsCellRowType(IDataCell cell, VALVARIADataColumnType type)
        {
            if (cell == null)
            {
                return false;
            }

            VALVARIADataTag tag = GetTagFromRow(cell);

            if (tag != null && tag.DataType == type)
            {
                return true;
            }

            return false;
        }

        public static bool IsCellType(IDataCell cell, VALVARIADataColumnType type)
        {
            if (cell == null)
            {
                return false;
            }

            // A matching column tag returns true straight away, without looking at the row.
            VALVARIADataTag tag = cell.Column.Tag as VALVARIADataTag;

            if (tag != null && tag.DataType == type)
            {
                return true;
            }

            // The row's tag is the fallback, so the result is true when either the column or the
            // row matches.
            tag = GetTagFromRow(cell);
            if (tag != null && tag.DataType == type)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null whenever the row is not a bound VALVARIA record or carries no
        /// VALVARIADataTag.
        /// </summary>
        public static VALVARIADataTag GetTagFromRow(IDataCell cell)
        {
            if (cell == null)
            {
                return null;
            }

            BindingDataRow br = cell.Row as BindingDataRow;
            if (br == null)
            {
                return null;
            }

            VALVARIADataRecord dc = br.DataItem as VALVARIADataRecord;
            if (dc == null)
            {
                return null;
            }

            return dc.Tag as VALVARIADataTag;
        }

        /// <summary>
        /// Returns the bound record itself rather than its tag. The result is null for any row that
        /// is not a BindingDataRow or whose DataItem is not a VALVARIADataRecord.
        /// </summary>
        public static VALVARIADataRecord GetDataRecordFromRow(DataRow row)
        {
            BindingDataRow thisRow = row as BindingDataRow;
            if (thisRow != null)
            {
                VALVARIADataRecord dataItem = thisRow.DataItem as VALVARIADataRecord;
                if (dataItem != null)
                {
                    return dataItem;
                }
            }
            return null;
        }

        /// <summary>
        /// This overload takes a DataRow directly and follows the same row, record, tag chain as
        /// the cell overload, returning null at any failed cast.
        /// </summary>
        public static VALVARIADataTag GetTagFromRow(DataRow row)
        {
            BindingDataRow thisRow = row as BindingDataRow;
            if (thisRow != null)
            {
                VALVARIADataRecord dataItem = thisRow.DataItem as VALVARIADataRecord;
                if (dataItem != null)
                {
                    VALVARIADataTag tag = dataItem.Tag as VALVARIADataTag;
                    if (tag != null)
                    {
                        return tag;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gives null both for a null column and for a column whose Tag is some other type.
        /// </summary>
        public static VALVARIADataTag GetTagFromColumn(DataColumn column)
        {
            if (column != null)
            {
                VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                if (tag != null)
                {
                    return tag;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike IsCellType, the column tag is accepted here only if it has a PropertyInstance.
        /// Otherwise the row's tag is returned, and that tag may be null or may also lack a
        /// property instance.
        /// </summary>
        public static VALVARIADataTag GetCellDataContext(IDataCell cell)
        {
            if (cell == null)
            {
                return null;
            }

            VALVARIADataTag tag = cell.Column.Tag as VALVARIADataTag;
            if (tag != null && tag.PropertyInstance != null)
            {
                return tag;
            }

            tag = GetTagFromRow(cell);
            return tag;
        }

        /// <summary>
        /// Returns true when the tag's parameter method equals the instance's method (ordinal,
        /// case-sensitive), or when both are null or empty. For example, "" against null gives
        /// true, "A" against "A" gives true, and "A" against null gives false.
        /// </summary>
        public static bool IsSameMethod(VALVARIADataTag tag, IValvariaPropertyInstance instance)
        {
            if ((!string.IsNullOrEmpty(tag.PropertyParameter.Method) && tag.PropertyParameter.Method.Equals(instance.Method))
                || (string.IsNullOrEmpty(tag.PropertyParameter.Method) && string.IsNullOrEmpty(instance.Method)))
            {
                return true;
            }

            return false;
        }
    }
}
