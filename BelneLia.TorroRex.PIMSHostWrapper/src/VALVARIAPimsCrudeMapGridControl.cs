/*
 * Shows the crude map grid of the current view model and lets the user change it in two ways: a
 * row's remap button opens a menu of the case's assays, and the grid's context menu gets an extra
 * item that delinks the selected rows. Each action goes to the view model through named RunCommand
 * calls. Remapping first asks "FindSameCrude" whether the assay is taken, and only then writes the
 * assay name into the row. Delinking runs "CrudeHasAssayData" and then "GetEmptyBranchNames", asks
 * the user to confirm when branches would be left empty, and finally runs
 * "DelinkAssaysForAllBranches".
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The crude map grid. The remap button of a row maps its crude code to another assay of the
    /// case; the context menu delinks the assays of the selected rows from every branch.
    /// </summary>
    internal class VALVARIAPimsCrudeMapGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Format string for the remap warning; {0} receives the chosen assay name.
        /// </summary>
        private string MessageAssayMappedToOtherCrude
        {
            get
            {
                return "Assay {0} is already mapped to another crude code.";
            }
        }

        /// <summary>
        /// Format string for the delink confirmation; {0} receives the affected branch names joined
        /// with ", ".
        /// </summary>
        private string MessageDelinkEmptiesBranches
        {
            get
            {
                return "Delinking leaves no crude in branch(es) {0}. Do you want to continue?";
            }
        }

        public VALVARIAPimsCrudeMapGridControl()
        {
            // The grid's rows come from the view model's Table property.
            SetGridBinding("ViewModel.Table");
            MainGrid.AllowColumnChooser = false;
            MainGrid.AllowRecordFiltering = false;
            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            // Ties the static RemapCommand to this control, so a remap button that raises it
            // inside the grid reaches RemapCommand_Executed.
            CommandBindings.Add(new CommandBinding(RemapCommand, RemapCommand_Executed));
        }

        public static readonly RoutedCommand RemapCommand = new RoutedCommand("Remap", typeof(VALVARIAPimsCrudeMapGridControl));

        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // With no view model, no data or no selection, the default menu is shown unchanged,
            // without the delink item.
            if (ViewModel == null || MainGrid.DataSource == null || !MainGrid.SelectedRows.Any())
            {
                return;
            }
            // The row positions are taken when the menu opens, so the click acts on the rows that
            // were selected at that moment, even if the selection changes later.
            List<int> rowIndexes = MainGrid.SelectedRows.Select(r => MainGrid.DataSource.Rows.IndexOf(r)).ToList();
            MenuItem delinkMenuItem = new MenuItem { Header = VALVARIABasicScreensResource.MenuItem_DelinkCrudes };
            delinkMenuItem.Click += (s, a) => DelinkCrudes(rowIndexes);
            // Inserting at index 0 puts the delink item at the top of the default menu.
            e.DefaultContextMenu.Items.Insert(0, delinkMenuItem);
        }

        /// <summary>
        /// The remap button of a row (VALVARIAButtonCell) offers the assays of the case.
        /// </summary>
        private void RemapCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            VALVARIAPimsCrudeMapViewModel viewModel = ViewModel as VALVARIAPimsCrudeMapViewModel;
            VALVARIADataRecord record = e.Parameter as VALVARIADataRecord;
            if (viewModel == null || record == null || viewModel.ValvariaCase == null)
            {
                return;
            }
            // The menu is placed at the element that raised the command, which is the clicked
            // remap button.
            ContextMenu assayMenu = new ContextMenu { PlacementTarget = e.OriginalSource as UIElement };
            // One item is added per assay of the case, in the case's order. Each click handler
            // captures its own assay name together with the row.
            foreach (string assayName in viewModel.ValvariaCase.Assays.Select(x => x.Name))
            {
                MenuItem assayMenuItem = new MenuItem { Header = assayName };
                assayMenuItem.Click += (s, a) => RemapCrude(record, assayName);
                assayMenu.Items.Add(assayMenuItem);
            }
            // Setting IsOpen shows the menu at once, with no right-click needed.
            assayMenu.IsOpen = true;
        }

        /// <summary>
        /// The remap column shows a remap button in each row.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            VALVARIAPimsCrudeMapViewModel viewModel = newValue as VALVARIAPimsCrudeMapViewModel;
            if (viewModel != null)
            {
                viewModel.ColumnTemplate = new ControlTemplate(typeof(ContentControl)) { VisualTree = new FrameworkElementFactory(typeof(VALVARIAButtonCell)) };
            }
            base.OnViewModelChanged(oldValue, newValue);
        }

        /// <summary>
        /// Writing the new name into the row makes the view model update the crude map.
        /// </summary>
        private void RemapCrude(VALVARIADataRecord record, string assayName)
        {
            if (record == null)
            {
                return;
            }
            VALVARIACommandComplexResult info = new VALVARIACommandComplexResult();
            info.Parameters.Add(record);
            info.Parameters.Add(assayName);
            ViewModel.RunCommand("FindSameCrude", info);
            // An empty result list counts as "not mapped elsewhere". When the first result is
            // true, the user is warned and the row is left unchanged.
            if (info.Results.Count > 0 && (bool)info.Results[0])
            {
                MessageBox.Show(string.Format(MessageAssayMappedToOtherCrude, assayName), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            record[VALVARIAPimsCrudeMapColIndexes.AssayName] = assayName;
        }

        private void DelinkCrudes(List<int> rowIndexes)
        {
            VALVARIACommandGeneralResult hasData = new VALVARIACommandGeneralResult { Parameter = rowIndexes };
            ViewModel.RunCommand("CrudeHasAssayData", hasData);
            // The delink stops silently unless the check returns the boolean true.
            if (!(hasData.Result is bool) || !(bool)hasData.Result)
            {
                return;
            }
            VALVARIACommandGeneralResult emptyBranches = new VALVARIACommandGeneralResult { Parameter = rowIndexes };
            ViewModel.RunCommand("GetEmptyBranchNames", emptyBranches);
            List<string> branchNames = emptyBranches.Result as List<string>;
            // Confirmation is asked only when some branch would be left without a crude. For
            // example, names "A" and "B" appear as "A, B", and any answer other than Yes cancels
            // the delink.
            if (branchNames != null && branchNames.Count > 0
                && MessageBox.Show(string.Format(MessageDelinkEmptiesBranches, string.Join(", ", branchNames)), VALVARIAShellResource.Shell_ProductName,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            // This final command receives the bare row index list rather than a result object.
            ViewModel.RunCommand("DelinkAssaysForAllBranches", rowIndexes);
        }
    }
}
