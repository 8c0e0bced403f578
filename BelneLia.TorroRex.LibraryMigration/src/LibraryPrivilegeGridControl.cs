/*
 * Provides a privilege grid editor whose main grid shows the view model's Table and whose context
 * menu offers a Remove entry. When the menu opens, a builder gets the remove command and a
 * delegate that gathers the data records to remove. The delegate tries, in order, the selected
 * rows, the distinct rows of the selected cells and the row under the clicked cell. If none of
 * those yields rows and a column was clicked, it takes every bound row. The command passes the
 * gathered list to the view model's "RemoveRow" command, and GetSelectDataRecords collects records
 * from the main grid in a similar way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Microsoft.Practices.Composite.Presentation.Commands;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.LibraryMigration
{
    /// <summary>
    /// Represents a grid control display library privileges.
    /// </summary>
    public class LibraryPrivilegeGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Initializes a new instance of LibraryPrivilegeGridControl class.
        /// </summary>
        public LibraryPrivilegeGridControl()
        {
            // The command is created before the binding and the menu handler are set up, so it
            // already exists when a context menu first opens.
            InitializeCommand();
            // Because the binding source is the control itself with the path "ViewModel.Table",
            // the grid's data source follows each replacement of ViewModel without further code.
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("ViewModel.Table")
            });

            // The handler runs on every menu opening, so each menu is built from the current
            // selection.
            MainGrid.DefaultContextMenuOpening += new EventHandler<DefaultContextMenuEventArgs>(MainGrid_DefaultContextMenuOpening);
        }

        /// <summary>
        /// Called when viewmodel is changing.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null view model is skipped, and the old value is not touched here; only the
            // incoming view model builds its data.
            if (newValue != null)
            {
                //Initialize columns and rows.
                newValue.BuildData();
            }
        }

        /// <summary>
        /// Initialize command.
        /// </summary>
        public void InitializeCommand()
        {
            // Calling this again replaces the command with a new instance, and menus built
            // afterwards use that instance.
            RemovePropertyCommand = new DelegateCommand<object>(ExecutRemovePropertyCommand, CanExecuteRemovePropertyCommand);
        }

        /// <summary>
        /// Executes the remove property command.
        /// </summary>
        /// <param name="args">The data.</param>
        private void ExecutRemovePropertyCommand(object args)
        {
            // Only a List<object> is accepted. Any other parameter type, or an empty list, leaves
            // the view model untouched.
            var param = args as List<object>;

            if (param != null && param.Count > 0)
            {
                // Removal is delegated to the view model by the command name "RemoveRow" with the
                // list of VALVARIADataRecord items.
                ViewModel.RunCommand("RemoveRow", param);
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute remove property command] the specified args.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute remove property command] the specified args; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool CanExecuteRemovePropertyCommand(object args)
        {
            // Enablement follows the control's IsEnabled. The method is virtual, so derived
            // controls can add their own conditions.
            return IsEnabled;
        }

        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            GenericContextMenuBuilder contextMenuBuilder = new GenericContextMenuBuilder();

            contextMenuBuilder.RemoveEntireRowCommand = RemovePropertyCommand;
            // The menu header text comes from the localized resource, not from a literal string.
            contextMenuBuilder.RemoveEntireRowHeader = VALVARIABasicScreensResource.MenuItem_Remove;

            // The builder calls this delegate to turn the menu's sender and event args into the
            // parameter passed to RemovePropertyCommand.
            contextMenuBuilder.GetCmdParamForRemoveEntireRow = new GenericContextMenuBuilder.ParseCmdParamHandler(GetCmdParamForRemoveEntireRowFunc);

            contextMenuBuilder.BuildMainGridDefaultContextMenu(sender, e);

            object param = null;
            VALVARIAUtility.GetCmdParamForRemoveEntireRowFunc(sender, e, out param);
        }

        #region GetCmdParam

        /// <summary>
        /// Returns true only when param holds at least one record; otherwise param is null and the
        /// result is false.
        /// </summary>
        public bool GetCmdParamForRemoveEntireRowFunc(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            param = null;

            IEnumerable<DataRow> selectedRows = null;

            if (e.GridControl != null
                && e.GridControl.SelectedRows != null
                && e.GridControl.SelectedRows.Count() > 0)
            {
                selectedRows = e.GridControl.SelectedRows;
            }

            // Cell selection is used only when no whole rows are selected. For example, cells in
            // rows A, A and B give the row list [A, B].
            if (selectedRows == null)
            {
                if (e.GridControl != null
                    && e.GridControl.SelectedCells != null
                    && e.GridControl.SelectedCells.Count() > 0)
                {
                    List<DataRow> _selectedRows = new List<DataRow>();
                    foreach (var cell in e.GridControl.SelectedCells)
                    {
                        // The Contains check keeps a row that has several selected cells from
                        // being added more than once.
                        if (cell.Row != null && !_selectedRows.Contains(cell.Row))
                        {
                            _selectedRows.Add(cell.Row);
                        }
                    }
                    selectedRows = _selectedRows;
                }

                // The last fallback is the single row whose cell was right-clicked.
                if (selectedRows == null && e.SourceCell != null)
                {
                    selectedRows = new List<DataRow>() { e.SourceCell.DataContext as DataRow };
                }
            }

            if (selectedRows != null && selectedRows.Count() > 0)
            {
                param = new List<object>();

                foreach (var row in selectedRows)
                {
                    // Rows that are not BindingDataRow, or whose DataItem is not a
                    // VALVARIADataRecord, are skipped, so the list can end up shorter than the
                    // selection.
                    if (row is BindingDataRow)
                    {
                        var item = (row as BindingDataRow).DataItem as VALVARIADataRecord;
                        if (item != null)
                        {
                            (param as List<object>).Add(item);
                        }
                    }
                }

                if ((param as List<object>).Count > 0)
                {
                    return true;
                }
                else
                {
                    // When no row gave a record, param is reset to null so callers never receive
                    // an empty list.
                    param = null;
                    return false;
                }
            }
            else
            {
                // This branch is reached only when no rows were found. A column header is tried
                // first, then the clicked cell's column.
                BindingDataColumn sourceColumn = null;
                if (e.SourceColumnHeader != null && e.SourceColumnHeader.Column != null)
                {
                    sourceColumn = e.SourceColumnHeader.Column.Header as BindingDataColumn;
                }
                if (sourceColumn == null && e.SourceCell != null && e.SourceCell.Column != null)
                {
                    sourceColumn = e.SourceCell.Column.Header as BindingDataColumn;
                }

                if (sourceColumn != null)
                {
                    // With a column as the source, the removal covers every bound row of the grid,
                    // not just a selection.
                    if (e.GridControl != null && e.GridControl.BoundRows.Count() > 0)
                    {
                        param = new List<object>();

                        foreach (var row in e.GridControl.BoundRows)
                        {
                            var item = (row as BindingDataRow).DataItem as VALVARIADataRecord;
                            (param as List<object>).Add(item);
                        }

                        return true;
                    }
                }

                return false;
            }
        }

        #endregion

        /// <summary>
        /// Back up selected rows.
        /// </summary>
        public List<object> GetSelectDataRecords()
        {
            // This works like GetCmdParamForRemoveEntireRowFunc but reads MainGrid directly, with
            // no clicked-cell fallback.
            IEnumerable<DataRow> selectedRows = null;

            if (MainGrid != null && MainGrid.SelectedRows != null && MainGrid.SelectedRows.Count() > 0)
            {
                selectedRows = MainGrid.SelectedRows;
            }
            else
            {
                if (MainGrid != null && MainGrid.SelectedCells != null && MainGrid.SelectedCells.Count() > 0)
                {
                    List<DataRow> _selectedRows = new List<DataRow>();
                    foreach (var cell in MainGrid.SelectedCells)
                    {
                        if (cell.Row != null && !_selectedRows.Contains(cell.Row))
                        {
                            _selectedRows.Add(cell.Row);
                        }
                    }
                    selectedRows = _selectedRows;
                }
            }

            // Unlike the menu delegate, this method returns an empty list rather than null when
            // nothing is selected.
            List<object> backupRecords = new List<object>();
            if (selectedRows != null && selectedRows.Count() > 0)
            {

                foreach (var row in selectedRows)
                {
                    if (row is BindingDataRow)
                    {
                        var item = (row as BindingDataRow).DataItem as VALVARIADataRecord;
                        if (item != null)
                        {
                            backupRecords.Add(item);
                        }
                    }
                }
            }
            else if (MainGrid != null && MainGrid.SelectedColumns != null && MainGrid.SelectedColumns.Count() > 0 && MainGrid.BoundRows.Count() > 0)
            {
                backupRecords = new List<object>();
                foreach (var row in MainGrid.BoundRows)
                {
                    var item = (row as BindingDataRow).DataItem as VALVARIADataRecord;
                    backupRecords.Add(item);
                }
            }
            return backupRecords;
        }

    }
}
