/*
 * Shows a crude-to-assay mapping table in a grid and lets the user re-source the assay names. The
 * grid's data comes from the view model's Table, and grid events either push selected crude codes
 * to the view model or build extra context-menu entries. Choosing a source in that menu runs
 * ChangeSourceCommand, which goes through UpdateSelectedAssays, UpdateSelectedData and
 * UpdateSourceDataByRow. These ask the view model for assay names per crude code and write the
 * name and source back into each record. Rows that match more than one name get a yellow combo
 * editor in column 1. The whole update path acts only when the view model is a
 * VALVARIAReCutViewModel.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;


namespace BelneLia.TorroRex.PIMSHostWrapper
{
	/// <summary>
	/// Grid control that maps crudes in the cut crudes wizard
	/// </summary>
	public class VALVARIACutCrudesWizardMapCrudesGridControl : VALVARIACompositeEditorControl
	{
		/// <summary>
		/// VALVARIACutCrudesWizardMapCrudesGridControl
		/// </summary>
		public VALVARIACutCrudesWizardMapCrudesGridControl()
		{
			// The data source follows ViewModel.Table through a binding on this control rather
			// than being set once, so the grid follows the bound value; DataSourceChanged then
			// reapplies the header templates.
			BindingOperations.SetBinding(MainGrid, BelneLia.TorroRex.GridControls.GridControl.DataSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });
			// The commands must exist before any context menu opens, because InsertMenuItem reads
			// these properties when it builds menu items.
			this.InitializeCommand();

			MainGrid.AllowRecordFiltering = false;
			MainGrid.MouseLeftButtonUp += new MouseButtonEventHandler(MainGrid_MouseLeftButtonUp);
			MainGrid.HeadersVisibility = DataGridHeadersVisibility.Column;

			this.MainGrid.SelectionChanged += MainGrid_SelectionChanged;

			MainGrid.GridCellValidation += MainGrid_GridCellValidation;
			MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
		}

        /// <summary>
        /// Checks a value entered in the column at display index 3. If it equals the current-model
        /// source, the view model is asked whether an assay is available for the record. A false
        /// answer rejects the value.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
			if (e.Cell.Row == null || e.Cell.Row.DataTable == null)
			{
				return;
			}

			VALVARIADataRecord record = (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;
			// The check uses DisplayIndex, the on-screen position, so moving columns changes which
			// column triggers it.
			if (e.Cell.Column.DisplayIndex == 3 && e.Value != null && string.Equals(e.Value.ToString(), VALVARIAPimsAssayFinder.CurrentModelSource))
			{
				VALVARIACommandGeneralResult param = new VALVARIACommandGeneralResult();
				param.Parameter = record;
				ViewModel.RunCommand("CurrentModelHasAvailableAssay", param);
				// If the command leaves Result null or sets a non-bool value, e.Result stays
				// unchanged and the value is accepted as far as this handler goes.
				if (param.Result != null && param.Result is bool)
				{
					bool isPimsAssayAvailable = (param.Result as bool?).Value;
					if (!isPimsAssayAvailable)
					{
						e.Result = false;
					}
				}

                // Ending edit mode is queued to run after this handler returns, so Cell and
                // HostControl are checked again at that later time.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (e.Cell != null && e.Cell.HostControl != null)
                    {
                        e.Cell.HostControl.EndEditModeIfPossible(false);
                    }
                }));
            }
		}

		/// <summary>
		/// Called when ViewModel Changed
		/// </summary>
		/// <param name="oldValue">old ViewModel</param>
		/// <param name="newValue">new ViewModel</param>
		public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
		{

		}

		/// <summary>
		/// Called when DataSource Changed
		/// </summary>
		/// <param name="sender">trigger object</param>
		/// <param name="e">DataSourceChangedEventArgs</param>
		public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
		{
			this.SetColumnsTemplate();
		}

		/// <summary>
		/// set columns template
		/// </summary>
		public void SetColumnsTemplate()
		{
			// Headers are left unchanged if the view model is not this wizard type or has no Table
			// yet.
			var vm = this.ViewModel as VALVARIACutCrudesWizardMapCrudesViewModel;
			if (vm != null && vm.Table != null)
			{
				foreach (var column in vm.Table.Columns)
				{
					// Boolean columns get the check-box header template, which column 0 uses as
					// the toggle-all box. Every other column gets the text header. FindResource
					// throws if either key cannot be resolved.
					if (column.DefaultDataType == DataRow.BooleanType)
					{
						column.HeaderContentTemplate = this.FindResource("CheckBoxColumnHeaderTemplate") as DataTemplate;
					}
					else
					{
						column.HeaderContentTemplate = this.FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
					}
				}
			}
		}

		#region MainGrid GridCell UIEvents
		private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
		{
			var rawdataVM = this.ViewModel as VALVARIACutCrudesWizardMapCrudesViewModel;
			if (rawdataVM == null)
			{
				return;
			}

			// The query below is lazy, so it reads the cells only when SetRawDataIsChecked
			// enumerates it. Rows whose code cell or value is null are skipped; three selected
			// rows with one empty code yield two codes.
			var list = this.GetSelectionRows();
			int codeIndex = VALVARIACutCrudesWzdMapCrudesIndexes.PimsCrudeCode;
			var enumerable = from row in list
							 where row[codeIndex] != null && row[codeIndex].Value != null
							 select ((row[codeIndex]).Value).ToString();


			var cell = MainGrid.CurrentCell;
			// With no current column there is nothing to act on. Clicks in column 0 are ignored so
			// that the toggle-all header does not also rewrite the checks from the selection.
			if (cell.Column == null)
			{
				return;
			}
			//if click Toggle-All-CheckBoxColumnHeader
			if (cell.Column.DisplayIndex == 0)
			{
				return;
			}
			rawdataVM.SetRawDataIsChecked(enumerable);
		}

		/// <summary>
		/// Collects the union of rows behind selected cells, selected rows and, if any column is
		/// selected, every row in the data source. List.Contains keeps each row once, in first-seen
		/// order.
		/// </summary>
		private List<DataRow> GetSelectionRows()
		{
			List<DataRow> rows = new List<DataRow>();
			if (MainGrid.SelectedCells != null && MainGrid.SelectedCells.Count() > 0)
			{
				MainGrid.SelectedCells.ToList().ForEach(
					cell =>
					{
						if (cell.Row != null && !rows.Contains(cell.Row))
						{
							rows.Add(cell.Row);
						}
					});
			}
			if (MainGrid.SelectedRows != null && MainGrid.SelectedRows.Count() > 0)
			{
				MainGrid.SelectedRows.ToList().ForEach(
					row =>
					{
						if (!rows.Contains(row))
						{
							rows.Add(row);
						}
					});
			}
			// A selected column counts as selecting the whole table, so all data rows are added.
			if (MainGrid.SelectedColumns != null && MainGrid.SelectedColumns.Count() > 0
				 && MainGrid.DataSource != null && MainGrid.DataSource.Rows != null)
			{
				MainGrid.DataSource.Rows.ToList().ForEach(
					row =>
					{
						if (!rows.Contains(row))
						{
							rows.Add(row);
						}
					});
			}
			return rows;
		}

		private void MainGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{

		}

		#endregion

		/// <summary>
		/// MainGrid_DefaultContextMenuOpening
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
		{
			// edit by cell
			if (e.IsOpenFromGridCell)
			{
				// Extra items appear only for rows whose record column 2 shows the not-found text
				// or the none source, meaning no assay is mapped yet.
				var row = e.SourceCell.DataContext as BindingDataRow;
				if (row != null)
				{
					var record = row.DataItem as VALVARIADataRecord;
					if (string.Equals(record[2].ToString(), VALVARIABasicScreensResource.TextNotFound)
                        || string.Equals(record[2].ToString(), VALVARIAReCutViewModel.NoneSource))
					{
						this.InsertMenuItem(e.DefaultContextMenu, record);
					}
				}
			}
			// edit by row
			if (e.IsOpenFromRowHeader && e.GridControl.SelectedRows.Count() == 1)
			{
				var row = e.GridControl.SelectedRows.First() as BindingDataRow;
				if (row != null)
				{
					var record = row.DataItem as VALVARIADataRecord;
					if (string.Equals(record[2].ToString(), VALVARIABasicScreensResource.TextNotFound)
					|| string.Equals(record[2].ToString(), VALVARIAReCutViewModel.NoneSource))
					{
						this.InsertMenuItem(e.DefaultContextMenu, record);
					}
				}
			}
		}

		/// <summary>
		/// Insert Menu Item to Context Menu
		/// </summary>
		/// <param name="menu"></param>
		/// <param name="record"></param>
		private void InsertMenuItem(System.Windows.Controls.ContextMenu menu, VALVARIADataRecord record)
		{
			// The manual-map item carries the record itself as its parameter, so the command edits
			// that record directly.
			System.Windows.Controls.MenuItem manuallyMapMenuItem = new MenuItem()
			{
				Command = this.ManuallyMapCommand,
				Header = VALVARIABasicScreensResource.MenuItemManuallyMapAssay,
				CommandParameter = record
			};
			// Both groups are inserted at index 0. The change-source submenu ends up first and
			// manual map second, above the grid's default items.
			menu.Items.Insert(0, manuallyMapMenuItem);

			System.Windows.Controls.MenuItem changeSourceMenuItem = new MenuItem()
			{
				Header = VALVARIABasicScreensResource.TextChangeSource
			};
			// Each source item passes its display text as the parameter. That text becomes the
			// source string passed to GetUsedSource and is stored in the record's source column.
			changeSourceMenuItem.Items.Add(new MenuItem
			{
				Command = this.ChangeSourceCommand,
				Header = VALVARIABasicScreensResource.TextPIMSSource,
				CommandParameter = VALVARIABasicScreensResource.TextPIMSSource
			});
			changeSourceMenuItem.Items.Add(new MenuItem
			{
				Command = this.ChangeSourceCommand,
				Header = VALVARIAPimsAssayFinder.CurrentModelSource,
				CommandParameter = VALVARIAPimsAssayFinder.CurrentModelSource
            });
			foreach (var libraryName in VALVARIALibraryConfiguration.GetAllLibraryNames())
			{
				changeSourceMenuItem.Items.Add(new MenuItem
				{
					Command = this.ChangeSourceCommand,
					Header = VALVARIALibraryConfiguration.GetUITextByLibraryName(libraryName),
					CommandParameter = VALVARIALibraryConfiguration.GetUITextByLibraryName(libraryName)
				});
			}
			menu.Items.Insert(0, changeSourceMenuItem);
		}

		/// <summary>
		/// update whole appendix data
		/// </summary>
		/// <param name="data">command source</param>
		public void UpdateAllAssays(string data)
		{
			// Passes every row and every column. The rows pass updates them all, and the later
			// BoundRows pass skips them through changedrows.
			this.UpdateSelectedData(data, MainGrid.DataSource.Rows, null, MainGrid.DataSource.Columns);
		}

		/// <summary>
		/// update selected data
		/// </summary>
		/// <param name="data">command source</param>
		/// <param name="selectedRows">selected Rows</param>
		/// <param name="selectedCells">selected Cells</param>
		/// <param name="selectedColumns">selected columns</param>
		private void UpdateSelectedData(string data, IEnumerable<DataRow> selectedRows, IEnumerable<DataCellInfo> selectedCells, IEnumerable<DataColumn> selectedColumns)
		{
			if (this.ViewModel == null)
			{
				return;
			}
			// The grid's view model must be a VALVARIAReCutViewModel for updates to run; any other
			// type does nothing.
			var viewModel = this.ViewModel as VALVARIAReCutViewModel;
			if (viewModel == null)
			{
				return;
			}
			// Before recomputing, column 1 of every row is reset to a read-only label with no
			// items or background. This removes combo editors left from an earlier run, including
			// on rows not being updated.
			foreach (var row in MainGrid.DataSource.Rows)
			{
				var cell = row[1];
				cell.IsReadOnly = true;
				if (cell.ItemsSource != null)
				{
					cell.ItemsSource = null;
				}
				cell.UIType = CellUIType.Label;
				cell.Background = null;
			}
			// changedrows is shared by the three passes, so a row reached through rows, cells and
			// columns is looked up once. That also keeps allAppendixes.Add from seeing a duplicate
			// key.
			List<DataRow> changedrows = new List<DataRow>();
			Dictionary<DataRow, List<string>> allAppendixes = new Dictionary<DataRow, List<string>>();
			List<string> allAssays = new List<string>();
			if (selectedRows != null)
			{
				foreach (var row in selectedRows)
				{
					if (changedrows.Contains(row))
					{
						continue;
					}
					allAssays = UpdateSourceDataByRow(data, viewModel, changedrows, row);
					// Only rows with more than one candidate name need a manual choice; a single
					// match is already written by UpdateSourceDataByRow.
					if (allAssays.Count > 1)
					{
						allAppendixes.Add(row, allAssays);
					}
				}
			}
			if (selectedCells != null)
			{
				foreach (var cell in selectedCells)
				{
					if (changedrows.Contains(cell.Row))
					{
						continue;
					}
					allAssays = UpdateSourceDataByRow(data, viewModel, changedrows, cell.Row);
					if (allAssays.Count > 1)
					{
						allAppendixes.Add(cell.Row, allAssays);
					}
				}
			}
			if (selectedColumns != null && selectedColumns.Count() > 0)
			{
				foreach (var row in this.MainGrid.BoundRows)
				{
					if (changedrows.Contains(row))
					{
						continue;
					}
					allAssays = UpdateSourceDataByRow(data, viewModel, changedrows, row);
					if (allAssays.Count > 1)
					{
						allAppendixes.Add(row, allAssays);
					}
				}
			}
			// If no row has several matches, the grid is not refreshed and no message is shown.
			if (allAppendixes.Count > 0)
			{
				foreach (var row in allAppendixes.Keys)
				{
					row[1].IsReadOnly = false;
					row[1].UIType = CellUIType.IsComboEditor;
					row[1].ItemsSource = allAppendixes[row];
					VALVARIAUtility.SetDataCellBackground(row[1], Brushes.Yellow);
				}
				// The layout is saved before RefreshData and restored after it, so the refresh
				// does not reset column layout; the message then asks the user to pick from the
				// yellow combos.
				string settings = this.MainGrid.SaveLayoutSettings(true);
				this.MainGrid.RefreshData();
				this.MainGrid.LoadLayoutSettings(settings);
				MessageBox.Show(VALVARIABasicScreensResource.MsgManualSelectMapAssay, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}

		/// <summary>
		/// update selected Assays
		/// </summary>
		/// <param name="data"></param>
		public void UpdateSelectedAssays(string data)
		{
			// Without any selection, an instruction message is shown and no data changes.
			if (!this.MainGrid.HasSelection)
			{
				MessageBox.Show(VALVARIABasicScreensResource.TextChangeSourceInstruction, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}
			this.UpdateSelectedData(data, this.MainGrid.SelectedRows, this.MainGrid.SelectedCells, this.MainGrid.SelectedColumns);
		}

		/// <summary>
		/// update assay name by row
		/// </summary>
		/// <param name="source"></param>
		/// <param name="vm"></param>
		/// <param name="changedrows"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public List<string> UpdateSourceDataByRow(string source, VALVARIAReCutViewModel vm, List<DataRow> changedrows, DataRow row)
		{
			// The row must be a BindingDataRow whose item is a record. The lookup uses the mapped
			// source, but the record stores the source as passed in. For example, NoneSource
			// searches FromPIMSSource yet writes NoneSource. The row is added to changedrows here,
			// which the callers depend on.
			var bindingRow = row as BindingDataRow;
			var record = bindingRow.DataItem as VALVARIADataRecord;
			int pimsCrudeCodeIndex = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.PimsCrudeCode;
			int pimsCrudeNameIndex = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.PimsCrudeName;
			int assaySourceIndex = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.AssayDataSource;

			var usedSource = GetUsedSource(source);
			//find assay names for each source
			List<string> appendixes = vm.FindAssayByTag(usedSource, record[pimsCrudeCodeIndex].ToString()) ?? new List<string>();
			if (appendixes == null || appendixes.Count == 0)
			{
				// With no match, the name is cleared, the source shows the not-found text and the
				// source cell is highlighted light yellow. That text is one of the two values that
				// later enable the context-menu items.
				record[pimsCrudeNameIndex] = string.Empty;
				record[assaySourceIndex] = VALVARIABasicScreensResource.TextNotFound;
				row[assaySourceIndex].Background = Brushes.LightYellow;
			}
			else if (appendixes.Count >= 1)
			{
				// The full list goes to the name cell and the first name becomes the record's
				// value. The caller decides whether to offer the others through a combo.
				VALVARIAUtility.SetAssayNamesToDataCell(((DataRow)bindingRow)[pimsCrudeNameIndex], appendixes);
				record[pimsCrudeNameIndex] = appendixes[0];
				record[assaySourceIndex] = source;
				row[assaySourceIndex].Background =  null;
			}
			changedrows.Add(row);
			return appendixes;
		}

		/// <summary>
		/// Maps NoneSource to FromPIMSSource. Null, empty and every other value pass through
		/// unchanged.
		/// </summary>
		private static string GetUsedSource(string source)
		{
			string usedSource = source;
			if (!string.IsNullOrEmpty(source))
			{
				if(string.Equals(source, VALVARIAReCutViewModel.NoneSource))
				{
					usedSource = VALVARIAReCutViewModel.FromPIMSSource;
				}
			}
			return usedSource;
		}


		#region Command
		/// <summary>
		/// Initialize the Commands
		/// </summary>
		public void InitializeCommand()
		{
			// Both commands report they can always execute, so the menu items are never disabled
			// by them.
			this.ChangeSourceCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(ExecutChangeSourceCommand, CanExecutChangeSourceCommand);
			this.ManuallyMapCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(ExecutManuallyMapCommand, CanExecutManuallyMapCommand);
		}

		/// <summary>
		/// Change selected Assay Source Command
		/// </summary>
		public ICommand ChangeSourceCommand { get; set; }

		/// <summary>
		/// Execut ChangeSourceCommand
		/// </summary>
		/// <param name="args"></param>
		private void ExecutChangeSourceCommand(object args)
		{
			// args is the menu item's CommandParameter, a source display string, and the update
			// covers the current grid selection rather than only the clicked record.
			this.UpdateSelectedAssays(args.ToString());
		}

		/// <summary>
		/// whether can execut ChangeSourceCommand
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		private bool CanExecutChangeSourceCommand(object args)
		{
			return true;
		}

		/// <summary>
		/// Manually Map Command
		/// </summary>
		public ICommand ManuallyMapCommand { get; set; }

		/// <summary>
		/// Execut ManuallyMapCommand
		/// </summary>
		/// <param name="args"></param>
		private void ExecutManuallyMapCommand(object args)
		{
			if (this.ViewModel == null)
			{
				return;
			}
			var row = args as VALVARIADataRecord;
			VALVARIAReCutViewModel vm = this.ViewModel as VALVARIAReCutViewModel;

			string assaySource = string.Empty;
			int appendixIndex = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.PimsCrudeName;
			int directionIndex = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.AssayDataSource;
			// ManuallyMapAssay receives the current assay name and fills assaySource through ref.
			// A null or empty choice leaves the record untouched; otherwise the name and source
			// are written together.
			var userSelectedItem = vm.ManuallyMapAssay(row[appendixIndex].ToString(), ref assaySource);
			if (!string.IsNullOrEmpty(userSelectedItem))
			{
				row[appendixIndex] = userSelectedItem;
				row[directionIndex] = assaySource;
			}
		}

		/// <summary>
		/// whether can execut ManuallyMapCommand
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		private bool CanExecutManuallyMapCommand(object args)
		{
			return true;
		}
		#endregion //Command
	}
}
