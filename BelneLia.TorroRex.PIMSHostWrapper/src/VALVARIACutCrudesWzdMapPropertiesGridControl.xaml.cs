/*
 * Shows an editable grid of property-mapping rows, floats a property-parameter editor or a unit
 * editor over the cell being edited, and adds right-click items to map, unmap or re-method a row.
 * The grid's data source is bound to the view model's Table. Each row is a VALVARIADataRecord
 * whose Tag, a VALVARIADataTag, holds the mapping state: PropertyInstance, PropertyParameter and a
 * CustomizedObject. Pasting, the Delete key and the three commands read or rewrite that tag, and
 * usually write a formatted description back into the AMProperty column. Many paths first require
 * the view model to be a SelectPropertiesViewModel and refresh the parameter editor from it before
 * showing it or after a mapping changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Presentation.Commands;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using System.Windows.Input;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Grid control for mapping properties.
    /// </summary>
    public class SelectPropertyGridControl : VALVARIACompositeEditorControl
    {
        #region Prpoerty Fields
        /// <summary>
        /// Header text for the add-property menu item. It is read from the resource class on each
        /// access rather than cached in a field.
        /// </summary>
        private static string TextMappingAddNewProperty
        {
            get
            {
                return VALVARIABasicScreensResource.TextMappingAddNewProperty;
            }
        }

        /// <summary>
        /// Header text for the add-method menu item. Like the property above, it is fetched from
        /// the resource class on every read.
        /// </summary>
        private static string TextMappingAddNewMethod
        {
            get
            {
                return VALVARIABasicScreensResource.TextMappingAddNewMethod;
            }
        }
        #endregion

        /// <summary>
        /// Wires the grid before any view model arrives. The binding path ViewModel.Table is
        /// resolved against this control, so the grid's data source follows whatever view model is
        /// assigned later. The two editors are registered under the keys "ParameterControl" and
        /// "UnitControl". Every later GetCompositeControl call in this class looks them up by those
        /// exact strings, so renaming one key without the others makes those lookups return null.
        /// </summary>
        public SelectPropertyGridControl()
        {
            // Set the data source of the GridControl.
            BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("ViewModel.Table")
            });

            // Some special setting to improve the performance of scrolling
            this.MainGrid.IsVerticalScrollDeferred = true;
            this.MainGrid.IsHorizontalScrollDeferred = true;
            this.MainGrid.AllowRecordFiltering = false;

            // The parameter editor is created with IsAllowChangeProperty on. Its component map,
            // lists, case and filter are only assigned later, by OnViewModelChanged,
            // InitializeParameterControl or UpdatePropertyParameterControl.
            this.InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl() { IsAllowChangeProperty = true });
            this.InsertCompositeControl("UnitControl", new VALVARIAUnitControl());
            // The context-menu, validation and paste hooks all work from the current row's
            // VALVARIADataTag or from the AMProperty column index in
            // VALVARIACutCrudesWzdMapPropertiesIndexes.
            this.MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            this.MainGrid.GridCellValidation += MainGrid_GridCellValidation;
            this.MainGrid.CellPasting += MainGrid_CellPasting;

            // KeyUp event handler for UI container to collect the key event
            this.KeyUp += VALVARIACutCrudesWizardMapPropertiesGridControl_KeyUp;

            // Commands must exist before the context menu first opens. The menu items take these
            // command properties by reference, and AddNewMethodMenuItem casts AddNewMethodCommand
            // to DelegateCommand and calls it, which would throw on a null command.
            InitializeCommands();
        }

        #region Public Methods
        /// <summary>
        /// Called when [view model changed].
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // When the new view model is null, the editors keep whatever the previous view model
            // gave them.
            if (newValue != null)
            {
                SelectPropertiesViewModel vm = newValue as SelectPropertiesViewModel;

                // Same refresh as InitializeParameterControl, run as soon as the view model is set
                // so the editor is filled before the first cell is adorned.
                VALVARIAPropertyParameterControl parameterControl = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
                if (parameterControl != null)
                {
                    parameterControl.ComponentMap = new VALVARIAComponentMap(vm.UnityContainer);
                    parameterControl.ComponentList = vm.GetComponentList();
                    parameterControl.CurrentCase = vm.ValvariaCase;
                    parameterControl.PropertyFilter = vm.PropFilter;
                    parameterControl.AvailableProperties = vm.GetAvailableProperties();

                    // Reset the PropertyList of parameterControl;
                    parameterControl.EmptyPropertyList();
                }

                // The unit editor only takes the property groups from the view model. Its per-cell
                // state comes from InitializeControl when a cell is adorned.
                VALVARIAUnitControl unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (unitControl != null)
                {
                    unitControl.GroupList = vm.GetPropertyGroup();
                }
            }
        }

        /// <summary>
        /// Called when [request adorning editor].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="BelneLia.TorroRex.UI.Infrastructure.RequestAdorningEditorRoutedEventArgs"/> instance containing the event data.</param>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            // Chooses which editor, if any, floats over the current cell. Nothing is chosen unless
            // the grid's current cell is in edit mode and its data column carries a Tag. Both
            // editors are then refreshed from the view model, and the adorned cell's column type
            // picks the branch. A writable Property cell gets the parameter editor. A Unit cell,
            // writable or read-only, gets the unit editor only if that editor reports CanShow.
            GridControl grid = sender as GridControl;
            if (grid == null)
            {
                return;
            }

            // Without a current row or cell data there is no host cell to attach an editor to.
            if (grid.CurrentCell.Row == null || grid.CurrentCell.Data == null)
            {
                return;
            }

            GridControlCell hostControl = grid.CurrentCell.Data.HostControl;

            // A cell that is only selected, not being edited, gets no adorning editor.
            if (!hostControl.IsInEditMode)
            {
                return;
            }

            // Columns whose data column has no Tag are not handled by either editor.
            if (hostControl.GridColumn.DataColumn.Tag == null)
            {
                return;
            }

            // Both editors are rebuilt on every edit, so each edit sees mappings added or removed
            // since the last one. The cost is a new VALVARIAComponentMap and fresh lists each
            // time.
            InitializeParameterControl();
            InitializeUnitControl();

            // For Property column of this page.
            if(VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Property) && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.ReadOnly))
            {
                // The cell's data context supplies the tag used to initialise the parameter
                // editor. A missing tag hides any open editor instead.
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    IValvariaCompositeControl editor = GetCompositeControl("ParameterControl");
                    if(editor != null)
                    {
                        editor.InitializeControl(tag);
                        // The editor is returned through e.AdorningEditor and tied to the host
                        // cell. CompositeControl_HideControl uses that cell later to end its edit.
                        e.AdorningEditor = editor as System.Windows.Controls.Control;
                        editor.AdorningCell = hostControl;

                        //Set no change property when Air = 1
                        AFAMUIProperty aFAMUIProperty = tag.CustomizedObject as AFAMUIProperty;
                        // For a row whose AFAMUIProperty description contains the text "Air = 1",
                        // the Property and Group elements are disabled. The rest of the editor
                        // stays as InitializeControl left it.
                        if (aFAMUIProperty != null && aFAMUIProperty.Descrption.Contains("Air = 1"))
                        {
                            editor.EnableElement(false, "Property");
                            editor.EnableElement(false, "Group");
                        }
                    }
                    else
                    {
                        // With no editor to show, any editor still open from an earlier cell is
                        // hidden and none is offered for this one.
                        this.AdorningEditorManager.HideEditor();
                        e.AdorningEditor = null;
                    }
                }
                else
                {
                    this.AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
            //Unit Contorl
            else if(VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Unit) && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.ReadOnly))
            {                
                // InitializeControl is called first with null, before the tag is read. When the
                // tag is missing, nothing else is set on e or on the editor.
                IValvariaCompositeControl editor = GetCompositeControl("UnitControl");
                editor.InitializeControl(null);
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    // Here AdorningCell is set before InitializeControl(tag), the reverse of the
                    // order in the Property branch.
                    editor.AdorningCell = hostControl;
                    editor.InitializeControl(tag);
                    VALVARIAUnitControl UintControl = editor as VALVARIAUnitControl;
                    // CanShow lets the unit editor decline the cell. When it declines,
                    // AdorningCell is cleared so the editor is not left bound to a cell it never
                    // appeared on.
                    if (UintControl != null && UintControl.CanShow())
                    {
                        e.AdorningEditor = UintControl;                        
                    }
                    else
                    {                       
                        e.AdorningEditor = null;
                        UintControl.AdorningCell = null;
                    }
                }
            }
            else if(VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.ReadOnly) && VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Unit))
            {
                IValvariaCompositeControl editor = GetCompositeControl("UnitControl");
                editor.InitializeControl(null);
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    editor.AdorningCell = hostControl;
                    editor.InitializeControl(tag);
                    VALVARIAUnitControl UintControl = editor as VALVARIAUnitControl;
                    if (UintControl != null && UintControl.CanShow())
                    {
                        e.AdorningEditor = UintControl;                        
                    }
                    else
                    {                        
                        e.AdorningEditor = null;
                        UintControl.AdorningCell = null;
                    }
                }
            }
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Initializes the parameter control.
        /// </summary>
        private void InitializeParameterControl()
        {
            // Refreshes the parameter editor from the current view model, the same work as the
            // first block of OnViewModelChanged. A view model of any other type leaves the editor
            // unchanged.
            SelectPropertiesViewModel vm = this.ViewModel as SelectPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            // GetAvailableProperties and GetComponentList are read again on each call, so changes
            // made through the dialogs appear on the next edit.
            VALVARIAPropertyParameterControl parameterControl = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
            if (parameterControl != null)
            {
                parameterControl.ComponentMap = new VALVARIAComponentMap(vm.UnityContainer);
                parameterControl.ComponentList = vm.GetComponentList();
                parameterControl.CurrentCase = vm.ValvariaCase;
                parameterControl.PropertyFilter = vm.PropFilter;
                parameterControl.AvailableProperties = vm.GetAvailableProperties();

                // Reset the PropertyList of parameterControl;
                parameterControl.EmptyPropertyList();
            }
        }

        /// <summary>
        /// Initializes the unit control.
        /// </summary>
        private void InitializeUnitControl()
        {
            // Only the unit editor's group list is refreshed here. Nothing happens when the view
            // model is not a SelectPropertiesViewModel.
            SelectPropertiesViewModel vm = this.ViewModel as SelectPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            VALVARIAUnitControl unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
            if (unitControl != null)
            {
                unitControl.GroupList = vm.GetPropertyGroup();
            }
        }

        /// <summary>
        /// Handles the HideControl event of the compositeControl.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BelneLia.TorroRex.UI.Infrastructure.VALVARIAHideControlEventArgs"/> instance containing the event data.</param>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // Ends edit mode on the cell the hiding editor was attached to, committing or
            // discarding according to isCommitChange. If no AdorningCell is set, as after the unit
            // editor declines, no cell's edit is ended.
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Defaults the context menu opening.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs"/> instance containing the event data.</param>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // Adds items to the grid's default context menu for the current row. A mapped row gets
            // a remove item, and an unmapped row gets an add-property item. The add-method item is
            // attempted for every row but is only added when a mapping exists.
            if (!(this.ViewModel is SelectPropertiesViewModel))
            {
                return;
            }

            GridControl grid = sender as GridControl;
            if (grid == null && grid.CurrentDataRow == null)
            {
                return;
            }

            // Rows not backed by a BindingDataRow, or whose data item or tag is of another type,
            // get no extra items.
            BindingDataRow bRow = grid.CurrentDataRow as BindingDataRow;
            if (bRow != null)
            {
                VALVARIADataRecord rd = bRow.DataItem as VALVARIADataRecord;
                if (rd == null)
                {
                    return;
                }
                VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
                if (tag == null)
                {
                    return;
                }

                // A non-null PropertyInstance is what marks a row as already mapped.
                if (tag.PropertyInstance != null)
                {
                    AddRemovePropertyMappingMenuItem(e, rd);
                }
                else
                {
                    AddNewPropertyMenuItem(e, rd);
                }
                // Called after either branch. For an unmapped row it returns without adding, so
                // such a row ends up with the single add-property item.
                AddNewMethodMenuItem(e, rd);
            }
        }

        /// <summary>
        /// Adds the remove property mapping menu item.
        /// </summary>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs"/> instance containing the event data.</param>
        /// <param name="rd">The rd.</param>
        private void AddRemovePropertyMappingMenuItem(DefaultContextMenuEventArgs e, VALVARIADataRecord rd)
        {
            // The guards repeat the caller's checks so the method also works when called alone.
            // The command parameter is the property instance, not the record;
            // RemovePropertyMapping later finds the row by matching that instance's uuid across
            // all records.
            if (rd == null)
            {
                return;
            }

            VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
            if (tag == null)
            {
                return;
            }

            IValvariaPropertyInstance ins = tag.PropertyInstance;
            if (ins == null)
            {
                return;
            }

            MenuItem removePropMenuItem = new MenuItem()
            {
                Command = RemovePropertyMappingCommand,
                Header = VALVARIABasicScreensResource.MenuItem_RemovePropertyMapping,
                CommandParameter = ins
            };
            removePropMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            e.DefaultContextMenu.Items.Add(removePropMenuItem);
        }

        /// <summary>
        /// Adds the new property menu item.
        /// </summary>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs"/> instance containing the event data.</param>
        /// <param name="rd">The rd.</param>
        private void AddNewPropertyMenuItem(DefaultContextMenuEventArgs e, VALVARIADataRecord rd)
        {
            // Unlike the remove item, the command parameter here is the whole record, because
            // AddNewProperty reads the row's code and description columns.
            if (rd == null)
            {
                return;
            }

            VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
            if (tag == null)
            {
                return;
            }

            MenuItem valvaRiaMenuItem = new MenuItem()
            {
                Command = AddNewPropertyCommand,
                Header = TextMappingAddNewProperty,
                CommandParameter = rd
            };

            e.DefaultContextMenu.Items.Add(valvaRiaMenuItem);
        }

        /// <summary>
        /// Adds the new method menu item.
        /// </summary>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs"/> instance containing the event data.</param>
        /// <param name="rd">The rd.</param>
        private void AddNewMethodMenuItem(DefaultContextMenuEventArgs e, VALVARIADataRecord rd)
        {
            if (rd == null)
            {
                return;
            }

            VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
            if (tag == null)
            {
                return;
            }

            if (tag.PropertyInstance == null)
            {
                return;
            }

            // The record is the parameter so CanExecuteAddNewMethodCommand can inspect the mapped
            // property. The item is disabled unless that property's group is "Index".
            MenuItem valvaRiaMenuItem = new MenuItem()
            {
                Command = AddNewMethodCommand,
                Header = TextMappingAddNewMethod,
                CommandParameter = rd
            };

            // After the item is added, RaiseCanExecuteChanged makes the bound menu item query
            // CanExecute again, so its enabled state matches this row rather than a previous one.
            e.DefaultContextMenu.Items.Add(valvaRiaMenuItem);

            (AddNewMethodCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Grids the control_ grid cell validation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.CellValueValidateEventArgs"/> instance containing the event data.</param>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            // Only edits in the AMProperty column, matched by display index, are validated. Edits
            // in other columns pass without e.Result being changed.
            if (e.Cell == null || e.Cell.Column == null)
            {
                return;
            }

            int colAMProperty = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;

            if (e.Cell.Column.DisplayIndex == colAMProperty)
            {
                ValidateAssayManagerPropName(e);
            }
        }

        /// <summary>
        /// Validates the name of the assay manager prop.
        /// </summary>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.CellValueValidateEventArgs"/> instance containing the event data.</param>
        private void ValidateAssayManagerPropName(CellValueValidateEventArgs e)
        {
            // The property name comes from the row's existing tag, not from the typed value, so
            // the exclusion test concerns the property already mapped on this row. CutYieldByVol
            // and CutYieldByWt may not both appear in the table. If this row is mapped to one of
            // them and any record is mapped to the other, the edit is refused with a warning.
            IEnumerable<VALVARIADataRecord> records = GetRecords(e);
            string propName = GetPropertyName(e);
            string anotherClaimPropName = string.Empty;

            // the mutual exlusion properties
            if (!string.IsNullOrEmpty(propName))
            {
                // For example, propName "CutYieldByVol" gives anotherClaimPropName "CutYieldByWt"
                // and the reverse. Any other name leaves anotherClaimPropName empty.
                if (propName == "CutYieldByVol")
                {
                    anotherClaimPropName = "CutYieldByWt";
                }

                if (propName == "CutYieldByWt")
                {
                    anotherClaimPropName = "CutYieldByVol";
                }
            }
            
            // A row mapped to one of the two yield properties never reaches the duplicate check,
            // even when the exclusion test passes. Only rows with another property, or with none,
            // go to CheckProperty.
            if (!string.IsNullOrEmpty(anotherClaimPropName))
            {
                if (GetAnotherYieldPropExistence(records, anotherClaimPropName))
                {
                    MessageBox.Show(string.Format(VALVARIABasicScreensResource.MessageYieldNotAllowCoexistence, propName), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // Setting e.Result to false rejects the cell value once the message box has
                    // closed.
                    e.Result = false;
                    return;
                }
            }
            else
            {
                // the duplicated properties verification
                CheckProperty(e);
            }
        }

        /// <summary>
        /// Checks the property.
        /// </summary>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.CellValueValidateEventArgs"/> instance containing the event data.</param>
        private void CheckProperty(CellValueValidateEventArgs e)
        {
            // Asks the view model, through its "GetPropertyInvalidType" command, whether the typed
            // name clashes with another row. The typed value is passed at parameter index 0 and
            // the row's table index at index 1, and the answer comes back in Results[0]. Only a
            // Duplicated code rejects the edit. An empty result, a result of another type or any
            // other code lets the value stand.
            if (e.Cell.Row != null && e.Cell.Row.DataTable != null)
            {
                string name = e.Value as string;
                // IndexOf gives the row's position within its data table, which becomes the second
                // command parameter.
                int rowId = e.Cell.Row.DataTable.Rows.IndexOf(e.Cell.Row);
                VALVARIACommandComplexResult cmdResult = new VALVARIACommandComplexResult();

                cmdResult.Parameters.Add(name);
                cmdResult.Parameters.Add(rowId);

                this.ViewModel.RunCommand("GetPropertyInvalidType", cmdResult);

                // Get result
                if (cmdResult.Results.Count > 0)
                {
                    if (cmdResult.Results[0] is PropertyInvalidType)
                    {
                        PropertyInvalidType code = (PropertyInvalidType)cmdResult.Results[0];
                        if (code == PropertyInvalidType.Duplicated)
                        {
                            VALVARIAMessageService.HandleMessage(VALVARIAPimsWrapperResource.WariningMsgDuplicatedProperty);
                            e.Result = false;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the records.
        /// </summary>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.CellValueValidateEventArgs"/> instance containing the event data.</param>
        /// <returns>return the tag records</returns>
        private static IEnumerable<VALVARIADataRecord> GetRecords(CellValueValidateEventArgs e)
        {
            // Returns null when the row's table is not a BindingDataTable or its ItemsSource is
            // not a sequence of VALVARIADataRecord. GetAnotherYieldPropExistence treats null as
            // "not found".
            IEnumerable<VALVARIADataRecord> records = null;
            BindingDataTable table = e.Cell.Row.DataTable as BindingDataTable;
            if (table != null)
            {
                records = table.ItemsSource as IEnumerable<VALVARIADataRecord>;
            }
            return records;
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.CellValueValidateEventArgs"/> instance containing the event data.</param>
        /// <returns>return the property name</returns>
        private static string GetPropertyName(CellValueValidateEventArgs e)
        {
            // Falls back to an empty string at any missing link. ValidateAssayManagerPropName
            // treats an empty name as "not a yield property" and goes on to the duplicate check.
            string propertyName = string.Empty;
            BindingDataRow row = e.Cell.Row as BindingDataRow;
            if (row != null)
            {
                VALVARIADataRecord record = row.DataItem as VALVARIADataRecord;
                if (record != null)
                {
                    VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                    if (tag != null && tag.PropertyParameter != null)
                    {
                        propertyName = tag.PropertyParameter.PropertyName;
                    }
                }
            }
            return propertyName;
        }

        /// <summary>
        /// Gets the another Yield Percentage property is exist or not.
        /// </summary>
        /// <param name="records">records</param>
        /// <param name="anotherPropName">base on property, the relative Yield Percentage property </param>
        /// <returns>return another Yield Percentage exist or not</returns>
        private static bool GetAnotherYieldPropExistence(IEnumerable<VALVARIADataRecord> records, string anotherPropName)
        {
            // Returns false for an empty name or a null sequence without scanning. Otherwise the
            // scan stops at the first record whose tag's PropertyParameter.PropertyName equals
            // anotherPropName. The comparison is exact and case-sensitive.
            bool exist = false;
            if (!string.IsNullOrEmpty(anotherPropName))
            {
                if (records != null)
                {
                    if (records.FirstOrDefault(new System.Func<VALVARIADataRecord, bool>(x =>
                    {
                        VALVARIADataTag tag = x.Tag as VALVARIADataTag;
                        if (tag != null && tag.PropertyParameter != null)
                        {
                            if (tag.PropertyParameter.PropertyName != null && tag.PropertyParameter.PropertyName == anotherPropName)
                            {
                                return true;
                            }
                        }
                        return false;
                    })) != null)
                    {
                        exist = true;
                    }
                }
            }
            return exist;
        }

        /// <summary>
        /// Grids the control_ cell pasting.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.CellPastingEventArgs"/> instance containing the event data.</param>
        private void MainGrid_CellPasting(object sender, CellPastingEventArgs e)
        {
            // Pasting into AMProperty only accepts clipboard data stored under the
            // "ClipboardGridCellData" format. Plain text or any other format shows a warning and
            // sets e.Result to false. With that format present, the value at ClipboardRowIndex and
            // ClipboardColumnIndex is taken from the copied records and copied into the target
            // row's tag. Its description string then becomes the cell value. Pastes into other
            // columns are not touched.
            if (e.Cell.Column.DisplayIndex == VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty)
            {
                if (Clipboard.ContainsData("ClipboardGridCellData"))
                {
                    //Copy propertyMapping value from CutBlend Property Map Tab
                    ClipboardGridCellData clipboardData = Clipboard.GetData("ClipboardGridCellData") as ClipboardGridCellData;
                    // Both indexes must fall inside the copied data. For example,
                    // ClipboardRowIndex 2 needs at least three DataRecords. When either index is
                    // out of range, nothing is copied and e.Result is left as it came in.
                    if (clipboardData != null && clipboardData.DataRecords.Count > e.ClipboardRowIndex && clipboardData.DataRecords[e.ClipboardRowIndex].DataColumns.Count > e.ClipboardColumnIndex)
                    {
                        VALVARIAPropertyParameter par = clipboardData.DataRecords[e.ClipboardRowIndex].DataColumns[e.ClipboardColumnIndex] as VALVARIAPropertyParameter;
                        GridControl grid = sender as GridControl;
                        if (grid != null)
                        {                            
                            BindingDataRow row = e.Cell.Row as BindingDataRow;                            
                            if (row != null)
                            {
                                VALVARIADataRecord rd = row.DataItem as VALVARIADataRecord;
                                if (rd != null)
                                {
                                    CopyPropertyMapping(rd, par);
                                    // The description is built with null units here, whereas
                                    // RemovePropertyMapping and UpdateValvariaDataTagInRecord pass
                                    // the case's CurrentUnits.
                                    e.Cell.Value = VALVARIAUtility.GetDescriptionStringFromParameter(par, null);
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextInvalidPropertyMappingInformation, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    e.Result = false;
                }
            }
        }

        /// <summary>
        /// Copy the propertyMapping to tag value
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="par"></param>
        private void CopyPropertyMapping(VALVARIADataRecord rd, VALVARIAPropertyParameter par)
        {
            // Copies into the row's existing PropertyParameter object rather than assigning a new
            // one, so other holders of that object see the pasted values. A row with no parameter
            // gets a fresh VALVARIAPropertyParameter first. A record whose tag is not a
            // VALVARIADataTag is left unchanged.
            VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
            if (tag != null)
            {
                if (tag.PropertyParameter == null)
                {
                    tag.PropertyParameter = new VALVARIAPropertyParameter();                    
                }
                tag.PropertyParameter.Copy(par);
            }
        }

        /// <summary>
        /// Removes the pim map properties (key up event handler for delete key).
        /// Users cannot delete the property in the first two columns.
        /// They need to change its value to empty to delete the entire row.        
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void VALVARIACutCrudesWizardMapPropertiesGridControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Handles Delete in the AMProperty column. For a mapped row, a message shows the row's
            // code from the PropertyCode column and the remove command's execute method then runs.
            // For an unmapped row, only the AMProperty text is emptied. The floating editor is
            // hidden in both cases. The handler is attached to this control's KeyUp, which bubbles
            // up from the focused element, so sender is this control.
            if (e.Key != Key.Delete)
            {
                return;
            }
            SelectPropertyGridControl page = sender as SelectPropertyGridControl;
            if (page == null)
            {
                return;
            }
            GridControl grid = page.MainGrid;
            if (grid == null)
            {
                return;
            }
            int col = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
            // Delete pressed in any other column is ignored here.
            if (grid.CurrentCell == null || grid.CurrentCell.Column.DisplayIndex != col)
            {
                return;
            }
            DataRow row = grid.CurrentDataRow;
            if (row == null)
            {
                return;
            }
            BindingDataRow bRow = row as BindingDataRow;
            if (bRow == null)
            {
                return;
            }
            VALVARIADataRecord rd = bRow.DataItem as VALVARIADataRecord;
            if (rd == null)
            {
                return;
            }
            VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
            if (tag == null)
            {
                return;
            }

            IValvariaPropertyInstance ins = tag.PropertyInstance;
            if (ins != null)
            {
                int propCol = VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyCode;
                string PIMSTag = rd[propCol] as string;
                // The message only informs the user. MessageBoxButton.OK offers no way to cancel,
                // so the removal always follows.
                MessageBox.Show(string.Format(VALVARIABasicScreensResource.TextDeletePropertyMapping, PIMSTag), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                ExecuteRemovePropertyMappingCommand(ins);
            }
            else
            {
                // For an unmapped row the tag is not touched; only the displayed AMProperty value
                // is cleared.
                rd[col] = string.Empty;
            }            
            this.AdorningEditorManager.HideEditor();            
        }
        #endregion

        #region Commands
        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            // Each command pairs an execute method with a can-execute method. The remove and
            // add-property checks always return true, so those menu items are always enabled.
            // Add-method depends on the mapped property's group.
            RemovePropertyMappingCommand = new DelegateCommand<object>(this.ExecuteRemovePropertyMappingCommand, this.CanExecuteRemovePropertyMappingCommand);
            AddNewPropertyCommand = new DelegateCommand<object>(this.ExecuteAddNewPropertyCommand, this.CanExecuteAddNewPropertyCommand);
            AddNewMethodCommand = new DelegateCommand<object>(this.ExecuteAddNewMethodCommand, this.CanExecuteAddNewMethodCommand);
        }

        #region RemovePropertyMappingCommand

        /// <summary>
        /// Gets the remove property mapping command.
        /// </summary>
        /// <value>The remove property mapping command.</value>
        public ICommand RemovePropertyMappingCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Executes the remove property mapping command.
        /// </summary>
        /// <param name="args">The args.</param>
        private void ExecuteRemovePropertyMappingCommand(object args)
        {
            // Accepts only an IValvariaPropertyInstance, which is what the remove menu item and
            // the Delete key pass. After the matching row is cleared, the parameter editor is
            // refreshed so its lists reflect the removal.
            IValvariaPropertyInstance ins = args as IValvariaPropertyInstance;
            if (ins == null)
            {
                return;
            }
            RemovePropertyMapping(ins);
            UpdatePropertyParameterControl();
        }

        /// <summary>
        /// Removes the property mapping.
        /// </summary>
        /// <param name="ins">The ins.</param>
        private void RemovePropertyMapping(IValvariaPropertyInstance ins)
        {
            // Finds the row by comparing PropertyInstance.uuid values with object.Equals, so the
            // instance passed in need not be the same object as the row's; only the first match is
            // cleared. The row keeps its tag object but gets a null instance and a parameter built
            // from a null instance in the case's current units, linked back to the row. Its
            // AMProperty text is then regenerated. Tables whose ItemsSource is not an
            // ObservableCollection are left unchanged.
            SelectPropertiesViewModel svm = this.ViewModel as SelectPropertiesViewModel;
            if (svm == null)
            {
                return;
            }
            BindingDataTable table = svm.Table as BindingDataTable;
            if (table != null)
            {
                ObservableCollection<VALVARIADataRecord> records = table.ItemsSource as ObservableCollection<VALVARIADataRecord>;
                if (records != null)
                {
                    VALVARIADataRecord rd = records.FirstOrDefault(x => ((x.Tag != null) && (x.Tag is VALVARIADataTag) && ((x.Tag as VALVARIADataTag).PropertyInstance != null) && object.Equals((x.Tag as VALVARIADataTag).PropertyInstance.uuid, ins.uuid)));
                    if (rd != null)
                    {
                        //set new valvariaDataTag
                        VALVARIADataTag valvariaDataTag = rd.Tag as VALVARIADataTag;
                        if (valvariaDataTag != null)
                        {
                            valvariaDataTag.PropertyInstance = null;
                            valvariaDataTag.PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, svm.ValvariaCase.CurrentUnits);
                            valvariaDataTag.PropertyParameter.Record = rd;
                        }

                        int col = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
                        string str = VALVARIAUtility.GetDescriptionStringFromParameter((rd.Tag as VALVARIADataTag).PropertyParameter, svm.ValvariaCase.CurrentUnits);
                        rd[col] = str;

                        // Remaind the user if remove the Assay Input properties
                        if (VALVARIAPimsHostWrapperUtility.IsAssayInputProperty(ins.Property.Name, svm.ValvariaPropertyList))
                        {
                            svm.RemindUserReimport = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether this instance can execute remove property mapping command.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute remove property mapping command; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteRemovePropertyMappingCommand(object args)
        {
            // Always enabled; ExecuteRemovePropertyMappingCommand does its own type check on the
            // argument.
            return true;
        }

        #endregion

        #region AddNewPropertyCommand

        /// <summary>
        /// Gets the add new property command.
        /// </summary>
        /// <value>The add new property command.</value>
        public ICommand AddNewPropertyCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Executes the add new property command.
        /// </summary>
        /// <param name="args">The args.</param>
        private void ExecuteAddNewPropertyCommand(object args)
        {
            // Opens the new-property dialog for the given row, then refreshes the parameter editor
            // so a property created in the dialog becomes selectable there.
            if (!(this.ViewModel is SelectPropertiesViewModel))
            {
                return;
            }
            VALVARIADataRecord record = args as VALVARIADataRecord;
            if (record != null)
            {
                AddNewProperty(record);
                UpdatePropertyParameterControl();
            }
        }
       
        /// <summary>
        /// add a new property for row From Pims Property Mapping
        /// </summary>
        /// <param name="record">row</param>
        public void AddNewProperty(VALVARIADataRecord record)
        {
            // Seeds the dialog with the row's PropertyCode and PropertyDescription values and
            // shows it modally. Afterwards the PIMSTag is read back from data.CommonControlData,
            // which may hold a different value from the one passed in. ShowDialog's return value
            // is not consulted, so the update runs however the dialog closed. A tag that matches
            // no property yields no instance, and then the row is left unchanged.
            SelectPropertiesViewModel svm = this.ViewModel as SelectPropertiesViewModel;
            if (svm == null)
            {
                return;
            }

            int propCol = VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyCode;
            int descCol = VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyDescription;

            string PIMSTag = record[propCol] as string;
            string propDescription = record[descCol] as string;
            
            VALVARIANewPropertyDialogData data = new VALVARIANewPropertyDialogData(svm.UnityContainer, svm.EventAggregator)
            {
                PIMSTag = PIMSTag,
                Name = propDescription
            };
            Window win = new VALVARIANewPropertyDialog(data);
            // Owning the dialog by the application's main window keeps it above that window, and
            // CenterOwner places it over the window's centre.
            win.Owner = Application.Current.MainWindow;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ShowDialog();
            PIMSTag = data.CommonControlData.PIMSTag;
            UpdateValvariaDataTagInRecord(record, PIMSTag);
        }

        /// <summary>
        /// Updates the valvaria data tag PROPERTY INSTANCE.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <param name="tag">The tag.</param>
        private void UpdateValvariaDataTagInRecord(VALVARIADataRecord record, string tag)
        {
            // Builds a property instance from the PIMS tag. If the row carries an AFAMUIProperty
            // as CustomizedObject, the instance is stored on it, its details are copied back into
            // it, and the row's tag is rebuilt from it. The AMProperty text is then redrawn from
            // the tag's current PropertyParameter, so a row without an AFAMUIProperty only has its
            // text redrawn.
            SelectPropertiesViewModel vm = this.ViewModel as SelectPropertiesViewModel;
            if (vm == null)
            {
                return;
            }
           
            IValvariaPropertyInstance ins = CreatePropertyInstanceByPimsTag(tag);
            if (ins != null)
            {            
                // The order matters. The UI property is updated from the instance before the tag
                // is rebuilt, because AddOrUpdateValvariaDataTagToRecord reads PropertyUnit,
                // ParameterValue and ParameterUnit from it.
                AFAMUIProperty uiProperty = GetUIPropertyFromRecord(record);
                if (uiProperty != null)
                {
                    uiProperty.PropertyInstance = ins;

                    // Update AFAMUIProperty by the propertyInstance created before
                    UpdateUIPropertyByPropertyInstance(ins, uiProperty);
                    
                    // update record's tag from uiProperty
                    UpdateValvariaDataTagToRecord(uiProperty, record);
                }
                int col = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
                VALVARIADataTag recordTag = record.Tag as VALVARIADataTag;
                if (recordTag != null)
                {
                    record[col] = VALVARIAUtility.GetDescriptionStringFromParameter(recordTag.PropertyParameter, vm.ValvariaCase.CurrentUnits);
                }
            }
        }

        /// <summary>
        /// Creates the property instance by pims tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>return the IValvariaPropertyInstance</returns>
        private IValvariaPropertyInstance CreatePropertyInstanceByPimsTag(string tag)
        {
            // Looks up the property by PIMSTag in the view model's property list and fills a
            // VALVARIAPropertyInstanceInfo from its defaults. The info is then turned into an
            // instance for the current case and unit table. No match returns null.
            SelectPropertiesViewModel vm = this.ViewModel as SelectPropertiesViewModel;
            if (vm == null)
            {
                return null;
            }

            IValvariaPropertyInstance ins = null;            
            IValvariaProperty pro = vm.ValvariaPropertyList.FindByPIMSTag(tag);
            if (pro != null)
            {
                VALVARIAPropertyInstanceInfo info = new VALVARIAPropertyInstanceInfo
                {
                    PIMSTag = tag,
                    PropertyName = pro.Name,
                    PropertyUnit = pro.UnitDimensionName,
                    ParameterValue = pro.ParameterDefaultValue.ToString(),
                    ParameterUnit = pro.ParameterUnitDimensionName,
                    Method = pro.EstimationMethod
                };
                // Distillation properties take the property's Method in place of the
                // EstimationMethod set just above.
                if (pro.GroupName == "Distillation")
                {
                    info.Method = pro.Method;
                }
                ins = ReCutUtilities.CreatePropertyInstanceByInfo(vm.ValvariaCase, vm.ValvariaUnitTable, info);
            }
            return ins;
        }

        /// <summary>
        /// for each newPropertycontrol,update the uiPeoperty from PropertyInstance created before
        /// </summary>
        /// <param name="ins"></param>
        /// <param name="uiProperty"></param>
        private static void UpdateUIPropertyByPropertyInstance(IValvariaPropertyInstance ins, AFAMUIProperty uiProperty)
        {
            // The UI property's fields are taken from the info read back out of the built
            // instance, not from the info used to create it.
            VALVARIAPropertyInstanceInfo info = ReCutUtilities.GetPropertyInstanceInfoByPropertyInstance(ins);
            uiProperty.Tag = info.PIMSTag;
            uiProperty.PropertyName = info.PropertyName;
            uiProperty.PropertyUnit = info.PropertyUnit;
            uiProperty.ParameterValue = info.ParameterValue;
            uiProperty.ParameterUnit = info.ParameterUnit;
            uiProperty.Method = info.Method;
        }

        /// <summary>
        /// update record's tag from uiProperty
        /// </summary>
        /// <param name="UIProperty"></param>
        /// <param name="dr"></param>
        private void UpdateValvariaDataTagToRecord(AFAMUIProperty UIProperty, VALVARIADataRecord dr)
        {
            // A thin forwarder; all the tag-building logic is in
            // AddOrUpdateValvariaDataTagToRecord.
            AddOrUpdateValvariaDataTagToRecord(UIProperty, dr);
        }

        /// <summary>
        /// update record's tag from uiProperty
        /// </summary>
        /// <param name="UIProperty"></param>
        /// <param name="dr"></param>
        private void AddOrUpdateValvariaDataTagToRecord(AFAMUIProperty UIProperty, VALVARIADataRecord dr)
        {
            // Rebuilds the row's tag from the UI property. The data type becomes NeedMapping, and
            // the parameter is created from the instance in the case's current units and linked
            // back to the row. Fields from the UI property then override parts of that parameter.
            // The UI property itself is stored as CustomizedObject, which is where
            // GetUIPropertyFromRecord and the "Air = 1" check in MainGrid_RequestAdorningEditor
            // find it.
            SelectPropertiesViewModel vm = this.ViewModel as SelectPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            IValvariaUnitSet caseUnitSet = vm.ValvariaCase.CurrentUnits;
            // A tag that is not a VALVARIADataTag, including null, is replaced by a new empty one.
            if (!(dr.Tag is VALVARIADataTag))
            {
                dr.Tag = new VALVARIADataTag();
            }

            VALVARIADataTag RdTag = dr.Tag as VALVARIADataTag;
            RdTag.DataType = VALVARIADataColumnType.NeedMapping;

            IValvariaPropertyInstance propertyInstance = null;
            if (UIProperty != null)
            {
                propertyInstance = UIProperty.PropertyInstance;
            }

            RdTag.PropertyInstance = propertyInstance;
            RdTag.PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(propertyInstance, caseUnitSet);
            RdTag.Case = vm.ValvariaCase;
            RdTag.PropertyParameter.Record = dr;
          
            // The overrides below need both the instance and its property definition. If either is
            // missing, the parameter stays as GetPropertyParameterFromInstance built it.
            if (UIProperty != null && UIProperty.PropertyInstance != null && UIProperty.PropertyInstance.Property != null)
            {
                RdTag.PropertyParameter.PropertyName = UIProperty.PropertyInstance.Property.Name;

                if (UIProperty.PropertyInstance.UnitValue != null)
                {
                    RdTag.PropertyParameter.UnitValue = UIProperty.PropertyInstance.UnitValue.Name;
                }

                // When both UnitValue and UnitDimension are set, the UI property's PropertyUnit
                // wins because it is assigned second.
                if (UIProperty.PropertyInstance.UnitDimension != null)
                {
                    RdTag.PropertyParameter.UnitValue = UIProperty.PropertyUnit;
                }

                // ParameterValue is replaced only when the text parses as a double, using the
                // current culture, and the property's parameter type is not String. For example,
                // "350" on a numeric property sets 350.0, while "abc" keeps the value built from
                // the instance.
                double d = double.NaN;
                if (double.TryParse(UIProperty.ParameterValue, out d)
                        && UIProperty.PropertyInstance.Property.ParameterType != ValvariaValueType.String)
                {
                    RdTag.PropertyParameter.ParameterValue = d;
                }

                if (UIProperty.PropertyInstance.Property.ParameterUnitDimensionName != null)
                {
                    RdTag.PropertyParameter.ParameterUnitValue = UIProperty.ParameterUnit;
                }

                // For the "GC Properties" group the raw text is also kept as ParameterObjectValue,
                // even when it did not parse as a number.
                if (string.Equals(UIProperty.PropertyInstance.Property.GroupName, "GC Properties"))
                {
                    RdTag.PropertyParameter.ParameterObjectValue = UIProperty.ParameterValue;
                }                
                
                // Distillation rows store the instance's Method as CurveType. For other groups the
                // method is copied only when it is one of the property's EstimationMethods; an
                // unlisted method keeps the parameter's Method as built.
                if (string.Equals(UIProperty.PropertyInstance.Property.GroupName, "Distillation"))
                {
                    RdTag.PropertyParameter.CurveType = UIProperty.PropertyInstance.Method;
                }                
                else if (!string.IsNullOrEmpty(UIProperty.PropertyInstance.Method)
                    && UIProperty.PropertyInstance.Property.EstimationMethods.Contains(UIProperty.PropertyInstance.Method))
                {
                    RdTag.PropertyParameter.Method = UIProperty.PropertyInstance.Method;
                }
            }
            // Assigned even when UIProperty is null, in which case CustomizedObject becomes null.
            RdTag.CustomizedObject = UIProperty;
        }

        /// <summary>
        /// Gets the valvaria UI property from record.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <returns>return AFAMUIProperty</returns>
        private static AFAMUIProperty GetUIPropertyFromRecord(VALVARIADataRecord record)
        {
            // Returns null when the tag is missing or its CustomizedObject is not an
            // AFAMUIProperty. UpdateValvariaDataTagInRecord then skips the tag rebuild.
            AFAMUIProperty UIProperty = null;
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag != null)
            {
                UIProperty = tag.CustomizedObject as AFAMUIProperty;
            }
            return UIProperty;
        }

        /// <summary>
        /// Update property parameter control when a new Property in added, update the property group list and property list
        /// </summary>
        private void UpdatePropertyParameterControl()
        {
            // The same refresh as InitializeParameterControl, run after a mapping is added or
            // removed so the editor's available properties match the table.
            SelectPropertiesViewModel vm = this.ViewModel as SelectPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            VALVARIAPropertyParameterControl parameterControl = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
            if (parameterControl != null)
            {
                parameterControl.ComponentMap = new VALVARIAComponentMap(vm.UnityContainer);
                parameterControl.ComponentList = vm.GetComponentList();
                parameterControl.CurrentCase = vm.ValvariaCase;
                parameterControl.PropertyFilter = vm.PropFilter;
                parameterControl.AvailableProperties = vm.GetAvailableProperties();

                // Reset the PropertyList of parameterControl;
                parameterControl.EmptyPropertyList();
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute add new property command] the specified args.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute add new property command] the specified args; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteAddNewPropertyCommand(object args)
        {
            // Always enabled; ExecuteAddNewPropertyCommand checks the view model type and the
            // argument itself.
            return true;
        }

        #endregion

        #region AddNewMethodCommand

        /// <summary>
        /// Gets the add new method command.
        /// </summary>
        /// <value>The add new method command.</value>
        public ICommand AddNewMethodCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Executes the add new method command.
        /// </summary>
        /// <param name="args">The args.</param>
        private void ExecuteAddNewMethodCommand(object args)
        {
            // Unlike the add and remove paths, the parameter editor is not refreshed after a
            // method is added.
            VALVARIADataRecord record = args as VALVARIADataRecord;
            if (record != null)
            {
                AddNewMethod(record);
            }
        }

        /// <summary>
        /// Add a new method for selected property
        /// </summary>
        /// <param name="record">row</param>
        private void AddNewMethod(VALVARIADataRecord record)
        {
            // Resolves the view model registered as "VALVARIAPropertyManagerViewModel" from the
            // container and runs its "EditMethodFromRecut" command, passing the mapped property's
            // name as input. A non-empty string in OutParameters is taken as the chosen method: it
            // is stored on the row's PropertyParameter and the AMProperty text is redrawn. An
            // empty or non-string result leaves the row unchanged.
            SelectPropertiesViewModel vm = this.ViewModel as SelectPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            IValvariaPropertyInstance propertyInstances = GetPropertyInstanceFromRecord(record);
            if (propertyInstances != null)
            {
                IValvariaViewModel pm = vm.UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPropertyManagerViewModel");
                string propertyName = propertyInstances.Property.Name;
                VALVARIACommandRunner cmdrunner = new VALVARIACommandRunner
                {
                    InputParameters = propertyName
                };
                pm.RunCommand("EditMethodFromRecut", cmdrunner);

                // If the method has changed, save the new value in the record.
                string method = cmdrunner.OutParameters as string;
                VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                if (tag != null && !string.IsNullOrEmpty(method))
                {
                    tag.PropertyParameter.Method = method;
                    int col = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
                    // Update the record
                    record[col] = VALVARIAUtility.GetDescriptionStringFromParameter(tag.PropertyParameter, null);
                }
            }
        }

        /// <summary>
        /// Gets the property instance from record.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <returns>return IValvariaPropertyInstance</returns>
        private static IValvariaPropertyInstance GetPropertyInstanceFromRecord(VALVARIADataRecord record)
        {
            // Null for rows without a VALVARIADataTag or without a mapping, which makes
            // AddNewMethod do nothing.
            IValvariaPropertyInstance result = null;
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag != null)
            {
                result = tag.PropertyInstance;
            }
            return result;
        }

        /// <summary>
        /// Determines whether this instance [can execute add new method command] the specified args.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute add new method command] the specified args; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteAddNewMethodCommand(object args)
        {
            // Enabled only for a mapped row whose property's GroupName is exactly "Index",
            // compared case-sensitively. A missing record, tag or instance returns false.
            VALVARIADataRecord record = args as VALVARIADataRecord;
            if (record == null)
            {
                return false;
            }

            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag == null)
            {
                return false;
            }

            IValvariaPropertyInstance ins = tag.PropertyInstance;
            if (ins == null)
            {
                return false;
            }

            return string.Equals(ins.Property.GroupName, "Index");
        }
        #endregion
        #endregion

        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {            
            // No handling of its own; the data-source change is passed straight to the base class.
            base.MainGrid_DataSourceChanged(sender, e);            
        }
    }
}
