using System.Windows.Media;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Greys the read-only cells of a grid table and clears the background of the others.
    /// </summary>
    public static class VALVARIABackgroudSetter
    {
        public static void SetGridCtrlBackground(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                foreach (DataColumn column in table.Columns)
                {
                    IDataCell cell = row[column];
                    cell.Background = cell.IsReadOnly ? Brushes.LightGray : null;
                }
            }
        }
    }
}
