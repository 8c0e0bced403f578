/*
 * Provides a grid editor for a product table whose columns carry VALVARIADataTag types such as
 * Blank, Analysis, EmptyAdd and Temperature. The constructor registers four popup editors under
 * string keys, wires grid events and binds the grid's DataSource to ViewModel.Table.
 * OnViewModelChanged then builds data, sets header templates and fills the popups from named
 * view-model commands. When a cell starts editing, MainGrid_RequestAdorningEditor picks a unit or
 * component popup by column type, row and column position, and CompositeControl_HideControl ends
 * that cell's edit mode when the popup hides. Validation, pasting, deletion, context-menu removal,
 * WriteTemplate and Closing all work through ViewModel, mostly via RunCommand with string command
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Text;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using System.Windows;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using System.Windows.Controls;
using System.Xml.Serialization;



namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The control of the light product.
    /// </summary>
    class VALVARIALightProductDataGrid : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Creates an instance of the <see cref="VALVARIALightProductDataGrid"/> class.
        /// </summary>
        public VALVARIALightProductDataGrid()
        {
            // Assigns AddNewColumnCommand, RemoveCutCommand and RemoveComponentCommand.
            // MainGrid_DefaultContextMenuOpening later hands RemoveComponentCommand and
            // RemoveCutCommand to the context menu builder, so they must be set before any menu
            // opens.
            this.InitializeCommand();

            // The four string keys registered here are the same literals later passed to
            // GetCompositeControl in OnViewModelChanged and MainGrid_RequestAdorningEditor. A key
            // changed on only one side means the later cast yields null for that popup.
            InsertCompositeControl("ParameterControl",
                new VALVARIAPropertyParameterControl() { IsAllowChangeProperty = true });

            InsertCompositeControl("ComponentControl", 
                new VALVARIAComponentControl());

            InsertCompositeControl("UnitControl", 
                new VALVARIAUnitControl());

            InsertCompositeControl("TemperatureUnitControl",
               new VALVARIATemperatureUnitControl());
            
            // Pasting into product-name cells is handled by MainGrid_CellPasting, which reads the
            // grid's own clipboard format instead of plain text.
            MainGrid.CellPasting += new EventHandler<CellPastingEventArgs>(this.MainGrid_CellPasting);
            this.Loaded += new RoutedEventHandler(GridControl_Loaded);

            // Every cell edit goes through MainGrid_GridCellValidation, which asks the view model
            // first and may fall back to the unit-aware range check in ValidateCellValue.
            this.MainGrid.GridCellValidation += new EventHandler<CellValueValidateEventArgs>(MainGrid_GridCellValidation);
            // Record filtering is turned off and its header row hidden; GridControl_Loaded later
            // calls SyncColumnsFilterVisibility once the control is loaded.
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.FilterHeaderVisibility = Visibility.Collapsed;
            this.MainGrid.DefaultContextMenuOpening += new EventHandler<BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs>(MainGrid_DefaultContextMenuOpening);
            this.MainGrid.CellControlEditModeChanged += new EventHandler<BelneLia.TorroRex.GridControls.EventArgs.GridControlCellEventArgs>(MainGrid_CellControlEditModeChanged);
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, this.ExecuteDeleteCommand, this.CanExecuteDeleteCommand));
            // The last row is shown as newly added; MainGrid_PreviewMouseLeftButtonUp relies on
            // row.IsNewlyAdded to open that row's first cell for editing when its header is
            // clicked.
            this.MainGrid.ShowLastRowAsNewlyAdded = true;
            this.MainGrid.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.MainGrid_PreviewMouseLeftButtonUp);

            // The binding source is the control itself with the path "ViewModel.Table", so the
            // grid's DataSource follows whenever ViewModel or its Table change and raise change
            // notifications. The path is a string, so renaming either property breaks it without a
            // compile error.
            Binding binding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ViewModel.Table")
            };

            BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, binding);
        }

        /// <summary>
        /// Starts editing the first cell when the header of the newly added row is clicked. Other
        /// rows, rows in tables without columns, cells with no host control and cells already in
        /// edit mode are left alone.
        /// </summary>
        void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //when the center-empty row header clicked, activate the cell editor.
            if (e.OriginalSource is DataRowHeaderControl)
            {
                BindingDataRow row = (e.OriginalSource as DataRowHeaderControl).DataContext as BindingDataRow;

                if (row != null && row.IsNewlyAdded && row.DataTable.Columns.Count > 0)
                {
                    // Column index 0 is the product-name column, the same column
                    // MainGrid_RequestAdorningEditor treats as DisplayIndex 0.
                    IDataCell cell = row[0];

                    if (cell.HostControl != null && !cell.HostControl.IsInEditMode)
                    {
                        cell.HostControl.BeginEditModeIfPossible(true);
                    }
                }
            }
        }

        #region VALVARIACompositeEditorControl

        /// <summary>
        /// Collects the cut names of the chosen analysis columns into the first of three builders;
        /// the other two stay empty. Each builder is followed by a newline, so two selected
        /// analysis columns named C1 and C2 give "C1C2" plus three newlines, with no separator
        /// between names. With no grid or data source the result is an empty string without
        /// newlines.
        /// </summary>
        public override string GetSelectColumnString()
        {
            StringBuilder[] strCutNames = new StringBuilder[] { new StringBuilder(), new StringBuilder(), new StringBuilder() };

            if (MainGrid == null || MainGrid.DataSource == null)
            {
                return string.Empty;
            }

            foreach (DataColumn column in MainGrid.DataSource.Columns)
            {
                // Collapsed columns are skipped even when selected.
                if (column.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                // A column counts when it is selected itself, when it holds a selected cell, or
                // when any whole row is selected; in that last case every visible column
                // qualifies.
                if (column.IsColumnSelected || MainGrid.SelectedRows.Count() > 0 || IsSelectedCellInCol(column))
                {
                    VALVARIADataTag tag = column.Tag as VALVARIADataTag;

                    // Blank columns call GetLUTempUnit but add no text, so only Analysis columns
                    // contribute names; columns of other types, or without a tag, add nothing.
                    if ( (tag != null) && (tag.DataType == VALVARIADataColumnType.Blank) )
                    {
                        GetLUTempUnit();
                        strCutNames[0].Append(string.Empty);
                    }
                    else if ((tag != null) && (tag.DataType == VALVARIADataColumnType.Analysis ) )
                    {
                        strCutNames[0].Append(tag.CutDescription.Name);
                    }
                }
            }
           
            // Joins the three builders, each followed by Environment.NewLine, giving a three-line
            // result whatever was selected.
            StringBuilder sbOut = new StringBuilder();

            foreach (StringBuilder sb in strCutNames)
            {
                sbOut.Append( sb.ToString());
                sbOut.Append(Environment.NewLine);
            }

            return sbOut.ToString();
        }

        #endregion // VALVARIACompositeEditorControl

        /// <summary>
        /// Callback result the control is loaded.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the control is loaded, after the constructor has turned record filtering
            // off and collapsed the filter header.
            this.MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// Raised when the ViewModel has changed.
        /// </summary>
        /// <param name="oldValue">The old ViewModel.</param>
        /// <param name="newValue">The new ViewModel.</param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null new view model leaves the grid and popups as they were; the old view model is
            // not used. BuildData runs before SetColumnsTemplate, which reads the columns of
            // MainGrid.DataSource; MainGrid_DataSourceChanged also calls SetColumnsTemplate when
            // the data source is replaced.
            if (newValue != null)
            {
                newValue.BuildData();
                SetColumnsTemplate();

                VALVARIAPropertyParameterControl paramControl = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
                
                if (paramControl != null)
                {
                    // The command must return a Dictionary<string, object> holding every key read
                    // below. A result of another type makes result null, and a missing key makes
                    // the dictionary indexer throw KeyNotFoundException.
                    VALVARIACommandGeneralResult res = new VALVARIACommandGeneralResult();
                    newValue.RunCommand("PropertyParameter", res);
                    Dictionary<string, object> result = res.Result as Dictionary<string, object>;

                    paramControl.ComponentMap = result["ComponentMap"] as VALVARIAComponentMap;
                    paramControl.CurrentCase = result["CurrentCase"] as IValvariaCase;
                    paramControl.PropertyFilter = result["PropertyFilter"] as List<ValvariaPropertyClass>;
                    paramControl.DispContext = result["DispContext"] as List<ValvariaDisplayContext>;
                    paramControl.AvailableProperties = result["AvailableProperties"] as Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>;
                    paramControl.ComponentList = result["ComponentList"] as IValvariaComponentList;
                }

                // MainGrid_RequestAdorningEditor runs the same ComponentParameter command again
                // each time the component popup opens, so this first fill is refreshed then.
                var compControl = GetCompositeControl("ComponentControl") as VALVARIAComponentControl;

                if (compControl != null)
                {
                    VALVARIACommandGeneralResult res = new VALVARIACommandGeneralResult();
                    newValue.RunCommand("ComponentParameter", res);
                    Dictionary<string, object> result = res.Result as Dictionary<string, object>;

                    compControl.ComponentMap = result["ComponentMap"] as VALVARIAComponentMap;
                    compControl.CurrentCase = result["CurrentCase"] as IValvariaCase;
                    compControl.GroupList = result["GroupList"] as IEnumerable<string>;
                    compControl.ComponentList = result["ComponentList"] as IValvariaComponentList;
                }

                // The unit popup only receives the property groups here; its DataHandler and tag
                // are set per cell in MainGrid_RequestAdorningEditor.
                var unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;

                if (unitControl != null)
                {
                    VALVARIACommandGeneralResult res = new VALVARIACommandGeneralResult();
                    newValue.RunCommand("UnitParameter", res);
                    Dictionary<string, object> result = res.Result as Dictionary<string, object>;

                    unitControl.GroupList = result["GroupList"] as IEnumerable<IValvariaPropertyGroup>;
                }
            }
        }

        /// <summary>
        /// Set the column templates.
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            // Columns without a VALVARIADataTag make tag null and throw here, so every column of
            // the table must carry a tag.
            if ((this.MainGrid != null) && (this.MainGrid.DataSource != null))
            {
                // Maps the column type to a header template: EmptyAdd, Analysis and Blank each get
                // their own, and any other type, such as Temperature, keeps the template it
                // already has.
                foreach (DataColumn col in this.MainGrid.DataSource.Columns)
                {
                    VALVARIADataTag tag = col.Tag as VALVARIADataTag;

                    if (tag.DataType == VALVARIADataColumnType.EmptyAdd)
                    {
                        // FrameworkElement.FindResource throws when a key is not found, so the
                        // three template keys must be reachable from this control's resources.
                        col.HeaderContentTemplate = this.FindResource("AddStreamColumnHeaderTemplate") as DataTemplate;
                    }
                    else if (tag.DataType == VALVARIADataColumnType.Analysis)
                    {
                        col.HeaderContentTemplate = this.FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
                    }
                    else if (tag.DataType == VALVARIADataColumnType.Blank)
                    {
                        col.HeaderContentTemplate = this.FindResource("BlankColumnHeaderTemplate") as DataTemplate;
                    }
                }
            }
        }

        /// <summary>
        /// Raised when the DataSource has changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        public override void MainGrid_DataSourceChanged(object sender, BelneLia.TorroRex.GridControls.EventArgs.DataSourceChangedEventArgs e)
        {
            // Reapplies the header templates whenever the grid is given a new data source, since
            // the new columns start without them.
            SetColumnsTemplate();
        }

        #region Help methods

        /// <summary>
        /// Returns null when there is no view model, or when the GetTemperatureProperty command
        /// leaves a result that is not an IValvariaProperty.
        /// </summary>
        public override IValvariaProperty GetTemperatureProperty()
        {
            if (this.ViewModel == null)
            {
                return null;
            }

            VALVARIACommandGeneralResult res = new VALVARIACommandGeneralResult();
            this.ViewModel.RunCommand("GetTemperatureProperty", res);

            return res.Result as IValvariaProperty;
        }

        #endregion // Help methods

        #region Grid Event Handlers

        /// <summary>
        /// Overridden with an empty body, so calls through the base type do nothing for this grid.
        /// </summary>
        public override void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
        }

        /// <summary>
        /// Handle the RequestAdorningEditor event of the MainGrid.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            // Picks the popup editor for the cell that is entering edit mode. Early returns leave
            // e.AdorningEditor as it came in: no grid, no current row or data, no adorned cell, a
            // cell with an ItemsSource or a basis text value, or a host control not in edit mode.
            GridControl gridControl = sender as GridControl;

            if (gridControl == null)
            {
                return;
            }
            DataCellInfo currCell = gridControl.CurrentCell;

            // The current cell of the grid, not e.AdornedCell, supplies the row, the column
            // position and the host control used below.
            if (gridControl.CurrentCell.Row == null || gridControl.CurrentCell.Data == null)
            {
                return;
            }

            if (e.AdornedCell == null)
            {
                return;
            }
           
            // Cells backed by an item list, or whose value text starts with
            // VALVARIABasicScreensResource.TextBasis, get no popup from this handler.
            if (e.AdornedCell.ItemsSource != null ||
                (e.AdornedCell.Value != null && e.AdornedCell.Value.ToString().StartsWith(VALVARIABasicScreensResource.TextBasis)))
            {// cells with item source, skip
                return;
            }

            // The host control is handed to the popup as AdorningCell;
            // CompositeControl_HideControl later uses it to end edit mode when the popup hides.
            GridControlCell adornerCell = gridControl.CurrentCell.Data.HostControl;

            if ( ! adornerCell.IsInEditMode )
            {
                return; // Some other, irrelevant editor must be currently opened
            }

            // Three branches by column type: Blank but not Temperature (product column and its
            // unit cells), Analysis but not Temperature (value popup), and cells that are both
            // Temperature and Analysis. A cell that is Temperature and Blank but not Analysis
            // matches none, so no editor is set.
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Blank) &&
                    !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Temperature))
            {
                // Product name
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);

                // Inside the Blank branch, DisplayIndex 0 row 0 opens the unit popup with a
                // property-instance handler, DisplayIndex 0 in other rows opens the component
                // popup, and DisplayIndex 1 or more opens the unit popup for the property found
                // from that row and cut.
                if (tag != null)
                {
                    // this is the product column.
                    if (currCell.Column.DisplayIndex == 0)
                    {
                        //If it's the first row, it's temperature column, set the unit value
                        if (gridControl.DataSource.Rows.IndexOf(gridControl.CurrentCell.Row) == 0)
                        {
                            // The row-0 name cell uses a VALVARIAPropertyInstanceUnitHandler.
                            // InitializeControl is called with null first, then with the tag after
                            // AdorningCell is set; the unit-popup branches below repeat this
                            // order.
                            var unitControl = this.GetCompositeControl("UnitControl");
                            (unitControl as VALVARIAUnitControl).DataHandler = new VALVARIAPropertyInstanceUnitHandler();
                            unitControl.InitializeControl(null);
                            unitControl.AdorningCell = adornerCell;
                            unitControl.InitializeControl(tag);
                            VALVARIAUnitControl unitPopup = unitControl as VALVARIAUnitControl;

                            // Set adorning editor
                            if (unitPopup != null && unitPopup.CanShow())
                            {
                                e.AdorningEditor = unitPopup;
                            }
                            else
                            {
                                e.AdorningEditor = null;
                                unitPopup.AdorningCell = null;
                            }
                        }
                        else    //For the other rows, should be component control
                        {   
                            // Reruns ComponentParameter on every open, so the popup gets the view
                            // model's current map, case, groups and component list. ItemFilter is
                            // the view model cast to IItemFilter, which is null when the view
                            // model does not implement it.
                            var cpControl = this.GetCompositeControl("ComponentControl");

                            if (cpControl != null)
                            {
                                VALVARIACommandGeneralResult res = new VALVARIACommandGeneralResult();
                                this.ViewModel.RunCommand("ComponentParameter", res);
                                Dictionary<string, object> result = res.Result as Dictionary<string, object>;

                                (cpControl as VALVARIAComponentControl).ComponentMap = result["ComponentMap"] as VALVARIAComponentMap;
                                (cpControl as VALVARIAComponentControl).CurrentCase = result["CurrentCase"] as IValvariaCase;
                                (cpControl as VALVARIAComponentControl).GroupList = result["GroupList"] as IEnumerable<string>;
                                (cpControl as VALVARIAComponentControl).ComponentList = result["ComponentList"] as IValvariaComponentList;
                                (cpControl as VALVARIAComponentControl).ItemFilter = this.ViewModel as IItemFilter;
                                // Here InitializeControl(tag) runs before AdorningCell is set, the
                                // reverse of the unit-popup order.
                                cpControl.InitializeControl(tag);
                                e.AdorningEditor = cpControl as Control;
                                cpControl.AdorningCell = adornerCell;
                            }
                            else
                            {
                                // Without a component popup, any open adorning editor is hidden
                                // and none is returned.
                                this.AdorningEditorManager.HideEditor();
                                e.AdorningEditor = null;
                            }
                        }
                    }
                    else if (currCell.Column.DisplayIndex >= 1)
                    {
                        // DataHandler is cleared so the handler set for the row-0 case does not
                        // carry over. The unit is found in three steps: GetCase must return an
                        // IValvariaCase, GetPropertyInstanceOfComponentData maps the column's cut
                        // and the row's first-cell text to a property instance, and
                        // GetTagOfComponentData maps that instance to the tag passed to the popup.
                        var unitControl = this.GetCompositeControl("UnitControl");
                        (unitControl as VALVARIAUnitControl).DataHandler = null;
                        unitControl.InitializeControl(null);
                        IValvariaCutDescription cutName = (currCell.Column.Tag as VALVARIADataTag).CutDescription;
                        // The property name is the text of the row's first cell, or null when that
                        // cell is missing.
                        string propName = e.AdornedCell.Row[0] == null ? null : e.AdornedCell.Row[0].ValueAsString;

                        VALVARIAPropertyParameter param = new VALVARIAPropertyParameter();

                        VALVARIACommandGeneralResult resCase = new VALVARIACommandGeneralResult();
                        this.ViewModel.RunCommand("GetCase", resCase);

                        // Leaving here keeps e.AdorningEditor as it came in, while the unit popup
                        // has already been reset with a null DataHandler and
                        // InitializeControl(null).
                        if (!(resCase.Result is IValvariaCase))
                        {
                            return;
                        }
                        VALVARIACommandComplexResult dataRes = new VALVARIACommandComplexResult();
                        dataRes.Parameters.Add(cutName);
                        dataRes.Parameters.Add(propName);
                        this.ViewModel.RunCommand("GetPropertyInstanceOfComponentData", dataRes);
                        IValvariaPropertyInstance instance = null;
                        // Only the first result is used; an empty result list or a first result of
                        // another type ends the handler with no editor set.
                        if (dataRes.Results.Count > 0)
                        {
                            instance = dataRes.Results[0] as IValvariaPropertyInstance;
                        }

                        if (instance == null)
                        {
                            return;
                        }

                        // A fresh result object carries the property instance as its Parameter;
                        // the looked-up tag replaces the one read from the cell's data context.
                        resCase = new VALVARIACommandGeneralResult();
                        resCase.Parameter = instance;
                        this.ViewModel.RunCommand("GetTagOfComponentData", resCase);
                        tag = resCase.Result as VALVARIADataTag;
                        unitControl.AdorningCell = adornerCell;
                        unitControl.InitializeControl(tag);

                        VALVARIAUnitControl unitPopup = unitControl as VALVARIAUnitControl;

                        // Set adorning editor
                        if (unitPopup != null && unitPopup.CanShow())
                        {
                            e.AdorningEditor = unitPopup;
                        }
                        else
                        {
                            e.AdorningEditor = null;
                            unitPopup.AdorningCell = null;
                        }
                    }
                }
                else
                {
                    this.AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Analysis) &&
                    !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Temperature))
            {
                // Analysis cells outside the temperature rows open the unit popup as a value
                // editor, with DataHandler cleared as in the product-column unit case.
                var unitControl = this.GetCompositeControl("UnitControl");
                (unitControl as VALVARIAUnitControl).DataHandler = null;
                unitControl.InitializeControl(null);

                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);

                // A cell without a data-context tag leaves e.AdorningEditor untouched here, unlike
                // the Blank branch, which hides the editor.
                if (tag != null)
                {
                    // Value popup.
                    unitControl.AdorningCell = adornerCell;
                    unitControl.InitializeControl(tag);

                    VALVARIAUnitControl unitPopup = unitControl as VALVARIAUnitControl;

                    // Set adorning editor
                    if (unitPopup != null && unitPopup.CanShow())
                    {
                        e.AdorningEditor = unitPopup;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        unitPopup.AdorningCell = null;
                    }
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Temperature) &&
                        VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Analysis))
            {
                // Unlike the other unit-popup branches, DataHandler is not assigned here.
                var unitControl = this.GetCompositeControl("UnitControl");
                unitControl.InitializeControl(null);

                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);

                if (tag != null)
                {
                    unitControl.AdorningCell = adornerCell;
                    unitControl.InitializeControl(tag);

                    VALVARIAUnitControl unitPopup = unitControl as VALVARIAUnitControl;

                    // Set adorning editor
                    if (unitPopup != null && unitPopup.CanShow())
                    {
                        e.AdorningEditor = unitPopup;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        unitPopup.AdorningCell = null;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the HideControl event of the CompositeControl.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // Ends the popup's cell editing, committing or discarding by e.isCommitChange.
            // AdorningCell is null when the popup was refused by CanShow, and then nothing is
            // ended.
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        #endregion // Grid Event Handlers

        /// <summary>
        /// Called when the all resource is ready to release.
        /// </summary>
        public override void Closing()
        {
            // Views not bound to a VALVARIABasicViewModel skip saving column widths and closing
            // the headers.
            if (ViewModel == null || !(ViewModel is VALVARIABasicViewModel))
            {
                base.Closing();

                return;
            }

            // Column widths are saved into ColumnWidthSetting and handed to the view model before
            // ViewModel is cleared at the end of this method.
            this.BackupColumnWidth();
            (this.ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;

            // With no grid or data source this returns without clearing ViewModel and without
            // calling base.Closing.
            if (this.MainGrid == null || this.MainGrid.DataSource == null)
            {
                return;
            }

            foreach (DataColumn column in this.MainGrid.DataSource.Columns)
            {
                DataColumnHeaderControl header = column.GetHeaderControl();

                if (header == null)
                {
                    continue;
                }
                // Each header is searched for a TemperatureDataColumnHeader first and only then
                // for a TemperatureColumnHeader, so at most one of them is closed per column;
                // headers with neither are skipped.
                TemperatureDataColumnHeader temperatureHeader = VALVARIAUtility.GetChildByType(header, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;

                if (temperatureHeader != null)
                {
                    temperatureHeader.Closing();
                }
                else 
                {
                    TemperatureColumnHeader back = VALVARIAUtility.GetChildByType(header, typeof(TemperatureColumnHeader)) as TemperatureColumnHeader;

                    if (back != null)
                    {
                        back.Closing();
                    }
                }
            }

            // ViewModel is cleared only after the temperature headers are closed, and base.Closing
            // runs last.
            this.ViewModel = null;

            base.Closing();
        }

        #region Command

        /// <summary>
        /// Initializes all commands.
        /// </summary>
        public void InitializeCommand()
        {
            // Add-column and remove-cut have empty execute methods and always report that they can
            // execute; only remove-component does work.
            this.AddNewColumnCommand = new DelegateCommand<object>(ExecutAddNewColumnCommand,
                                                              CanExecuteAddNewColumnCommand);
            this.RemoveCutCommand = new DelegateCommand<object>(ExecutRemoveCutCommand, CanExecuteRemoveCutCommand);

            this.RemoveComponentCommand = new DelegateCommand<object>(ExecutRemoveComponentCommand, CanExecuteRemoveComponentCommand);
           
            // The Delete binding added here is the same command and handlers as the one added in
            // the constructor.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, this.ExecuteDeleteCommand, 
                this.CanExecuteDeleteCommand));
           
        }

        #region ExecutAddNewColumnCommand
        /// <summary>
        /// Empty body: invoking the add-column command does nothing.
        /// </summary>
        private void ExecutAddNewColumnCommand(object args)
        {
        }

        /// <summary>
        /// Always true, so the add-column command is always enabled.
        /// </summary>
        private bool CanExecuteAddNewColumnCommand(object args)
        {
            return true;
        }

        #endregion // ExecutAddNewColumnCommand

        #region ExecutRemoveCutCommand
        /// <summary>
        /// Empty body: the remove-cut command, passed to the context menu as
        /// RemoveEntireColumnCommand, does nothing when invoked.
        /// </summary>
        private void ExecutRemoveCutCommand(object args)
        {
        }

        private bool CanExecuteRemoveCutCommand(object args)
        {
            return true;
        }

        #endregion // ExecutRemoveCutCommand

        #region RemoveComponentCommand

        /// <summary>
        /// Expects a List&lt;object&gt;, the shape GetCmdParamForRemoveEntireRowFunc produces.
        /// Items that are not property instances are skipped, and each instance is sent on its own
        /// to the RemoveComponent command as the command's result argument. A null or empty list
        /// does nothing.
        /// </summary>
        private void ExecutRemoveComponentCommand(object args)
        {
            List<object> compNames = args as List<object>;
            if (compNames != null && compNames.Count > 0)
            {
                foreach ( object obj in compNames)
                {
                    IValvariaPropertyInstance ins = obj as IValvariaPropertyInstance;

                    if (ins != null)
                    {
                        ViewModel.RunCommand("RemoveComponent", ins);
                    }
                }
            }
        }

        private bool CanExecuteRemoveComponentCommand(object args)
        {
            return true;
        }

        #endregion // RemoveComponentCommand.

        #region
        /// <summary>
        /// Clears values for the Delete command in two passes: each selected cell, then every row
        /// of each selected column. Blank columns (the product-name column) are skipped in both
        /// passes, so names survive. Every column tag must be a VALVARIADataTag, since the cast
        /// result is dereferenced directly.
        /// </summary>
        private void ExecuteDeleteCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            foreach (DataCellInfo cellInfo in this.MainGrid.SelectedCells)
            {
                if ((cellInfo.Column.Tag as VALVARIADataTag).DataType != VALVARIADataColumnType.Blank && cellInfo.Data != null)
                {
                    cellInfo.Data.Value = null;
                }
            }

            foreach (DataColumn column in this.MainGrid.SelectedColumns)
            {
                if ((column.Tag as VALVARIADataTag).DataType != VALVARIADataColumnType.Blank)
                {
                    // For a selected Analysis column over three rows, this sets all three cell
                    // values to null.
                    foreach (DataRow row in this.MainGrid.DataSource.Rows)
                    {
                        if (row[column] != null)
                        {
                            row[column].Value = null;
                        }
                    }
                }
            }
        }
        
        public virtual void CanExecuteDeleteCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Delete is always enabled; cells it must not touch are filtered inside
            // ExecuteDeleteCommand.
            e.CanExecute = true;
            return;
        }

        /// <summary>
        /// Assigned in InitializeCommand and given to the context menu builder as
        /// RemoveEntireRowCommand.
        /// </summary>
        public ICommand RemoveComponentCommand { get; set; }

        #endregion // Command

        #endregion // Commands

        /// <summary>
        /// Fills st from the assay's component data; when ComponentData is null, st is left
        /// unchanged. For each cut, values whose key description contains MassComposition or
        /// VolumeComposition add their parameter string as a component name once, and the last such
        /// description decides the cut's basis.
        /// </summary>
        public void WriteTemplate(VALVARIASerializableTable st)
        {
            // Throws if the view model has no Parent or the data object is not an IValvariaAssay.
            IValvariaAssay assay = this.ViewModel.Parent.GetDataObject() as IValvariaAssay;

            if (assay.ComponentData != null)
            {
                IValvariaPropertiesForCutsTable table = assay.ComponentData;

                // Both lists are replaced, not appended to, so any earlier content of st is
                // dropped.
                st.ComponentCuts = new List<VALVARIASerializableComponentCut>();
                st.Components = new List<VALVARIASerializableComponent>();
                List<string> visProps = new List<string>();

                foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
                {
                    string method = String.Empty;

                    foreach (KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue> valPair in 
                        table.ValuesForCut(cut))
                    {
                        if (valPair.Key.Description.Contains("MassComposition") ||
                            valPair.Key.Description.Contains("VolumeComposition"))
                        {
                            method = valPair.Key.Description;

                            // Component names are compared with exact, case-sensitive string
                            // equality; a name already in the list from an earlier cut is not
                            // added again.
                            if (st.Components.Count == 0 ||
                                st.Components.FirstOrDefault(c => c.ComponentName.Equals(valPair.Key.Parameter.StringValue))
                                    == null)
                            {
                                VALVARIASerializableComponent comp = new VALVARIASerializableComponent();
                                comp.ComponentName = valPair.Key.Parameter.StringValue;
                                st.Components.Add(comp);
                            }
                        }
                    }
                    VALVARIASerializableComponentCut comCut = new VALVARIASerializableComponentCut();
                    comCut.Name = cut.Name;

                    // The lower temperature's ValueSI is copied only when its VType is not Empty;
                    // otherwise that member is left unassigned, and the upper temperature below
                    // follows the same rule.
                    if (cut.LowerTemperature.VType != ValvariaValueType.Empty)
                    {
                        comCut.LT = cut.LowerTemperature.ValueSI;
                    }

                    if (cut.UpperTemperature.VType != ValvariaValueType.Empty)
                    {
                        comCut.UT = cut.UpperTemperature.ValueSI;
                    }

                    // Example: a cut whose last composition key is "MassComposition" gets
                    // TextMassBasis. A cut with only "VolumeComposition" keys, or with no
                    // composition keys (method stays empty), gets TextVolumeBasis.
                    comCut.Method = method.Contains("Mass") ? 
                                        VALVARIABasicScreensResource.TextMassBasis : 
                                        VALVARIABasicScreensResource.TextVolumeBasis;

                    st.ComponentCuts.Add(comCut);

                }
            }
        }

        /// <summary>
        /// Registered in the constructor with an empty body, so edit-mode changes are not acted on
        /// here.
        /// </summary>
        private void MainGrid_CellControlEditModeChanged(object sender, 
           BelneLia.TorroRex.GridControls.EventArgs.GridControlCellEventArgs e)
        {
        }

        /// <summary>
        /// Handle the GridCellValidation event of the MainGrid.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            // Two paths by cell value type. Non-double cells: Blank cells ask ValidateComponent
            // about the record, and if the record's tag is also Blank, TestifyInvalidInput decides
            // on the value; other non-double cells pass. Double cells go to
            // ValidateComponentValue. Row, record and record tag must be non-null for these casts
            // to work.
            BindingDataRow row = e.Cell.Row as BindingDataRow;
            VALVARIADataTag tag = e.Cell.Column.Tag as VALVARIADataTag;
            VALVARIADataRecord rd = row.DataItem as VALVARIADataRecord;

            if (!e.Cell.ValueType.Equals(DataRow.DoubleType))
            {
                VALVARIADataTag rdTag = rd.Tag as VALVARIADataTag;

                if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Blank))
                {
                    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                    result.Parameter = rd;

                    this.ViewModel.RunCommand("ValidateComponent", result);
                    bool? validComRes = result.Result as bool?;

                    // A command result that is not a bool counts as invalid.
                    if (validComRes.HasValue)
                    {
                        e.Result = validComRes.Value;
                    }
                    else
                    {
                        e.Result = false;
                    }

                    if (!e.Result)
                    {
                        return;
                    }

                    if (rdTag.DataType == VALVARIADataColumnType.Blank)
                    {
                        VALVARIACommandGeneralResult resValue = new VALVARIACommandGeneralResult();
                        resValue.Parameter = e.Cell.Value;
                        this.ViewModel.RunCommand("TestifyInvalidInput", resValue);
                        bool? validRes = resValue.Result as bool?;

                        if (validRes.HasValue)
                        {
                            e.Result = validRes.Value;
                        }
                        else
                        {
                            e.Result = false;
                        }

                        return;
                    }
                }
                else
                {
                    e.Result = true;
                }

                // While the cell is still in edit mode, the result from above stands and the range
                // check is skipped.
                if (e.Cell.HostControl != null && e.Cell.HostControl.IsInEditMode)
                {
                    return;
                }

                // e.Value as double? is null for non-numeric values, so for a string value
                // ValidateCellValue returns true without checking a range.
                if (e.Value != null)
                {
                    e.Result = this.ValidateCellValue(row, rd, rdTag, this.ViewModel, e.Cell, e.Value as double?);
                }

                return;
            }

            // Parameters are the record, then the column's cut when present, then the value when
            // non-null, so the list holds one to three items.
            VALVARIACommandComplexResult res = new VALVARIACommandComplexResult();
            res.Parameters.Add(rd);

            if (tag != null && tag.CutDescription != null)
            {
                res.Parameters.Add(tag.CutDescription);
            }

            if (e.Value != null)
            {
                res.Parameters.Add(e.Value); // Value of type double?
            }

            this.ViewModel.RunCommand("ValidateComponentValue", res);

            // The command must give exactly two results: a bool? verdict and an error text. A
            // non-empty error is shown as a warning, and a verdict that is not a bool leaves
            // e.Result as it came in. Any other result count falls back to the local range check.
            if (res != null && res.Results.Count == 2)
            {
                bool? readRes = res.Results[0] as bool?;
                string error = res.Results[1] as string;

                if (!string.IsNullOrEmpty(error))
                {
                    System.Windows.MessageBox.Show(error, VALVARIAShellResource.Shell_ProductName,
                                                   MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                if (readRes.HasValue)
                {
                    e.Result = readRes.Value;
                }
            }
            else
            {
                VALVARIADataTag rdTag = rd.Tag as VALVARIADataTag;

                e.Result = this.ValidateCellValue(row, rd, rdTag, this.ViewModel, e.Cell, e.Value as double?);
            }
        }

        /// <summary>
        /// Validate whether the new value is between lower limit and upper limit.
        /// </summary>
        /// <param name="row">The data row bound to the cell.</param>
        /// <param name="rd">The VALVARIA data record bound to the row.</param>
        /// <param name="tag">The VALVARIA data tag.</param>
        /// <param name="vm">The view model.</param>
        /// <param name="Cell">The data cell.</param>
        /// <param name="Value">The new value.</param>
        /// <returns>Returns false if the new value is not in range, true otherwise.</returns>
        private bool ValidateCellValue(BindingDataRow row, VALVARIADataRecord rd, VALVARIADataTag tag, IValvariaViewModel vm,
            IDataCell Cell, double? Value)
        {
            // Range check used by the validation handler. The unit is the property instance's own
            // unit; without one, but with a unit dimension, it is the property's default unit when
            // the parameter names no unit, otherwise the dimension's unit matching the parameter's
            // unit text. Limits are inclusive, so a value equal to a limit passes.
            bool ret = true;

            if (Value != null)
            {
                double? val = Value;

                if (val != null)
                {

                    IValvariaUnitValue unit = tag.PropertyInstance.UnitValue;

                    if (unit == null && tag.PropertyInstance.UnitDimension != null)
                    {
                        if (string.IsNullOrEmpty(tag.PropertyParameter.UnitValue) && tag.PropertyInstance.Property != null &&
                            tag.PropertyInstance.Property.DefaultUnit != null)
                        {
                            unit = tag.PropertyInstance.Property.DefaultUnit;
                        }
                        else
                        {
                            unit = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                        }
                    }

                    string warningStr = string.Empty;

                    // With no unit, the raw value is compared with the limits, and the warning
                    // text gets empty strings in the unit slots.
                    if (unit == null)
                    {
                        if (Value.Value > tag.PropertyInstance.Property.UpperLimit ||
                            Value.Value < tag.PropertyInstance.Property.LowerLimit)
                        {
                            warningStr =
                                String.Format(
                                    VALVARIABasicScreensResource.TextLimitValidationWarning,
                                    tag.PropertyInstance.Property.LowerLimit,
                                    string.Empty,
                                    tag.PropertyInstance.Property.UpperLimit,
                                    string.Empty);
                            ret = false;
                        }
                    }
                    else if (unit.ConvertToSI(Value.Value) > tag.PropertyInstance.Property.UpperLimit ||
                        unit.ConvertToSI(Value.Value) < tag.PropertyInstance.Property.LowerLimit)
                    {
                        double upperLimit = unit.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                        double lowerLimit = unit.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);
                        warningStr =
                            String.Format(
                                VALVARIABasicScreensResource
                                    .TextLimitValidationWarning,
                                lowerLimit, unit.Name,
                                upperLimit,
                                unit.Name);
                        ret = false;
                    }

                    // A warning box is shown for an out-of-range value, and false is returned
                    // alongside it.
                    if (!string.IsNullOrEmpty(warningStr))
                    {
                        MessageBox.Show(warningStr,
                            VALVARIAShellResource.Shell_ProductName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                }
            }

            return ret;
        }

        #region Context Menu

        /// <summary>
        /// Gets the command parameter for remove specified row.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        /// <param name="param">The command parameter for remove specified row.</param>
        /// <returns>True, if a command shall be created.</returns>
        public static bool GetCmdParamForRemoveEntireRowFunc(object sender, BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs e, out object param)
        {
            // Takes the row-removal parameter from VALVARIAUtility and drops property instances
            // named CutYieldByVol, CutYieldByMol, CutYieldByWt or MassFlow; other objects stay. A
            // selection of [CutYieldByWt, X] gives param [X] and true; a selection of only
            // [MassFlow] gives null and false. param is null whenever false is returned.
            param = null;

            if (VALVARIAUtility.GetCmdParamForRemoveEntireRowFunc(sender, e, out param))
            {
                List<object> paramObjs = param as List<object>;

                if (paramObjs != null && paramObjs.Count > 0)
                {
                    foreach ( object obj in paramObjs.ToList())
                    {
                        if (obj is IValvariaPropertyInstance)
                        {
                            IValvariaPropertyInstance ins = obj as IValvariaPropertyInstance;

                            if (ins.Property.Name == "CutYieldByVol" ||
                                ins.Property.Name == "CutYieldByMol" ||
                                ins.Property.Name == "CutYieldByWt" ||
                                ins.Property.Name == "MassFlow")
                            {
                                // The loop runs over a copy, so every protected row is dropped
                                // from the list.
                                paramObjs.Remove(obj);
                            }
                        }
                    }

                    if (paramObjs.Count > 0)
                    {
                        return true;
                    }

                    param = null;

                    return false;
                }

                param = null;

                return false;
            }

            param = null;

            return false;
        }

        /// <summary>
        /// Handles the DefaultContextMenuOpening event of the MainGrid.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void MainGrid_DefaultContextMenuOpening(object sender, BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs e)
        {
            // Returning here leaves the event arguments untouched, so the custom builder below
            // never runs for a table with one column.
            if (this.MainGrid.DataSource.Columns.Count <= 1)   //no data except for Name column
            {
                return;
            }

            // Row removal uses RemoveComponentCommand with the filtered parameter from
            // GetCmdParamForRemoveEntireRowFunc; column removal uses RemoveCutCommand, whose
            // execute method is empty, with VALVARIAUtility's column parameter.
            IGenericCntxMnuBuilder builder = new VALVARIALightProductGenericContextMenuBuilder()
            {
                RemoveEntireRowCommand = RemoveComponentCommand,
                RemoveEntireRowHeader = VALVARIABasicScreensResource.MenuItem_RemoveComponent,
                RemoveEntireColumnCommand = this.RemoveCutCommand,
                RemoveEntireColumnHeader = VALVARIABasicScreensResource.MenuItem_RemoveCut,
                GetCmdParamForRemoveEntireRow = new BelneLia.TorroRex.Utility.GenericContextMenuBuilder.ParseCmdParamHandler(GetCmdParamForRemoveEntireRowFunc),
                GetCmdParamForRemoveEntireClm = new BelneLia.TorroRex.Utility.GenericContextMenuBuilder.ParseCmdParamHandler(VALVARIAUtility.GetCmdParamForRemoveEntireClmFunc)
            };
            builder.BuildMainGridDefaultContextMenu(sender, e);
        }

        #endregion // Context Menu

        #region Clipboard

        /// <summary>
        /// Handles the CellPasting event of the MainGrid.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        public virtual void MainGrid_CellPasting(object sender, BelneLia.TorroRex.GridControls.CellPastingEventArgs e)
        {
            // Read-only cells and EmptyAdd columns that are not Blank refuse the paste. Cells
            // outside the product-name check below keep whatever e.Result they came in with.
            if ( (!VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Blank) &&
                 VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.EmptyAdd)) ||
                e.Cell.IsReadOnly)
            {
                e.Result = false;
                return;
            }

            // Product Name column
            if ( !VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Analysis) &&
                VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Blank))
            {
                // Only the grid's own ClipboardGridCellData format is read; with plain clipboard
                // text nothing is copied, and e.Result still ends false.
                if (Clipboard.ContainsData("ClipboardGridCellData"))
                {
                    ClipboardGridCellData cpData = Clipboard.GetData("ClipboardGridCellData") as ClipboardGridCellData;

                    // Both clipboard indices are checked against the copied data before indexing,
                    // so a target range larger than the copied block is ignored for the extra
                    // cells.
                    if (cpData != null && 
                        cpData.DataRecords.Count > e.ClipboardRowIndex &&
                        cpData.DataRecords[e.ClipboardRowIndex].DataColumns.Count() > e.ClipboardColumnIndex)
                    {
                        var param = 
                                cpData.DataRecords[e.ClipboardRowIndex].DataColumns[e.ClipboardColumnIndex] as VALVARIAPropertyParameter;

                        if (param == null)
                        {
                            e.Result = false;                       //the type of the pasted content is contradictory to the cell.
                            return;
                        }

                        VALVARIADataRecord orgRecord = 
                                (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;

                        VALVARIADataTag orgTag = orgRecord.Tag as VALVARIADataTag;

                        // The pasted parameter's contents are copied into this row's existing tag
                        // parameter, and Record is then set so the parameter ends up linked to the
                        // row's own record.
                        orgTag.PropertyParameter.Copy(param);
                        orgTag.PropertyParameter.Record = orgRecord;

                        e.Cell.Value = e.Value;
                    }
                }

                // e.Result ends false on every path of this branch, including after the value has
                // been set directly above.
                e.Result = false;
            }
        }

        /// <summary>
        /// Validate whether the new value is between lower limit and upper limit.
        /// </summary>
        /// <param name="row">The data row bound to the cell.</param>
        /// <param name="rd">The VALVARIA data record bound to the row.</param>
        /// <param name="tag">The VALVARIA data tag.</param>
        /// <param name="Cell">The data cell.</param>
        /// <param name="Value">The new value.</param>
        /// <returns>Returns false if the new value is not in range, true otherwise.</returns>
        protected bool ValidateCellValue(BindingDataRow row, VALVARIADataRecord rd, VALVARIADataTag tag, IDataCell Cell,
            double? Value)
        {
            // Same unit lookup, inclusive range check and warning box as the private overload that
            // takes a view model. Calls in this class pass a view model and so bind to that
            // private overload, while this protected one is callable from derived classes.
            bool ret = true;

            if (Value != null)
            {
                double? val = Value;

                if (val != null)
                {

                    IValvariaUnitValue unit = tag.PropertyInstance.UnitValue;

                    if (unit == null && tag.PropertyInstance.UnitDimension != null)
                    {
                        if (string.IsNullOrEmpty(tag.PropertyParameter.UnitValue) && tag.PropertyInstance.Property != null &&
                            tag.PropertyInstance.Property.DefaultUnit != null)
                        {
                            unit = tag.PropertyInstance.Property.DefaultUnit;
                        }
                        else
                        {
                            unit = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                        }
                    }

                    string warningStr = string.Empty;

                    if (unit == null)
                    {
                        // With no unit found, the raw value is compared with the property's limits
                        // directly, and the warning text gets empty unit names.
                        if (Value.Value > tag.PropertyInstance.Property.UpperLimit ||
                            Value.Value < tag.PropertyInstance.Property.LowerLimit)
                        {
                            warningStr =
                                String.Format(
                                    VALVARIABasicScreensResource.TextLimitValidationWarning,
                                    tag.PropertyInstance.Property.LowerLimit,
                                    string.Empty,
                                    tag.PropertyInstance.Property.UpperLimit,
                                    string.Empty);
                            ret = false;
                        }
                    }
                    else if (unit.ConvertToSI(Value.Value) > tag.PropertyInstance.Property.UpperLimit ||
                        unit.ConvertToSI(Value.Value) < tag.PropertyInstance.Property.LowerLimit)
                    {
                        double upperLimit = unit.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                        double lowerLimit = unit.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);
                        warningStr =
                            String.Format(
                                VALVARIABasicScreensResource
                                    .TextLimitValidationWarning,
                                lowerLimit, unit.Name,
                                upperLimit,
                                unit.Name);
                        ret = false;
                    }

                    if (!string.IsNullOrEmpty(warningStr))
                    {
                        MessageBox.Show(warningStr,
                            VALVARIAShellResource.Shell_ProductName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                }
            }

            return ret;
        }

        #endregion // Clipboard
    }
}
