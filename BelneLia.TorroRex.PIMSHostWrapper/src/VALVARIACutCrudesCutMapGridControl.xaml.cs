/*
 * Edits a table of cuts in a grid whose IBP and FBP cells take either a number or one of a few
 * keywords, and rejects bad input by showing a warning box and setting the validation event's
 * Result to false. The constructor registers three composite editor controls and the grid event
 * handlers. OnViewModelChanged then fills those controls from the cut-map view model and
 * subscribes to its rebuild event. Header templates are reapplied by setColumnsTemplate whenever
 * the table, the data source, the view model's table or the cut unit changes, and the grid layout
 * is kept across that refresh. Cut removal and the decision whether to validate at all are handed
 * to commands.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.GridControls.EventArgs;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Presentation.Commands;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// The composite controls registered in the constructor are found again by the same string keys
    /// through GetCompositeControl, and MainGrid and ViewModel come from the base class.
    /// </summary>
    public class VALVARIACutCrudesCutMapGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Removes the cut of a row: the view model's "RemoveCut" command with the row's record.
        /// </summary>
        public System.Windows.Input.ICommand RemoveCutCommand
        {
            // Each read builds a new DelegateCommand, so every context menu item gets its own
            // instance. The record arrives as the command parameter that the menu item sets.
            get { return new DelegateCommand<object>(record => ViewModel.RunCommand("RemoveCut", record)); }
        }

        /// <summary>
        /// Defaults to NaN until the constructor's binding to the view model's
        /// PureCompMaxBoilingPoint supplies a value.
        /// </summary>
        public static readonly DependencyProperty PureCompMaxBoilingPointProperty = DependencyProperty.Register("PureCompMaxBoilingPoint", typeof(double), typeof(VALVARIACutCrudesCutMapGridControl), new PropertyMetadata(Double.NaN, OnPureCompMaxBoilingPointPropertyChanged));

        public static readonly DependencyProperty TempUnitProperty = DependencyProperty.Register("TempUnit", typeof(string), typeof(VALVARIACutCrudesCutMapGridControl), new PropertyMetadata(null, OnTempUnitPropertyChanged));

        public static readonly DependencyProperty NeedValidateCellValueProperty =
            DependencyProperty.Register("NeedValidateCellValue", typeof(bool), typeof(VALVARIACutCrudesCutMapGridControl), new PropertyMetadata(false, OnNeedValidateCellValuePropertyChanged));

        /// <summary>
        /// Bound in the constructor to NeedValidateCellValueCommand on the DataContext, since that
        /// binding sets no Source. MainGrid_GridCellValidation runs it before any other check.
        /// </summary>
        public static readonly DependencyProperty NeedValidateCellValueCommandProperty =
            DependencyProperty.Register("NeedValidateCellValueCommand", typeof(DelegateCommand<VALVARIANeedValidateCellValueCommandParameter>), typeof(VALVARIACutCrudesCutMapGridControl), new PropertyMetadata(null, OnNeedValidateCellValueCommandPropertyChanged));

        public VALVARIACutCrudesCutMapGridControl()
        {
            MainGrid.IsVerticalScrollDeferred = true;
            MainGrid.IsHorizontalScrollDeferred = true;

            //hidden this filter because one bug of infragistics: magicString = ''
            MainGrid.AllowRecordFiltering = false;

            // GetCompositeControl looks these keys up again in OnViewModelChanged and
            // MainGrid_RequestAdorningEditor. A changed key makes those lookups return null, and
            // the code there then skips the control without an error.
            InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl());

            InsertCompositeControl("UnitControl", new VALVARIAUnitControl());

            InsertCompositeControl("ComponentControl", new VALVARIAComponentControl());

            // Every cell edit and every right-click on the grid reaches this class through the
            // GridCellValidation and DefaultContextMenuOpening subscriptions.
            this.MainGrid.CellControlEditModeChanged += new EventHandler<GridControlCellEventArgs>(MainGrid_CellControlEditModeChanged);
            this.MainGrid.SelectionChanged += new RoutedEventHandler(MainGrid_SelectionChanged);
            this.MainGrid.GridCellValidation += new EventHandler<CellValueValidateEventArgs>(MainGrid_GridCellValidation);
            this.MainGrid.DefaultContextMenuOpening += new EventHandler<DefaultContextMenuEventArgs>(this.MainGrid_DefaultContextMenuOpening);

            // The boiling point binds to the ViewModel object as it is at construction time, while
            // the command binding has no Source and so follows the DataContext.
            BindingOperations.SetBinding(this, VALVARIACutCrudesCutMapGridControl.PureCompMaxBoilingPointProperty, new Binding("PureCompMaxBoilingPoint") { Source = this.ViewModel });
            BindingOperations.SetBinding(this, VALVARIACutCrudesCutMapGridControl.NeedValidateCellValueCommandProperty, new Binding("NeedValidateCellValueCommand"));
        }

        /// <summary>
        /// Switches both scroll bars to Auto once the control has loaded.
        /// </summary>
        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            MainGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
        private void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
        {
        }

        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs args)
        {
            // Forces a synchronous layout pass after each selection change.
            this.MainGrid.UpdateLayout();
        }

        public double PureCompMaxBoilingPoint
        {
            get { return (double)GetValue(PureCompMaxBoilingPointProperty); }
            set { SetValue(PureCompMaxBoilingPointProperty, value); }
        }

        private static void OnPureCompMaxBoilingPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public string TempUnit
        {
            get { return (string)GetValue(TempUnitProperty); }
            set { SetValue(TempUnitProperty, value); }
        }

        private static void OnTempUnitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public bool NeedValidateCellValue
        {
            get { return (bool)GetValue(NeedValidateCellValueProperty); }
            set { SetValue(NeedValidateCellValueProperty, value); }
        }

        private static void OnNeedValidateCellValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public DelegateCommand<VALVARIANeedValidateCellValueCommandParameter> NeedValidateCellValueCommand
        {
            get { return (DelegateCommand<VALVARIANeedValidateCellValueCommandParameter>)GetValue(NeedValidateCellValueCommandProperty); }
            set { SetValue(NeedValidateCellValueCommandProperty, value); }
        }

        private static void OnNeedValidateCellValueCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Runs for each committed cell edit. Most accepting paths return without touching
        /// e.Result, while rejecting paths show a warning and set it to false. Because each case
        /// returns as soon as it is settled, the order of the blocks decides which rule wins: first
        /// the optional precheck command, then the keyword and parse checks per column, the
        /// loss-stream shortcuts, the empty and number checks, IBP/FBP ordering, and last the
        /// limits set by neighbouring cuts.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            #region preCheck
            if (NeedValidateCellValueCommand != null)
            {
                // A fresh parameter is passed each time, and whatever handles the command fills in
                // NeedValidateCellValue. If it is false, every check below is skipped and e.Result
                // is left as it is.
                VALVARIANeedValidateCellValueCommandParameter parameter = new VALVARIANeedValidateCellValueCommandParameter();
                NeedValidateCellValueCommand.Execute(parameter);
                if (!parameter.NeedValidateCellValue)
                {
                    return;
                }
            }
            #endregion
            // Cells that are not attached to a row in a table are not validated.
            if (e.Cell.Row == null || e.Cell.Row.DataTable == null)
            {
                return;
            }

            BindingDataRow bindRow = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord rd = bindRow.DataItem as VALVARIADataRecord;
            // Columns are told apart by display position, so the IBP, FBP and LossStream index
            // constants must match the order in which the columns are displayed.
            int IBPCol = e.Cell.Column.DisplayIndex;
            #region IVT Checking
            int IBPIndex = VALVARIACutCrudesWzdDefCutPtsIndexes.IBP;
            int FBPIndex = VALVARIACutCrudesWzdDefCutPtsIndexes.FBP;
            int LossStreamIndex = VALVARIACutCrudesWzdDefCutPtsIndexes.LossStream;

            // IBP column: pure-component and NonDist rows skip every check. The keywords "IBP",
            // "IVT" and "PC", and any entry on a loss cut, return at once. Other text that does
            // not parse as a number is rejected here, while numbers and null fall through to the
            // checks below.
            if (IBPCol == IBPIndex)
            {
                if (IsRecordPureComp(rd) || IsRecordNonDist(rd))
                {
                    return;
                }
                if (e.Value != null)
                {
                    if (IsValidStringForIVTCol(e.Value.ToString()) || IsRecordLossCut(rd))//only input IBP,IVT or PC can pass checking
                    {                        
                        return;
                    }

                    if (!CanParseDouble(e.Value.ToString()))
                    {
                        // The message names the cut by its PimsCutCode cell and the branch by the
                        // view model's Name.
                        string cutCode = rd[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode] as string;
                        string branchName = this.ViewModel.Name;
                        MessageBox.Show(string.Format("The input ({0}) is not valid for IVT of cut {1} in branch {2}.", e.Value.ToString(), cutCode, branchName), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                }
            }
            else if (IBPCol == FBPIndex)
            {
                if (IsRecordPureComp(rd) || IsRecordNonDist(rd))
                {
                    return;
                }
                // For a cut that is not a loss cut, the FBP cell must be non-null and must hold
                // "FBP", "FVT" or a number. A number goes on to the duplicate check and to the
                // ordering checks further down.
                if (!IsRecordLossCut(rd))
                {
                    if (e.Value == null)
                    {
                        e.Result = false;
                        return;
                    }

                    if (IsValidStringForFVTCol(e.Value.ToString()))//only input FBP or FVT can pass checking
                    {
                        return;
                    }

                    if (CanParseDouble(e.Value.ToString()))
                    {
                        DataTable table = e.Cell.Row.DataTable;
                        // When GetCreateMicrocutData returns nonzero, a numeric FBP is rejected if
                        // it lies within VALVARIAPreDefineValue.TOL of the FBP of any other row
                        // that is not pure component or NonDist. A row whose FBP is the keyword
                        // "FBP" yields NaN from GetFBPValue, so the difference is NaN, the
                        // comparison is false, and that row never matches.
                        if (AFAMPIMSServiceProxy.GetCreateMicrocutData() != 0)
                        {
                            foreach (DataRow rdItem in table.Rows)
                            {
                                // Every table row is expected to be a BindingDataRow that holds a
                                // VALVARIADataRecord.
                                VALVARIADataRecord bindRdRow = (rdItem as BindingDataRow).DataItem as VALVARIADataRecord;
                                if (!object.Equals(bindRdRow, rd) && !IsRecordPureComp(bindRdRow) && !IsRecordNonDist(bindRdRow) && !IsRecordLossCut(rd))
                                {
                                    double fbpValue;
                                    if (double.TryParse(e.Value.ToString(), out fbpValue))
                                    {
                                        if (Math.Abs(GetFBPValue(bindRdRow) - fbpValue) < VALVARIAPreDefineValue.TOL)
                                        {                                            
                                            MessageBox.Show(string.Format("Value is same as existing cut fbp."), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                            e.Result = false; return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else//throw error msg if the input string doesn't valid
                    {
                        // Text that is neither a keyword nor a number is rejected for the FBP
                        // column, the same way as for the IBP column above.
                        string cutCode = rd[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode] as string;
                        string branchName = this.ViewModel.Name;
                        MessageBox.Show(string.Format("The input ({0}) is not valid for FVT of the cut({1}) in the branch({2}).", e.Value.ToString(), cutCode, branchName), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                }
                else//validation
                {
                    // For a loss cut, the FBP cell is checked by VALVARIALossFractionValidation,
                    // and a valid result falls through to the loss-stream and range checks below.
                    VALVARIALossFractionValidation validation = new VALVARIALossFractionValidation(e.Value);
                    VALVARIALossFractionValidationResult validationResult = validation.Validate();
                    if (!validationResult.IsValid)
                    {
                        MessageBox.Show(validationResult.InvalidMessage, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = true;//Valid the value
                        return;
                    }
                }
            }
            else if (IBPCol == LossStreamIndex)
            {
                object cutCode = rd[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode];
            }// End IBPCol IVT checking
            #endregion
            // The LossStream cell counts as set when its string form equals "True", so a boxed
            // true and the text "True" both qualify here. IsRecordLossCut, by contrast, accepts
            // only a boxed bool.
            bool isLossStream = Convert.ToString(rd[VALVARIACutCrudesWzdDefCutPtsIndexes.LossStream]) == bool.TrueString ? true : false;

            if (isLossStream)
            {
                // On a loss stream, the IBP cell may hold the localized loss-fraction text and the
                // FBP cell may hold an empty string. Both are accepted without the numeric checks
                // that follow.
                if ((IBPCol == IBPIndex) && e.Value != null && e.Value.ToString() == VALVARIABasicScreensResource.Text_LossFraction)
                {
                    return;
                }

                if ((IBPCol == FBPIndex) && e.Value != null && String.IsNullOrEmpty(e.Value.ToString()))
                {
                    return;
                }
            }

            // These numeric checks are shared by the IBP and FBP columns and are reached only when
            // none of the keyword or loss-stream cases above returned.
            if ((IBPCol == IBPIndex || IBPCol == FBPIndex))
            {
                if (IsRecordPureComp(rd) || IsRecordNonDist(rd))
                {
                    return;
                }
                string colName = String.Empty;
                #region Null value and computer value checking

                if (e.Value != null)
                {
                    // CheckIsEmpty uses "as string", so a non-null value that is not a string
                    // counts as empty and is rejected here. CanDoubleParse then rejects text that
                    // the current culture cannot parse.
                    if (CheckIsEmpty(e))
                    {
                        MessageBox.Show(String.Format(VALVARIAShellResource.Message_InvalidValidInput, VALVARIABasicScreensResource.TextEmpty), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                    if (!CanDoubleParse(e))
                    {
                        MessageBox.Show(String.Format(VALVARIAShellResource.Message_InvalidValidInput, e.Value), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }

                    #endregion
                    #region FBP should not lower than IBP

                    // A NaN on either side makes the comparison false, so the check passes when
                    // the row's FBP is the keyword "FBP". Example: an IBP of 350 with an FBP of
                    // 300 is rejected, but with FBP "FBP", GetFBPValue yields NaN and 350 passes.
                    if (IBPCol == IBPIndex)
                    {
                        double bpValue = GetBPValue(e);
                        double fbpValue = GetFBPValue(rd);
                        string cutCode = rd[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode] as string;
                        if (bpValue > fbpValue)
                        {
                            MessageBox.Show(String.Format(VALVARIAShellResource.Message_IBPCannotLargerThanFBP, bpValue, fbpValue, cutCode), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                            e.Result = false;
                            return;
                        }
                    }
                    else if (IBPCol == FBPIndex)
                    {
                        // On a loss stream, the FBP cell holds a fraction that must lie in (0,
                        // 0.02]. For example, 0.02 passes, while 0 and 0.025 are rejected.
                        if (isLossStream)
                        {
                            double lossFraction = GetBPValue(e);
                            if (lossFraction <= 0d || lossFraction > 0.02)
                            {
                                MessageBox.Show(VALVARIABasicScreensResource.Message_LossCutFractionOutOfRange, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                e.Result = false;
                                return;
                            }
                        }
                        else
                        {
                            // Example: an FBP of 280 with an IBP of 300 is rejected. If the IBP
                            // cell holds a keyword such as "IBP", GetIBPValue yields NaN and any
                            // number passes.
                            double bpValue = GetBPValue(e);
                            double ibpValue = GetIBPValue(rd);
                            string cutCode = rd[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode] as string;
                            if (bpValue < ibpValue)
                            {
                                MessageBox.Show(string.Format(VALVARIAShellResource.Message_FBPCannotLessThanIBP, bpValue, ibpValue, cutCode), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                e.Result = false;
                                return;
                            }
                        }
                    }
                    #endregion


                    double IBP = GetBPValue(e);  // value entered
                    double valueFBP = GetFBPValue(rd);  //  FBP value existing in FBP column
                    double valueIBP = GetIBPValue(rd);   // IBP value existing in IBP column
                    // Only rows tagged with an AFAMUICut go on to the neighbour checks. IsUsedLV
                    // on that cut is cleared as soon as an edit reaches this point, even if a
                    // later check rejects the edit.
                    VALVARIADataTag dt = rd.Tag as VALVARIADataTag;
                    AFAMUICut customizedObj = null;
                    if (dt != null && dt.CustomizedObject is AFAMUICut)
                    {
                        customizedObj = dt.CustomizedObject as AFAMUICut;
                        customizedObj.IsUsedLV = false;
                        if (customizedObj.IsDBALCut)
                        {
                            // The neighbour is found by its position in the data table: the row
                            // directly above for IBP and the row directly below for FBP.
                            int iRowIndex = e.Cell.Row.DataTable.Rows.IndexOf(e.Cell.Row);
                            if (IBPCol == IBPIndex)
                            {
                                //HYSYS dll limits user to enter a IBP value which smaller than previous cut's IBP, only when the previous cut is a not cut case.
                                if (iRowIndex > 0)
                                {
                                    VALVARIADataRecord preCutRd = (e.Cell.Row.DataTable.Rows[iRowIndex - 1] as BindingDataRow).DataItem as VALVARIADataRecord;
                                    AFAMUICut preCutCustomizedObj = null;
                                    VALVARIADataTag preCutDataTag = preCutRd.Tag as VALVARIADataTag;
                                    if (preCutDataTag != null)
                                    {
                                        preCutCustomizedObj = preCutDataTag.CustomizedObject as AFAMUICut;
                                    }
                                    string maxAlloweedIBP = String.Empty;
                                    if (preCutCustomizedObj != null && preCutCustomizedObj.IsDBALCut)
                                    {
                                        maxAlloweedIBP = preCutCustomizedObj.NewIBP;
                                    }
                                    double maxIBPValue = Double.NaN;

                                    // If the previous row is not a DBAL cut, maxAlloweedIBP stays
                                    // empty and no limit applies. double.TryParse writes 0 when it
                                    // fails, so an unparsable NewIBP acts as a limit of 0 rather
                                    // than NaN.
                                    if (!String.IsNullOrEmpty(maxAlloweedIBP))
                                    {
                                        double.TryParse(maxAlloweedIBP, out maxIBPValue);
                                        if (!Double.IsNaN(maxIBPValue) && maxIBPValue > IBP)
                                        {
                                            // This limit can be overridden: OK accepts the lower
                                            // IBP and Cancel rejects it. Example: with a previous
                                            // NewIBP of "200", an entry of 180 prompts and an
                                            // entry of 220 does not.
                                            if (MessageBox.Show(String.Format(VALVARIAShellResource.Message_IBPShouldNotLessThanPrevious, IBP, maxIBPValue), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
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
                            else if (IBPCol == FBPIndex)
                            {

                                //HYSYS dll limit user enter a FBP which larger than next cut's FBP, only when next cut is not a cut case, excepct the top cut's FBP can be "FBP".
                                if (iRowIndex < e.Cell.Row.DataTable.Rows.Count - 1)
                                {
                                    int nextRowIndex = iRowIndex + 1;
                                    VALVARIADataTag dataTag = ((e.Cell.Row.DataTable.Rows[nextRowIndex] as BindingDataRow).DataItem as VALVARIADataRecord).Tag as VALVARIADataTag;
                                    AFAMUICut nextCutCustomizedObj = null;
                                    if (dataTag != null)
                                    {
                                        nextCutCustomizedObj = dataTag.CustomizedObject as AFAMUICut;
                                    }
                                    string maxAlloweedFBP = String.Empty;
                                    if (nextCutCustomizedObj != null && nextCutCustomizedObj.IsDBALCut)
                                    {
                                        maxAlloweedFBP = nextCutCustomizedObj.NewFBP;
                                    }

                                    // A next-row NewFBP of "FBP", or an empty one from a row that
                                    // is not a DBAL cut, sets no limit. Otherwise an entry above
                                    // the parsed NewFBP is rejected with no prompt. Example:
                                    // NewFBP "400" rejects 410 and allows 400.
                                    if (maxAlloweedFBP != "FBP")
                                    {
                                        double maxFBPValue = Double.NaN;
                                        if (!String.IsNullOrEmpty(maxAlloweedFBP) && double.TryParse(maxAlloweedFBP, out maxFBPValue) && IBP > maxFBPValue)
                                        {
                                            MessageBox.Show(String.Format(VALVARIAShellResource.Message_FBPCannotLargerThanPrevious, IBP, maxFBPValue), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                            e.Result = false;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // When every check passes on a row with an AFAMUICut tag, the edited cell's
                    // background is cleared.
                    if (customizedObj != null)
                    {
                        (e.Cell.Row as DataRow)[IBPCol].Background = null;
                    }
                }
            }
        }

        /// <summary>
        /// Matches case-sensitively, so "ibp" is not a keyword and is rejected in the IBP column
        /// unless it parses as a number.
        /// </summary>
        private bool IsValidStringForIVTCol(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            else
            {
                if (input == "IBP")//for BP col
                {
                    return true;
                }
                else if (input == "IVT") // for BP col
                {
                    return true;
                }
                else if (input == "PC")//for BP col
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the FBP column, accepting only the exact strings "FBP" and
        /// "FVT".
        /// </summary>
        private bool IsValidStringForFVTCol(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            else
            {
                if (input == "FBP")
                {
                    return true;
                }
                else if (input == "FVT") // for both Fvt col and BP Col
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Null or empty input returns false before any parsing. Parsing uses the current culture,
        /// so whether "1,5" counts as a number depends on the user's settings.
        /// </summary>
        private bool CanParseDouble(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            double temp = 0.0;
            return Double.TryParse(input, out temp);
        }

        private static bool CheckIsEmpty(CellValueValidateEventArgs e)
        {
            bool isEmpty = false;
            if (string.IsNullOrEmpty(e.Value as string))
            {
                isEmpty = true;
            }
            return isEmpty;
        }

        /// <summary>
        /// Unlike CheckIsEmpty, this uses ToString, so a boxed double also parses.
        /// </summary>
        private static bool CanDoubleParse(CellValueValidateEventArgs e)
        {
            bool isDoubleParse = false;
            double flow = double.NaN;
            //Do not use InvariantCulture.
            if (e.Value != null && double.TryParse(e.Value.ToString(), out flow))
            {
                isDoubleParse = true;
            }
            return isDoubleParse;
        }

        /// <summary>
        /// Needs a non-null e.Value because ToString is called on it, and callers reach it only
        /// after the null and parse checks. Returns NaN when parsing fails.
        /// </summary>
        private double GetBPValue(CellValueValidateEventArgs e)
        {
            double value = double.NaN;
            double bpvalue = double.NaN;
            if (GetDoubleValue(e.Value.ToString(), out bpvalue))
            {
                value = bpvalue;
            }
            return value;
        }

        /// <summary>
        /// Null, the keyword "FBP" and unparsable text all give NaN, which makes every ordering and
        /// duplicate comparison against the result false.
        /// </summary>
        private double GetFBPValue(VALVARIADataRecord rd)
        {
            double value = double.NaN;
            int FBPIndex = VALVARIACutCrudesWzdDefCutPtsIndexes.FBP;
            if (rd[FBPIndex] != null)
            {
                string strFBP = rd[FBPIndex].ToString();
                if (!String.Equals(strFBP, "FBP"))
                {
                    double parsedValue = double.NaN;
                    if (GetDoubleValue(strFBP, out parsedValue))
                    {
                        value = parsedValue;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Works like GetFBPValue but has no keyword case: "IBP" or "IVT" simply fail to parse and
        /// give NaN.
        /// </summary>
        private double GetIBPValue(VALVARIADataRecord rd)
        {
            double value = double.NaN;
            int IBPIndex = VALVARIACutCrudesWzdDefCutPtsIndexes.IBP;
            if (rd[IBPIndex] != null)
            {
                string strIBP = rd[IBPIndex].ToString();
                double parsedValue = double.NaN;
                if (GetDoubleValue(strIBP, out parsedValue))
                {
                    value = parsedValue;
                }
            }
            return value;
        }

        /// <summary>
        /// On failure, value is reset to NaN rather than the 0 that double.TryParse leaves, which
        /// lets callers tell a missing number from a real 0.
        /// </summary>
        private bool GetDoubleValue(string stringValue, out double value)
        {
            value = Double.NaN;
            double tempValue = Double.NaN;

            //Do not use InvariantCulture.
            if (double.TryParse(stringValue, out tempValue))
            {
                value = tempValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Delegates to the cut-map view model. With any other view model type, every record counts
        /// as not pure component.
        /// </summary>
        private bool IsRecordPureComp(VALVARIADataRecord rd)
        {
            bool isPC = false;

            VALVARIACutCrudesCutMapViewModel vm = this.ViewModel as VALVARIACutCrudesCutMapViewModel;
            if (vm != null)
            {
                isPC = vm.IsRecordPureComp(rd);
            }

            return isPC;
        }

        /// <summary>
        /// Delegates to the cut-map view model. With any other view model type, every record counts
        /// as not NonDist.
        /// </summary>
        private bool IsRecordNonDist(VALVARIADataRecord rd)
        {
            bool isNonDist = false;
            VALVARIACutCrudesCutMapViewModel vm = this.ViewModel as VALVARIACutCrudesCutMapViewModel;
            if (vm != null)
            {
                isNonDist = vm.IsRecordNonDist(rd);
            }
            return isNonDist;
        }

        /// <summary>
        /// Only a boxed bool counts, so a LossStream cell that holds the text "True" reads as false
        /// here.
        /// </summary>
        private bool IsRecordLossCut(VALVARIADataRecord rd)
        {
            int lossCutIndex = VALVARIACutCrudesWzdDefCutPtsIndexes.LossStream;
            bool isLossCut = false;
            if (rd[lossCutIndex] is bool)
            {
                isLossCut = (bool)rd[lossCutIndex];
            }
            return isLossCut;
        }

        /// <summary>
        /// Counts the rows whose IBP and FBP both match the given pair according to
        /// VALVARIAComparison.CompareDoubleValue. The row whose first cell equals currentTag is
        /// skipped so that a cut does not match itself. Returns true when at least one other row
        /// matches.
        /// </summary>
        private bool IsCutWithSameIBPAndFBPExist(double IBP, double FBP, bool isFromPIMSDialog, string currentTag)
        {
            int IBPColIndex = VALVARIACutCrudesWzdDefCutPtsIndexes.IBP;
            int FBPColIndex = VALVARIACutCrudesWzdDefCutPtsIndexes.FBP;
            int IBPEV = 0;

            if (Table != null && Table.Rows != null)
            {
                foreach (DataRow row in Table.Rows)
                {
                    // With isFromPIMSDialog set, rows whose column 2 reads "True" and rows with an
                    // empty IBP or FBP are left out of the comparison.
                    if (isFromPIMSDialog == true && String.Equals(row[2].Value.ToString(), bool.TrueString))// skip the calculated LossStream
                    {
                        continue;
                    }
                    else if (isFromPIMSDialog == true && (row[IBPColIndex] == null || row[FBPColIndex] == null || String.IsNullOrEmpty(row[IBPColIndex].ToString()) || String.IsNullOrEmpty(row[FBPColIndex].ToString())))
                    {
                        continue;
                    }

                    double IBPValue = Double.NaN;
                    double FBPValue = Double.NaN;

                    // These TryParse calls leave 0 on failure, so when isFromPIMSDialog is false,
                    // an empty or keyword cell compares as 0.
                    double.TryParse(row[IBPColIndex].ToString(), out IBPValue);
                    double.TryParse(row[FBPColIndex].ToString(), out FBPValue);

                    if (VALVARIAComparison.CompareDoubleValue(IBPValue, IBP) && VALVARIAComparison.CompareDoubleValue(FBPValue, FBP))
                    {
                        if (!String.IsNullOrEmpty(currentTag) && !String.IsNullOrEmpty(row[0].ToString()) && String.Equals(currentTag, row[0].ToString()))
                        {
                            continue;
                        }
                        IBPEV++;
                    }
                }
            }
            return IBPEV >= 1;
        }

        /// <summary>
        /// Fills the composite controls from the new view model and moves the RebuildDataTableEvent
        /// subscription from the old view model to the new one. Without the removal, the old view
        /// model would still call setColumnsTemplate on this control and keep it reachable.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                var viewModel = newValue as VALVARIACutCrudesCutMapViewModel;

                VALVARIAUnitControl unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (unitControl != null)
                {
                    unitControl.GroupList = viewModel.GetPropertyGroup();
                }

                VALVARIAComponentControl com = GetCompositeControl("ComponentControl") as VALVARIAComponentControl;
                if (com != null)
                {
                    // The component control gets a new VALVARIAComponentMap built from the view
                    // model's UnityContainer on each view model change.
                    com.ComponentMap = new VALVARIAComponentMap(viewModel.UnityContainer);
                    com.GroupList = viewModel.GetComponentGroup();
                    com.ComponentList = viewModel.ComponentList;
                    com.CurrentCase = viewModel.ValvariaCase;
                }
                // The handler reapplies the header templates whenever the view model rebuilds its
                // data table.
                viewModel.RebuildDataTableEvent += new EventHandler<EventArgs>(vm_OnReBuildValvariaTempleHeatCutEvent);
            }

            if (oldValue != null)
            {
                // An old view model of any other type has no subscription to remove.
                var oldViewModel = oldValue as VALVARIACutCrudesCutMapViewModel;
                if (oldViewModel != null)
                {
                    oldViewModel.RebuildDataTableEvent -= vm_OnReBuildValvariaTempleHeatCutEvent;
                }
            }
        }

        private void vm_OnReBuildValvariaTempleHeatCutEvent(object sender, System.EventArgs e)
        {
            this.setColumnsTemplate();
        }

        /// <summary>
        /// Offers the component picker as the adorning editor only for a cell in edit mode in a
        /// Temperature column whose row names a pure component. Every other cell returns without
        /// changing e.AdorningEditor.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;
            if (grid == null)
            {
                return;
            }
            var cell = grid.CurrentCell;

            // A current cell with no row or no data, or one not in edit mode, gets no adorning
            // editor.
            if (grid.CurrentCell.Row == null || grid.CurrentCell.Data == null)
            {
                return;
            }

            GridControlCell gridCell = grid.CurrentCell.Data.HostControl;

            if (gridCell == null || !gridCell.IsInEditMode)
            {
                return;
            }

            if (gridCell.GridColumn == null || gridCell.GridColumn.DataColumn == null)
            {
                return;
            }

            VALVARIADataTag dataTag = gridCell.GridColumn.DataColumn.Tag as VALVARIADataTag;

            if (dataTag == null)
            {
                return;
            }

            if (dataTag.DataType != VALVARIADataColumnType.Property && dataTag.DataType == VALVARIADataColumnType.Temperature)
            {
                // The view model checks the text in the row's cell 0. Rows that it does not report
                // as pure components get no component picker.
                if (!(this.ViewModel as VALVARIACutCrudesCutMapViewModel).IsPureComponent(grid.CurrentCell.Row[0].ToString()))
                {
                    return;
                }
                // The data tag is read again from the adorned cell's data context and replaces the
                // column's tag read above.
                dataTag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (dataTag != null)
                {
                    IValvariaCompositeControl cc = GetCompositeControl("ComponentControl");
                    // The component control is refilled from the view model each time it opens,
                    // including a fresh VALVARIAComponentMap, and the view model serves as its
                    // item filter. InitializeControl runs only after all of these are set.
                    if (cc != null)
                    {
                        (cc as VALVARIAComponentControl).ComponentMap = new VALVARIAComponentMap((this.ViewModel as VALVARIACutCrudesCutMapViewModel).UnityContainer);
                        (cc as VALVARIAComponentControl).GroupList = (this.ViewModel as VALVARIACutCrudesCutMapViewModel).GetComponentGroup();
                        (cc as VALVARIAComponentControl).ComponentList = (this.ViewModel as VALVARIACutCrudesCutMapViewModel).ComponentList;
                        (cc as VALVARIAComponentControl).CurrentCase = (this.ViewModel as VALVARIACutCrudesCutMapViewModel).ValvariaCase;
                        (cc as VALVARIAComponentControl).ItemFilter = this.ViewModel as VALVARIACutCrudesCutMapViewModel;
                        cc.InitializeControl(dataTag);

                        e.AdorningEditor = cc as Control;
                        cc.AdorningCell = gridCell;
                    }
                    else
                    {
                        // If no component control is registered, the editor is hidden and none is
                        // offered.
                        AdorningEditorManager.HideEditor();
                        e.AdorningEditor = null;
                    }
                }
            }
        }

        /// <summary>
        /// Ends the adorned cell's edit mode when the composite editor closes, and commits the
        /// value only when e.isCommitChange is set.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        /// <summary>
        /// Property columns get the property-and-unit header template and all other columns get the
        /// configurable text header. FindResource throws when a key cannot be found, so both
        /// templates must be reachable from this control.
        /// </summary>
        private void setColumnsTemplate()
        {
            BindingDataTable bdtable = this.Table as BindingDataTable;
            if (bdtable == null)
            {
                return;
            }
            else
            {
                foreach (DataColumn column in bdtable.Columns)
                {
                    var dataTag = column.Tag as VALVARIADataTag;
                    if (dataTag != null && dataTag.DataType == VALVARIADataColumnType.Property)
                    {
                        column.HeaderContentTemplate = this.FindResource("PropertyAndUnitSelectorColumnHeaderTemplate") as DataTemplate;
                    }
                    else
                    {
                        column.HeaderContentTemplate = this.FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
                    }
                }
            }

            // The layout is saved before RefreshData and loaded again after it so that the refresh
            // keeps the grid's layout. This step is skipped when Table is not a BindingDataTable.
            string layoutSetting = this.MainGrid.SaveLayoutSettings(true);
            this.MainGrid.RefreshData();
            this.MainGrid.LoadLayoutSettings(layoutSetting);
        }

        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            setColumnsTemplate();
        }

        /// <summary>
        /// Acts only when a recut view model exists and UnitName differs from the current cut unit.
        /// It then sets the unit, calls OnIsCutMapChanged on the parent cast to
        /// VALVARIACutCrudesWizardDefineCutPointsViewModel, refreshes the headers, and finally
        /// calls SynchronizeCutTemperatureUnit with the new unit.
        /// </summary>
        public override void UpdatePropertyData(string PropName, string UnitName)
        {
            if ((this.ViewModel as VALVARIACutCrudesCutMapViewModel).RecutViewModel != null)
            {
                if (string.Equals((this.ViewModel as VALVARIACutCrudesCutMapViewModel).RecutViewModel.CutUnit.Unit, UnitName))
                {
                    return;
                }
                (this.ViewModel as VALVARIACutCrudesCutMapViewModel).RecutViewModel.CutUnit.Unit = UnitName;
                ((this.ViewModel as VALVARIACutCrudesCutMapViewModel).Parent as VALVARIACutCrudesWizardDefineCutPointsViewModel).OnIsCutMapChanged();
                this.setColumnsTemplate();

                (this.ViewModel as VALVARIACutCrudesCutMapViewModel).SynchronizeCutTemperatureUnit(UnitName);
            }
        }

        public static readonly DependencyProperty TableProperty = DependencyProperty.Register("Table", typeof(DataTable), typeof(VALVARIACutCrudesCutMapGridControl), new UIPropertyMetadata(null, OnTablePropertyChanged));

        public DataTable Table
        {
            get { return (DataTable)GetValue(TableProperty); }
            set { SetValue(TableProperty, value); }
        }

        public static void OnTablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var dt = d as VALVARIACutCrudesCutMapGridControl;
            // Setting Table to a DataTable reapplies the header templates, while null or any other
            // value leaves them as they are.
            if (args.NewValue is DataTable)
            {
                dt.setColumnsTemplate();
            }
        }

        private bool _isContextMenuEnable;
        /// <summary>
        /// A plain field-backed property, so it raises no change notification. The Remove Cut menu
        /// item is added only while it is true.
        /// </summary>
        public bool IsContextMenuEnable
        {
            get
            {
                return this._isContextMenuEnable;
            }

            set
            {
                this._isContextMenuEnable = value;
            }
        }

        /// <summary>
        /// Adds a Remove Cut item at the top of the grid's default context menu when the menu is
        /// enabled and the target row is not blank according to ReCutUtilities.IsBlankRow.
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            if (IsContextMenuEnable)
            {
                BindingDataRow targetRow = null;
                if (e.IsOpenFromRowHeader)
                {
                    // When the menu opens from a row header, the first selected row is used; when
                    // it opens from a cell, the cell's DataContext is used.
                    targetRow = e.GridControl.SelectedRows.First() as BindingDataRow;
                }
                else if (e.IsOpenFromGridCell)
                {
                    targetRow = e.SourceCell.DataContext as BindingDataRow;
                }

                if (targetRow != null)
                {
                    VALVARIADataRecord rd = targetRow.DataItem as VALVARIADataRecord;
                    if (rd != null && !ReCutUtilities.IsBlankRow(rd))
                    {
                        // The record is passed as CommandParameter, so the command receives the
                        // exact row the menu was opened on.
                        MenuItem removeCutMenuItem = new MenuItem()
                        {
                            Command = RemoveCutCommand,
                            Header = VALVARIABasicScreensResource.MenuItem_RemoveCut,
                            CommandParameter = rd
                        };
                        removeCutMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
                        e.DefaultContextMenu.Items.Insert(0, removeCutMenuItem);
                    }
                }
            }
        }
    }
}
