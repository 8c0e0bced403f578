/*
 * A WPF grid control for editing recut rows whose IBP and FBP cells bound each cut. Its Table
 * dependency property is bound to ViewModel.Table, and every new table (or a rebuild event from
 * the parent VALVARIAReCutViewModel) reapplies column header templates. Cell edits pass through
 * MainGrid_GridCellValidation, which accepts keywords or numbers, checks the number against the
 * row's other boundary and against neighbouring DBAL cuts, and rejects ranges another cut already
 * uses. Loss-cut rules come from the view model through the two-way IsLossCutCommand binding, and
 * a component cell gets its adorning editor from the registered composite controls. The
 * constructor and OnViewModelChanged attach bindings and handlers, and Closing detaches them
 * before calling the base class.
 */
using System;

namespace BelneLia.TorroRex.PIMSHostWrapper
{ 
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.UI.Infrastructure;
    using Microsoft.Practices.Composite.Presentation.Commands;
    using BelneLia.TorroRex.Utility;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.GridControls.Bindings;
    using System.Windows.Data;
    using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;

    /// <summary>
    /// MainGrid, ViewModel, InsertCompositeControl and GetCompositeControl are used here without
    /// being declared, so they come from VALVARIACompositeEditorControl.
    /// </summary>
    public class VALVARIAReCutHeartCutGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Fixed caption used as the message box title only for the duplicate-cut messages; every
        /// other message uses the shell product name.
        /// </summary>
        public string VALVARIATitle
        {
            get
            {
                return "Crude Lab Suite";
            }
        }

        #region TableProperty
        /// <summary>
        /// Defaults to null and calls OnTablePropertyChanged on each change, so header templates
        /// are rebuilt whenever the bound view model supplies a new table.
        /// </summary>
        public static readonly DependencyProperty TableProperty = DependencyProperty.Register("Table",
                typeof(DataTable), typeof(VALVARIAReCutHeartCutGridControl),
                new UIPropertyMetadata(null, OnTablePropertyChanged));
        
        public DataTable Table
        {
            get { return (DataTable)GetValue(TableProperty); }
            set { SetValue(TableProperty, value); }
        }

        /// <summary>
        /// Setting Table to null, or to a value that is not a DataTable, leaves the existing header
        /// templates as they are.
        /// </summary>
        public static void OnTablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            VALVARIAReCutHeartCutGridControl control = d as VALVARIAReCutHeartCutGridControl;

