/*
 * Declares a strategy that computes an adorner's placement point over a DataGrid.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.UI.Infrastructure {
    public interface ICalculatePosition {
        Point CalculateAdornerLocation(AFAMUIElementAdorner<Control> adorner, DataGrid xamDataGrid, Control cvp);
    }
}
