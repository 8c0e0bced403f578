/*
 * Binds the main grid to the view model's Table and hosts two composite editors,
 * "ParameterControl" and "UnitControl", which pop up over the cell being edited. Paste, delete,
 * validation and context-menu events from the grid are turned into view model commands, which are
 * run by name through RunCommand. Context menus collect property instances, "ADD" strings and cut
 * descriptions from the tags of the selected rows, columns or cells. They pass these to the
 * delegate commands made in InitializeCommand or to the inherited RemoveCutCommand, and most of
 * those commands end with BuildData. Validation checks data-tag double cells against 0 to 100
 * percent and other cells against the property limits converted through a unit, and shows a
 * warning box when a value fails. OnViewModelChanged fills both editors from "PropertyParameter"
 * and "UnitParameter" results, and Closing saves column widths and detaches a
 * VALVARIABasicViewModel.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using AftGrid = BelneLia.TorroRex.GridControls;
using VALVARIABasicScreensResource = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Linq;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Localization;
using Infr = BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// VALVARIAHeavyProductDataGrid
    /// </summary>
    internal class VALVARIAHeavyProductDataGrid : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// VALVARIAHeavyProductDataGrid
        /// </summary>
        public VALVARIAHeavyProductDataGrid()
        {
            // The binding source is this control with the path ViewModel.Table, so the grid
            // follows whichever view model is assigned later without further code.
            // MainGrid_DataSourceChanged below reapplies the header templates when the source
            // changes.
            BindingOperations.SetBinding(this.MainGrid, BelneLia.TorroRex.GridControls.GridControl.DataSourceProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.AllowRowReorder = false;
            this.MainGrid.ShowLastRowAsNewlyAdded = true;
            // The two editors are registered under the names "ParameterControl" and "UnitControl".
            // Every GetCompositeControl call in this class uses these exact strings, so renaming
            // one here breaks the adorning editors, OnViewModelChanged and
            // OnAddRemoveUserProperty.
            this.InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl() { IsAllowChangeProperty = true });
            this.InsertCompositeControl("UnitControl", new VALVARIAUnitControl());
            this.MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            this.MainGrid.GridCellValidation += this.MainGrid_GridCellValidation;
            this.MainGrid.CellPasting += MainGrid_CellPasting;
            // InitializeCommand runs last, so the three command properties are set before any
            // context menu reads them. A menu built before this call would carry null commands.
            this.InitializeCommand();
        }
        /// <summary>
        /// MainGrid_CellPasting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void MainGrid_CellPasting(object sender, CellPastingEventArgs e)
        {
            // The && binds tighter than ||, so this reads as (not DataTag and DistillationName) or
            // read-only. A read-only cell, or a distillation-name cell outside the data-tag
            // column, refuses the paste by setting Result to false.
            if (!VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.DataTag) && VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.DistillationName) || e.Cell.IsReadOnly)
            {
                e.Result = false;
            }
            else if (!VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.DistillationPercent) && VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.DataTag))
            {
                // Data-tag cells that are not distillation-percent cells only take data in the
                // grid's own "ClipboardGridCellData" format. When the clipboard has no such data,
                // nothing is written and Result still ends false below.
                if (Clipboard.ContainsData("ClipboardGridCellData"))
                {
                    ClipboardGridCellData gridCellData = Clipboard.GetData("ClipboardGridCellData") as ClipboardGridCellData;
                    // Both indexes must fall inside the copied block. For example, if the block
                    // holds 2 records and ClipboardRowIndex is 2, the cell is skipped and only
                    // Result is set to false.
                    if (gridCellData != null && gridCellData.DataRecords.Count > e.ClipboardRowIndex && gridCellData.DataRecords[e.ClipboardRowIndex].DataColumns.Count > e.ClipboardColumnIndex)
                    {
                        // Only a VALVARIAPropertyParameter at that clipboard position can be
                        // pasted into a data-tag cell. Any other object rejects the paste and
                        // returns at once.
                        VALVARIAPropertyParameter paste_propPar = gridCellData.DataRecords[e.ClipboardRowIndex].DataColumns[e.ClipboardColumnIndex] as VALVARIAPropertyParameter;
                        if (paste_propPar == null)
                        {
                            e.Result = false;
                            return;
                        }
                        // The cell's row must be a BindingDataRow whose DataItem is a
                        // VALVARIADataRecord tagged with a VALVARIADataTag, because none of these
                        // casts is null-checked. The pasted values are copied into the tag's
                        // existing parameter object rather than replacing it.
                        VALVARIADataRecord rd = (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;
                        VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
                        tag.PropertyParameter.Copy(paste_propPar);
                        // Record is set after Copy, so the parameter refers to the row it was
                        // pasted into, whatever Copy carried over.
                        tag.PropertyParameter.Record = rd;
                        // The cell text is rebuilt from the pasted parameter with a null unit set,
                        // so the shown description matches what was copied.
                        e.Cell.Value = VALVARIAUtility.GetDescriptionStringFromParameter(paste_propPar, (IValvariaUnitSet)null);
                    }
                }
                // Result ends false on every path through this branch, even after the direct write
                // above. Cells that match neither branch keep the Result they arrived with.
                e.Result = false;
            }
        }
        /// <summary>
        /// MainGrid_DefaultContextMenuOpening
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // With one column or fewer, for example Count equal to 1, the method returns and the
            // default menu is shown as the grid built it.
            if (this.MainGrid == null || this.MainGrid.DataSource.Columns.Count <= 1)
            {
                return;
            }
            // Column headers, row headers and grid cells are handled separately. Each new item is
            // inserted at index 0, so the item inserted last appears at the top of the menu.
            if (e.IsOpenFromColumnHeader)
            {
                object cmdparam = null;
                // GetCmdParamForRemoveEntireClmFunc decides from the header whether a remove-cut
                // item applies and supplies its parameter. The item is added only when that call
                // succeeds and the inherited RemoveCutCommand is set.
                if (VALVARIAUtility.GetCmdParamForRemoveEntireClmFunc(sender, e, out cmdparam) && this.RemoveCutCommand != null)
                {
                    var removeentirecolmenu = new MenuItem
                    {
                        Command = this.RemoveCutCommand,
                        Header = VALVARIABasicScreensResource.MenuItem_RemoveCut,
                        CommandParameter = cmdparam
                    };
                    e.DefaultContextMenu.Items.Insert(0, removeentirecolmenu);
                }
            }
            else if (e.IsOpenFromRowHeader)
            {
                IEnumerable<DataRow> selrows = null;
                // For a row header only SelectedRows is used. Unlike the cell case below, there is
                // no fallback to selected cells or to the source cell.
                if (e.GridControl != null && e.GridControl.SelectedRows != null && e.GridControl.SelectedRows.Count() > 0)
                {
                    selrows = e.GridControl.SelectedRows;
                }
                if (selrows != null && selrows.Count() > 0)
                {
                    // Here mass-column rows whose property is not named "MassFlow" go to
                    // removeproplist, and rows of any other data type go to removepproplist. A
                    // mass-column row whose property is named MassFlow is left out of both lists.
                    List<object> removeproplist = new List<object>();
                    List<object> removepproplist = new List<object>();
                    foreach (var item in selrows)
                    {
                        if (item is BindingDataRow)
                        {
                            // These casts are not null-checked, so a BindingDataRow whose DataItem
                            // is not a VALVARIADataRecord throws. A tag without a PropertyInstance
                            // is skipped.
                            VALVARIADataTag tag = (((item as BindingDataRow).DataItem as VALVARIADataRecord).Tag as VALVARIADataTag);
                            if (tag != null && tag.PropertyInstance != null)
                            {
                                if (!tag.DataType.Equals(VALVARIADataColumnType.DistillationMassColumn))
                                {
                                    removepproplist.Add(tag.PropertyInstance);
                                }
                                else
                                {
                                    if (!string.Equals(tag.PropertyInstance.Property.Name, "MassFlow"))
                                    {
                                        removeproplist.Add(tag.PropertyInstance);
                                    }
                                }
                            }
                        }
                    }
                    // removeproplist feeds RemoveInputPropertyCommnad, which runs "RemoveProperty"
                    // once per instance. removepproplist gets both a remove item and an insert
                    // item. Because each is inserted at index 0, the menu reads from the top:
                    // insert, remove distillation percent, remove property.
                    if (removeproplist.Count > 0)
                    {
                        MenuItem pmenu = new MenuItem
                        {
                            Command = this.RemoveInputPropertyCommnad,
                            Header = VALVARIABasicScreensResource.MenuItem_RemoveProperty,
                            CommandParameter = removeproplist
                        };
                        e.DefaultContextMenu.Items.Insert(0, pmenu);
                    }
                    if (removepproplist.Count > 0)
                    {
                        MenuItem rdperproprowmenu = new MenuItem
                        {
                            Command = this.RemovePropertyCommand,
                            Header = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent,
                            CommandParameter = removepproplist
                        };
                        e.DefaultContextMenu.Items.Insert(0, rdperproprowmenu);

                        // Insert receives only removepproplist[0], the first selected row's
                        // instance. With several rows selected, one blank row is inserted, keyed
                        // by that instance's value string.
                        MenuItem iperproprowmenu = new MenuItem
                        {
                            Command = this.InsertPropertyCommand,
                            Header = VALVARIABasicScreensResource.MenuItem_InsertDistillationPercent,
                            CommandParameter = removepproplist[0]
                        };
                        e.DefaultContextMenu.Items.Insert(0, iperproprowmenu);
                    }
                }
            }
            else if (e.IsOpenFromGridCell)
            {
                // In the cell case the roles are reversed from the row-header case. Mass-column
                // entries other than MassFlow go to removepproplist, while other property
                // instances and "ADD" strings go to removeproplist. removecutlist gathers cut
                // descriptions.
                List<object> removeproplist = new List<object>();
                List<object> removepproplist = new List<object>();
                List<object> removecutlist = new List<object>();
                IEnumerable<DataRow> selrows = null;
                // Rows are resolved in order from SelectedRows, then the distinct rows of
                // SelectedCells, then the single row under SourceCell. For example, three selected
                // cells spread over two rows give a two-row list, because rlist.Contains keeps
                // duplicates out.
                if (e.GridControl != null && e.GridControl.SelectedRows != null && e.GridControl.SelectedRows.Count() > 0)
                {
                    selrows = e.GridControl.SelectedRows;
                }
                if (selrows == null)
                {
                    if (e.GridControl != null && e.GridControl.SelectedCells != null && e.GridControl.SelectedCells.Count() > 0)
                    {
                        List<DataRow> rlist = new List<DataRow>();
                        foreach (var item in e.GridControl.SelectedCells)
                        {
                            if (item.Row != null && !rlist.Contains(item.Row))
                            {
                                rlist.Add(item.Row);
                            }
                        }
                        selrows = rlist;
                    }
                    if (selrows == null && e.SourceCell != null)
                    {
                        // DataContext may not be a DataRow. In that case the list holds a single
                        // null, which the BindingDataRow test below skips.
                        selrows = new List<DataRow>() { e.SourceCell.DataContext as DataRow };
                    }
                }
                if (selrows != null && selrows.Count() > 0)
                {
                    foreach (var item in selrows)
                    {
                        if (item is BindingDataRow)
                        {
                            VALVARIADataTag tag = (((item as BindingDataRow).DataItem as VALVARIADataRecord).Tag as VALVARIADataTag);
                            if (tag != null)
                            {
                                if (tag.DataType.Equals(VALVARIADataColumnType.DistillationMassColumn))
                                {
                                    if (tag.PropertyInstance != null && !string.Equals(tag.PropertyInstance.Property.Name, "MassFlow"))
                                    {
                                        removepproplist.Add(tag.PropertyInstance);
                                    }
                                }
                                else if (tag.PropertyInstance != null)
                                {
                                    removeproplist.Add(tag.PropertyInstance);
                                }
                                else if (tag.CustomizedObject != null && tag.CustomizedObject.ToString().StartsWith("ADD"))
                                {
                                    removeproplist.Add(tag.CustomizedObject.ToString());
                                }

                                // The cut description is collected whichever list the tag went
                                // into. removecutlist is read only to suppress the column-only
                                // menu items below.
                                if (tag.CutDescription != null)
                                {
                                    removecutlist.Add(tag.CutDescription);
                                }
                            }
                        }
                    }
                }
                // Columns use the same fallback order as rows. In the SourceCell fallback, Header
                // may not be a DataColumn; the resulting null entry then fails the
                // BindingDataColumn test and is skipped.
                IEnumerable<DataColumn> selcols = null;
                if (e.GridControl != null && e.GridControl.SelectedColumns != null && e.GridControl.SelectedColumns.Count() > 0)
                {
                    selcols = e.GridControl.SelectedColumns;
                }
                if (selcols == null)
                {
                    if (e.GridControl != null && e.GridControl.SelectedCells != null && e.GridControl.SelectedCells.Count() > 0)
                    {
                        List<DataColumn> clist = new List<DataColumn>();
                        foreach (var item in e.GridControl.SelectedCells)
                        {
                            if (item.Column != null && !clist.Contains(item.Column))
                            {
                                clist.Add(item.Column);
                            }
                        }
                        selcols = clist;
                    }
                    if (selcols == null && e.SourceCell != null && e.SourceCell.Column != null)
                    {
                        selcols = new List<DataColumn>() { e.SourceCell.Column.Header as DataColumn };
                    }
                }
                if (selcols != null && selcols.Count() > 0)
                {
                    foreach (var item in selcols)
                    {
                        if (item is BindingDataColumn)
                        {
                            VALVARIADataTag tag = item.Tag as VALVARIADataTag;
                            if (tag != null)
                            {
                                // For columns, a mass-column tag with any property instance goes
                                // to removepproplist, MassFlow included. The MassFlow exclusion
                                // applies only to rows.
                                if (tag.DataType.Equals(VALVARIADataColumnType.DistillationMassColumn))
                                {
                                    if (tag.PropertyInstance != null)
                                    {
                                        removepproplist.Add(tag.PropertyInstance);
                                    }
                                }
                                else if (tag.PropertyInstance != null)
                                {
                                    removeproplist.Add(tag.PropertyInstance);
                                }
                                else if (tag.CustomizedObject != null && tag.CustomizedObject.ToString().StartsWith("ADD"))
                                {
                                    removeproplist.Add(tag.CustomizedObject.ToString());
                                }

                                if (tag.CutDescription != null)
                                {
                                    removecutlist.Add(tag.CutDescription);
                                }
                            }
                            
                        }
                    }
                }
                //handle context menu according to selection
                GridControl gc = sender as GridControl;
                // The lists built above come from e.GridControl, but the selection shape is read
                // from the sender. If the sender is not a GridControl, no item is added at all.
                if(gc == null)
                {
                    return;
                }
                // Three selection shapes add the same pair of items. The first shape is a plain
                // cell selection or both rows and columns selected, the second is rows only, and
                // the third is columns only with no cut descriptions. A columns-only selection
                // that carries any cut description adds neither item and gets only the insert item
                // below.
                if ((gc.SelectedColumns.Count() <= 0 && gc.SelectedRows.Count() <= 0) ||
                    (gc.SelectedColumns.Count() > 0 && gc.SelectedRows.Count() > 0 ))
                {
                    // After the insert item below, the menu reads from the top: insert, remove
                    // distillation percent (removeproplist), remove property (removepproplist).
                    if (removepproplist.Count > 0)
                    {
                        MenuItem pperropmenu = new MenuItem
                        {
                            Command = this.RemoveInputPropertyCommnad,
                            Header = VALVARIABasicScreensResource.MenuItem_RemoveProperty,
                            CommandParameter = removepproplist
                        };
                        e.DefaultContextMenu.Items.Insert(0, pperropmenu);
                    }
                    if (removeproplist.Count > 0)
                    {
                        MenuItem pmenu = new MenuItem
                        {
                            Command = this.RemovePropertyCommand,
                            Header = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent,
                            CommandParameter = removeproplist
                        };
                        e.DefaultContextMenu.Items.Insert(0, pmenu);
                    }
                }
                else if(gc.SelectedColumns.Count() <= 0 && gc.SelectedRows.Count() > 0)
                {
                    if (removepproplist.Count > 0)
                    {
                        MenuItem pperroprowmenu = new MenuItem
                        {
                            Command = this.RemoveInputPropertyCommnad,
                            Header = VALVARIABasicScreensResource.MenuItem_RemoveProperty,
                            CommandParameter = removepproplist
                        };
                        e.DefaultContextMenu.Items.Insert(0, pperroprowmenu);
                    }
                    if (removeproplist.Count > 0)
                    {
                        MenuItem perroprowmenu = new MenuItem
                        {
                            Command = this.RemovePropertyCommand,
                            Header = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent,
                            CommandParameter = removeproplist
                        };
                        e.DefaultContextMenu.Items.Insert(0, perroprowmenu);
                    }
                }
                else if (gc.SelectedColumns.Count() > 0 && gc.SelectedRows.Count() <= 0 && removecutlist.Count <= 0)
                {
                    if (removepproplist.Count > 0)
                    {
                        MenuItem pperrocolmenu = new MenuItem
                        {
                            Command = this.RemoveInputPropertyCommnad,
                            Header = VALVARIABasicScreensResource.MenuItem_RemoveProperty,
                            CommandParameter = removepproplist
                        };
                        e.DefaultContextMenu.Items.Insert(0, pperrocolmenu);
                    }
                    if (removeproplist.Count > 0)
                    {
                        MenuItem perrocolmenu = new MenuItem
                        {
                            Command = this.RemovePropertyCommand,
                            Header = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent,
                            CommandParameter = removeproplist
                        };
                        e.DefaultContextMenu.Items.Insert(0, perrocolmenu);
                    }

                }
                // The insert item is added for every selection shape. Because it is added last, it
                // sits at the top. Its parameter, removeproplist[0], may be a property instance or
                // an "ADD" string, and ExecuteInsertPropertyCommand handles both.
                if (removeproplist.Count > 0)
                {
                    MenuItem iperropmenu = new MenuItem
                    {
                        Command = this.InsertPropertyCommand,
                        Header = VALVARIABasicScreensResource.MenuItem_InsertDistillationPercent,
                        CommandParameter = removeproplist[0]
                    };
                    e.DefaultContextMenu.Items.Insert(0, iperropmenu);
                }
            }                        
        }

        /// <summary>
        /// MainGrid_DataSourceChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // SetColumnsTemplate only touches the columns present when it runs, so each new data
            // source needs the templates applied again.
            this.SetColumnsTemplate();
        }
        /// <summary>
        /// SetColumnsTemplate
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            // Templates are set only when both a view model and a data source exist. FindResource
            // throws if the key cannot be found up the resource tree, and a resource that is not a
            // DataTemplate yields null.
            if (this.ViewModel != null && this.MainGrid.DataSource != null)
            {
                foreach (BelneLia.TorroRex.GridControls.DataColumn column in this.MainGrid.DataSource.Columns)
                {
                    column.HeaderContentTemplate = this.FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
                }
            }
        }
        /// <summary>
        /// InitializeCommand
        /// </summary>
        public void InitializeCommand()
        {
            // All three can-execute methods return true, so menu items bound to these commands are
            // always enabled. DelegateCommand<object> passes each menu item's CommandParameter
            // straight to the execute method.
            this.RemoveInputPropertyCommnad = new DelegateCommand<object>(this.ExecutRemoveInputPropertyCommand, this.CanExecuteInsertPropertyCommand);
            this.InsertPropertyCommand = new DelegateCommand<object>(this.ExecuteInsertPropertyCommand, this.CanExecuteInsertPropertyCommand);
            this.RemovePropertyCommand = new DelegateCommand<object>(this.ExecutRemovePropertyCommand, this.CanExecuteRemovePropertyCommand);
            // The Delete routed command reaching this control runs ExecuteDeleteCommand.
            // CanExecuteDeleteCommand always allows it.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, this.ExecuteDeleteCommand, this.CanExecuteDeleteCommand));
        }
        /// <summary>
        /// SyncCutCommand
        /// </summary>
        public System.Windows.Input.ICommand SyncCutCommand
        {
            get;
            set;
        }
        /// <summary>
        /// RemoveInputPropertyCommnad
        /// </summary>
        public System.Windows.Input.ICommand RemoveInputPropertyCommnad
        {
            // Set by InitializeCommand. Context menus read it each time they open and bind it to
            // their "remove property" items.
            get;
            set;
        }
        /// <summary>
        /// ExecutRemoveInputPropertyCommand
        /// </summary>
        /// <param name="args"></param>
        private void ExecutRemoveInputPropertyCommand(object args)
        {
            // args must be a List<object>, and any other argument does nothing. Entries that are
            // not property instances, such as "ADD" strings, are skipped. BuildData is not called
            // afterwards, unlike the insert and remove-distillation commands.
            List<object> objlist = args as List<object>;
            if (objlist != null && objlist.Count > 0)
            {
                foreach (var obj in objlist)
                {
                    IValvariaPropertyInstance propinstance = obj as IValvariaPropertyInstance;
                    if (propinstance != null)
                    {
                        this.ViewModel.RunCommand("RemoveProperty", propinstance);
                    }
                }
            }
        }
        /// <summary>
        /// CanExecuteRemoveInputPropertyCommand
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private bool CanExecuteRemoveInputPropertyCommand(object args)
        {
            return true;
        }
        /// <summary>
        /// CanExecuteRemovePropertyCommand
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private bool CanExecuteRemovePropertyCommand(object args)
        {
            return true;
        }
        /// <summary>
        /// CanExecuteInsertPropertyCommand
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private bool CanExecuteInsertPropertyCommand(object args)
        {
            // Returning true for any parameter, including null, keeps the commands that use this
            // method always executable.
            return true;
        }
        /// <summary>
        /// InsertPropertyCommand
        /// </summary>
        public System.Windows.Input.ICommand InsertPropertyCommand { get; set; }
        /// <summary>
        /// ExecuteInsertPropertyCommand
        /// </summary>
        /// <param name="args"></param>
        private void ExecuteInsertPropertyCommand(object args)
        {
            // args must not be null, because ToString is called on it before any check. A property
            // instance is described by its Parameter.ValueInCurrentUnitsString; anything else,
            // such as an "ADD" string, is sent as its own text.
            IValvariaPropertyInstance propinstance = args as IValvariaPropertyInstance;
            string cutdesc = args.ToString();
            if (propinstance != null)
            {
                // Without a data source the command returns without inserting or rebuilding.
                if (this.MainGrid.DataSource == null)
                {
                    return;
                }
                string desc = propinstance.Parameter.ValueInCurrentUnitsString;
                // BuildData follows the insert so the view model regenerates its data after the
                // change.
                this.ViewModel.RunCommand("InsertBlankRow", desc);
                this.ViewModel.BuildData();
            }
            else
            {
                // An empty string does nothing. A non-empty one, such as a cut text beginning with
                // "ADD", is sent unchanged as the "InsertBlankRow" argument.
                if (!string.IsNullOrEmpty(cutdesc))
                {
                    if (this.MainGrid.DataSource == null)
                    {
                        return;
                    }
                    this.ViewModel.RunCommand("InsertBlankRow", cutdesc);
                    this.ViewModel.BuildData();
                }
            }
        }

        /// <summary>
        /// ExecutRemovePropertyCommand
        /// </summary>
        /// <param name="args"></param>
        private void ExecutRemovePropertyCommand(object args)
        {
            // Each entry is mapped to a description: a property instance gives its value in
            // current units, and anything else gives ToString. Entries come from the menus
            // non-null. BuildData runs once after the loop, so removing three rows sends three
            // "RemoveDistillationYield" commands and one rebuild.
            List<object> objlist = args as List<object>;
            if (objlist != null && objlist.Count > 0)
            {
                foreach (var obj in objlist)
                {
                    IValvariaPropertyInstance propinstance = obj as IValvariaPropertyInstance;
                    string cutdesc = obj.ToString();
                    if (propinstance != null)
                    {
                        string desc = propinstance.Parameter.ValueInCurrentUnitsString;
                        this.ViewModel.RunCommand("RemoveDistillationYield", desc);
                    }
                    else if (!string.IsNullOrEmpty(cutdesc))
                    {
                        this.ViewModel.RunCommand("RemoveDistillationYield", cutdesc);
                    }
                }
                this.ViewModel.BuildData();
            }
        }

        public virtual void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is always allowed. Whether a cell is actually cleared is decided in
            // ExecuteDeleteCommand.
            e.CanExecute = true;
        }

        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The first pass clears individually selected cells. A cell whose column is also
            // selected is cleared again in the second pass, with the same result.
            foreach (DataCellInfo ci in this.MainGrid.SelectedCells)
            {
                // Data-tag column cells are never cleared by Delete, because they hold the row
                // description. A column without an VALVARIADataTag tag throws here.
                if (((ci.Column.Tag as VALVARIADataTag).DataType != VALVARIADataColumnType.DataTag) && ci.Data != null)
                {
                    ci.Data.Value = null;
                }

            }

            // A selected column is cleared in every row of the data source, not only visible or
            // selected rows. It follows the same data-tag exclusion, and its column tag must
            // likewise be a VALVARIADataTag.
            foreach (BelneLia.TorroRex.GridControls.DataColumn dc in this.MainGrid.SelectedColumns)
            {
                if ((dc.Tag as VALVARIADataTag).DataType != VALVARIADataColumnType.DataTag)
                {
                    foreach (BelneLia.TorroRex.GridControls.DataRow dr in this.MainGrid.DataSource.Rows)
                    {
                        if (dr[dc] != null)
                        {
                            dr[dc].Value = null;
                        }
                    }
                }
            }

        }

        #region User Hit Add/Remove Property in VALVARIA Menu/Main Toolbar
        public void OnAddRemoveUserProperty()
        {
            // Refreshes the parameter editor from the view model's "PropertyParameter" result, as
            // OnViewModelChanged does. The result must be a dictionary holding all six keys read
            // here: a missing key throws KeyNotFoundException, and a null dictionary throws as
            // well.
            VALVARIAPropertyParameterControl paramctrl = this.GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
            if (paramctrl != null)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                // An empty result object is passed in and the view model fills its Result
                // property.
                this.ViewModel.RunCommand("PropertyParameter", result);
                Dictionary<string, object> paraInfo = result.Result as Dictionary<string, object>;
                paramctrl.ComponentMap = paraInfo["ComponentMap"] as VALVARIAComponentMap;
                paramctrl.ComponentList = paraInfo["ComponentList"] as IValvariaComponentList;
                paramctrl.CurrentCase = paraInfo["CurrentCase"] as IValvariaCase;
                paramctrl.PropertyFilter = paraInfo["PropertyFilter"] as List<Infr.ValvariaPropertyClass>;
                paramctrl.DispContext = paraInfo["DispContext"] as List<Infr.ValvariaDisplayContext>;

                paramctrl.AvailableProperties = paraInfo["AvailableProperties"] as Dictionary<Infr.IValvariaPropertyGroup, IList<Infr.IValvariaProperty>>;
            }
        }
        #endregion

        public override void Closing()
        {
            // Column widths are backed up and stored on the view model before it is detached. Each
            // column header is then searched for a TemperatureDataColumnHeader first and only
            // otherwise for a TemperatureColumnHeader, and Closing runs on the one found.
            if (this.ViewModel != null && this.ViewModel is VALVARIABasicViewModel)
            {
                this.BackupColumnWidth();
                (this.ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
                if (this.MainGrid != null && this.MainGrid.DataSource != null)
                {
                    foreach (DataColumn clm in this.MainGrid.DataSource.Columns)
                    {
                        DataColumnHeaderControl headctrl = clm.GetHeaderControl();
                        if (headctrl != null)
                        {
                            TemperatureDataColumnHeader tempclmheader = VALVARIAUtility.GetChildByType(headctrl, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                            if (tempclmheader != null)
                            {
                                tempclmheader.Closing();
                            }
                            else
                            {
                                TemperatureColumnHeader tempclmheader1 = VALVARIAUtility.GetChildByType(headctrl, typeof(TemperatureColumnHeader)) as TemperatureColumnHeader;
                                if (tempclmheader1 != null)
                                {
                                    tempclmheader1.Closing();
                                }
                            }
                        }
                    }
                }
                // The view model is cleared only when it is an VALVARIABasicViewModel. Any other view
                // model stays attached.
                this.ViewModel = null;
            }

            // base.Closing runs for every view model type, after the header cleanup above.
            base.Closing();
        }

        /// <summary>
        /// MainGrid_RequestAdorningEditor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            // Chooses which shared editor, if any, to show over the cell being edited. Each early
            // return leaves AdorningEditor as it arrived: the sender is not a grid, the current
            // cell lacks a row or data, there is no adorned cell, the cell has an ItemsSource, or
            // the host is not in edit mode.
            var gridControl = sender as GridControl;
            if (gridControl == null)
            {
                return;
            }
            var currentCell = gridControl.CurrentCell;
            if (currentCell.Row == null || currentCell.Data == null)
            {
                return;
            }

            //Bound cancellation check
            if (e.AdornedCell == null)
            {
                return;
            }
            // A cell showing the localized TextBasis text gets no adorning editor.
            if ((e.AdornedCell.ItemsSource != null) ||
                (e.AdornedCell.Value != null && e.AdornedCell.Value.Equals(VALVARIABasicScreensResource.TextBasis)
                ))
            {
                return;
            }
            var gc = currentCell.Data.HostControl;
            if (gc == null || !gc.IsInEditMode)
            {
                return;
            }
            // Three cell kinds get an editor. The first is data-tag cells outside the value column
            // and not in a distillation-name row. The second is distillation-percent cells outside
            // the value column, and the third is cells that are both value-column and
            // distillation-percent. Any other cell leaves AdorningEditor unchanged.
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.DataTag) && (!VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.DistillationValueColumn) && !VALVARIAGridCellHelp.IsCellRowType(e.AdornedCell, VALVARIADataColumnType.DistillationName)))
            {
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    // Only mass-column rows get an editor here. Row index 0 gets the unit control
                    // with a property-instance unit handler, and any later row gets the parameter
                    // control; for example, row 3 edits its parameter. Other row types leave
                    // AdorningEditor unchanged.
                    if (VALVARIAGridCellHelp.IsCellRowType(e.AdornedCell, VALVARIADataColumnType.DistillationMassColumn))
                    {
                        if (gridControl.DataSource.Rows.IndexOf(gridControl.CurrentCell.Row) == 0)
                        {
                            //pop unit control
                            var editor = this.GetCompositeControl("UnitControl");
                            (editor as VALVARIAUnitControl).DataHandler = new VALVARIAPropertyInstanceUnitHandler();
                            // Every unit-editor branch keeps this order: initialize with null,
                            // attach AdorningCell, then initialize with the tag.
                            editor.InitializeControl(null);
                            editor.AdorningCell = gc;
                            editor.InitializeControl(tag);
                            VALVARIAUnitControl adornEditor = editor as VALVARIAUnitControl;
                            // When CanShow is false, no editor is shown and the editor's
                            // AdorningCell is reset so it no longer points at this cell.
                            if (adornEditor != null && adornEditor.CanShow())
                            {
                                e.AdorningEditor = adornEditor;
                            }
                            else
                            {
                                e.AdorningEditor = null;
                                adornEditor.AdorningCell = null;
                            }
                        }
                        else
                        {
                            // The parameter control is registered in the constructor. If the
                            // lookup still fails, the currently shown editor is hidden.
                            IValvariaCompositeControl editor = this.GetCompositeControl("ParameterControl");
                            if (editor != null)
                            {
                                editor.InitializeControl(tag);
                                e.AdorningEditor = editor as Control;
                                editor.AdorningCell = gc;
                            }
                            else
                            {
                                this.AdorningEditorManager.HideEditor();
                                e.AdorningEditor = null;
                            }
                        }

                    }
                }
                else
                {
                    // A data-tag cell without a tag data context hides any open editor.
                    this.AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.DistillationPercent) && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.DistillationValueColumn))
            {
                //pop unit column
                IValvariaCompositeControl editor = this.GetCompositeControl("UnitControl");
                (editor as VALVARIAUnitControl).DataHandler = null;
                editor.InitializeControl(null);
                // With no tag, the editor has been reset with null but is not shown, and
                // AdorningEditor stays as it arrived.
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    editor.AdorningCell = gc;
                    editor.InitializeControl(tag);
                    VALVARIAUnitControl adornEditor = editor as VALVARIAUnitControl;
                    if (adornEditor != null && adornEditor.CanShow())
                    {
                        e.AdorningEditor = adornEditor;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        adornEditor.AdorningCell = null;
                    }
                }
            }
            else if(VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.DistillationValueColumn) && VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.DistillationPercent))
            {
                //pop unit control
                IValvariaCompositeControl editor = this.GetCompositeControl("UnitControl");
                (editor as VALVARIAUnitControl).DataHandler = null;
                editor.InitializeControl(null);
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    editor.AdorningCell = gc;
                    editor.InitializeControl(tag);
                    VALVARIAUnitControl adornEditor = editor as VALVARIAUnitControl;
                    if (adornEditor != null && adornEditor.CanShow())
                    {
                        e.AdorningEditor = adornEditor;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        adornEditor.AdorningCell = null;
                    }
                }
            }
        }
        /// <summary>
        /// CompositeControl_HideControl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // Closing an editor ends edit mode on the cell it adorned, committing or discarding
            // according to isCommitChange.
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }
        /// <summary>
        /// OnViewModelChanged
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public override void OnViewModelChanged(BelneLia.TorroRex.UI.Infrastructure.IValvariaViewModel oldValue, BelneLia.TorroRex.UI.Infrastructure.IValvariaViewModel newValue)
        {
            // Only the new view model is used. BuildData runs before the editors are filled, and a
            // null new value leaves both editors as they were.
            if (newValue != null)
            {
                newValue.BuildData();
                VALVARIAPropertyParameterControl paramctrl = this.GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
                if (paramctrl != null)
                {
                    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                    newValue.RunCommand("PropertyParameter", result);
                    Dictionary<string, object> paraInfo = result.Result as Dictionary<string, object>;
                    // The keys match those read in OnAddRemoveUserProperty, and a missing key or a
                    // null dictionary throws.
                    paramctrl.ComponentMap = paraInfo["ComponentMap"] as VALVARIAComponentMap;
                    paramctrl.CurrentCase = paraInfo["CurrentCase"] as IValvariaCase;
                    paramctrl.PropertyFilter = paraInfo["PropertyFilter"] as List<Infr.ValvariaPropertyClass>;
                    paramctrl.DispContext = paraInfo["DispContext"] as List<Infr.ValvariaDisplayContext>;
                    paramctrl.AvailableProperties = paraInfo["AvailableProperties"] as Dictionary<Infr.IValvariaPropertyGroup, IList<Infr.IValvariaProperty>>;
                    paramctrl.ComponentList = paraInfo["ComponentList"] as Infr.IValvariaComponentList;
                }
                var unitctrl = this.GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (unitctrl != null)
                {
                    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                    // The unit control only takes its GroupList, from the "UnitParameter" result
                    // dictionary.
                    newValue.RunCommand("UnitParameter", result);
                    Dictionary<string, object> paraInfo = result.Result as Dictionary<string, object>;
                    unitctrl.GroupList = paraInfo["GroupList"] as IEnumerable<Infr.IValvariaPropertyGroup>;
                }
            }
        }
        /// <summary>
        /// MainGrid_GridCellValidation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_GridCellValidation(object sender, BelneLia.TorroRex.GridControls.CellValueValidateEventArgs e)
        {
            // The row must be a BindingDataRow holding a VALVARIADataRecord, since neither cast is
            // checked. Double cells go to ValidateDoubleValue with the record's tag. Other cells
            // are either checked by the view model or range-checked.
            BindingDataRow row = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord rd = row.DataItem as VALVARIADataRecord;
            if (e.Cell.ValueType.Equals(BelneLia.TorroRex.GridControls.DataRow.DoubleType))
            {
                ValidateDoubleValue(e, rd.Tag as VALVARIADataTag);
            }
            else
            {
                VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
                if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.DataTag))
                {
                    // Data-tag cells in distillation value rows are accepted without asking the
                    // view model.
                    if (tag.DataType == VALVARIADataColumnType.DistillationValueColumn)
                    {
                        e.Result = true;
                    }
                    else
                    {
                        // "ValidateProperty" receives the record and then the new value, in that
                        // order. An empty Results list returns and leaves e.Result unchanged.
                        VALVARIACommandComplexResult result = new VALVARIACommandComplexResult();
                        result.Parameters.Add(rd);
                        result.Parameters.Add(e.Value);
                        this.ViewModel.RunCommand("ValidateProperty", result);
                        if (result.Results.Count <= 0)
                        {
                            return;
                        }
                        // The as-cast gives null for a non-bool or null first result, so a string
                        // result, for example, rejects the value.
                        Nullable<bool> b = result.Results[0] as Nullable<bool>;
                        if (b != null)
                        {
                            e.Result = b.Value;
                        }
                        else
                        {
                            e.Result = false;
                        }
                        
                    }
                }
                else
                {
                    // Result is set true first, so both early exits accept. A host still in edit
                    // mode skips the range check, and a null value is accepted.
                    e.Result = true;
                    if (e.Cell.HostControl != null && e.Cell.HostControl.IsInEditMode)
                    {
                        return;
                    }
                    if (e.Value != null)
                    {
                        // A value that is not a double arrives as null, and ValidateCellValue then
                        // returns true.
                        e.Result = this.ValidateCellValue(row, rd, tag, this.ViewModel, e.Cell, e.Value as System.Nullable<double>);
                    }
                }
            }            
        }
        /// <summary>
        /// ValidateCellValue
        /// </summary>
        /// <param name="row"></param>
        /// <param name="rd"></param>
        /// <param name="tag"></param>
        /// <param name="vm"></param>
        /// <param name="Cell"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        private bool ValidateCellValue(BindingDataRow row, VALVARIADataRecord rd, VALVARIADataTag tag, IValvariaViewModel vm, IDataCell Cell, System.Nullable<double> Value)
        {
            // The unit is resolved from the instance's UnitValue. If that is null and a dimension
            // exists, the property's default unit is used when the parameter has no unit string;
            // otherwise the unit is looked up by that string. tag and tag.PropertyInstance must be
            // non-null here.
            bool resultT = true;
            if (Value != null && Value.HasValue)
            {
                double value = Value.Value;
                IValvariaUnitValue unitvalue = tag.PropertyInstance.UnitValue;
                if (unitvalue == null && tag.PropertyInstance.UnitDimension != null)
                {
                    if (string.IsNullOrEmpty(tag.PropertyParameter.UnitValue) && tag.PropertyInstance.Property != null && tag.PropertyInstance.Property.DefaultUnit != null)
                    {
                        unitvalue = tag.PropertyInstance.Property.DefaultUnit;
                    }
                    else
                    {
                        unitvalue = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                    }
                }
                string errorinfo = string.Empty;
                if (unitvalue == null)
                {
                    // Without a unit, the raw value is compared with the limits, and the message
                    // shows them with empty unit names.
                    if (value > tag.PropertyInstance.Property.UpperLimit ||
                        value < tag.PropertyInstance.Property.LowerLimit)
                    {
                        errorinfo = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning,
                            tag.PropertyInstance.Property.LowerLimit.ToString(),
                            string.Empty,
                            tag.PropertyInstance.Property.UpperLimit.ToString(),
                            string.Empty);
                        resultT = false;
                    }
                }
                else
                {
                    // Limits are held in SI, so the value is converted before comparing. For a
                    // unit with ConvertToSI(x) = 1000x, limits 0 to 1000 and input 2, 2000 exceeds
                    // 1000, the result is false, and the message shows the limits 0 and 1 in that
                    // unit.
                    if (unitvalue.ConvertToSI(value) > tag.PropertyInstance.Property.UpperLimit ||
                        unitvalue.ConvertToSI(value) < tag.PropertyInstance.Property.LowerLimit)
                    {
                        var uu = unitvalue.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                        var ul = unitvalue.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);
                        errorinfo = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning,
                            ul,
                            unitvalue.Name,
                            uu,
                            unitvalue.Name);
                        resultT = false;
                    }
                }
                if (!string.IsNullOrEmpty(errorinfo))
                {
                    // The warning box appears during validation itself, at the same time false is
                    // returned.
                    MessageBox.Show(errorinfo, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            return resultT;
        }
        /// <summary>
        /// ValidateDoubleValue
        /// </summary>
        /// <param name="e"></param>
        private static void ValidateDoubleValue(CellValueValidateEventArgs e, VALVARIADataTag tag)
        {
            // Double cells in data-tag columns are percentages from 0 to 100 inclusive. For
            // example, 100 passes while 100.5, -1 or non-numeric text fails. The column tag must
            // be a VALVARIADataTag.
            if ((e.Cell.Column.Tag as VALVARIADataTag).DataType == VALVARIADataColumnType.DataTag)
            {
                VALVARIADataRecord rd = (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;
                // If the record is null, Result is not touched, and the warning appears only if
                // Result was already false on entry.
                if (rd != null)
                {
                    if (rd.Tag is VALVARIADataTag && e.Value != null)
                    {
                        double b;
                        // double.TryParse here uses the current culture, as does ToString on the
                        // value.
                        if (double.TryParse(e.Value.ToString(), out b))
                        {
                            if (b < 0 || b > 100)
                            {
                                e.Result = false;
                            }
                        }
                        else
                        {
                            e.Result = false;
                        }
                    }
                    else
                    {
                        // A record without an VALVARIADataTag, or a null value, is also rejected. So
                        // clearing a data-tag cell through validation always raises the percent
                        // warning.
                        e.Result = false;
                    }
                }
                if (!e.Result)
                {
                    // The format arguments run lower limit, unit, upper limit, unit, the same
                    // order ValidateCellValue uses.
                    MessageBox.Show(string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, 0, "%", 100, "%"), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                // Other double cells are checked against the row's tag passed in, not the column
                // tag. A missing tag, instance or property returns with Result unchanged.
                if (tag == null)
                {
                    return;
                }
                if (tag.PropertyInstance == null || tag.PropertyInstance.Property == null)
                {
                    return;
                }
                if (e.Value != null)
                {
                    // A value that is not a double becomes an empty nullable rather than throwing,
                    // so HasValue is false and Result is left unchanged.
                    if ((e.Value as System.Nullable<double>).HasValue)
                    {
                        // The unit is resolved exactly as in ValidateCellValue, but unlike there,
                        // Result is set explicitly in both the failing and the passing case.
                        IValvariaUnitValue unitvalue = tag.PropertyInstance.UnitValue;
                        if (unitvalue == null && tag.PropertyInstance.UnitDimension != null)
                        {
                            if (string.IsNullOrEmpty(tag.PropertyParameter.UnitValue) && tag.PropertyInstance.Property != null && tag.PropertyInstance.Property.DefaultUnit != null)
                            {
                                unitvalue = tag.PropertyInstance.Property.DefaultUnit;
                            }
                            else
                            {
                                unitvalue = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                            }
                        }
                        string errorinfo = string.Empty;
                        if (unitvalue == null)
                        {
                            if ((e.Value as System.Nullable<double>).Value > tag.PropertyInstance.Property.UpperLimit ||
                                (e.Value as System.Nullable<double>).Value < tag.PropertyInstance.Property.LowerLimit)
                            {
                                errorinfo = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning,
                                    tag.PropertyInstance.Property.LowerLimit.ToString(),
                                    string.Empty,
                                    tag.PropertyInstance.Property.UpperLimit.ToString(),
                                    string.Empty);
                                e.Result = false;
                            }
                            else
                            {
                                // An in-range value is accepted explicitly, overriding any earlier
                                // false.
                                e.Result = true;
                            }
                        }
                        else
                        {
                            if (unitvalue.ConvertToSI((e.Value as System.Nullable<double>).Value) > tag.PropertyInstance.Property.UpperLimit ||
                                unitvalue.ConvertToSI((e.Value as System.Nullable<double>).Value) < tag.PropertyInstance.Property.LowerLimit)
                            {
                                var uu = unitvalue.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                                var ul = unitvalue.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);
                                errorinfo = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning,
                                    ul,
                                    unitvalue.Name,
                                    uu,
                                    unitvalue.Name);
                                e.Result = false;
                            }
                            else
                            {
                                // When converted to SI the value lies within the limits, so it is
                                // accepted.
                                e.Result = true;
                            }
                        }
                        if (!string.IsNullOrEmpty(errorinfo))
                        {
                            MessageBox.Show(errorinfo, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
        }
    }
}
