/*
 * Shows the view model's Table in a grid with a filter header, and turns the user's selection into
 * the LibraryConfig objects kept in each record's Tag. The constructor binds the grid's data
 * source to ViewModel.Table. Column filter visibility is resynced on Loaded and after each data
 * source change. GetSelectedDataRows resolves the selection into rows, GetSelectedConfig maps them
 * to configs, and IsAllCreateByCurrentUser checks each config with CanChange.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using EventArgs = BelneLia.TorroRex.GridControls.EventArgs.DataSourceChangedEventArgs;

#endregion

namespace BelneLia.TorroRex.LibraryMigration
{
    public class LibraryManageGridControl : VALVARIACompositeEditorControl
    {
        public LibraryManageGridControl()
        {
            // Because the binding's Source is this control, the grid reads the Table of whatever
            // view model the control currently holds.
            BindingOperations.SetBinding(
                MainGrid,
                GridControls.GridControl.DataSourceProperty,
                new Binding
                    {
                        Source = this,
                        Path = new PropertyPath("ViewModel.Table")
                    });
            MainGrid.FilterHeaderVisibility = Visibility.Visible;
            Loaded += LibraryManageGridControl_Loaded;
        }

        #region Overrides of VALVARIACompositeEditorControl

        private void LibraryManageGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainGrid.SyncColumnsFilterVisibility();
        }

        public override void MainGrid_DataSourceChanged(object sender, EventArgs e)
        {
            base.MainGrid_DataSourceChanged(sender, e);
            // Runs after the base handler has processed the new source, so filter visibility
            // matches the new columns.
            MainGrid.SyncColumnsFilterVisibility();
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null new view model does nothing; otherwise BuildData prepares the data the Table
            // binding reads.
            newValue?.BuildData();
        }

        public List<LibraryConfig> GetSelectedConfig()
        {
            var libConfigs = new List<LibraryConfig>();
            var selectedDataRows = GetSelectedDataRows();
            foreach (var dataRow in selectedDataRows)
            {
                // Rows are skipped if they are not BindingDataRow, their DataItem is not a
                // VALVARIADataRecord, or their Tag is not a LibraryConfig, so the list can be
                // shorter than the selection.
                if (dataRow is BindingDataRow)
                {
                    var bindingDataRow = dataRow as BindingDataRow;
                    var record = bindingDataRow.DataItem as VALVARIADataRecord;
                    if (record != null)
                    {
                        var config = record.Tag as LibraryConfig;
                        if (config != null)
                        {
                            libConfigs.Add(config);
                        }
                    }
                }
            }
            return libConfigs;
        }

        public bool IsAllCreateByCurrentUser()
        {
            // With nothing selected the loop never runs and the method returns true.
            var configs = GetSelectedConfig();
            foreach (var libraryConfig in configs)
            {
                if (!libraryConfig.CanChange())
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region HELPERS

        private IEnumerable<DataRow> GetSelectedDataRows()
        {
            IEnumerable<DataRow> selectedRows = new List<DataRow>();
            if (MainGrid == null) return selectedRows;
            // If any of the three collections is null, the result is empty even when another has
            // items.
            if (MainGrid.SelectedColumns == null || MainGrid.SelectedRows == null || MainGrid.SelectedCells == null)
            {
                return selectedRows;
            }

            // Only the first non-empty kind is used, checked as rows, then columns, then cells;
            // selecting any column counts as selecting every row.
            if (MainGrid.SelectedRows.Any())
            {
                selectedRows = MainGrid.SelectedRows;
            }
            else if (MainGrid.SelectedColumns.Any())
            {
                selectedRows = MainGrid.DataSource.Rows;
            }
            else if (MainGrid.SelectedCells.Any())
            {
                var tmpRows = new List<DataRow>();

                // Cells become distinct rows and cells without a row are skipped; cells in rows A,
                // A and B give [A, B].
                foreach (var dataCellInfo in MainGrid.SelectedCells)
                {
                    if (dataCellInfo.Row == null || tmpRows.Contains(dataCellInfo.Row))
                        continue;
                    tmpRows.Add(dataCellInfo.Row);
                }
                selectedRows = tmpRows;
            }
            return selectedRows;
        }
        #endregion HELPERS
    }
}
