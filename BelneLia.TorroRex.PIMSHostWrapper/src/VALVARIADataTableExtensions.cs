/*
 * Extensions on the grid-control DataTable. One applies the read-only background through a shared
 * setter, one delegates to a view model for a System.Data view, and one builds a System.Data table
 * of read-only flags for inspection.
 */
using System;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIADataTableExtensions
    {
        public static void SetReadonlyBackground(this DataTable table)
        {
            if (table == null)
                return;

            VALVARIABackgroudSetter.SetGridCtrlBackground(table);
        }
        public static System.Data.DataTable DisplayIsReadonly(this DataTable table)
        {
            if (table == null)
                return null;

            var dt = new System.Data.DataTable();
            table.Columns.ToList().ForEach(c =>
            {
                // Each column is named "index-header", for example "2-Density" for the third
                // column, so duplicate headers still give unique names.
                dt.Columns.Add(String.Format("{0}-{1}", table.Columns.IndexOf(c), c.Header));
            });
            table.Rows.ToList().ForEach(r =>
            {
                var dr = dt.NewRow();                
                table.Columns.ToList().ForEach(c =>
                {
                    int columnIndex = table.Columns.IndexOf(c);
                    // Column 0 keeps that row's first cell value as text, and every other column
                    // holds the cell's IsReadOnly flag.
                    if (columnIndex == 0)
                    {
                        dr[columnIndex] = r[columnIndex].Value as String;
                    }
                    else
                    {
                        dr[columnIndex] = r[c].IsReadOnly;
                    }
                });
                dt.Rows.Add(dr);
            });
            return dt;
        }
        public static System.Data.DataTable ViewData(this DataTable gridDataTable)
        {
            if (gridDataTable == null)
                return null;

            return VALVARIAReCutViewModel.ViewContentInMaxwellDataTable(gridDataTable);
        }
    }
}
