using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Grid of the calibration's initial parameters, bound to its view model's table.
    /// </summary>
    public class VALVARIAInitialParametersGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAInitialParametersGridControl()
        {
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });
            MainGrid.AllowRecordFiltering = false;
            MainGrid.AllowRowReorder = false;
        }
    }
}