            if (args.NewValue is DataTable)
            {
                control.setColumnsTemplate();
            }

        }
        #endregion
        #region IsContextMenuEnable Property
        /// <summary>
        /// Plain field, not a dependency property, so it cannot be the target of a binding; it
        /// starts false, which keeps the Remove Cut item out of the context menu until code sets
        /// it.
        /// </summary>
        bool _isContextMenuEnable;

        /// <summary>
        /// Gets or sets the is context menu enable.
        /// </summary>
        /// <value>
        /// The is context menu enable.
        /// </value>
        public bool IsContextMenuEnable
        {
            get
            {
                return _isContextMenuEnable;
            }
            set
            {
                _isContextMenuEnable = value;
            }
        }
        #endregion


        /// <summary>
        /// Removes the cut of a row: the view model's "RemoveCut" command with the row's record.
        /// </summary>
        public System.Windows.Input.ICommand RemoveCutCommand
        {
            // A new DelegateCommand is built on every read, and the record passed as the parameter
            // goes unchanged to the view model's "RemoveCut" command.
            get { return new DelegateCommand<object>(record => ViewModel.RunCommand("RemoveCut", record)); }
        }

        #region IsLossCutCommand
        /// <summary>
        /// Registered as the change callback and has an empty body, so assigning a new command has
        /// no side effect here.
        /// </summary>
        private static void OnIsLossCutCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        // Using a DependencyProperty as the backing store for Command.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsLossCutCommandProperty =
            DependencyProperty.Register("IsLossCutCommand", typeof(DelegateCommand<VALVARIAIsLossCutCommandParameter>), typeof(VALVARIAReCutHeartCutGridControl), new PropertyMetadata(null, OnIsLossCutCommandPropertyChanged));

        /// <summary>
        /// Gets or sets the is loss cut command.
        /// </summary>
        /// <value>
        /// The is loss cut command.
        /// </value>
        public DelegateCommand<VALVARIAIsLossCutCommandParameter> IsLossCutCommand
        {
            // The validation handler calls Execute on this command and then reads IsLossCut from
            // the parameter object, so the view model's command must fill that flag in
            // synchronously.
            get { return (DelegateCommand<VALVARIAIsLossCutCommandParameter>)GetValue(IsLossCutCommandProperty); }
            set { SetValue(IsLossCutCommandProperty, value); }
        }
        #endregion

        #region Ctor
        /// <summary>
        /// Wires bindings, editors and grid handlers; the four grid handlers added here are removed
        /// in Closing.
        /// </summary>
        public VALVARIAReCutHeartCutGridControl()
        {
            // Source is the control itself with path ViewModel.Table, so Table follows the
            // ViewModel property rather than the DataContext.
            BindingOperations.SetBinding(this, TableProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });
            MainGrid.IsVerticalScrollDeferred = true;
            MainGrid.IsHorizontalScrollDeferred = true;
            MainGrid.AllowRecordFiltering = false;
            MainGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.Column;

            //Controls for editors
            InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl());
            InsertCompositeControl("UnitControl", new VALVARIAUnitControl());
            InsertCompositeControl("ComponentControl", new VALVARIAComponentControl());

            //Event Handler
            MainGrid.CellControlEditModeChanged += new EventHandler<BelneLia.TorroRex.GridControls.EventArgs.GridControlCellEventArgs>(MainGrid_CellControlEditModeChanged);
            MainGrid.SelectionChanged += new RoutedEventHandler(MainGrid_SelectionChanged);
            MainGrid.GridCellValidation += new EventHandler<CellValueValidateEventArgs>(MainGrid_GridCellValidation);
            MainGrid.DefaultContextMenuOpening += new EventHandler<BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs>(MainGrid_DefaultContextMenuOpening);

            // Clearing first leaves one binding in place on IsLossCutCommandProperty; TwoWay lets
            // a command set on the control flow back to ViewModel.IsLossCutCommand.
            BindingOperations.ClearBinding(this, IsLossCutCommandProperty);
            BindingOperations.SetBinding(this, IsLossCutCommandProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("ViewModel.IsLossCutCommand"),
                Mode = BindingMode.TwoWay
            });
            this.MainGrid.Loaded += new RoutedEventHandler(MainGrid_Loaded);
            // ViewModel may not be set yet during construction; when it is null the status refresh
            // waits for MainGrid_Loaded.
            if (this.ViewModel != null)
            {
                this.ViewModel.RunCommand("RefreshSharpSloppyStatus", null);
            }
        }
        #endregion


        #region Event Handlers
        /// <summary>
        /// WPF can raise Loaded more than once when the grid is re-attached to the visual tree, so
        /// the status refresh runs on each load.
        /// </summary>
        void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.RunCommand("RefreshSharpSloppyStatus", null);
            }
        }

        void MainGrid_CellControlEditModeChanged(object sender, BelneLia.TorroRex.GridControls.EventArgs.GridControlCellEventArgs e)
        {

        }


        /// <summary>
        /// Forces a synchronous layout pass after each selection change.
        /// </summary>
        void MainGrid_SelectionChanged(object sender, RoutedEventArgs args)
        {
            this.MainGrid.UpdateLayout();
        }

        /// <summary>
        /// Leaving e.Result unset accepts the edit. Setting it false rejects the edit, and most
        /// rejections also show a message box. Only the IBP and FBP columns are checked.
        /// </summary>
        void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            // A row that is not in a table is accepted without any check.
            if (e.Cell.Row == null || e.Cell.Row.DataTable == null)
            {
                return;
            }

            // Both casts use as and are then used without a check, so the handler expects every
            // row to be a BindingDataRow holding a VALVARIADataRecord.
            BindingDataRow row = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord dataRecord = row.DataItem as VALVARIADataRecord;
            long IBPIndex = VALVARIAPimsRecutCutInformationColumnIndexes.NewIBP;
            long FBPIndex = VALVARIAPimsRecutCutInformationColumnIndexes.NewFBP;

            // IBP column: "IBP", "IVT" or "PC" is accepted at once. Text that does not parse, such
            // as "abc", is rejected with "abc is not a valid input for IVT." A number such as
            // "350" falls through to the range checks below.
            if (e.Cell.Column.DisplayIndex == IBPIndex)
            {
                if (e.Value != null)
                {

                    if (IsValidStringForIVTCol(e.Value.ToString()))
                    {
                        return;
                    }
                    else
                    {
                        if (!CanParseDouble(e.Value.ToString()))
                        {
                            MessageBox.Show(string.Format("{0} is not a valid input for IVT.", e.Value.ToString()), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            e.Result = false;
                            return;
                        }
                    }
                }
            }
            else if (e.Cell.Column.DisplayIndex == FBPIndex && e.Value != null)
            {
                // As in the IBP branch, a null value in the FBP column skips this block.
                bool isValidCutNew = IsValidStringForFVTCol(e.Value.ToString());
                // FBP column: "FBP" or "FVT" is accepted at once. A number falls through to the
                // range checks below, after the loss-cut check when the row is a loss cut. Any
                // other text is rejected with a message.
                if (!isValidCutNew)
                {                    
                    bool canBeParsedToDouble = CanParseDouble(e.Value.ToString());                    
                    if (canBeParsedToDouble)
                    {
                        //validate if e.value is correct if losscut
                        VALVARIAIsLossCutCommandParameter isLossCutParameter = new VALVARIAIsLossCutCommandParameter(dataRecord[VALVARIAPimsRecutCutInformationColumnIndexes.PimsCutCode] as string);
                        IsLossCutCommand.Execute(isLossCutParameter);
                        if (isLossCutParameter.IsLossCut)
                        {
                            // Only for a loss cut is the typed value also run through
                            // VALVARIALossFractionValidation; its InvalidMessage is shown when the
                            // value fails.
                            VALVARIALossFractionValidation validator = new VALVARIALossFractionValidation(e.Value);
                            VALVARIALossFractionValidationResult result = validator.Validate();
                            if (!result.IsValid)
                            {
                                MessageBox.Show(result.InvalidMessage, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                e.Result = false;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format("{0} is not a valid input for FVT.", e.Value.ToString()), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        e.Result = false;
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            if (e.Cell.Column.DisplayIndex == IBPIndex && e.Value!=null && e.Value.ToString() == "IBP" ||
                e.Cell.Column.DisplayIndex == FBPIndex && e.Value!=null && e.Value.ToString() == "FBP")
            {
                return;
            }
            // From here the value is known to be a number, and dValue holds it for every
            // comparison that follows.
            if (e.Cell.Column.DisplayIndex == IBPIndex || e.Cell.Column.DisplayIndex == FBPIndex)
            {
                string sValue = string.Empty;
                if (e.Value != null)
                {
                    double dValue = Double.NaN;
                    sValue = e.Value.ToString();
                    if (string.IsNullOrEmpty(sValue))
                    {

                        MessageBox.Show(string.Format(VALVARIAShellResource.Message_InvalidValidInput, "Empty"), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        e.Result = false;

                        return;
                    }
                    if (!Double.TryParse(sValue, out dValue))
                    {
                        MessageBox.Show(string.Format(VALVARIAShellResource.Message_InvalidValidInput, e.Value), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        e.Result = false;

                        return;
                    }


                    //If value is between the two, change the result
                    string IBPStr = dataRecord.DataColumns[(int)IBPIndex] != null ? dataRecord.DataColumns[(int)IBPIndex].ToString() : string.Empty;
                    string FBPStr = dataRecord.DataColumns[(int)FBPIndex] != null ? dataRecord.DataColumns[(int)FBPIndex].ToString() : string.Empty;

                    // Double.TryParse writes 0 to its out value when parsing fails, so IBPInt and
                    // FBPInt stay NaN only where no TryParse call reaches them.
                    double IBPInt = Double.NaN;
                    double FBPInt = Double.NaN;
                    
                    // When the stored FBP is a keyword, only an FBP edit is checked against the
                    // stored IBP, and an IBP edit has no upper bound here. Example: stored IBP
                    // 200, FBP "FBP", new FBP 150 is rejected with no message.
                    if(FBPStr == "FBP" || FBPStr == "FVT")
                    {
                        if (e.Cell.Column.DisplayIndex == FBPIndex)
                        {
                            if (Double.TryParse(IBPStr, out IBPInt) && dValue < IBPInt)
                            {
                                e.Result = false;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Both stored values must parse before any check runs. Example: stored IBP
                        // 100 and FBP 200. A new IBP of 250 is rejected, and so is a new FBP of
                        // 90. A new IBP of 150 passes. Both rejections show no message.
                        if (Double.TryParse(IBPStr, out IBPInt) && Double.TryParse(FBPStr, out FBPInt))
                        {
                            if (e.Cell.Column.DisplayIndex == IBPIndex && !Double.IsNaN(FBPInt) && dValue > FBPInt)
                            {
                                e.Result = false;
                                return;
                            }
                            else if (e.Cell.Column.DisplayIndex == FBPIndex && !Double.IsNaN(IBPInt) && dValue < IBPInt)
                            {
                                e.Result = false;
                                return;
                            }

                        }
                    }                    

                    //if the user changed the record's IBP, change the previous cut's end,
                    //if the previous is losscut, then cancel this change.
                    VALVARIADataTag rowDataTag = dataRecord.Tag as VALVARIADataTag;
                    AFAMUICut cut = null;

                    // Only a row whose tag carries an AFAMUICut reaches the neighbour checks.
                    // IsUsedLV is cleared before those checks, so it stays false even when the
                    // edit is rejected afterwards.
                    if (rowDataTag != null && rowDataTag.CustomizedObject is AFAMUICut)
                    {
                        cut = rowDataTag.CustomizedObject as AFAMUICut;
                        cut.IsUsedLV = false;
                        if (cut.IsDBALCut)
                        {
                            // The neighbour checks apply only to DBAL cuts and use the row's
                            // position in the table, so the first row has no previous row and the
                            // last row has no next row.
                            int lineIndex = e.Cell.Row.DataTable.Rows.IndexOf(e.Cell.Row);
                            
                            if (e.Cell.Column.DisplayIndex == IBPIndex && lineIndex > 0)
                            {
                                BindingDataRow previousRow = e.Cell.Row.DataTable.Rows[lineIndex - 1] as BindingDataRow;
                                VALVARIADataRecord previousRowDataItem = previousRow.DataItem as VALVARIADataRecord;
                                AFAMUICut previousCut = null;

                                VALVARIADataTag previousRowDataTag = previousRowDataItem.Tag as VALVARIADataTag;
                                if (previousRowDataTag != null)
                                {
                                    previousCut = previousRowDataTag.CustomizedObject as AFAMUICut;
                                }

                                String previousFBPStr = String.Empty;
                                // The limit taken from the previous row is that cut's NewIBP. It
                                // is used only when the previous cut is also a DBAL cut, so any
                                // other previous row sets no limit.
                                if (previousCut != null && previousCut.IsDBALCut)
                                {
                                    previousFBPStr = previousCut.NewIBP;

                                }
                                double previousFBPInt = Double.NaN;
                                if (!String.IsNullOrEmpty(previousFBPStr))
                                {
                                    // A string that does not parse yields 0 here, not NaN, so it
                                    // limits only a negative dValue.
                                    Double.TryParse(previousFBPStr, out previousFBPInt);
                                    if (!Double.IsNaN(previousFBPInt) && previousFBPInt > dValue)
                                    {
                                        // Example: previous value 300, new IBP 250. The OK/Cancel
                                        // prompt appears. OK accepts 250 and skips the duplicate
                                        // check below, and Cancel rejects it.
                                        MessageBoxResult breakChange = MessageBox.Show(string.Format(VALVARIAShellResource.Message_IBPShouldNotLessThanPrevious, dValue, previousFBPInt), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                                        if (breakChange == MessageBoxResult.OK)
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
                            // FBP edit on a DBAL cut that is not the last row: the limit is the
                            // next row's NewFBP, used only when that cut is also a DBAL cut.
                            if (e.Cell.Column.DisplayIndex == FBPIndex && lineIndex < e.Cell.Row.DataTable.Rows.Count - 1)
                            {
                                int nextLineIndex = lineIndex + 1;
                                BindingDataRow nextRow = e.Cell.Row.DataTable.Rows[nextLineIndex] as BindingDataRow;
                                VALVARIADataRecord nextRowDataItem = nextRow.DataItem as VALVARIADataRecord;
                                AFAMUICut nextCut = null;

                                VALVARIADataTag nextRowDataTag = nextRowDataItem.Tag as VALVARIADataTag;
                                if (nextRowDataTag != null)
                                {
                                    nextCut = nextRowDataTag.CustomizedObject as AFAMUICut;
                                }

                                String nextIBPStr = String.Empty;
                                if (nextCut != null && nextCut.IsDBALCut)
                                {
                                    nextIBPStr = nextCut.NewFBP;
                                }

                                // A keyword as the next cut's value sets no limit.
                                if (nextIBPStr != "FBP" && nextIBPStr != "FVT")
                                {
                                    double nextIBPInt = Double.NaN;
                                    // An empty or unparseable next value sets no limit. Example:
                                    // next value 400 rejects a new FBP of 450 with a message and
                                    // accepts 380.
                                    if (!String.IsNullOrEmpty(nextIBPStr) && Double.TryParse(nextIBPStr, out nextIBPInt) && dValue > nextIBPInt)
                                    {
                                        MessageBox.Show(string.Format(VALVARIAShellResource.Message_FBPCannotLargerThanPrevious, dValue, nextIBPInt), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                        e.Result = false;
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    //compare IBP and FBP combined with current cut name
                    String currentTag = dataRecord.DataColumns[0].ToString();
                    // An IBP edit is paired with the row's stored FBP, and an FBP edit with the
                    // stored IBP. The check runs only when the paired value is not NaN.
                    if (e.Cell.Column.DisplayIndex == IBPIndex && !Double.IsNaN(FBPInt) && IsCutWithSameIBPAndFBPExist(dValue, FBPInt, currentTag))
                    {
                        //show message
                        e.Result = false;
                        MessageBox.Show(string.Format(VALVARIAShellResource.Message_CutAlreadyExist, dValue, FBPInt), VALVARIATitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    else if (e.Cell.Column.DisplayIndex == FBPIndex && !Double.IsNaN(IBPInt) && IsCutWithSameIBPAndFBPExist(IBPInt, dValue, currentTag))
                    {
                        e.Result = false;
                        //SHOW message
                        MessageBox.Show(string.Format(VALVARIAShellResource.Message_CutAlreadyExist, IBPInt, dValue), VALVARIATitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    // Reached only when every check passed. It clears the edited cell's
                    // background, but only for rows that carry an AFAMUICut.
                    if (cut != null)
                    {
                        row[(int)e.Cell.Column.DisplayIndex].Background = null;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether [is valid string for ivt col] [the specified input].
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid string for ivt col] [the specified input]; otherwise, <c>false</c>.
        /// </returns>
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
            else if (input == "IVT")
            {
                return true;
            }
            else if (input == "PC")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is valid string for FVT col] [the specified input].
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid string for FVT col] [the specified input]; otherwise, <c>false</c>.
        /// </returns>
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
            else if (input == "FVT")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether the specified input can be parsed as a double.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>
        /// 	<c>true</c> if the input can be parsed; otherwise, <c>false</c>.
        /// </returns>
        private bool CanParseDouble(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            double dInput = 0;
            return double.TryParse(input, out dInput);
        }

        /// <summary>
        /// Determines whether [is cut with same IBP and FBP exist] [the specified IBP].
        /// </summary>
        /// <param name="IBP">The IBP.</param>
        /// <param name="FBP">The FBP.</param>
        /// <returns>
        ///   <c>true</c> if [is cut with same IBP and FBP exist] [the specified IBP]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCutWithSameIBPAndFBPExist(double IBP, double FBP, string currentTag)
        {
            // Fixed positions 4 and 5 are used here, not the
            // VALVARIAPimsRecutCutInformationColumnIndexes constants used by the handler above.
            int iNewCutIBPIndex = 4;
            int iNewCutFBPIndex = 5;
            int findCount = 0;
            if (Table != null && Table.Rows != null)
            {
                foreach (DataRow row in this.Table.Rows)
                {
                    double eIBP = Double.NaN;
                    double eFBP = Double.NaN;
                    // A cell that does not parse, such as a keyword, becomes 0 rather than NaN, so
                    // it is compared as 0.
                    Double.TryParse((row[iNewCutIBPIndex]).ToString(), out eIBP);
                    Double.TryParse((row[iNewCutFBPIndex]).ToString(), out eFBP);

                    if (VALVARIAComparison.CompareDoubleValue(eIBP, IBP) && VALVARIAComparison.CompareDoubleValue(eFBP, FBP))
                    {
                        // A row with the same non-empty name as currentTag is skipped. A row is
                        // counted when either name is empty. Example: editing "Cut3" to 100–200
                        // while "Cut5" holds 100–200 returns true.
                        if (string.IsNullOrEmpty(currentTag)
                            || string.IsNullOrEmpty(row[0].ToString())
                            || !string.Equals(currentTag, row[0].ToString()))
                        {
                            findCount++;
                        }
                    }
                }
            }

            return findCount >= 1;
        }

        #endregion

        #region Override Methods


        /// <summary>
        /// Closes the control.
        /// </summary>
        /// <returns></returns>
        public override void Closing()
        {
            //Clear binding 
            BindingOperations.ClearBinding(this, IsLossCutCommandProperty);
            // Clearing the Table binding before ViewModel is nulled keeps the binding from pushing
            // a null table through OnTablePropertyChanged.
            BindingOperations.ClearBinding(this, VALVARIAReCutHeartCutGridControl.TableProperty);

            //Find view model and unattach an event
            if (ViewModel != null)
            {
                // The rebuild subscription lives on the parent view model, so the parent must be
                // read before ViewModel is set to null.
                VALVARIAReCutViewModel vm = ViewModel.Parent as VALVARIAReCutViewModel;
                if (vm != null)
                {
                    vm.OnReBuildValvariaTempleHeatCutEvent -= new EventHandler<System.EventArgs>(vm_OnReBuildValvariaTempleHeatCutEvent);
                }
            }
            ViewModel = null;

            //Clear bindings
            this.DataContext = null;
            this.Content = null;

            //Event Handler

            this.MainGrid.CellControlEditModeChanged -= new EventHandler<BelneLia.TorroRex.GridControls.EventArgs.GridControlCellEventArgs>(MainGrid_CellControlEditModeChanged);
            // A new delegate for the same method and target compares equal, so these -= lines
            // remove the handlers added in the constructor.
            this.MainGrid.SelectionChanged -= new RoutedEventHandler(MainGrid_SelectionChanged);
            this.MainGrid.GridCellValidation -= new EventHandler<CellValueValidateEventArgs>(MainGrid_GridCellValidation);
            this.MainGrid.DefaultContextMenuOpening -= new EventHandler<BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs>(MainGrid_DefaultContextMenuOpening);
            base.Closing();
        }
        /// <summary>
        /// Called when [view model changed].
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIAReCutViewModel valvariaVM = newValue.Parent as VALVARIAReCutViewModel;

                VALVARIAUnitControl unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (unitControl != null)
                {
                    // valvariaVM is used without a null check, so a view model whose parent is not an
                    // VALVARIAReCutViewModel throws here.
                    unitControl.GroupList = valvariaVM.GetPropertyGroup();
                }

                VALVARIAComponentControl componentControl = GetCompositeControl("ComponentControl") as VALVARIAComponentControl;
                if (componentControl != null)
                {
                    // The component map, groups, list and case all come from the parent view
                    // model, so the editor reflects the case that is currently loaded.
                    componentControl.ComponentMap = new VALVARIAComponentMap(valvariaVM.UnityContainer);

                    componentControl.GroupList = valvariaVM.GetComponentGroup();

                    componentControl.ComponentList = valvariaVM.ComponentList;
                    componentControl.CurrentCase = valvariaVM.ValvariaCase;

                    componentControl.ComponentList = valvariaVM.GetComponentList();
                }
                // Subscribes so that a rebuild raised by the parent reapplies the header
                // templates; Closing and the null branch below remove this subscription.
                valvariaVM.OnReBuildValvariaTempleHeatCutEvent += new EventHandler<EventArgs>(vm_OnReBuildValvariaTempleHeatCutEvent);
            }
            else
            {
                // In this branch oldValue is dereferenced directly, so this path expects a
                // previous view model to exist.
                VALVARIAReCutViewModel valvariaVM = oldValue.Parent as VALVARIAReCutViewModel;
                if (valvariaVM != null) valvariaVM.OnReBuildValvariaTempleHeatCutEvent -= new EventHandler<EventArgs>(vm_OnReBuildValvariaTempleHeatCutEvent);
            }            
        }

        void vm_OnReBuildValvariaTempleHeatCutEvent(object sender, EventArgs e)
        {
            // Shares the template step with OnTablePropertyChanged, so a rebuild and a new table
            // give the same headers.
            setColumnsTemplate();
        }

        /// <summary>
        /// Mains the grid_ request adorning editor.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="BelneLia.TorroRex.UI.Infrastructure.RequestAdorningEditorRoutedEventArgs"/> instance containing the event data.</param>
        public override void MainGrid_RequestAdorningEditor(object sender, BelneLia.TorroRex.UI.Infrastructure.RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;
            if (grid == null)
            {
                return;
            }

            if (grid.CurrentCell.Row == null || grid.CurrentCell.Data == null)
            {
                return;
            }

            GridControlCell adornedCell = grid.CurrentCell.Data.HostControl;
            if (adornedCell == null || adornedCell.IsInEditMode == false)
            {
                return;
            }

            if (adornedCell.GridColumn == null || adornedCell.GridColumn.DataColumn == null)
            {
                return;
            }

            VALVARIADataTag cellTag = adornedCell.GridColumn.DataColumn.Tag as VALVARIADataTag;

            if (cellTag == null)
            {
                return;
            }

            if (cellTag.DataType != VALVARIADataColumnType.Editable_Component)
            {
                return;
            }

            VALVARIACommandGeneralResult rResult = new VALVARIACommandGeneralResult();
            // Asks the view model whether the row named in column 0 is a pure component; the
            // answer comes back in rResult.Result.
            rResult.Parameter = grid.CurrentCell.Row[0].ToString();
            this.ViewModel.RunCommand("IsPureComponent", rResult);
            if (rResult.Result != null)
            {
                // Only an explicit false blocks the editor. A null Result, or one that is not a
                // bool (as gives null, and null == false is false), lets it proceed.
                if (rResult.Result as bool? == false)
                {
                    //Only pure component will show all event handler e.g. Add Component etc
                    return;
                }
            }

            // The tag is replaced by the adorned cell's own data context, so the editor works on
            // that cell's tag rather than the column's.
            cellTag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
            if (cellTag != null)
            {
                VALVARIADataTag selectedCellDataTag = cellTag;

                IValvariaCompositeControl compositeControl = GetCompositeControl("ComponentControl");
                if (compositeControl != null)
                {

                    (compositeControl as VALVARIAComponentControl).ComponentMap = new VALVARIAComponentMap((this.ViewModel.Parent as VALVARIAReCutViewModel).UnityContainer);
                    (compositeControl as VALVARIAComponentControl).GroupList = (this.ViewModel.Parent as VALVARIAReCutViewModel).GetComponentGroup();
                    (compositeControl as VALVARIAComponentControl).ComponentList = (this.ViewModel.Parent as VALVARIAReCutViewModel).ComponentList;
                    (compositeControl as VALVARIAComponentControl).CurrentCase = (this.ViewModel.Parent as VALVARIAReCutViewModel).ValvariaCase;
                    (compositeControl as VALVARIAComponentControl).ItemFilter = this.ViewModel.Parent as VALVARIAReCutViewModel;

                    // InitializeControl runs before the control is handed to the grid, and
                    // AdorningCell is set afterwards so the hide handler can end that cell's edit.
                    compositeControl.InitializeControl(selectedCellDataTag);

                    e.AdorningEditor = compositeControl as Control;

                    compositeControl.AdorningCell = adornedCell;
                }
                else
                {
                    // Without a registered component control, any visible adorning editor is
                    // hidden and none is supplied.
                    AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
        }

        /// <summary>
        /// Happens when [composite control_ hide control].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="BelneLia.TorroRex.UI.Infrastructure.VALVARIAHideControlEventArgs"/> instance containing the event data.</param>
        public override void CompositeControl_HideControl(object sender, BelneLia.TorroRex.UI.Infrastructure.VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                // Ends the adorned cell's edit mode when the composite editor hides, committing or
                // discarding the edit according to isCommitChange.
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }
        #endregion

        //When a new data table is loaded;
        private void setColumnsTemplate()
        {


            // Only a BindingDataTable is handled; any other table keeps its current headers.
            BindingDataTable table = Table as BindingDataTable;
            if (table == null)
            {
                return;
            }

            foreach (BelneLia.TorroRex.GridControls.DataColumn col in table.Columns)
            {
                VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                if (tag != null && tag.DataType == VALVARIADataColumnType.PropertyAndUnitSelector)
                {
                    // FindResource throws when the key cannot be found, so both header templates
                    // must be present in this control's resources or above it.
                    col.HeaderContentTemplate = FindResource("PropertyAndUnitSelectorColumnHeaderTemplate") as DataTemplate;
                }
                else
                {
                    col.HeaderContentTemplate = FindResource("TextBlockColumnHeaderConfigableContentTemplate") as DataTemplate;
                }
            }

        }

        /// <summary>
        /// The order matters. The unit is set on the parent first, then the grid layout is saved,
        /// the data refreshed and the saved layout reloaded, so the refresh keeps the user's
        /// layout. The cut header is refreshed last with the same unit name.
        /// </summary>
        public override void UpdatePropertyData(string PropName, string UnitName)
        {
            if (this.ViewModel.Parent != null)
            {
                VALVARIACommandGeneralResult rResult = new VALVARIACommandGeneralResult();
                rResult.Parameter = UnitName;
                this.ViewModel.Parent.RunCommand("SetUnitOfCutUnit", rResult);
            }

            string layout = this.MainGrid.SaveLayoutSettings(true);
            this.MainGrid.RefreshData();
            this.MainGrid.LoadLayoutSettings(layout);
            if (this.ViewModel.Parent != null)
            {
                VALVARIACommandGeneralResult rResult = new VALVARIACommandGeneralResult();
                rResult.Parameter = UnitName;
                this.ViewModel.Parent.RunCommand("RefreshCutHeader", rResult);
            }
        }
        /// <summary>
        /// Adds a Remove Cut item only when IsContextMenuEnable is true and the clicked row holds a
        /// record that is not blank.
        /// </summary>
        void MainGrid_DefaultContextMenuOpening(object sender, BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs e)
        {
            if (IsContextMenuEnable)
            {
                BindingDataRow row = null;
                if (e.IsOpenFromRowHeader)
                {
                    // Opened from a row header, the first selected row is used; opened from a
                    // cell, the cell's own row is used.
                    row = e.GridControl.SelectedRows.First() as BindingDataRow;
                }
                else if (e.IsOpenFromGridCell)
                {
                    row = e.SourceCell.DataContext as BindingDataRow;
                }
                if (row != null)
                {
                    VALVARIADataRecord item = row.DataItem as VALVARIADataRecord;
                    if (item != null)
                    {
                        if (!ReCutUtilities.IsBlankRow(item))
                        {

                            // The record becomes the CommandParameter, so RemoveCutCommand passes
                            // it to the view model's "RemoveCut" command.
                            MenuItem removeMenuItem = new MenuItem()
                            {
                                Command = this.RemoveCutCommand,
                                Header = VALVARIABasicScreensResource.MenuItem_RemoveCut,
                                CommandParameter = item
                            };
                            removeMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
                            // Inserting at index 0 puts Remove Cut at the top, above the grid's
                            // default items.
                            e.DefaultContextMenu.Items.Insert(0, removeMenuItem);
                        }
                    }
                }
            }
        }
    }
}
