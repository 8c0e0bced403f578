/*
 * Marks a grid cell as changed by giving it a new Moccasin solid-colour background brush; null
 * cells are ignored.
 */
using System.Windows.Media;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIADataCellExtensions
    {
        public static void SetValueChangedBackground(this IDataCell cell)
        {
            if (cell == null)
                return;

            cell.Background = new SolidColorBrush(Colors.Moccasin);
        }

    }
}
