/*
 * Hosts the assay library grid and adds editing at the column level. A right-click on a column
 * header records that column's index in _SelectedColumnIndex and inserts add, edit and remove menu
 * items. The commands behind those items read the index and pass the work to the view model
 * through named RunCommand calls. After a property is added, edited or removed,
 * FilteredPropertyInfo is replaced with four strings and PropertyAdded or PropertyRemoved is
 * raised, so handlers must read the list inside the event. Before the add, insert, remove, update
 * and unit commands, the current column widths are handed to the view model. Header templates are
 * reapplied on load and on every data source change, and Closing detaches the handlers and saves
 * the column options.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.Utility
{
    public partial class VALVARIAAssayLibraryManagerGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Set together with ChangedUnit in UpdatePropertyData just before UnitChanged is raised,
        /// so handlers read the property name and unit of the latest unit change from these two
        /// values.
        /// </summary>
        public static readonly DependencyProperty ChangedPropertyNameProperty =
            DependencyProperty.Register("ChangedPropertyName", typeof(string), typeof(VALVARIAAssayLibraryManagerGridControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ChangedUnitProperty =
            DependencyProperty.Register("ChangedUnit", typeof(string), typeof(VALVARIAAssayLibraryManagerGridControl), new PropertyMetadata(null));

        public string ChangedPropertyName
        {
            get { return (string)GetValue(ChangedPropertyNameProperty); }
            set { SetValue(ChangedPropertyNameProperty, value); }
        }

        public string ChangedUnit
        {
            get { return (string)GetValue(ChangedUnitProperty); }
            set { SetValue(ChangedUnitProperty, value); }
        }

        public event EventHandler PropertyAdded;
        public event EventHandler PropertyRemoved;

        /// <summary>
        /// Replaced with a new list, not changed in place, just before each PropertyAdded or
        /// PropertyRemoved; entry 3 is empty for removals.
        /// </summary>
        public List<string> FilteredPropertyInfo { get; set; }//0:Add/Remove 1:PropertyName 2:Unit 3:Add1/Remove1

        /// <summary>
        /// Column the context menu was opened on, or -1 for none. It comes from the header's
        /// DisplayIndex or, for bound columns, from the number inside the binding path. It goes
        /// back to -1 on a left button release in the grid and at the end of the add command.
        /// </summary>
        private int _SelectedColumnIndex = -1;

        public VALVARIAAssayLibraryManagerGridControl()
        {
            InitializeCommand();
            InitializeComponent();

            // Turns on per-record filtering and shows the filter row; SyncColumnsFilterVisibility
            // is called again each time the header templates are reapplied.
            MainGrid.AllowRecordFiltering = true;
            MainGrid.FilterHeaderVisibility = Visibility.Visible;

            this.Loaded += VALVARIAAssayLibraryManagerGridControl_Loaded;
            // These handlers are detached in Closing; the cast to UIElement makes the UIElement
            // routed event the one subscribed.
            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            ((UIElement)MainGrid).PreviewMouseLeftButtonUp += MainGrid_PreviewMouseLeftButtonUp;
        }

        void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A left click in the grid clears the column remembered from the last context menu, so
            // a command run without a fresh right-click passes -1 to the view model.
            _SelectedColumnIndex = -1;
        }

        /// <summary>
        /// Each VALVARIACompositeEditorControl only can init once
        /// The function must be called before the parent call FindResource
        /// </summary>
        private void InitializeCommand()
        {
            // All three CanExecute callbacks return true, so menu items bound to these commands
            // are always enabled; which items appear is decided in
            // MainGrid_DefaultContextMenuOpening.
            this.AddNewColumnCommand = new DelegateCommand<object>(ExecutAddCutPropertyCommand, CanExecuteAddCutPropertyCommand);
            this.EditCutPropertyCommand = new DelegateCommand<object>(ExecuteEditCutPropertyCommand, CanExecuteEditCutPropertyCommand);
            this.RemoveCutPropertyOrDescriptionCommand = new DelegateCommand<object>(ExecuteRemoveCutPropertyOrDescriptionCommand, CanExecuteRemoveCutPropertyOrDescriptionCommand);
        }

        private bool CanExecuteAddCutPropertyCommand(object arg)
        {
            return true;
        }

        private void ExecutAddCutPropertyCommand(object args)
        {
            VALVARIACommandGeneralResult initialResult = new VALVARIACommandGeneralResult();
            // The view model is expected to put a new cut property view model in Result; any other
            // value, including null, ends the command before a dialog is shown.
            this.ViewModel.RunCommand("CreateNewCutPropertyVM", initialResult);
            VALVARIALimitedCutPropertyVM viewModel = initialResult.Result as VALVARIALimitedCutPropertyVM;
            if (viewModel == null)
            {
                return;
            }

            viewModel.ButtonContent = VALVARIABasicScreensResource.TextButtonAddToGrid;

            // The description editor offered in the dialog is limited to the Additive, Other and
            // CuttingPoint item types.
            VALVARIAAssayDescriptionVM newAssayDescriptionVM = new VALVARIAAssayDescriptionVM(new List<ValvariaDescriptionItemType>
                { ValvariaDescriptionItemType.Additive, ValvariaDescriptionItemType.Other, ValvariaDescriptionItemType.CuttingPoint });
            this.ViewModel.RunCommand("InitializeDescriptionItem", newAssayDescriptionVM);
            // Reset after InitializeDescriptionItem, so the description branch below runs only if
            // the dialog itself sets Insert.
            newAssayDescriptionVM.Insert = false;

            VALVARIALimitedPropertyOrDescriptionDialog dlg = new VALVARIALimitedPropertyOrDescriptionDialog(viewModel, newAssayDescriptionVM);

            GenericWindow gw = new GenericWindow();
            gw.Owner = Application.Current.MainWindow;
            gw.Title = VALVARIAShellResource.Shell_ProductName;
            gw.SetContent(dlg);
            gw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            gw.SetButtonCation(0, VALVARIABasicScreensResource.btnOk, dlg.OKCommand);
            gw.SetHelpId("561");

            // ShowDialog blocks until the window closes; both branches below need a true result,
            // so a cancelled or closed window changes nothing.
            bool? dialogResult = gw.ShowDialog();
            // One dialog can both save a property and insert a description: this branch and the
            // one after it are independent, and both may run, property first.
            if (dialogResult != null
                    && dialogResult.Value == true
                    && viewModel.SaveThisProp == true)
            {
                // Description items that are both changed and checked are unchecked and marked
                // unchanged before the property is added.
                foreach (VALVARIAAssayDescriptionViewModel item in newAssayDescriptionVM.AssayDescriptions)
                {
                    if (item.IsChanged && item.IsChecked)
                    {
                        item.IsChecked = false;
                        item.IsChanged = false;
                    }
                }

                // A duplicate property shows a message and returns, which also skips the
                // description insert below and leaves _SelectedColumnIndex as it was.
                if (IsPropertyRepeated(viewModel))
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MessageShouSelectPropertyExist, VALVARIAShellResource.Shell_ProductName);
                    return;
                }

                // The current override cursor is saved and restored in finally, so the wait cursor
                // clears even if a view model command throws; any exception is swallowed, and then
                // no event is raised.
                Cursor cur = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    initialResult = new VALVARIACommandGeneralResult();
                    initialResult.Parameter = viewModel;
                    // With a remembered column the new property is bound at that index; otherwise
                    // BindColumnIndex keeps whatever CreateNewCutPropertyVM gave it.
                    if (_SelectedColumnIndex != -1)
                    {
                        viewModel.BindColumnIndex = _SelectedColumnIndex;
                    }

                    // Widths are captured before AddNewCutProperty so the view model holds the
                    // current layout when it changes the columns.
                    this.BackupViewModelColumnSetting();
                    this.ViewModel.RunCommand("AddNewCutProperty", initialResult);

                    // The result must be a list of at least two strings, used as entries 0 and 3
                    // of FilteredPropertyInfo; a null or shorter list throws here, the catch
                    // swallows it and PropertyAdded is not raised. A null or empty unit is stored
                    // as an empty string.
                    List<string> tmpList = initialResult.Result as List<string>;
                    this.FilteredPropertyInfo = new List<string>
                    {
                        tmpList[0],
                        viewModel.PropRealName,
                        string.IsNullOrEmpty(viewModel.PropUnitSelectItem) ? string.Empty : viewModel.PropUnitSelectItem,
                        tmpList[1]
                    };

                    if (PropertyAdded != null)
                    {
                        PropertyAdded.Invoke(this, EventArgs.Empty);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = cur;
                }
            }

            if (dialogResult != null
                    && dialogResult.Value == true
                    && newAssayDescriptionVM.Insert == true)
            {
                Cursor cur = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    VALVARIACommandComplexResult addDescItemResult = new VALVARIACommandComplexResult();
                    addDescItemResult.Parameters.Add(newAssayDescriptionVM);
                    // The view model receives the description editor and the remembered column
                    // index, which may be -1.
                    addDescItemResult.Parameters.Add(this._SelectedColumnIndex);
                    this.BackupViewModelColumnSetting();
                    this.ViewModel.RunCommand("InsertAssayDescription", addDescItemResult);
                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = cur;
                }
            }

            // Cleared so the next command needs a new right-click to target a column.
            this._SelectedColumnIndex = -1;
        }

        /// <summary>
        /// Asks the view model whether vm duplicates an existing property; any result that is not a
        /// bool, including null, counts as not repeated.
        /// </summary>
        private bool IsPropertyRepeated(VALVARIALimitedCutPropertyVM vm)
        {
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            result.Parameter = vm;
            this.ViewModel.RunCommand("IsPropertyRepeated", result);
            if (result.Result != null && result.Result is bool)
            {
                return (result.Result as bool?).Value;
            }
            return false;
        }

        /// <summary>
        /// Captures the grid's column widths with BackupColumnWidth and hands them to the view
        /// model; every column-changing command calls this first.
        /// </summary>
        private void BackupViewModelColumnSetting()
        {
            this.BackupColumnWidth();
            (this.ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
        }

        private bool CanExecuteRemoveCutPropertyOrDescriptionCommand(object arg)
        {
            return true;
        }

        private void ExecuteRemoveCutPropertyOrDescriptionCommand(object obj)
        {
            // Widths are handed over before the view model removes the column.
            this.BackupViewModelColumnSetting();

            VALVARIACommandComplexResult result = new VALVARIACommandComplexResult();
            result.Parameters.Add(_SelectedColumnIndex);
            this.ViewModel.RunCommand("RemoveColumnInAssayLibrary", result);

            // A missing or empty result ends the command with no event.
            if (result.Results == null || result.Results.Count == 0)
            {
                return;
            }

            // The result order here is column then view model. GetVALVARIACutPropertyVM below
            // returns them the other way round.
            VALVARIALimitedCutPropertyVM viewModel = result.Results[1] as VALVARIALimitedCutPropertyVM;
            string column = result.Results[0].ToString();

            // Description columns are removed without notifying listeners; for property columns,
            // entry 3 of the list is empty.
            if (!viewModel.IsAssayDescriptionProp)
            {
                FilteredPropertyInfo = new List<string>
                {
                    column,
                    viewModel.PropRealName,
                    viewModel.PropUnitSelectItem,
                    string.Empty
                };
                if (PropertyRemoved != null)
                {
                    PropertyRemoved.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private bool CanExecuteEditCutPropertyCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// 0:Add/Remove 1:PropertyName 2:Unit
        /// </summary>
        private void ExecuteEditCutPropertyCommand(object obj)
        {
            VALVARIACommandComplexResult result = new VALVARIACommandComplexResult();
            result.Parameters.Add(this._SelectedColumnIndex);
            this.ViewModel.RunCommand("GetVALVARIACutPropertyVM", result);

            if (result.Results == null || result.Results.Count == 0)
            {
                return;
            }

            VALVARIALimitedCutPropertyVM viewModel = result.Results[0] as VALVARIALimitedCutPropertyVM;
            string column = result.Results[1].ToString();

            // The column, name and unit are captured before the dialog can change them; they are
            // reported through PropertyRemoved if the update succeeds.
            List<string> oldPropertyInfo = new List<string>
            {
                column,
                viewModel.PropRealName,
                viewModel.PropUnitSelectItem,
                string.Empty
            };

            // Used below so that a duplicate is rejected only when the selected property differs
            // from the one the column had.
            string oldCutItemName = viewModel.PropSelectItem;
            // Pairs with RestoreInitialData below, which undoes the dialog's edits when the change
            // is rejected as a duplicate.
            viewModel.BackupInitialData();

            viewModel.ButtonContent = VALVARIABasicScreensResource.TextButtonUpdate;
            // Both flags are cleared so that after the dialog they reflect only what was done in
            // it; the update below needs both set.
            viewModel.Changed = false;
            viewModel.SaveThisProp = false;
            VALVARIALimitedPropertyDialog dlg = new VALVARIALimitedPropertyDialog(viewModel);
            dlg.Owner = Application.Current.MainWindow;
            // The dialog's return value is not checked; whether to save is decided from
            // SaveThisProp and Changed alone.
            dlg.ShowDialog();

            // IsPropertyRepeated is evaluated first, so the view model is queried on every edit,
            // even when nothing changed.
            if (this.IsPropertyRepeated(viewModel)
                    && viewModel.Changed
                    && !string.Equals(oldCutItemName, viewModel.PropSelectItem))
            {
                viewModel.RestoreInitialData();
                viewModel.ClearTemporaryData();
                MessageBox.Show(VALVARIABasicScreensResource.MessageShouSelectPropertyExist, VALVARIAShellResource.Shell_ProductName);
                return;
            }

            if (viewModel.SaveThisProp
                    && viewModel.Changed)
            {
                Cursor cur = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    this.BackupViewModelColumnSetting();
                    VALVARIACommandComplexResult complexResult = new VALVARIACommandComplexResult();
                    complexResult.Parameters.Add(this._SelectedColumnIndex);
                    complexResult.Parameters.Add(viewModel);
                    this.ViewModel.RunCommand("UpdateCutProperty", complexResult);

                    // On success an edit is reported as a removal followed by an addition. During
                    // PropertyRemoved, FilteredPropertyInfo holds the old column, name and unit
                    // with an empty fourth entry. During PropertyAdded it holds Results[0], the
                    // new name and unit, then Results[1].
                    if (complexResult.Results != null && complexResult.Results.Count != 0)
                    {
                        this.FilteredPropertyInfo = oldPropertyInfo;
                        if (PropertyRemoved != null)
                        {
                            PropertyRemoved.Invoke(this, EventArgs.Empty);
                        }

                        this.FilteredPropertyInfo = new List<string>
                        {
                            complexResult.Results[0].ToString(),
                            viewModel.PropRealName,
                            viewModel.PropUnitSelectItem,
                            complexResult.Results[1].ToString()
                        };

                        if (PropertyAdded != null)
                        {
                            PropertyAdded.Invoke(this, EventArgs.Empty);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = cur;
                }
            }
        }

        /// <summary>
        /// Get the information of selected column.
        /// </summary>
        public override string GetSelectColumnString()
        {
            // With no grid or no columns the result is empty, without the trailing newline added
            // otherwise.
            if (this.MainGrid == null || this.MainGrid._dataGrid == null || this.MainGrid._dataGrid.Columns.Count <= 0)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            Boolean isFirst = true;
            // Builds one line of headers separated by tabs. A visible column is included if it is
            // selected, if it has a selected cell, or if any row is selected, which includes every
            // visible column. With visible columns Assay and Density (unit kg/m3) and a row
            // selected, the line is Assay, a tab, then Density kg/m3.
            foreach (var dataGridColumn in this.MainGrid._dataGrid.Columns)
            {
                var row = dataGridColumn.Header as BelneLia.TorroRex.GridControls.DataColumn;
                if (row.Visibility != Visibility.Collapsed)
                {
                    //for assay
                    string unit = string.Empty;
                    // A unit is added only for columns whose tag holds a cut property view model
                    // with a selected unit; other columns give the header alone.
                    if (row.Tag is VALVARIADataTag
                        && (row.Tag as VALVARIADataTag).CustomizedObject is VALVARIALimitedCutPropertyVM
                        && ((row.Tag as VALVARIADataTag).CustomizedObject as VALVARIALimitedCutPropertyVM).PropUnitSelectItem != null)
                    {
                        unit = ((row.Tag as VALVARIADataTag).CustomizedObject as VALVARIALimitedCutPropertyVM).PropUnitSelectItem;
                    }

                    if (row.IsColumnSelected 
                        || this.MainGrid.SelectedRows.Any()
                        || this.IsSelectedCellInCol(row))
                    {
                        if (isFirst)
                        {
                            builder.Append(row.Header);
                            isFirst = false;
                        }
                        else
                        {
                            builder.Append("\t");
                            builder.Append(row.Header);                          
                        }

                        if (!string.IsNullOrEmpty(unit))
                        {
                            builder.Append(" " + unit);
                            
                        }
                    }
                }
            }
            // The newline is appended even when no column matched, so an empty selection yields
            // only a line break.
            builder.Append(Environment.NewLine);
            return builder.ToString();
        }

        public System.Windows.Input.ICommand EditCutPropertyCommand { get; private set; }

        public System.Windows.Input.ICommand RemoveCutPropertyOrDescriptionCommand { get; private set; }

        void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // Without a column header the menu stays as the grid built it and the remembered index
            // is not changed.
            if (e.SourceColumnHeader != null)
            {
                _SelectedColumnIndex = e.SourceColumnHeader.DisplayIndex; 
            }
            else
            {
                return;
            }

            int selectIndex = -1;
            // For bound columns the index from the binding path overrides DisplayIndex: a path
            // such as [7] loses its first and last characters, leaving 7, which becomes index 7.
            BindingDataColumn columnHeader = e.SourceColumnHeader.Column.Header as BindingDataColumn;
            if (columnHeader != null)
            {
                //[7]
                string content = columnHeader.BindingPath;
                if (!string.IsNullOrEmpty(content))
                {
                    //7]
                    content = content.Remove(0, 1);
                    content = content.Remove(content.Count() - 1, 1);
                }

                if (!string.IsNullOrEmpty(content))
                {
                    // int.TryParse writes 0 when parsing fails, so a non-numeric path sets
                    // selectIndex to 0 rather than -1, and that 0 replaces the display index.
                    int.TryParse(content, out selectIndex);
                }

                if (selectIndex != -1)
                {
                    _SelectedColumnIndex = selectIndex;
                }

            }

            // The custom items are added only when no assays are selected.
            if ((this.ViewModel as VALVARIAAssayLibraryManagerViewModel).SelectedAssays.Count == 0)
            {
                // Insertion starts at position 1, so the new items follow the grid's first default
                // item, in the order separator, add, edit, remove.
                int i = 1;

                // Column index 0 gets no add, edit or remove items.
                if (this._SelectedColumnIndex >= 1)
                {
                    e.DefaultContextMenu.Items.Insert(i, new Separator());
                    i++;

                    MenuItem AddCutPropertyOrDescriptionMenuItem = new MenuItem
                    {
                        Command = this.AddNewColumnCommand,
                        CommandTarget = this                   
                    };
                    AddCutPropertyOrDescriptionMenuItem.Header = VALVARIABasicScreensResource.TextColumnNameAddPropertyOrDescription;
                    AddCutPropertyOrDescriptionMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    e.DefaultContextMenu.Items.Insert(i, AddCutPropertyOrDescriptionMenuItem);
                    i++;

                    #region Edit / Remove Property or Description

                    // Edit and remove are offered only when the menu was opened from a header;
                    // from anywhere else only add appears.
                    if (e.IsOpenFromColumnHeader)
                    {
                        //is it a cut property
                        VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                        result.Parameter = this._SelectedColumnIndex;
                        this.ViewModel.RunCommand("GetCutPropVM", result);
                        VALVARIALimitedCutPropertyVM colHeader = result.Result as VALVARIALimitedCutPropertyVM;
                        // Edit needs a cut property that is neither an assay description nor a
                        // default property.
                        if (colHeader != null
                                && !colHeader.IsAssayDescriptionProp
                                && !colHeader.DefaultProperty)
                        {
                            MenuItem EditCutPropertyMenuItem = new MenuItem
                            {
                                Command = this.EditCutPropertyCommand,
                                CommandTarget = this
                            };
                            EditCutPropertyMenuItem.Header = VALVARIABasicScreensResource.MenuItem_EditProperty;
                            EditCutPropertyMenuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            e.DefaultContextMenu.Items.Insert(i, EditCutPropertyMenuItem);
                            i++;
                        }

                        // Remove is not offered for the assay and library name columns, for the
                        // CuttingPoint, Additive and Other description types, or for default
                        // properties; unlike edit, other description columns can be removed.
                        if (colHeader != null
                            && !string.Equals(colHeader.PropSelectItem, VALVARIABasicScreensResource.TextAssay)
                            && !string.Equals(colHeader.PropSelectItem, VALVARIABasicScreensResource.TextLibraryName)
                            && colHeader.DescriptionType != ValvariaDescriptionItemType.CuttingPoint
                            && colHeader.DescriptionType != ValvariaDescriptionItemType.Additive
                            && colHeader.DescriptionType != ValvariaDescriptionItemType.Other
                            && !colHeader.DefaultProperty)
                        {
                            MenuItem RemoveCutPropertyOrDescription = new MenuItem
                            {
                                Command = this.RemoveCutPropertyOrDescriptionCommand,
                                CommandTarget = this                               
                            };
                            RemoveCutPropertyOrDescription.Header = VALVARIABasicScreensResource.MenuItem_RemoveCutPropertyOrDescription;
                            RemoveCutPropertyOrDescription.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            e.DefaultContextMenu.Items.Insert(i, RemoveCutPropertyOrDescription);                           
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Raised by UpdatePropertyData after the view model has been given the new unit;
        /// ChangedPropertyName and ChangedUnit hold the change.
        /// </summary>
        public event EventHandler UnitChanged;

        /// <summary>
        /// Handle the case that users change the unit in some column
        /// Update the information to the ViewModel and Model
        /// </summary>
        public override void UpdatePropertyData(string PropName, string UnitName)
        {
            // The layout is saved before RefreshData and loaded again after it, so the refresh
            // keeps the grid layout it had.
            string settings = this.MainGrid.SaveLayoutSettings(true);

            this.MainGrid.RefreshData();

            this.MainGrid.LoadLayoutSettings(settings);

            VALVARIACommandComplexResult result = new VALVARIACommandComplexResult();
            result.Parameters.Add(PropName);
            result.Parameters.Add(UnitName);
            // Widths are handed to the view model before SetUnitOfCutUnit, which receives the
            // property name and then the unit.
            BackupColumnWidth();
            (this.ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
            this.ViewModel.RunCommand("SetUnitOfCutUnit", result);

            // The dependency properties are set before the event so that handlers can read them.
            this.ChangedPropertyName = PropName;
            this.ChangedUnit = UnitName;
            if (this.UnitChanged != null)
            {
                this.UnitChanged(this, EventArgs.Empty);
            }
        }

        private void VALVARIAAssayLibraryManagerGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs only when the inner data grid exists; the templates applied here are applied
            // again on every data source change.
            if (MainGrid != null && MainGrid._dataGrid != null)
            {
                MainGrid._dataGrid.EnableRowVirtualization = true;
                SetColumnsTemplate();
                MainGrid.SyncColumnsFilterVisibility();
            }
        }

        public override void MainGrid_DataSourceChanged(object sender, BelneLia.TorroRex.GridControls.EventArgs.DataSourceChangedEventArgs e)
        {
            base.MainGrid_DataSourceChanged(sender, e);
            // The base handler runs first, then header templates and filter visibility are
            // reapplied for the new columns.
            SetColumnsTemplate();
            this.MainGrid.SyncColumnsFilterVisibility();
        }
        /// <summary>
        /// Set column template
        /// Excuted when the data source is changed
        /// </summary>
        public void SetColumnsTemplate()
        {
            VALVARIACommandGeneralResult r = new VALVARIACommandGeneralResult();
            // With no view model, no template is changed.
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.RunCommand("GetCutPropertys", r);
            List<VALVARIALimitedCutPropertyVM> cutProperties = r.Result as List<VALVARIALimitedCutPropertyVM>;
            if (this.MainGrid != null && this.MainGrid.DataSource != null)
            {
                foreach (var column in this.MainGrid.DataSource.Columns)
                {
                    VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                    //blank header with picture + so user can add property
                    if (tag.DataType == (VALVARIADataColumnType.Blank))
                    {
                        // A Blank column shows the template for adding a property or description.
                        column.HeaderContentTemplate = this.FindResource("AddPropertyOrDescriptionTemplete") as DataTemplate;
                    }
                    // property column
                    if (tag.DataType == VALVARIADataColumnType.Property)
                    {
                        // Scans the cut properties for one whose display name from
                        // GetColumnHeaderDisplayName equals the column header. A match that is not
                        // a description and has more than one unit gets the unit selector template
                        // and ends the scan; each other entry sets the template to null. With
                        // properties A and B, where B matches with units m and ft, the column ends
                        // with the selector; with one unit it ends with null.
                        for (int i = 0; i < cutProperties.Count; i++)
                        {
                            VALVARIALimitedCutPropertyVM viewModel = cutProperties[i];
                            if (viewModel != null)
                            {
                                VALVARIACommandGeneralResult cgr = new VALVARIACommandGeneralResult();
                                cgr.Parameter = viewModel;
                                ViewModel.RunCommand("GetColumnHeaderDisplayName", cgr);
                                string displayName = cgr.Result == null ? string.Empty : cgr.Result.ToString();
                                if (string.Equals(column.Header, displayName)
                                        && !viewModel.IsAssayDescriptionProp 
                                        && viewModel.PropUnitList.Count > 1)
                                {
                                    column.HeaderContentTemplate = this.FindResource("LimitedPropertyCutAndUnitSelectorColumnHeaderTemplate") as DataTemplate;
                                    break;
                                }
                                else
                                {
                                    column.HeaderContentTemplate = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overrides the base without calling it, so a view model change does no work in this
        /// control.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
        }

        /// <summary>
        /// Select the given names in grid in library manager
        /// </summary>
        public void SelectAssays(List<string> assaynames)
        {
            // Only library view models are handled; with any other view model the selection is
            // left as it is.
            if (!(this.ViewModel is VALVARIAAssayLibraryBasicViewModel))
            {
                return;
            }

            BindingDataTable dataTabel = this.MainGrid.DataSource as BindingDataTable;
            if (dataTabel != null)
            {
                foreach (DataRow row in dataTabel.Rows)
                {
                    // The first cell of each row is taken as the assay name and matched exactly
                    // against the list; this method does not deselect rows missing from it.
                    string AssayName = row[0].ValueAsString;
                    if (assaynames.Contains(AssayName))
                    {
                        this.MainGrid.SelectRow(row);
                    }
                }
            }
        }

        public override void Closing()
        {
            // Detaches the three handlers attached in the constructor.
            this.MainGrid.DefaultContextMenuOpening -= MainGrid_DefaultContextMenuOpening;
            this.Loaded -= VALVARIAAssayLibraryManagerGridControl_Loaded;
            ((UIElement)this.MainGrid).PreviewMouseLeftButtonUp -= MainGrid_PreviewMouseLeftButtonUp;
            // With no view model, nothing is saved and base.Closing is not called.
            if (this.ViewModel != null)
            {
                base.Closing();

                // Stored widths are used as they are; if there are none they are captured first.
                // Either way SaveCutPropertyOptions runs with a null result object.
                if (this.ColumnWidthSetting != null)
                {
                    (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
                    ViewModel.RunCommand("SaveCutPropertyOptions", null);
                }
                else
                {
                    BackupColumnWidth();
                    ViewModel.RunCommand("SaveCutPropertyOptions", null);
                }
            }
        }
    }
}
