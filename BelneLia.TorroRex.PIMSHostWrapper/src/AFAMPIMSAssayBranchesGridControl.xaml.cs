/*
 * Sets up a read-only grid of assay branches. Once the control loads, it fixes the grid's layout
 * and turns off column reordering, filtering and dragging. Each time a non-null view model is
 * assigned, it binds the grid's data source to that model's Table property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsAssayBranchesGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAPimsAssayBranchesGridControl()
        {
            Loaded += VALVARIAPimsAssayBranchesGridControl_Loaded;
        }

        private void VALVARIAPimsAssayBranchesGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // When the inner data grid is absent, none of these settings are applied and the grid
            // keeps its defaults.
            if (MainGrid._dataGrid != null)
            {
                MainGrid._dataGrid.HeadersVisibility = DataGridHeadersVisibility.All;
                MainGrid.Margin = new Thickness(10, 20, 0, 0);
                MainGrid.AllowColumnReorder = false;
                MainGrid.AllowRecordFiltering = false;
                MainGrid.AllowRecordFiltering = false;
                MainGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                MainGrid._dataGrid.IsReadOnly = true;
                MainGrid.IsVerticalScrollDeferred = false;
                MainGrid.IsHorizontalScrollDeferred = true;
                MainGrid.IsAllowDrag = false;
                MainGrid._dataGrid.AllowDrop = false;
            }
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null view model leaves any earlier binding in place.
            if (null != newValue)
            {
                // The cast yields null for a view model of any other type.
                var assayBranchesGridVM = newValue as VALVARIAPimsAssayBranchesGridControlViewModel;
                BindingOperations.SetBinding(MainGrid, BelneLia.TorroRex.GridControls.GridControl.DataSourceProperty, 
                    new Binding {Path = new PropertyPath("Table"), Source = assayBranchesGridVM});
            }
        }
    }
}
