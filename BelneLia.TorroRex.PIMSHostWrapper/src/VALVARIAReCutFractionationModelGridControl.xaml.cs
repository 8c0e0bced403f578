/*
 * Hosts a grid editor for fractionation cuts inside a composite editor control. The grid's table
 * comes from ViewModel.Table, and column headers and loss-cut rows take templates from a merged
 * resource dictionary. Tower column headers get extra context-menu items bound to view-model
 * commands. Most of the logic is in the cell validation handler, which checks IBP/FBP keywords and
 * numbers, IBP-versus-FBP order, DBAL neighbours, duplicate cuts and empty top/bottom values.
 * Setting e.Result to false rejects an edit; returning without touching it leaves the value the
 * event arguments already carried. Closing removes the handlers and bindings the constructor adds.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Composite editor for the fractionation-model grid; it relies on a view model whose Table
    /// property supplies the rows and columns.
    /// </summary>
    public class VALVARIAReCutFractionationModelGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAReCutFractionationModelGridControl()
        {
            //Bind Grid table
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });

            //Initialize the Grid
            MainGrid.IsVerticalScrollDeferred = true;
            // Deferred scrolling and the settings below are applied once, before any data arrives.
            MainGrid.IsHorizontalScrollDeferred = true;
            MainGrid.AllowRecordFiltering = false;
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.Column;

            //Change ContextMenu to use Delete Tower
            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            // Every committed cell edit passes through MainGrid_GridCellValidation, which can veto
            // it through e.Result.
            MainGrid.GridCellValidation += MainGrid_GridCellValidation;

            //Add Composite Control
            InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl());
            // Registers the parameter and unit sub-controls under fixed names in the composite
            // editor.
            InsertCompositeControl("UnitControl", new VALVARIAUnitControl());

            //Find the resource and add to stack
            ResourceDictionary dic = new ResourceDictionary();
            // Resources merged here are what the FindResource and TryFindResource calls in this
            // class resolve against, so the dictionary must be added before header or cell
            // templates are looked up.
            dic.Source = new Uri("pack://application:,,,/VALVARIA.PIMSHostWrapper;Component/ReCut/Tabs/TabFractionationMode/VALVARIACutCrudesFractionationModeResource.xaml");
            Resources.MergedDictionaries.Add(dic);
            this.DataContextChanged += VALVARIAReCutFractionationModelGridControl_DataContextChanged;

            // No Source is given, so the binding resolves AddTowerCommand on the current
            // DataContext and tracks it when the context changes.
            BindingOperations.SetBinding(this, AddTowerCommandProperty, new Binding("AddTowerCommand"));
            this.MainGrid.Loaded += MainGrid_Loaded;
            // The validation handler compares a column's DisplayIndex against fixed column
            // constants, which only lines up while the columns keep their table order.
            this.MainGrid.AllowColumnReorder = false;
            // Bound from the DataContext like AddTowerCommand; the context menu reads it each time
            // it opens to decide whether to add the extra product items.
            BindingOperations.SetBinding(this, IsDebugModeProperty, new Binding("IsDebugMode"));
        }

        private void VALVARIAReCutFractionationModelGridControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Infragistics.Windows.DataPresenter.XamDataGrid XamDataGridInstance = MainGrid.DataGridControlInstance;

            Style style = new Style();
            style.TargetType = typeof(System.Windows.Controls.Primitives.DataGridColumnHeader);
            Setter setter = new Setter();
            setter.Property = Control.BackgroundProperty;
            setter.Value = Brushes.Red;
            style.Setters.Add(setter);

            EventSetter eventSetter = new EventSetter();
            eventSetter.Event = FrameworkElement.SizeChangedEvent;
            eventSetter.Handler = new SizeChangedEventHandler(OnColumnHeaderSizeChanged);
            style.Setters.Add(eventSetter);

            if (ViewModel != null)
            {
                // Runs the view model's RefreshSharpSloppyStatus command once the grid is loaded;
                // the view model can still be null here, so that case is skipped.
                ViewModel.RunCommand("RefreshSharpSloppyStatus", null);
            }
        }

        private void VALVARIAReCutFractionationModelGridControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Null guards below return without touching e.Result, so incomplete cells are never
        /// rejected here.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            if (e == null || e.Cell == null || e.Cell.Row == null)
            {
                return;
            }
            if (e.Cell.Row.DataTable == null || e.Cell.Row.DataTable.Columns == null)
            {
                return;
            }
            if (e.Cell.Column == null)
            {
                return;
            }

            // Position of the column in the table's column list; only the top/bottom check at the
            // end uses it, while the IBP/FBP checks use DisplayIndex.
            int spareTabSplt = e.Cell.Row.DataTable.Columns.IndexOf(e.Cell.Column);
            int TopIndex = VALVARIAPimsRecutFracModelColIndexes.SITop;
            int BottomIndex = VALVARIAPimsRecutFracModelColIndexes.SIBottom;

            int IBPColIndex = VALVARIAPimsRecutFracModelColIndexes.NewIBP;
            int FBPColIndex = VALVARIAPimsRecutFracModelColIndexes.NewFBP;
            int rowIndex = e.Cell.Row.DataTable.Rows.IndexOf(e.Cell.Row);
            // The row is fetched back by index so its cells can be read by column position in the
            // swing-cut scan.
            DataRow dataRow = e.Cell.Row.DataTable.Rows[rowIndex];
            int totalCols = e.Cell.Row.DataTable.Columns.Count();
            int colIndex = e.Cell.Column.DisplayIndex;
            // In the IBP column a keyword is accepted as is, and any other text must parse as a
            // number or the edit is refused. A number falls through to the range checks further
            // down.
            if (colIndex == IBPColIndex)
            {
                //TBP Cut IBP column can input IBP only
                if (e.Value != null)
                {
                    // Accepts only the exact, case-sensitive strings IBP, IVT or PC; for example
                    // "ivt" is not a keyword and then fails the number test.
                    if (IsValidStringForIVTCol(e.Value.ToString()))
                    {
                        return;
                    }
                    if (!CanParseDouble(e.Value.ToString()))
                    {
                        MessageBox.Show(string.Format("{0} is not a valid input for IVT.", e.Value.ToString()), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                }
            }
            else if (colIndex == FBPColIndex)
            {
                //TBP Cut FBP column can input FBP only
                if (e.Value != null)
                {
                    if (IsValidStringForFVTCol(e.Value.ToString()))
                    {
                        return;
                    }
                    if (!CanParseDouble(e.Value.ToString()))
                    {
                        MessageBox.Show(string.Format("{0} is not a valid input for FVT.", e.Value.ToString()), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                }
            }
            if (colIndex == IBPColIndex && e.Value != null && e.Value.ToString() == "IBP" ||
                colIndex == FBPColIndex && e.Value != null && e.Value.ToString() == "FBP")
            {
                return;
            }
            // From here on the row is assumed to be a BindingDataRow with a VALVARIADataRecord
            // behind it. Neither cast is checked before use.
            BindingDataRow bindingRow = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord valvariaRecord = bindingRow.DataItem as VALVARIADataRecord;
            if (colIndex == IBPColIndex || colIndex == FBPColIndex)
            {
                // By this point any non-null value in either end column has already parsed as a
                // number.
                string strValue = string.Empty;
                if (e.Value != null)
                {
                    double dbl = double.NaN;
                    strValue = e.Value.ToString();
                    if (string.IsNullOrEmpty(strValue))
                    {
                        MessageBox.Show(string.Format(VALVARIAShellResource.Message_InvalidValidInput, "Empty"), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                    if (!double.TryParse(strValue, out dbl))
                    {
                        MessageBox.Show(string.Format(VALVARIAShellResource.Message_InvalidValidInput, e.Value), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                    // ibpValue and fbpValue are the values stored in the record before this edit,
                    // read at the same fixed positions; the new value is only in dbl.
                    string ibpValue = ((ObservableCollection<object>)valvariaRecord.DataColumns)[IBPColIndex] != null ? ((ObservableCollection<object>)valvariaRecord.DataColumns)[IBPColIndex].ToString() : string.Empty;
                    string fbpValue = ((ObservableCollection<object>)valvariaRecord.DataColumns)[FBPColIndex] != null ? ((ObservableCollection<object>)valvariaRecord.DataColumns)[FBPColIndex].ToString() : string.Empty;
                    double ibpDbl = double.NaN;
                    double fbpDbl = double.NaN;
                    bool ibpsuccess = false;
                    bool fbpsuccess = false;
                    // When the stored FBP is a number, both ends are parsed and each range check
                    // below runs only if both parsed. A failed TryParse writes 0 rather than NaN.
                    // So a numeric IBP with an unparseable FBP leaves fbpDbl at 0, and the
                    // duplicate check then runs against an FBP of 0.
                    if (fbpValue != "FBP" && fbpValue != "FVT")
                    {
                        if (double.TryParse(ibpValue, out ibpDbl)
                            && double.TryParse(fbpValue, out fbpDbl))
                        {
                            ibpsuccess = true;
                            fbpsuccess = true;
                        }
                    }
                    else if (colIndex == FBPColIndex
                        && double.TryParse(ibpValue, out ibpDbl)
                        && dbl < ibpDbl)
                    {
                        e.Result = false;
                        return;
                    }
                    
                    // The new IBP must not exceed the row's stored FBP. For example, a stored FBP
                    // of 350 and a new IBP of 400 is refused without a message.
                    if (ibpsuccess)
                    {
                        if (colIndex == IBPColIndex
                            && !double.IsNaN(fbpDbl))
                        {
                            //Checking the IBP cut to make sure cut IBP is not larger than FBP
                            if (dbl > fbpDbl)
                            {
                                e.Result = false;
                                return;
                            }
                        }
                    }
                    // The new FBP must not fall below the row's stored IBP. For example, a stored
                    // IBP of 200 and a new FBP of 150 is refused without a message.
                    if (fbpsuccess)
                    {
                        if (colIndex == FBPColIndex
                            && !double.IsNaN(ibpDbl))
                        {
                            //Checking the FBP cut to make sure cut FBP is not smaller than IBP
                            if (dbl < ibpDbl)
                            {
                                e.Result = false;
                                return;
                            }
                        }
                    }

                    // Only rows whose record tag carries an AFAMUICut take part in the DBAL
                    // neighbour checks and the background reset at the end.
                    VALVARIADataTag tag = valvariaRecord.Tag as VALVARIADataTag;
                    AFAMUICut uiCut = null;
                    if (tag != null && tag.CustomizedObject is AFAMUICut)
                    {
                        uiCut = tag.CustomizedObject as AFAMUICut;
                        // IsUsedLV is cleared before the remaining checks, so it stays false even
                        // if the edit is rejected below.
                        uiCut.IsUsedLV = false;
                        if (uiCut.IsDBALCut)
                        {
                            // Position of this row in the grid's table, used to reach the rows
                            // above and below it.
                            int gridRowIndex = e.Cell.Row.DataTable.Rows.IndexOf(e.Cell.Row);
                            // For a DBAL cut, a new IBP is compared with the NewIBP of the
                            // previous row, when that row is also a DBAL cut. The first row has no
                            // previous row and skips this.
                            if (colIndex == IBPColIndex)
                            {
                                if (gridRowIndex > 0)
                                {
                                    DataRow gridPrevDataRow = e.Cell.Row.DataTable.Rows[gridRowIndex - 1];
                                    VALVARIADataRecord dataRecord = (gridPrevDataRow as BindingDataRow).DataItem as VALVARIADataRecord;
                                    AFAMUICut uicut = null;
                                    VALVARIADataTag tempTag = dataRecord.Tag as VALVARIADataTag;
                                    if (tempTag != null)
                                    {
                                        uicut = tempTag.CustomizedObject as AFAMUICut;
                                    }
                                    string fbp = string.Empty;
                                    if (uicut != null && uicut.IsDBALCut)
                                    {
                                        fbp = uicut.NewIBP;
                                    }
                                    double fbpValue1 = double.NaN;
                                    if (!string.IsNullOrEmpty(fbp))
                                    {
                                        // An unparseable value becomes 0, so the prompt then
                                        // appears only for a negative new IBP.
                                        double.TryParse(fbp, out fbpValue1);
                                        if (!double.IsNaN(fbpValue1) && fbpValue1 > dbl)
                                        {
                                            // The user can override the warning. OK accepts the
                                            // edit and returns at once, which also skips the
                                            // duplicate check and the background reset.
                                            if (MessageBox.Show(string.Format(VALVARIAShellResource.Message_IBPShouldNotLessThanPrevious, dbl, fbpValue1), 
                                                VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OKCancel, 
                                                MessageBoxImage.Warning) == MessageBoxResult.OK)
                                            {
                                                e.Result = true;
                                                return;
                                            }
                                            else
                                            {
                                                e.Result = false;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (colIndex == FBPColIndex)
                            {
                                // For a DBAL cut, a new FBP is compared with the NewFBP of the
                                // next row, when that row is also a DBAL cut. The last row has
                                // nothing below it and skips this.
                                if (gridRowIndex < (e.Cell.Row.DataTable.Rows.Count() - 1))
                                {
                                    int NextRowIndex = gridRowIndex + 1;
                                    DataRow gridNextDataRow = e.Cell.Row.DataTable.Rows[NextRowIndex];
                                    BindingDataRow bindingDataRow = gridNextDataRow as BindingDataRow;
                                    VALVARIADataTag temptag = (bindingDataRow.DataItem as VALVARIADataRecord).Tag as VALVARIADataTag;
                                    AFAMUICut nextUIcut = null;
                                    if (temptag != null)
                                    {
                                        nextUIcut = temptag.CustomizedObject as AFAMUICut;
                                    }
                                    string nextIBP = string.Empty;
                                    if (nextUIcut != null && nextUIcut.IsDBALCut)
                                    {
                                        nextIBP = nextUIcut.NewFBP;
                                    }
                                    // A keyword in the next row gives no number to compare, so
                                    // only numeric values can block the edit. For example, a new
                                    // FBP of 300 with 280 below is refused.
                                    if (nextIBP != "FBP" && nextIBP != "FVT")
                                    {
                                        double ibpValue1 = double.NaN;
                                        if (!string.IsNullOrEmpty(nextIBP)
                                            && double.TryParse(nextIBP, out ibpValue1)
                                            && dbl > ibpValue1)
                                        {
                                            MessageBox.Show(string.Format(VALVARIAShellResource.Message_FBPCannotLargerThanPrevious, dbl, ibpValue1), 
                                                VALVARIAShellResource.Shell_ProductName, 
                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                                            e.Result = false;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The first column of the record serves as the row's identity when looking for
                    // other rows with the same cut.
                    string currentTag = ((ObservableCollection<object>)valvariaRecord.DataColumns)[0].ToString();
                    // The new value is paired with the stored value of the other end. For example,
                    // a new IBP of 200 with a stored FBP of 350 is refused if another row already
                    // holds 200 and 350.
                    if (colIndex == IBPColIndex && !double.IsNaN(fbpDbl) && IsCutWithSameIBPAndFBPExist(dbl, fbpDbl, currentTag))
                    {
                        e.Result = false;
                        MessageBox.Show(string.Format(VALVARIAShellResource.Message_CutAlreadyExist, dbl, fbpDbl), VALVARIATitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    if (colIndex == FBPColIndex && !double.IsNaN(ibpDbl)
                        && IsCutWithSameIBPAndFBPExist(ibpDbl, dbl, currentTag))
                    {
                        e.Result = false;
                        MessageBox.Show(string.Format(VALVARIAShellResource.Message_CutAlreadyExist, ibpDbl, dbl), VALVARIATitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // Every check has passed for a cut row, so the edited cell's background is
                    // cleared.
                    if(uiCut != null)
                    {
                        bindingRow[colIndex].Background = null;
                    }
                }
            }

            // Top and bottom cells may be emptied only when some cell between the column after
            // SIBottom and the second-to-last column reads "Swing". The last column is not
            // scanned.
            if (spareTabSplt == TopIndex || spareTabSplt == BottomIndex)
            {
                bool hasSwingCutFlag = false;
                // As soon as a Swing cell is found with a null value, the edit is accepted. A
                // non-null value passes through the loop with no further check.
                for (int i = VALVARIAPimsRecutFracModelColIndexes.SIBottom + 1; i < totalCols - 1; i++)
                {
                    if (dataRow[i] != null && dataRow[i].ToString() == "Swing")
                    {
                        hasSwingCutFlag = true;
                        if (e.Value == null)
                        {
                            //When has swing cut and current value is null, then it is allowed for null input
                            return;
                        }
                    }
                }
                // Without a swing cut, a null top or bottom value is refused with a message.
                if (!hasSwingCutFlag && e.Value == null)
                {
                    MessageBox.Show(VALVARIAPimsWrapperResource.MessageInputCanBeNotNull, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                    e.Result = false;
                }
            }
        }

        /// <summary>
        /// Returns true when another row already has the same IBP and FBP, compared with
        /// VALVARIAComparison rather than ==. The IBP and FBP columns are read at fixed positions 4
        /// and 5. Rows whose ends do not parse keep NaN, and a row with the same tag as the current
        /// one is skipped unless either tag is empty, in which case it counts as a match.
        /// </summary>
        private bool IsCutWithSameIBPAndFBPExist(double IBP, double FBP, string currentTag)
        {
            // Uses fixed positions 4 and 5 rather than the NewIBP/NewFBP constants used by the
            // validation handler.
            int ibpColIndex = 4;
            int fbpColIndex = 5;
            int count = 0;
            // Any data source that is not a BindingDataTable yields false, since nothing is
            // counted.
            BindingDataTable dataTable = MainGrid.DataSource as BindingDataTable;
            if (dataTable != null && dataTable.Rows != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    double ibpTemp = double.NaN;
                    double fbpTemp = double.NaN;
                    // TryParse writes 0 when the text does not parse, so an unparseable end
                    // compares as 0 and can match a cut whose end is 0.
                    double.TryParse(row[ibpColIndex].ToString(), out ibpTemp);
                    double.TryParse(row[fbpColIndex].ToString(), out fbpTemp);
                    if (VALVARIAComparison.CompareDoubleValue(ibpTemp, IBP) &&
                        VALVARIAComparison.CompareDoubleValue(fbpTemp, FBP))
                    {
                        // A row counts unless both tags are non-empty and equal, which keeps the
                        // edited row from matching itself.
                        if (string.IsNullOrEmpty(currentTag) || string.IsNullOrEmpty(row[0].ToString()) ||
                            !String.Equals(currentTag, row[0].ToString()))
                        {
                            count++;
                        }
                    }
                }
            }
            // One matching row is enough to report a duplicate.
            return count >= 1;
        }

        /// <summary>
        /// Fixed caption for the duplicate-cut warnings in the validation handler; the other
        /// messages use the shell product name.
        /// </summary>
        public string VALVARIATitle
        {
            get
            {
                return "Contoso Lab Manager";
            }
        }

        /// <summary>
        /// Keyword test for the IBP column, exact and case-sensitive; null and empty return false.
        /// </summary>
        private bool IsValidStringForIVTCol(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            if (input == "IBP")
            {
                return true;
            }
            if (input == "IVT")
            {
                return true;
            }
            if (input == "PC")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keyword test for the FBP column; unlike the IBP column, PC is not accepted here.
        /// </summary>
        private bool IsValidStringForFVTCol(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            if (input == "FBP")
            {
                return true;
            }
            if (input == "FVT")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empty or null input returns false before TryParse is tried; parsing uses the current
        /// culture's number format.
        /// </summary>
        private bool CanParseDouble(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            double dbl = 0;
            return double.TryParse(input, out dbl);
        }

        /// <summary>
        /// Header templates depend on the columns of the view model's table, so they are reapplied
        /// whenever a non-null view model arrives; a null new value is ignored.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                SetColumnsTemplate();
            }
        }

        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
        }


        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
        }

        /// <summary>
        /// Every column first gets the default header template. A VALVARIADataTag column then gets
        /// the property and unit selector, and the blank tower column gets the add-tower template.
        /// A later assignment overrides an earlier one.
        /// </summary>
        private void SetColumnsTemplate()
        {
            if (this.MainGrid != null)
            {
                if (this.MainGrid.DataSource != null)
                {
                    foreach (BelneLia.TorroRex.GridControls.DataColumn column in this.MainGrid.DataSource.Columns)
                    {
                        column.HeaderContentTemplate = FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
                        if (column.Tag is VALVARIADataTag)
                        {
                            column.HeaderContentTemplate = this.FindResource("PropertyAndUnitSelectorColumnHeaderTemplate") as DataTemplate;
                        }
                        VALVARIACutCrudesTowerColumnTag tag = column.Tag as VALVARIACutCrudesTowerColumnTag;
                        if (tag != null && tag.ColType == VALVARIACutCrudesTowerColType.BlankColumn)
                        {
                            column.HeaderContentTemplate = this.FindResource("AddTowerDataTemplate") as DataTemplate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells the parent view model about the new unit, then refreshes the grid while keeping
        /// the user's column layout, and finally asks the parent to rebuild the cut headers.
        /// PropName is not used.
        /// </summary>
        public override void UpdatePropertyData(string PropName, string UnitName)
        {
            if (base.ViewModel.Parent != null)
            {
                VALVARIACommandGeneralResult paramObject = new VALVARIACommandGeneralResult();
                paramObject.Parameter = UnitName;
                base.ViewModel.Parent.RunCommand("SetUnitOfCutUnit", paramObject);
            }

            //  first save the user setting of column layout;
            string columnLayout = this.MainGrid.SaveLayoutSettings(true);
            // recover the user setting of column layout;
            this.MainGrid.RefreshData();
            this.MainGrid.LoadLayoutSettings(columnLayout);
            if (base.ViewModel.Parent != null)
            {
                VALVARIACommandGeneralResult paramObject = new VALVARIACommandGeneralResult();
                paramObject.Parameter = UnitName;
                base.ViewModel.Parent.RunCommand("RefreshCutHeader", paramObject);
            }
        }

        /// <summary>
        /// Reapplies the header templates first, then gives every cell of loss-cut rows the
        /// tableCellTemplate. The null guards return early, but the headers have already been set.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();

            GridControl gridControl = sender as GridControl;
            if(gridControl == null) 
            {
                return;
            }

            DataTable dataTable = gridControl.DataSource;
            if(dataTable == null) 
            {
                return;
            }

            if(dataTable.Rows == null || dataTable.Columns == null ) 
            {
                return;
            }
            foreach(DataRow dataRow in dataTable.Rows) 
            {
                BindingDataRow bindingDataRow = dataRow as BindingDataRow;
                if(bindingDataRow == null) 
                {
                    continue;
                }
                VALVARIADataRecord dataRecord = bindingDataRow.DataItem as VALVARIADataRecord;
                if(dataRecord == null) 
                {
                    continue;
                }
                VALVARIACutCrudesLossCutRowTag tag = dataRecord.Tag as VALVARIACutCrudesLossCutRowTag;
                if(tag != null && tag.RowType == VALVARIACutCrudesLossCutRowType.LossCut) 
                {
                    foreach(BelneLia.TorroRex.GridControls.DataColumn column in dataTable.Columns) 
                    {
                        // TryFindResource returns null instead of throwing, so without the
                        // template the loss-cut cells keep their current look.
                        ControlTemplate controlTemplate = this.TryFindResource("tableCellTemplate") as ControlTemplate;
                        if(controlTemplate != null) 
                        {
                            dataRow[column].NormalTemplate = controlTemplate;
                        }
                    }
                } 
            }
        }

        private void OnColumnHeaderSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Set through the DataContext binding made in the constructor; the change callback does
        /// nothing.
        /// </summary>
        public ICommand AddTowerCommand
        {
            get { return (ICommand)GetValue(AddTowerCommandProperty); }
            set { SetValue(AddTowerCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for AddTowerCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AddTowerCommandProperty =
            DependencyProperty.Register("AddTowerCommand", typeof(ICommand), typeof(VALVARIAReCutFractionationModelGridControl), new PropertyMetadata(null, AddTowerCommandPropertyChanged));

        private static void AddTowerCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        # region Framework Debug mode DependencyProperty
        /// <summary>
        /// Read only when the context menu opens, so a change shows up the next time it is opened.
        /// </summary>
        public bool IsDebugMode
        {
            get { return (bool)GetValue(IsDebugModeProperty); }
            set { SetValue(IsDebugModeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsDebugMode.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsDebugModeProperty =
            DependencyProperty.Register("IsDebugMode", typeof(bool), typeof(VALVARIAReCutFractionationModelGridControl), new PropertyMetadata(false, OnIsDebugModePropertyChanged));

        private static void OnIsDebugModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Nothing to do as this property is only for xaml binding
        }
        # endregion

        /// <summary>
        /// Menu header text, kept fixed and not localized.
        /// </summary>
        private string TextRenameTower
        {
            get
            {
                return "Rename Tower";
            }
        }

        private string TextDeleteTower
        {
            get
            {
                return "Delete Tower";
            }
        }

        /// <summary>
        /// When user right click the grid, using "Delete tower" menu item to replace menu item "Delete columns" and also can delete multiple columns
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // Extra items are added only for a tower column whose header is a BindingDataColumn
            // with a tower tag, and not for the blank add-tower column.
            if (e.SourceColumnHeader == null)
            {
                return;
            }

            if (e.SourceColumnHeader.Column == null)
            {
                return;
            }

            if (e.SourceColumnHeader.Column.Header == null)
            {
                return;
            }

            BindingDataColumn bindingColumn = e.SourceColumnHeader.Column.Header as BindingDataColumn;
            if (bindingColumn == null)
            {
                return;
            }

            VALVARIACutCrudesTowerColumnTag tag = bindingColumn.Tag as VALVARIACutCrudesTowerColumnTag;
            if (tag == null)
            {
                return;
            }
            if (tag.ColType == VALVARIACutCrudesTowerColType.BlankColumn)
            {
                return;
            }

            MenuItem renameTowerMenuItem = new MenuItem()
            {
                Header = TextRenameTower
            };
            // Each command binds to the view model current at opening time, looked up by name.
            // Rename receives only the tower name, while the other items receive the whole tower
            // tag.
            BindingOperations.SetBinding(renameTowerMenuItem, MenuItem.CommandProperty, new Binding("RenameTowerCommand")
            {
                Source = ViewModel
            });
            renameTowerMenuItem.CommandParameter = tag.TowerName;
            // Items go in at fixed indexes 0 to 4 (0 to 7 in debug mode) ahead of the grid's own
            // default entries, so the insertion order matters.
            e.DefaultContextMenu.Items.Insert(0, renameTowerMenuItem);

            MenuItem deleteTowerMenuItem = new MenuItem()
            {
                Header = this.TextDeleteTower
            };
            deleteTowerMenuItem.CommandParameter = tag;
            BindingOperations.SetBinding(deleteTowerMenuItem, MenuItem.CommandProperty, new Binding("DeleteTowerCommand")
            {
                Source = ViewModel
            });
            e.DefaultContextMenu.Items.Insert(1, deleteTowerMenuItem);
            //Add separator
            e.DefaultContextMenu.Items.Insert(2, new Separator());

            MenuItem cancelLossCutMenuItem = new MenuItem()
            {
                Header = "Cancel loss cut assignment"
            };
            BindingOperations.SetBinding(cancelLossCutMenuItem, MenuItem.CommandProperty, new Binding("CancelLossCutAssignmentCommand")
            {
                Source = ViewModel
            });
            cancelLossCutMenuItem.CommandParameter = tag;
            e.DefaultContextMenu.Items.Insert(3, cancelLossCutMenuItem);

            e.DefaultContextMenu.Items.Insert(4, new Separator());

            // The product items and their separator are added only when IsDebugMode is true.
            if (this.IsDebugMode)
            {
                MenuItem clearAllProductsMenuItem = new MenuItem()
                {
                    Header = "Clear all Products"
                };
                clearAllProductsMenuItem.CommandParameter = tag;

                BindingOperations.SetBinding(clearAllProductsMenuItem, MenuItem.CommandProperty, new Binding("ClearAllProductsCommand")
                {
                    Source = ViewModel
                });
                e.DefaultContextMenu.Items.Insert(5, clearAllProductsMenuItem);

                MenuItem setAllProductsMenuItem = new MenuItem()
                {
                    Header = "Set all Products"
                };
                setAllProductsMenuItem.CommandParameter = tag;

                BindingOperations.SetBinding(setAllProductsMenuItem, MenuItem.CommandProperty, new Binding("SetAllProductsCommand")
                {
                    Source = ViewModel
                });
                e.DefaultContextMenu.Items.Insert(6, setAllProductsMenuItem);


                e.DefaultContextMenu.Items.Insert(7, new Separator());

            }
        }

        public override void Closing()
        {
            // The grid's table binding is cleared before ViewModel is set to null, so the null
            // value does not reach the grid through that binding.
            BindingOperations.ClearBinding(MainGrid, GridControl.DataSourceProperty);

            //Change ContextMenu to use Delete Tower
            MainGrid.DefaultContextMenuOpening -= MainGrid_DefaultContextMenuOpening;
            MainGrid.GridCellValidation -= MainGrid_GridCellValidation;
            this.DataContextChanged -= VALVARIAReCutFractionationModelGridControl_DataContextChanged;
            BindingOperations.ClearBinding(this, AddTowerCommandProperty);
            this.MainGrid.Loaded -= MainGrid_Loaded;
            BindingOperations.ClearBinding(this, IsDebugModeProperty);

            // References are dropped before the base class finishes closing.
            ViewModel = null;
            Content = null;
            DataContext = null;
            base.Closing();
        }
    }
}
