/*
 * Drives an editable grid whose rows come from the view model's Table and sends every domain
 * question to the view model as a named RunCommand call. Each call passes a
 * VALVARIACommandGeneralResult, with the input in Parameter and the answer read back from Result.
 * The view model follows DataContext; when a matching one arrives, the component picker is set up
 * and the data is built. Column headers are chosen whenever the data source changes. The context
 * menu removes selected micro cut or pure component rows. Cell edits are checked by column kind,
 * and description cells of pure component rows are edited through the component picker shown as an
 * adorning editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Utility.ValidationRules;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIACutInfoOfMicroCutGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Each part of the setup is wired here, so the commands exist before the context menu
        /// handler can hand them to the menu builder.
        /// </summary>
        public VALVARIACutInfoOfMicroCutGridControl()
        {
            InitAndBindViewModel();
            InitCommands();

            // The same picker instance is configured when a view model arrives, shown as the
            // adorning editor, and later hidden, all under the "ComponentControl" key.
            InsertCompositeControl("ComponentControl", new VALVARIAComponentControl());
            MainGrid.AllowRecordFiltering = false;
            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;

            this.MainGrid.GridCellValidation += MainGrid_GridCellValidation;
        }

        #region Command

        /// <summary>
        /// Created in InitCommands; runs "RemoveSelectedCuts" on the view model with the record
        /// list built by GetCmdParamForRemoveMicroCut.
        /// </summary>
        public System.Windows.Input.ICommand RemoveMicroCutCommand { get; private set; }
        /// <summary>
        /// Created in InitCommands; runs "RemovePureComponent" with the record list built by
        /// GetCmdParamForRemovePureComponent.
        /// </summary>
        public System.Windows.Input.ICommand RemovePureComponentCommand { get; set; }
        #endregion

        #region private Method
        private void InitAndBindViewModel()
        {
            // The grid binds to the Table of whatever ViewModel currently holds.
            SetGridBinding("ViewModel.Table");

            // ViewModel is bound to this control's own DataContext, so setting DataContext is how
            // a view model is supplied.
            System.Windows.Data.BindingOperations.SetBinding(this, ViewModelProperty, new System.Windows.Data.Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("DataContext")
            });
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Other view model types are ignored: the picker is not configured and no data is
            // built.
            if (newValue is VALVARIACutInfoOfMicroCutViewModel vm)
            {
                // The picker is configured before BuildData, so it already has its component list,
                // case and filter when rows appear.
                ConfigComponentControl();
                vm.BuildData();
            }

        }

        private void ConfigComponentControl()
        {
            if (GetCompositeControl("ComponentControl") is VALVARIAComponentControl compositeControl)
            {
                compositeControl.ComponentMap = new VALVARIAComponentMap(VALVARIAGlobalObjectAccessor.Instance.UnityContainer);

                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                ViewModel.RunCommand("GetComponentList", result);
                // If the command returns no component list, the picker keeps whatever lists it had
                // before.
                if (result.Result is IValvariaComponentList list)
                {
                    compositeControl.ComponentList = list;
                    compositeControl.GroupList = list.Groups;
                }

                result = new VALVARIACommandGeneralResult();
                ViewModel.RunCommand("GetCase", result);
                // The "as" cast leaves CurrentCase null when the command returns something that is
                // not a case.
                compositeControl.CurrentCase = result.Result as IValvariaCase;

                // The filter is null unless the view model implements IItemFilter.
                compositeControl.ItemFilter = ViewModel as IItemFilter;
            }
        }

        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {

            // Headers depend on the column tags of the new data, so they are reassigned on every
            // data source change.
            SetColumnsTemplate();
        }

        private void SetColumnsTemplate()
        {

            foreach (DataColumn col in MainGrid.DataSource.Columns)
            {
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetTagFromColumn(col);
                // Columns tagged PropertyAndUnit get the property and unit selector header.
                // Untagged columns and all other types get the plain text header.
                if (tag != null && tag.DataType == VALVARIADataColumnType.PropertyAndUnit)
                {
                    // WPF FindResource throws if the key is not found. The "as" cast yields null
                    // if the resource is not a DataTemplate.
                    col.HeaderContentTemplate = FindResource("PropertyAndUnitSelectorColumnHeaderTemplate") as System.Windows.DataTemplate;
                }
                else
                {
                    col.HeaderContentTemplate = FindResource("TextBlockColumnHeaderConfigableContentTemplate") as System.Windows.DataTemplate;
                }
            }
        }

        public override void UpdatePropertyData(string PropName, string UnitName)
        {

            // Without a parent view model nothing happens. Otherwise the unit goes to the parent,
            // then this grid is rebuilt so it shows values in the new unit.
            if (ViewModel.Parent != null)
            {
                VALVARIACommandGeneralResult res = new VALVARIACommandGeneralResult();
                res.Parameter = UnitName;
                ViewModel.Parent.RunCommand("SetUnitOfCutUnit", res);

                ViewModel.BuildData();
            }
        }

        private void InitCommands()
        {
            RemoveMicroCutCommand = new DelegateCommand<object>(ExecuteRemoveCutCommand);

            RemovePureComponentCommand = new DelegateCommand<object>(ExecuteRemovePureComponentCommand);
        }
        private void ExecuteRemoveCutCommand(object args)
        {
            ViewModel.RunCommand("RemoveSelectedCuts", args);
        }

        private void ExecuteRemovePureComponentCommand(object args)
        {
            ViewModel.RunCommand("RemovePureComponent", args);
        }

        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // Each remove item gets its command, a localized header and a callback that supplies
            // the command parameter. The callback's return value reports whether the event was
            // handled.
            new VALVARIACutInfoOfMicroCutGridControlContextMenuBuilder()
            {
                RemoveMicroCutCommand = this.RemoveMicroCutCommand,
                RemoveMicroCutHeader = VALVARIAPimsWrapperResource.MenuItemRemoveMicroCut,
                GetCmdParamForRemoveMicroCut = GetCmdParamForRemoveMicroCut,
                RemovePureComponentCommand = this.RemovePureComponentCommand,
                RemovePureComponentHeader = VALVARIAPimsWrapperResource.MenuItemRemovePureComponent,
                GetCmdParamForRemovePureComponent = GetCmdParamForRemovePureComponent
            }.BuildMainGridDefaultContextMenu(sender, e);
        }

        private bool GetCmdParamForRemoveMicroCut(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            param = null;
            bool handleEvent = false;
            List<object> lstDataRecord = new List<object>();
            // Each selected row is checked with the view model's "IsMicroCutRow" answer. Anything
            // other than a boolean true excludes the row.
            foreach (DataRow item in GetSelectedDataRows(e))
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult() { Parameter = item };
                ViewModel.RunCommand("IsMicroCutRow", result);
                if (result.Result is bool && (bool)result.Result)
                {
                    VALVARIADataRecord dr = VALVARIAGridCellHelp.GetDataRecordFromRow(item);
                    lstDataRecord.Add(dr);
                }
            }
            // Returns false with a null parameter when no selected row qualifies. Otherwise the
            // parameter is the list of data records.
            if (lstDataRecord.Any())
            {
                param = lstDataRecord;
                handleEvent = true;
            }
            return handleEvent;
        }

        private bool GetCmdParamForRemovePureComponent(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            param = null;
            bool handleEvent = false;
            var lstDataRecord = new List<object>();
            // Same pattern as the micro cut variant, but rows qualify through IsPureComponentRow.
            foreach (DataRow item in GetSelectedDataRows(e))
            {
                if (IsPureComponentRow(item))
                {
                    VALVARIADataRecord dr = VALVARIAGridCellHelp.GetDataRecordFromRow(item);
                    lstDataRecord.Add(dr);
                }
            }
            if (lstDataRecord.Any())
            {
                param = lstDataRecord;
                handleEvent = true;
            }
            return handleEvent;
        }

        /// <summary>
        /// Selection is read in priority order: whole rows first, then whole columns, then single
        /// cells. With no grid or no selection, an empty list is returned.
        /// </summary>
        private List<DataRow> GetSelectedDataRows(DefaultContextMenuEventArgs e)
        {
            var selectedDataRows = new List<DataRow>();
            if (e.GridControl == null) { return selectedDataRows; }

            if (e.GridControl.SelectedRows.Any())
            {
                selectedDataRows = e.GridControl.SelectedRows.ToList();
            }
            else if (e.GridControl.SelectedColumns.Any())
            {
                // Any selected column counts as selecting every row of MainGrid's data source, not
                // of the sender grid.
                selectedDataRows = MainGrid.DataSource.Rows.ToList();
            }
            else if (e.GridControl.SelectedCells.Any())
            {
                // Cells are collapsed to distinct rows in order of first appearance. For example,
                // cells (r1,c1), (r1,c2) and (r2,c1) give [r1, r2]. Cells without a row are
                // skipped.
                foreach (DataCellInfo CellInfo in e.GridControl.SelectedCells)
                {
                    if (CellInfo.Row != null && !selectedDataRows.Contains(CellInfo.Row))
                    {
                        selectedDataRows.Add(CellInfo.Row);
                    }
                }
            }
            return selectedDataRows;
        }

        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            // The first matching column kind wins. Cells in any other column leave e.Result as it
            // was.
            if (IsNewFvtColumn(e.Cell.Column))
            {
                NewFvtColumnCellsValidation(e);
            }
            else if (IsCutDescriptionColumn(e.Cell.Column))
            {
                CutDescriptionColumnCellsValidation(e);
            }
            else if (IsCutCodeColumn(e.Cell.Column))
            {
                CutCodeColumnCellsValidation(e);
            }
        }

        /// <summary>
        /// This helper and the other Is* helpers below treat any non-boolean answer from the view
        /// model as false.
        /// </summary>
        private bool IsNewFvtColumn(DataColumn column)
        {
            bool result = false;
            VALVARIACommandGeneralResult cmdResult = new VALVARIACommandGeneralResult();
            cmdResult.Parameter = column;
            ViewModel.RunCommand("IsNewFvtColumn", cmdResult);
            if (cmdResult.Result is bool)
            {
                result = (bool)cmdResult.Result;
            }
            return result;
        }

        private bool IsCutCodeColumn(DataColumn column)
        {
            bool result = false;
            VALVARIACommandGeneralResult cmdResult = new VALVARIACommandGeneralResult();
            cmdResult.Parameter = column;
            ViewModel.RunCommand("IsCutCodeColumn", cmdResult);
            if (cmdResult.Result is bool)
            {
                result = (bool)cmdResult.Result;
            }
            return result;
        }

        private void NewFvtColumnCellsValidation(CellValueValidateEventArgs e)
        {
            // A null value is rejected without a message.
            if (e.Value == null)
            {
                e.Result = false;
                return;
            }
            double fvt;
            // double.TryParse uses the current culture, so the decimal separator follows the
            // user's locale.
            if (!double.TryParse(e.Value.ToString(), out fvt))
            {
                e.Result = false;
                VALVARIAMessageService.HandleMessage(
                    string.Format(VALVARIAPimsWrapperResource.WarningMsgInvalidInputForFvt, e.Value.ToString()));
                return;
            }

            VALVARIADataTag tag = VALVARIAGridCellHelp.GetTagFromRow(e.Cell);
            // Without a tag or its customized object, there is no cut to take limits from, so the
            // edit is rejected silently.
            if (tag == null || tag.CustomizedObject == null)
            {
                e.Result = false;
                return;
            }
            // Defaults apply when the row is not a crude cut. For a crude cut, the lower limit is
            // the cut's own NewIBP, and the upper limit is the next cut's NewFBP when
            // "GetNextCutInfo" returns one; otherwise it stays at Double.MaxValue.
            double lowerLimit = VALVARIAPreDefineValue.PC;
            double upperLimit = Double.MaxValue;
            if (tag.CustomizedObject is IValvariaCutCrudesCutInfo cutCrudesCut)
            {
                lowerLimit = cutCrudesCut.NewIBP;

                VALVARIACommandGeneralResult nextRes = new VALVARIACommandGeneralResult();
                nextRes.Parameter = cutCrudesCut;
                ViewModel.RunCommand("GetNextCutInfo", nextRes);
                if (nextRes.Result is IValvariaCutCrudesCutInfo nextCutCrudesCut)
                {
                    upperLimit = nextCutCrudesCut.NewFBP;
                }
            }

            // The warning message shows both limits that were used for the check.
            e.Result = IsFvtWithinRange(fvt, lowerLimit, upperLimit);
            if (!e.Result)
            {
                VALVARIAMessageService.HandleMessage(
                    string.Format(VALVARIAPimsWrapperResource.WarningMsgInputForFvtIsOutOfRange, lowerLimit, upperLimit));
            }
        }

        /// <summary>
        /// Both bounds are exclusive and each is widened inward by tol. With limits 100 and 200,
        /// fvt must be above 100 + tol and below 200 − tol, so exactly 100 fails. With the
        /// Double.MaxValue upper limit, only the lower bound matters for finite values. A parsed
        /// NaN fails both comparisons.
        /// </summary>
        private bool IsFvtWithinRange(double fvt, double lowerLimit, double upperLimit)
        {
            bool result = false;
            double tol = VALVARIAPreDefineValue.TOL * 1000d;
            if (fvt - lowerLimit > tol && upperLimit - fvt > tol)
            {
                return true;
            }
            return result;
        }

        private void CutDescriptionColumnCellsValidation(CellValueValidateEventArgs e)
        {
            if (e.Value == null)
            {
                e.Result = false;
                return;
            }

            // The duplicate check applies only to pure component rows. Descriptions in other rows
            // are accepted unless null.
            if (IsPureComponentRow(e.Cell.Row))
            {
                string cutDescription = e.Value.ToString();
                VALVARIACommandGeneralResult commandResult = new VALVARIACommandGeneralResult() { Parameter = cutDescription };
                ViewModel.RunCommand("HasDuplicatePureComponent", commandResult);
                if (commandResult.Result is bool && (bool)commandResult.Result)
                {
                    VALVARIAMessageService.HandleMessage(
                        VALVARIAPimsWrapperResource.WarningMessageDuplicatePureComponentOrMicroCut);
                    e.Result = false;
                    // After a rejected duplicate, the row tag's component group and name are reset
                    // from the cell's current string value, so the tag matches the description
                    // that is kept.
                    RestoreDataTag(e.Cell.Row, e.Cell.ValueAsString);
                }
            }
        }

        private void RestoreDataTag(DataRow row, string oldCutDescription)
        {
            // The row is checked again, so a row that is not a pure component row is never
            // changed.
            if (IsPureComponentRow(row))
            {
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetTagFromRow(row);
                if (tag != null && tag.PropertyParameter != null)
                {
                    VALVARIACommandGeneralResult res = new VALVARIACommandGeneralResult();
                    ViewModel.RunCommand("GetComponentList", res);
                    if (res.Result is IValvariaComponentList list)
                    {
                        // The description is a display name. It is mapped to a component name and
                        // then to the component. If no component is found, or no list is returned,
                        // the tag is left unchanged.
                        string oldCompName = list.GetComponentNameByDisplayName(oldCutDescription);
                        IValvariaComponent oldComp = list.FindComponent(oldCompName);

                        if (oldComp != null)
                        {
                            tag.PropertyParameter.Group = oldComp.GroupName;
                            tag.PropertyParameter.PropertyName = oldCompName;
                        }
                    }
                }
            }
        }

        private void CutCodeColumnCellsValidation(CellValueValidateEventArgs e)
        {
            if(e.Value == null)
            {
                e.Result = false;
                return;
            }

            // The format rule is checked first and its error text is shown to the user. The
            // duplicate check runs only for codes that pass the rule.
            ValidationResult result = new PimsCodeValidationRule().Validate(e.Value.ToString(), null);
            if (!result.IsValid)
            {
                VALVARIAMessageService.HandleMessage(result.ErrorContent.ToString()); 
                e.Result = false;
                return;
            }

            VALVARIACommandGeneralResult commandResult = new VALVARIACommandGeneralResult();
            commandResult.Parameter = e.Value;
            // The raw cell value, not its string form, is sent to the view model for the duplicate
            // lookup.
            ViewModel.RunCommand("HasDuplicateCutCode", commandResult);
            if (commandResult.Result is bool && (bool)commandResult.Result)
            {
                VALVARIAMessageService.HandleMessage(
                    VALVARIAPimsWrapperResource.WarningMessageDuplicatePureComponentOrMicroCut);
                e.Result = false;
            }
        }

        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;

            if (grid == null)
            {
                return;
            }

            DataCell currentCell = grid.CurrentCell;
            // The picker is offered only for a current cell that has a row and data, whose host
            // cell is in edit mode.
            if (grid.CurrentCell.Row == null || grid.CurrentCell.Data == null)
            {
                return;
            }

            GridControlCell gridCell = grid.CurrentCell.Data.HostControl;

            if (gridCell == null || !gridCell.IsInEditMode)
            {
                return;
            }

            // Only description cells of pure component rows get the picker. Any other cell leaves
            // e.AdorningEditor unset.
            if (IsCutDescriptionColumn(gridCell.GridColumn.DataColumn))
            {
                if (IsPureComponentRow(grid.CurrentCell.Row))
                {
                    VALVARIADataTag tag = VALVARIAGridCellHelp.GetTagFromRow(grid.CurrentCell.Row);

                    IValvariaCompositeControl control = GetCompositeControl("ComponentControl");
                    if (control != null)
                    {
                        // The picker is initialized from the row's tag before it is shown, so it
                        // opens with that row's component.
                        control.InitializeControl(tag);
                        e.AdorningEditor = (control as Control);
                        // The cell is recorded on the picker so the hide event can later end this
                        // cell's edit.
                        control.AdorningCell = gridCell;
                    }
                }
            }
        }

        private bool IsCutDescriptionColumn(DataColumn column)
        {
            bool result = false;
            VALVARIACommandGeneralResult cmdResult = new VALVARIACommandGeneralResult() { Parameter = column };
            ViewModel.RunCommand("IsCutDescriptionColumn", cmdResult);
            if (cmdResult.Result is bool)
            {
                result = (bool)cmdResult.Result;
            }
            return result;
        }

        private bool IsPureComponentRow(DataRow row)
        {
            bool result = false;
            VALVARIACommandGeneralResult cmdResult = new VALVARIACommandGeneralResult() { Parameter = row };
            ViewModel.RunCommand("IsPureComponentRow", cmdResult);
            if (cmdResult.Result is bool)
            {
                result = (bool)cmdResult.Result;
            }
            return result;
        }

        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // Ends the edit of the cell recorded when the picker was shown. e.isCommitChange
            // decides whether the edit is committed or discarded. Nothing happens if no cell was
            // recorded.
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
            
        }
        #endregion
    }
}
