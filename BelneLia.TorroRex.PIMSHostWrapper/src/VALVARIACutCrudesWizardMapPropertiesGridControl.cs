/*
 * Edits a grid of records, each of which can be mapped to a property instance, and floats two
 * inline editors over cells: one for property parameters and one for units. The constructor binds
 * the grid to ViewModel.Table, registers the editors under the keys "ParameterControl" and
 * "UnitControl", hooks the context-menu, validation, paste and key handlers, and builds three
 * commands. Each row is a VALVARIADataRecord whose Tag, a VALVARIADataTag, holds the
 * PropertyInstance and PropertyParameter. Edits, pastes, Delete presses and commands all change
 * that tag and then rebuild the display text in the AMProperty column. Most members cast ViewModel
 * to VALVARIACutCrudesWizardMapPropertiesViewModel and return early when it is another type.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// MainGrid, ViewModel, InsertCompositeControl, GetCompositeControl and AdorningEditorManager
    /// come from outside this class; the overrides below hook the adorning-editor request, editor
    /// hiding, view-model change and data-source change handlers.
    /// </summary>
    public class VALVARIACutCrudesWizardMapPropertiesGridControl : VALVARIACompositeEditorControl
    {
        #region Local Properties

        /// <summary>
        /// Menu headers are read from the resource class on every access rather than stored, so
        /// they follow whatever the resource returns at the time the menu opens.
        /// </summary>
        private static string TextMappingAddNewProperty {get { return VALVARIABasicScreensResource.TextMappingAddNewProperty; }}
        private static string TextMappingAddNewMethod { get { return VALVARIABasicScreensResource.TextMappingAddNewMethod; } }

        #endregion

        #region Init
        /// <summary>
        /// Setup order matters: the editors must be inserted before OnViewModelChanged or
        /// MainGrid_RequestAdorningEditor look them up by key, and InitializeCommands must run
        /// before any context menu is built, because the menu items read the command properties.
        /// </summary>
        public VALVARIACutCrudesWizardMapPropertiesGridControl()
        {
            //Init DataGrid datasource
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });

            //Init Datagrid display
            MainGrid.IsVerticalScrollDeferred = true;
            MainGrid.IsHorizontalScrollDeferred = true;
            //set record filter to default, just show rows without header. 
            MainGrid.AllowRecordFiltering = false;

            //Init Composite Control
            InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl() { IsAllowChangeProperty = true });
            // The key strings given here are the only link to these editors; every later
            // GetCompositeControl call repeats the same literals, so the keys must stay in step.
            InsertCompositeControl("UnitControl", new VALVARIAUnitControl());

            // None of these handlers is unhooked anywhere in this class.
            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            MainGrid.GridCellValidation += MainGrid_GridCellValidation;
            MainGrid.CellPasting += MainGrid_CellPasting;
            // The Delete handler is on the control's own KeyUp rather than the grid's, so it sees
            // key releases that bubble up from the grid and its cells.
            KeyUp += VALVARIACutCrudesWizardMapPropertiesGridControl_KeyUp;
            InitializeCommands();
        }

        /// <summary>
        /// Pushes the new view model's components, case, property filter, available properties and
        /// property groups into both editors; oldValue is not used, and a null newValue changes
        /// nothing.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIACutCrudesWizardMapPropertiesViewModel vm = newValue as VALVARIACutCrudesWizardMapPropertiesViewModel;
                VALVARIAPropertyParameterControl ctlPara = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
                if (ctlPara != null)
                {
                    // A fresh component map is built from the view model's Unity container each
                    // time, and EmptyPropertyList runs only after AvailableProperties has been
                    // assigned.
                    ctlPara.ComponentMap = new VALVARIAComponentMap(vm.UnityContainer);
                    ctlPara.ComponentList = vm.GetComponentList();
                    ctlPara.CurrentCase = vm.ValvariaCase;
                    ctlPara.PropertyFilter = vm.PropFilter;
                    ctlPara.AvailableProperties = vm.GetAvailableProperties();
                    ctlPara.EmptyPropertyList();
                }

                VALVARIAUnitControl ctlUnit = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (ctlUnit != null)
                {
                    // Only the group list goes to the unit editor here; the per-cell state comes
                    // later from InitializeControl in MainGrid_RequestAdorningEditor.
                    ctlUnit.GroupList = vm.GetPropertyGroup();
                }
            }
        }

        /// <summary>
        /// Chooses which inline editor, if any, floats over the cell being edited by setting
        /// e.AdorningEditor. Property cells that are not Value cells get the parameter editor. The
        /// two later branches give the unit editor to every LabUOM cell not already taken by the
        /// property branch. Any other cell leaves e.AdorningEditor as it arrived.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender,
            RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;
            if (grid == null)
            {
                return;
            }

            // The guards below require a current cell with a row and data, a host control in edit
            // mode, and a column whose DataColumn.Tag is set; failing any of them returns without
            // touching e.AdorningEditor.
            var cell = grid.CurrentCell;
            if (cell.Row == null || cell.Data == null)
            {
                return;
            }

            GridControlCell hostControl = cell.Data.HostControl;
            if (hostControl == null || !hostControl.IsInEditMode)
            {
                return;
            }

            if (hostControl.GridColumn.DataColumn.Tag == null)
            {
                return;
            }

            // Both editors are reloaded from the view model on every request, so they reflect
            // properties added or removed by the commands since the last edit.
            InitializeParameterControl();
            InitializeUnitControl();
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Property)
                && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Value))
            {
                // The cell's data context is the tag that the editor is initialised from; without
                // it no editor is attached.
                VALVARIADataTag dataTag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (dataTag != null)
                {
                    IValvariaCompositeControl ctlPara = GetCompositeControl("ParameterControl");
                    if (ctlPara != null)
                    {
                        // InitializeControl runs before the editor is handed to the grid, and the
                        // host cell is recorded on the editor as its AdorningCell.
                        ctlPara.InitializeControl(dataTag);
                        e.AdorningEditor = ctlPara as Control;
                        ctlPara.AdorningCell = hostControl;
                        var customizeObject = dataTag.CustomizedObject as AFAMUIProperty;
                        // Rows whose customized AFAMUIProperty description contains the text "Air
                        // = 1" open with the editor's Property and Group elements disabled,
                        // leaving only the other elements editable.
                        if (customizeObject != null && customizeObject.Descrption.Contains("Air = 1"))
                        {
                            ctlPara.EnableElement(false, "Property");
                            ctlPara.EnableElement(false, "Group");
                        }
                    }
                    else
                    {
                        // With no parameter editor registered, any editor still showing is hidden
                        // and none is attached.
                        AdorningEditorManager.HideEditor();
                        e.AdorningEditor = null;
                    }
                }
                else
                {
                    // A property cell without a data tag is treated the same way: the current
                    // editor is hidden and none is attached.
                    AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.LabUOM)
                     && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Value))
            {
                IValvariaCompositeControl ctlUnit = GetCompositeControl("UnitControl");
                // The unit editor is initialised with null first, and then, only when the cell has
                // a tag, it is bound to the host cell and initialised again with that tag.
                ctlUnit.InitializeControl(null);
                VALVARIADataTag dataTag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (dataTag != null)
                {
                    ctlUnit.AdorningCell = hostControl;
                    ctlUnit.InitializeControl(dataTag);
                    VALVARIAUnitControl unitControl = ctlUnit as VALVARIAUnitControl;
                    // CanShow is read after initialising with this cell's tag, so it judges the
                    // current cell; when it is false the editor is neither shown nor left bound to
                    // the host cell.
                    if (unitControl != null && unitControl.CanShow())
                    {
                        e.AdorningEditor = unitControl;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        unitControl.AdorningCell = null;
                    }
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Value)
                     && VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.LabUOM))
            {
                // This branch repeats the steps of the LabUOM branch above, for cells that are
                // both Value and LabUOM.
                IValvariaCompositeControl ctlUnit = GetCompositeControl("UnitControl");
                ctlUnit.InitializeControl(null);
                VALVARIADataTag dataTag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (dataTag != null)
                {
                    ctlUnit.AdorningCell = hostControl;
                    ctlUnit.InitializeControl(dataTag);
                    VALVARIAUnitControl unitControl = ctlUnit as VALVARIAUnitControl;
                    if (unitControl != null && unitControl.CanShow())
                    {
                        e.AdorningEditor = unitControl;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        unitControl.AdorningCell = null;
                    }
                }
            }

        }


        /// <summary>
        /// Reloads the parameter editor from the current view model; the body matches
        /// UpdatePropertyParameterControl and the parameter half of OnViewModelChanged, so a change
        /// in what the editor needs must be made in all three places.
        /// </summary>
        private void InitializeParameterControl()
        {
            VALVARIACutCrudesWizardMapPropertiesViewModel vm = ViewModel as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            VALVARIAPropertyParameterControl ctlPara = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
            if (ctlPara != null)
            {
                ctlPara.ComponentMap = new VALVARIAComponentMap(vm.UnityContainer);
                ctlPara.ComponentList = vm.GetComponentList();
                ctlPara.CurrentCase = vm.ValvariaCase;
                ctlPara.PropertyFilter = vm.PropFilter;
                ctlPara.AvailableProperties = vm.GetAvailableProperties();
                ctlPara.EmptyPropertyList();
            }
        }

        /// <summary>
        /// Reloads only the property group list into the unit editor, the same step
        /// OnViewModelChanged performs.
        /// </summary>
        private void InitializeUnitControl()
        {
            VALVARIACutCrudesWizardMapPropertiesViewModel vm = ViewModel as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            VALVARIAUnitControl ctlUnit = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
            if (ctlUnit != null)
            {
                ctlUnit.GroupList = vm.GetPropertyGroup();
            }
        }

        /// <summary>
        /// When an inline editor closes, edit mode on its host cell is ended, committing or
        /// discarding the edit as isCommitChange says; without a host cell nothing happens.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Extends the grid's default context menu for the current row. A row whose tag already has
        /// a property instance gets Remove Property Mapping; any other row gets Add New Property.
        /// AddNewMethodMenuItem then adds its entry only for mapped rows. Rows that are not a
        /// BindingDataRow holding a VALVARIADataRecord with a VALVARIADataTag get no extra items.
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            if (!(ViewModel is VALVARIACutCrudesWizardMapPropertiesViewModel))
            {
                return;
            }

            var grid = sender as GridControl;
            if (grid == null && grid.CurrentDataRow == null)
            {
                return;
            }

            var row = grid.CurrentDataRow as BindingDataRow;
            if (row != null)
            {
                var record = row.DataItem as VALVARIADataRecord;
                if (record == null)
                {
                    return;
                }
                var tag = record.Tag as VALVARIADataTag;
                if (tag == null)
                {
                    return;
                }
                if (tag.PropertyInstance!=null)
                {
                    AddRemovePropertyMappingMenuItem(e, record);
                }
                else
                {
                    AddNewPropertyMenuItem(e, record);
                }

                AddNewMethodMenuItem(e, record);
            }
        }

        /// <summary>
        /// The menu item carries the property instance itself as its command parameter, which is
        /// the type ExecuteRemovePropertyMappingCommand accepts; the record is used only to reach
        /// that instance.
        /// </summary>
        private void AddRemovePropertyMappingMenuItem(DefaultContextMenuEventArgs e, VALVARIADataRecord rd)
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

            IValvariaPropertyInstance ins = tag.PropertyInstance;
            if (ins == null)
            {
                return;
            }

            var MenuItem = new MenuItem
            {
                Command = RemovePropertyMappingCommand,
                Header = VALVARIABasicScreensResource.MenuItem_RemovePropertyMapping,
                CommandParameter = ins
            };
            MenuItem.HorizontalAlignment = HorizontalAlignment.Left;
            e.DefaultContextMenu.Items.Add(MenuItem);
        }

        /// <summary>
        /// For unmapped rows the parameter is the whole record, because AddNewProperty reads the
        /// row's code and description cells from it.
        /// </summary>
        private void AddNewPropertyMenuItem(DefaultContextMenuEventArgs e, VALVARIADataRecord rd)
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
            var MenuItem = new MenuItem
            {
                Command = AddNewPropertyCommand,
                Header = TextMappingAddNewProperty,
                CommandParameter = rd
            };
            e.DefaultContextMenu.Items.Add(MenuItem);

        }


        /// <summary>
        /// Added only for rows that already have a property instance.
        /// </summary>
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

            var MenuItem = new MenuItem
            {
                Command = AddNewMethodCommand,
                Header = TextMappingAddNewMethod,
                CommandParameter = rd
            };
            // Raising CanExecuteChanged after the item is added makes the menu re-query
            // CanExecuteAddNewMethodCommand, which enables the item only for properties in the
            // "Index" group; the cast holds because InitializeCommands creates a
            // DelegateCommand<object>.
            e.DefaultContextMenu.Items.Add(MenuItem);

            ((DelegateCommand<object>)AddNewMethodCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only edits in the AMProperty column are checked; other columns pass unchanged. A failed
        /// check sets e.Result to false.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            if (e.Cell == null || e.Cell.Column == null)
            {
                return;
            }
            int codeIndex = VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyCode;
            int propIndex = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
            if (e.Cell.Column.DisplayIndex == propIndex)
            {
                ValidateAssayManagerPropName(e);
            }
        } 
        #endregion

        #region Validation

        /// <summary>
        /// The name checked is the one already on the row's tag, not the incoming e.Value. For
        /// CutYieldByVol or CutYieldByWt, the edit fails if any record carries the other name of
        /// that pair. For example, editing a CutYieldByWt row while another row maps CutYieldByVol
        /// shows the message and fails. A yield name with no partner present passes without
        /// CheckProperty, and every other name goes to CheckProperty.
        /// </summary>
        private void ValidateAssayManagerPropName(CellValueValidateEventArgs e)
        {
            IEnumerable<VALVARIADataRecord> records = GetRecords(e);
            string propName = GetPropertyName(e);
            string anotherPropName = string.Empty;
            if (!string.IsNullOrEmpty(propName))
            {
                if (propName == "CutYieldByVol")
                {
                    anotherPropName = "CutYieldByWt";
                }
                if (propName == "CutYieldByWt")
                {
                    anotherPropName = "CutYieldByVol";
                }
            }
            if (!string.IsNullOrEmpty(anotherPropName))
            {
                bool existence = GetAnotherYieldPropExistence(records, anotherPropName);
                if (existence)
                {
                    // The message is formatted with the row's own yield name, and a warning box is
                    // shown before the result is set.
                    MessageBox.Show(string.Format(VALVARIABasicScreensResource.MessageYieldNotAllowCoexistence, propName),
                                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    e.Result = false;
                    return;
                }
            }
            else
            {
                CheckProperty(e);
            }
        }

        /// <summary>
        /// Asks the view model, through its GetPropertyInvalidType command, whether e.Value is an
        /// invalid property code at this row; the code and the row index go into Parameters in that
        /// order. Only a first result of PropertyInvalidType.Duplicated fails the edit. Any other
        /// result, an empty result list, or a row without a table lets the edit pass.
        /// </summary>
        private void CheckProperty(CellValueValidateEventArgs e)
        {
            if (e.Cell.Row!=null&&e.Cell.Row.DataTable!=null)
            {
                // A non-string value becomes null here, and that null is what the command receives
                // as the code.
                string propCode = e.Value as string;
                // The index is the row's position in its data table's Rows collection, which is
                // what the view model is given to locate the row.
                int rowIndex = e.Cell.Row.DataTable.Rows.IndexOf(e.Cell.Row);
                VALVARIACommandComplexResult cmResult = new VALVARIACommandComplexResult();
                cmResult.Parameters.Add(propCode);
                cmResult.Parameters.Add(rowIndex);
                ViewModel.RunCommand("GetPropertyInvalidType", cmResult);
                if (cmResult.Results.Count > 0 && cmResult.Results[0] is PropertyInvalidType)
                {
                    PropertyInvalidType type = (PropertyInvalidType)cmResult.Results[0];
                    if (type == PropertyInvalidType.Duplicated)
                    {
                        VALVARIAMessageService.HandleMessage(VALVARIAPimsWrapperResource.WariningMsgDuplicatedProperty);
                        e.Result = false;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Returns the table's ItemsSource when the table is a BindingDataTable whose source is a
        /// sequence of VALVARIADataRecord, and null otherwise; GetAnotherYieldPropExistence treats
        /// null as no records.
        /// </summary>
        private static IEnumerable<VALVARIADataRecord> GetRecords(CellValueValidateEventArgs e)
        {
            IEnumerable<VALVARIADataRecord> records = null;
            BindingDataTable localDt = e.Cell.Row.DataTable as BindingDataTable;
            if (localDt != null)
            {
                records = localDt.ItemsSource as IEnumerable<VALVARIADataRecord>;
            }
            return records;
        }

        /// <summary>
        /// Reads the property name from the parameter on the edited row's tag. A missing row,
        /// record, tag or parameter gives an empty string, which sends ValidateAssayManagerPropName
        /// straight to CheckProperty.
        /// </summary>
        private static string GetPropertyName(CellValueValidateEventArgs e)
        {
            string propName = string.Empty;
            BindingDataRow changedRow = e.Cell.Row as BindingDataRow;
            if (changedRow != null)
            {
                VALVARIADataRecord record = changedRow.DataItem as VALVARIADataRecord;
                if (record != null)
                {
                    VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                    if ((tag != null) && (tag.PropertyParameter != null))
                    {
                        propName = tag.PropertyParameter.PropertyName;
                    }
                }
            }
            return propName;
        }

        /// <summary>
        /// True when any record's tag has a parameter whose PropertyName equals anotherPropName;
        /// false for an empty name or null records. FirstOrDefault stops at the first matching
        /// record.
        /// </summary>
        private static bool GetAnotherYieldPropExistence(IEnumerable<VALVARIADataRecord> records, string anotherPropName)
        {
            bool existence = false;
            if (!string.IsNullOrEmpty(anotherPropName))
            {
                if (records != null)
                {
                    if (records.FirstOrDefault(x =>
                    {
                        var tag = x.Tag as VALVARIADataTag;
                        if (tag != null && tag.PropertyParameter!=null && tag.PropertyParameter.PropertyName!=null&& tag.PropertyParameter.PropertyName == anotherPropName)
                        {
                            return true;
                        }

                        return false;
                    })!=null)
                    {
                        existence = true;
                    }

                }
            }
            return existence;
        }

        #endregion

        #region Copy&Paste

        /// <summary>
        /// Handles paste into the AMProperty column only. When the clipboard holds
        /// "ClipboardGridCellData", the item at the pasted row and column indexes is taken as a
        /// VALVARIAPropertyParameter, copied into the target record's tag, and the cell text is
        /// rebuilt from it. Indexes beyond the copied data are skipped without a message. Without
        /// that clipboard format a warning is shown and the paste fails, so plain text cannot be
        /// pasted into this column.
        /// </summary>
        private void MainGrid_CellPasting(object sender, CellPastingEventArgs e)
        {
            if (e.Cell.Column.DisplayIndex == VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty)
            {
                if (Clipboard.ContainsData("ClipboardGridCellData"))
                {
                    var gridClipboardData = Clipboard.GetData("ClipboardGridCellData") as ClipboardGridCellData;
                    // Both bounds are checked before indexing: the row index against DataRecords
                    // and the column index against that record's DataColumns.
                    if (gridClipboardData != null && gridClipboardData.DataRecords.Count > e.ClipboardRowIndex
                        && gridClipboardData.DataRecords[e.ClipboardRowIndex].DataColumns.Count > e.ClipboardColumnIndex)
                    {
                        var par = gridClipboardData.DataRecords[e.ClipboardRowIndex].DataColumns[e.ClipboardColumnIndex] as VALVARIAPropertyParameter;
                        //Handle Same Case
                        var grid = sender as GridControl;
                        if (grid != null && grid.CurrentCell != null)
                        {
                            var row = e.Cell.Row as BindingDataRow;
                            if (row != null)
                            {
                                var record = row.DataItem as VALVARIADataRecord;
                                if (record != null)
                                {
                                    CopyPropertyMapping(record, par);
                                    // The cell text is built with no unit set passed in, whereas
                                    // RemovePropertyMapping and UpdateValvariaDataTagInRecord pass
                                    // the case's current units.
                                    e.Cell.Value =VALVARIAUtility.GetDescriptionStringFromParameter(par, null);
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(VALVARIABasicScreensResource.TextInvalidPropertyMappingInformation, VALVARIAShellResource.Shell_ProductName,
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    e.Result = false;
                }
            }
        }

        /// <summary>
        /// The parameter object already on the tag is kept and filled through Copy, and a tag
        /// without one gets a new parameter first; records whose Tag is not a VALVARIADataTag are
        /// left as they are.
        /// </summary>
        private void CopyPropertyMapping(VALVARIADataRecord rd, VALVARIAPropertyParameter par)
        {
            var dataTag = rd.Tag as VALVARIADataTag;
            if (dataTag != null)
            {
                if (dataTag.PropertyParameter == null)
                {
                    dataTag.PropertyParameter = new VALVARIAPropertyParameter();
                }
                dataTag.PropertyParameter.Copy(par);
            }
        }

        #endregion

        /// <summary>
        /// Delete on an AMProperty cell clears that row's mapping. For a mapped row, a message
        /// naming the row's property code is shown, and the mapping is then removed through the
        /// same path as the context-menu command. An unmapped row just has its AMProperty cell set
        /// to an empty string. Other keys and other columns are ignored, and any open inline editor
        /// is hidden at the end.
        /// </summary>
        private void VALVARIACutCrudesWizardMapPropertiesGridControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
            {
                return;
            }
            VALVARIACutCrudesWizardMapPropertiesGridControl control = sender as VALVARIACutCrudesWizardMapPropertiesGridControl;
            if (control == null)
            {
                return;
            }

            GridControl grid = control.MainGrid;
            if (grid == null)
            {
                return;
            }

            var currentColumnDisplayIndex = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
            if (grid.CurrentCell == null || grid.CurrentCell.Column.DisplayIndex != currentColumnDisplayIndex)
            {
                return;
            }

            DataRow row = grid.CurrentDataRow;
            if (row == null)
            {
                return;
            }

            var rowData = row as BindingDataRow;
            if (rowData == null)
            {
                return;
            }
            VALVARIADataRecord record = rowData.DataItem as VALVARIADataRecord;
            if (record == null)
            {
                return;
            }
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag == null)
            {
                return;
            }
            IValvariaPropertyInstance ins = tag.PropertyInstance;
            if (ins != null)
            {
                int ndexPropertyCode = VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyCode;
                // The property code is read before the mapping is removed, so the message can
                // still name it.
                string propCode = record[ndexPropertyCode] as string;
                MessageBox.Show(string.Format(VALVARIABasicScreensResource.TextDeletePropertyMapping, propCode),
                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                ExecuteRemovePropertyMappingCommand(ins);
            }
            else
            {
                // The same AMProperty constant serves as both the grid display index and the
                // record column index, here and in the other handlers, so the two orders must
                // agree for this column.
                record[currentColumnDisplayIndex] = string.Empty;
            }
            AdorningEditorManager.HideEditor();
        }

        #region Commands Relative

        /// <summary>
        /// Creates the three commands as DelegateCommand&lt;object&gt;; AddNewMethodMenuItem casts
        /// AddNewMethodCommand back to that type, so the type here must not change.
        /// </summary>
        private void InitializeCommands()
        {
            RemovePropertyMappingCommand = new DelegateCommand<object>(ExecuteRemovePropertyMappingCommand, CanExecuteRemovePropertyMappingCommand);
            AddNewPropertyCommand = new DelegateCommand<object>(ExecuteAddNewPropertyCommand, CanExecuteAddNewPropertyCommand);
            AddNewMethodCommand = new DelegateCommand<object>(ExecuteAddNewMethodCommand, CanExecuteAddNewMethodCommand);
        }

        /// <summary>
        /// Bound to the Remove Property Mapping menu item; its parameter is the
        /// IValvariaPropertyInstance to unmap.
        /// </summary>
        public ICommand RemovePropertyMappingCommand { get; private set; }

        /// <summary>
        /// Removes the property mapping command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void ExecuteRemovePropertyMappingCommand(object args)
        {
            // Parameters of any other type are ignored. After removal, the parameter editor is
            // reloaded so its lists match the view model again.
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
            VALVARIACutCrudesWizardMapPropertiesViewModel vm = ViewModel as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            // The record to clear is found in the table's ObservableCollection by comparing the
            // instance uuid with Equals, not by reference. Other ItemsSource types are not
            // searched, and only the first match is cleared.
            var baseDataTable = vm.Table as BindingDataTable;
            if (baseDataTable != null)
            {
                var records = baseDataTable.ItemsSource as ObservableCollection<VALVARIADataRecord>;
                if (records != null)
                {
                    var rd = records.FirstOrDefault(x => x.Tag != null && x.Tag is VALVARIADataTag
                                                         && (x.Tag as VALVARIADataTag).PropertyInstance != null
                                                         && Equals((x.Tag as VALVARIADataTag).PropertyInstance.uuid, ins.uuid));
                    if (rd != null)
                    {
                        var tag = rd.Tag as VALVARIADataTag;
                        if (tag != null)
                        {
                            // Unmapping sets the instance to null, replaces the parameter with one
                            // generated from a null instance in the case's current units, and
                            // links it back to the record, as AddOrUpdateValvariaDataTagToRecord
                            // does for a row without an instance.
                            tag.PropertyInstance = null;
                            tag.PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null,vm.ValvariaCase.CurrentUnits);
                            tag.PropertyParameter.Record = rd;
                        }
                        int index = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
                        // The AMProperty text is regenerated from the new, unmapped parameter.
                        string propDesc = VALVARIAUtility.GetDescriptionStringFromParameter((rd.Tag as VALVARIADataTag).PropertyParameter, vm.ValvariaCase.CurrentUnits);
                        rd[index] = propDesc;
                        // If the removed property counts as an assay input in the view model's
                        // property list, RemindUserReimport is set on the view model; nothing in
                        // this class resets it.
                        if (VALVARIAPimsHostWrapperUtility.IsAssayInputProperty(ins.Property.Name, vm.ValvariaPropertyList))
                        {
                            vm.RemindUserReimport = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute remove property mapping command] the specified args.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        private bool CanExecuteRemovePropertyMappingCommand(object args)
        {
            // Always enabled; the menu only offers this item for rows that have an instance.
            return true;
        }


        /// <summary>
        /// Bound to the Add New Property menu item for unmapped rows; its parameter is the record.
        /// </summary>
        public ICommand AddNewPropertyCommand { get; private set; }

        /// <summary>
        /// Does nothing unless ViewModel is the expected type and the parameter is a record; after
        /// a property is added, the parameter editor is reloaded.
        /// </summary>
        private void ExecuteAddNewPropertyCommand(object args)
        {
            if (!(ViewModel is VALVARIACutCrudesWizardMapPropertiesViewModel))
            {
                return;
            }

            VALVARIADataRecord rd = args as VALVARIADataRecord;
            if (rd != null)
            {
                AddNewProperty(rd);
                UpdatePropertyParameterControl();
            }
        }


        /// <summary>
        /// Adds the new property.
        /// </summary>
        /// <param name="record">The record.</param>
        public void AddNewProperty(VALVARIADataRecord record)
        {
            // Opens a modal new-property dialog, owned by and centred on the main window,
            // prefilled with the row's property code as the PIMS tag and its description as the
            // name. ShowDialog's result is not read. The PIMS tag found in
            // dialogData.CommonControlData after the dialog closes goes to
            // UpdateValvariaDataTagInRecord, which maps the row only when that tag matches a known
            // property.
            VALVARIACutCrudesWizardMapPropertiesViewModel vm = ViewModel as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (vm == null)
            {
                return;
            }
            int indexPropertyCode = VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyCode;
            int indexPropertyDescription = VALVARIACutCrudesWzdMapPropertiesIndexes.PropertyDescription;
            string propCode = record[indexPropertyCode] as string;
            string propDesc = record[indexPropertyDescription] as string;

            VALVARIANewPropertyDialogData dialogData = new VALVARIANewPropertyDialogData(vm.UnityContainer, vm.EventAggregator)
            {
                PIMSTag = propCode,
                Name = propDesc
            };

            Window dialog = new VALVARIANewPropertyDialog(dialogData);
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowDialog();
            propCode = dialogData.CommonControlData.PIMSTag;
            UpdateValvariaDataTagInRecord(record, propCode);
        }

        /// <summary>
        /// Builds a property instance for the tag, and leaves the record unchanged when none
        /// matches. Otherwise the record's AFAMUIProperty, if it has one, receives the instance,
        /// its display fields are refreshed, and the data tag is rebuilt from it. The AMProperty
        /// text is then rebuilt from the tag's parameter in the case's current units.
        /// </summary>
        private void UpdateValvariaDataTagInRecord(VALVARIADataRecord record, string tag)
        {
            VALVARIACutCrudesWizardMapPropertiesViewModel vm = ViewModel as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (vm == null)
            {
                return;
            }
            IValvariaPropertyInstance propIns = CreatePropertyInstanceByPimsTag(tag);
            if (propIns != null)
            {
                AFAMUIProperty uiProperty = GetUIPropertyFromRecord(record);
                if (uiProperty != null)
                {
                    uiProperty.PropertyInstance = propIns;
                    UpdateUIPropertyByPropertyInstance(propIns, uiProperty);
                    UpdateValvariaDataTagToRecord(uiProperty, record);
                }
                int index = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
                var recordTag = record.Tag as VALVARIADataTag;
                if (recordTag != null)
                {
                    record[index] = VALVARIAUtility.GetDescriptionStringFromParameter(recordTag.PropertyParameter, vm.ValvariaCase.CurrentUnits);
                }
            }
        }

        /// <summary>
        /// Looks up the tag in the view model's property list and fills an info object from the
        /// property's name, units, default parameter value as text and estimation method. For the
        /// "Distillation" group, the property's Method replaces the estimation method.
        /// ReCutUtilities turns the info into an instance for the current case and unit table.
        /// Returns null when no property has that tag.
        /// </summary>
        private IValvariaPropertyInstance CreatePropertyInstanceByPimsTag(string tag)
        {
            VALVARIACutCrudesWizardMapPropertiesViewModel vm = ViewModel as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (vm == null)
            {
                return null;
            }

            IValvariaPropertyInstance ins = null;
            IValvariaProperty prop = vm.ValvariaPropertyList.FindByPIMSTag(tag);
            if (prop != null)
            {
                var propInfo = new VALVARIAPropertyInstanceInfo
                {
                    PIMSTag = tag,
                    PropertyName = prop.Name,
                    PropertyUnit = prop.UnitDimensionName,
                    ParameterValue = prop.ParameterDefaultValue.ToString(),
                    ParameterUnit = prop.ParameterUnitDimensionName,
                    Method = prop.EstimationMethod
                };
                if (prop.GroupName == "Distillation")
                {
                    propInfo.Method = prop.Method;
                }
                ins = ReCutUtilities.CreatePropertyInstanceByInfo(vm.ValvariaCase, vm.ValvariaUnitTable, propInfo);
            }
            return ins;
        }

        /// <summary>
        /// Copies display fields onto the UI property from the info that ReCutUtilities derives
        /// from the instance; the PIMS tag goes into the UI property's Tag.
        /// </summary>
        private static void UpdateUIPropertyByPropertyInstance(IValvariaPropertyInstance ins, AFAMUIProperty uiProperty)
        {
            var propInfo = ReCutUtilities.GetPropertyInstanceInfoByPropertyInstance(ins);
            uiProperty.Tag = propInfo.PIMSTag;
            uiProperty.PropertyName = propInfo.PropertyName;
            uiProperty.PropertyUnit = propInfo.PropertyUnit;
            uiProperty.ParameterValue = propInfo.ParameterValue;
            uiProperty.ParameterUnit = propInfo.ParameterUnit;
            uiProperty.Method = propInfo.Method;
        }

        /// <summary>
        /// Delegates to AddOrUpdateValvariaDataTagToRecord and adds no behaviour of its own.
        /// </summary>
        private void UpdateValvariaDataTagToRecord(AFAMUIProperty UIProperty, VALVARIADataRecord dr)
        {
            AddOrUpdateValvariaDataTagToRecord(UIProperty, dr);
        }

        /// <summary>
        /// Rebuilds the record's data tag from the UI property. A record without a VALVARIADataTag
        /// gets a new one. The tag's type becomes ValueAndLabUOM, its parameter is regenerated from
        /// the instance in the case's current units and linked back to the record, and the UI
        /// property is stored as CustomizedObject. With a null UI property or instance, the tag
        /// ends up unmapped.
        /// </summary>
        private void AddOrUpdateValvariaDataTagToRecord(AFAMUIProperty UIProperty, VALVARIADataRecord dr)
        {
            VALVARIACutCrudesWizardMapPropertiesViewModel vm = ViewModel as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            IValvariaUnitSet unitSet = vm.ValvariaCase.CurrentUnits;
            if (!(dr.Tag is VALVARIADataTag))
            {
                dr.Tag = new VALVARIADataTag();
            }

            var tag = dr.Tag as VALVARIADataTag;
            tag.DataType = VALVARIADataColumnType.ValueAndLabUOM;

            IValvariaPropertyInstance ins = null;
            if (UIProperty != null)
            {
                ins = UIProperty.PropertyInstance;
            }
            tag.PropertyInstance = ins;
            tag.PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(ins, unitSet);
            tag.Case = vm.ValvariaCase;
            tag.PropertyParameter.Record = dr;
            // Values from the UI property override the generated parameter only when the instance
            // has a Property.
            if (UIProperty != null && UIProperty.PropertyInstance != null && UIProperty.PropertyInstance.Property != null)
            {
                tag.PropertyParameter.PropertyName = UIProperty.PropertyInstance.Property.Name;
                if (UIProperty.PropertyInstance.UnitValue != null)
                {
                    tag.PropertyParameter.UnitValue = UIProperty.PropertyInstance.UnitValue.Name;
                }

                // When the instance has a unit dimension, the UI property's unit text replaces the
                // unit value name set just above, so the order of these two checks decides which
                // value wins.
                if (UIProperty.PropertyInstance.UnitDimension != null)
                {
                    tag.PropertyParameter.UnitValue = UIProperty.PropertyUnit;
                }
                double value = double.NaN;
                // The parameter value is taken only when the text parses as a double and the
                // property has a parameter type. For example, "2.5" on a property whose
                // ParameterType is None leaves the generated value in place.
                if (double.TryParse(UIProperty.ParameterValue, out value)
                    && UIProperty.PropertyInstance.Property.ParameterType != ValvariaValueType.None)
                {
                    tag.PropertyParameter.ParameterValue = value;
                }

                if (UIProperty.PropertyInstance.Property.ParameterUnitDimensionName != null)
                {
                    tag.PropertyParameter.ParameterUnitValue = UIProperty.ParameterUnit;
                }

                // Properties in the "GC Properties" group also keep the raw parameter text as the
                // object value.
                if (string.Equals(UIProperty.PropertyInstance.Property.GroupName, "GC Properties"))
                {
                    tag.PropertyParameter.ParameterObjectValue = UIProperty.ParameterValue;
                }

                // For "Distillation" properties the method goes into CurveType. Other properties
                // set Method only when the instance's method is non-empty and appears in the
                // property's EstimationMethods.
                if (string.Equals(UIProperty.PropertyInstance.Property.GroupName, "Distillation"))
                {
                    tag.PropertyParameter.CurveType = UIProperty.PropertyInstance.Method;
                }
                else if (!string.IsNullOrEmpty(UIProperty.PropertyInstance.Method) && UIProperty.PropertyInstance.Property.EstimationMethods.Contains(UIProperty.PropertyInstance.Method))
                {
                    tag.PropertyParameter.Method = UIProperty.PropertyInstance.Method;
                }
            }
            tag.CustomizedObject = UIProperty;
        }

        /// <summary>
        /// Returns null when the record has no data tag or its customized object is not an
        /// AFAMUIProperty.
        /// </summary>
        private static AFAMUIProperty GetUIPropertyFromRecord(VALVARIADataRecord record)
        {
            AFAMUIProperty UIProperty = null;
            var tag = record.Tag as VALVARIADataTag;
            if (tag != null)
            {
                UIProperty = tag.CustomizedObject as AFAMUIProperty;
            }
            return UIProperty;
        }

        /// <summary>
        /// Runs after each add or remove so that the parameter editor's component list, case,
        /// filter and available properties match the view model; the body is the same as
        /// InitializeParameterControl.
        /// </summary>
        private void UpdatePropertyParameterControl()
        {
            VALVARIACutCrudesWizardMapPropertiesViewModel vm = ViewModel as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            VALVARIAPropertyParameterControl ctlPara = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
            if (ctlPara != null)
            {
                ctlPara.ComponentMap = new VALVARIAComponentMap(vm.UnityContainer);
                ctlPara.ComponentList = vm.GetComponentList();
                ctlPara.CurrentCase = vm.ValvariaCase;
                ctlPara.PropertyFilter = vm.PropFilter;
                ctlPara.AvailableProperties = vm.GetAvailableProperties();
                ctlPara.EmptyPropertyList();
            }
        }

        /// <summary>
        /// Always enabled; the menu only offers this item for rows without an instance.
        /// </summary>
        private bool CanExecuteAddNewPropertyCommand(object args)
        {
            return true;
        }


        /// <summary>
        /// Bound to the Add New Method menu item; enabled only for mapped properties in the "Index"
        /// group.
        /// </summary>
        public ICommand AddNewMethodCommand { get; private set; }

        private void ExecuteAddNewMethodCommand(object args)
        {
            VALVARIADataRecord rd = args as VALVARIADataRecord;
            if (rd != null)
            {
                AddNewMethod(rd);
            }
        }


        /// <summary>
        /// Resolves the view model registered under VALVARIAPropertyManagerViewModel from the Unity
        /// container and runs its EditMethodFromRecut command with the property name as input. A
        /// non-empty string result becomes the tag parameter's method, and the AMProperty text is
        /// rebuilt with no unit set passed in. An empty or non-string result leaves the record
        /// unchanged.
        /// </summary>
        private void AddNewMethod(VALVARIADataRecord record)
        {
            VALVARIACutCrudesWizardMapPropertiesViewModel vm = ViewModel as VALVARIACutCrudesWizardMapPropertiesViewModel;
            if (vm == null)
            {
                return;
            }

            IValvariaPropertyInstance ins = GetPropertyInstanceFromRecord(record);
            if (ins != null)
            {
                var propVm = vm.UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPropertyManagerViewModel");
                string propertyName=ins.Property.Name;
                VALVARIACommandRunner cmRunner=new VALVARIACommandRunner();
                cmRunner.InputParameters = propertyName;
                propVm.RunCommand("EditMethodFromRecut",cmRunner);
                string method=cmRunner.OutParameters as string;

                VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                if (tag != null && !string.IsNullOrEmpty(method))
                {
                    tag.PropertyParameter.Method = method;
                    var index = VALVARIACutCrudesWzdMapPropertiesIndexes.AMProperty;
                    record[index] = VALVARIAUtility.GetDescriptionStringFromParameter(tag.PropertyParameter, null);
                }
            }
        }

        /// <summary>
        /// Returns null when the record's Tag is not a VALVARIADataTag, and otherwise the tag's
        /// instance, which may itself be null.
        /// </summary>
        private static IValvariaPropertyInstance GetPropertyInstanceFromRecord(VALVARIADataRecord record)
        {
            IValvariaPropertyInstance prop = null;

            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag != null)
            {
                prop = tag.PropertyInstance;
            }
            return prop;
        }

        /// <summary>
        /// Enabled only when the parameter is a record whose tag has an instance whose property
        /// group is exactly "Index"; string.Equals compares ordinally, so a group written as
        /// "index" fails.
        /// </summary>
        private bool CanExecuteAddNewMethodCommand(object args)
        {
            VALVARIADataRecord rd = args as VALVARIADataRecord;
            if (rd == null)
            {
                return false; ;
            }

            VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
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

        /// <summary>
        /// Called when [main grid datasource changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.EventArgs.DataSourceChangedEventArgs"/> instance containing the event data.</param>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // Passes straight to the base handler; data-source changes get no handling in this
            // class.
            base.MainGrid_DataSourceChanged(sender, e);
        }

        #endregion
    }
}
