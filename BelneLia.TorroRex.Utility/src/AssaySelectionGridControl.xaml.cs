/*
 * Sets up an assay selection grid with header filtering and single-row selection, and rebuilds its
 * rows whenever a new view model arrives. The constructor turns on filtering, the Loaded handler
 * tunes the inner data grid, and each view model change picks a build method and then resyncs
 * column filter visibility.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    public partial class AssaySelectionGridControl : VALVARIACompositeEditorControl
    {
        public AssaySelectionGridControl()
        {
            Loaded += GridControl_Loaded;
            MainGrid.AllowRecordFiltering = true;
            MainGrid.FilterHeaderVisibility = Visibility.Visible;
        }

        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The inner data grid is null-checked and set up here, after loading, rather than in
            // the constructor.
            if(MainGrid != null && MainGrid._dataGrid != null)
            {
                MainGrid._dataGrid.EnableRowVirtualization = true;
                MainGrid._dataGrid.SelectionMode = DataGridSelectionMode.Single;
            }

            MainGrid.SyncColumnsFilterVisibility();
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                var viewModel = newValue as VALVARIAAssaySelectionViewModel;

                // A view model that is not a VALVARIAAssaySelectionViewModel becomes null here, so
                // this access would throw; a non-empty name list limits rows to those assays.
                if (viewModel.AssayNames != null && viewModel.AssayNames.Count > 0)
                {
                    viewModel.BuildDataByAssayNames();
                }
                else
                {
                    viewModel.BuildData();
                }

                // A null view model skips both the rebuild and this resync.
                MainGrid.SyncColumnsFilterVisibility();
            }
        }
    }
}
