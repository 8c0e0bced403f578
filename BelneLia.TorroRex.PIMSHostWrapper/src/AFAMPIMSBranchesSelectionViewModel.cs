/*
 * Lists PIMS assay branches that can be re-cut, lets the user tick which ones to update, and runs
 * the update on a background thread. BuildData asks each branch view model in the document whether
 * it can re-cut and has assay updates enabled, and adds one record of tick, name and status to
 * RawData for each branch that passes. Go locks the tick boxes, records a BranchStatus per branch
 * in _branchNames and starts UpdatePIMSTables, which runs each Ready branch's re-cut child in turn
 * and reports progress through VALVARIAUpdateAllPIMSTablesEvent. Stop replaces that status map so
 * branches not yet reached are skipped. RunCommand takes status, error and completion callbacks by
 * name and forwards preview and setup requests to the branch they name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Keeps a tri-state header checkbox and the per-row checkboxes in step in both directions, and
    /// exposes the enabled state of Go, Stop and Close as notifying properties.
    /// </summary>
    public class AFAMPIMSBranchesSelectionViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Grid model built by BuildData; it is a BindingDataTable whose ItemsSource is
        /// RawData.DataRecords, so Go and EnableGridControl cast it back to reach the per-cell
        /// read-only flags.
        /// </summary>
        private DataTable _table;
        private bool _stopButtonIsEnabled;
        /// <summary>
        /// Positions inside each record's DataColumns: 0 holds the tick, 1 the branch name, 2 the
        /// status text. BuildTable adds values in exactly this order.
        /// </summary>
        private int _isCheckedIndex = 0;
        /// <summary>
        /// Header checkbox column. Assign it through CheckCol so that Checkcol_PropertyChanged is
        /// detached from the old column and attached to the new one.
        /// </summary>
        private VALVARIADataColumnWithSetting _checkCol;
        /// <summary>
        /// Status texts come from localized resources and are matched with string.Equals elsewhere,
        /// so a status sent back by a branch is recognized only if it is the same resource text.
        /// </summary>
        private string Waiting
        {
            get
            {
                return VALVARIAPimsWrapperResource.TextWaiting;
            }
        }

        private string CuttingFinished
        {
            get
            {
                return VALVARIAPimsWrapperResource.TextCuttingFinished;
            }
        }

        private string CuttingInProgress
        {
            get
            {
                return VALVARIAPimsWrapperResource.TextCuttingInProgress;
            }
        }

        private string Completed
        {
            get
            {
                return VALVARIAPimsWrapperResource.TextCompleted;
            }
        }

        private string NoOperation
        {
            get
            {
                return VALVARIAPimsWrapperResource.TextNoOperation;
            }
        }

        private string UpdateInProgress
        {
            get
            {
                return VALVARIAPimsWrapperResource.TextPIMSUpdateInProgress;
            }
        }

        /// <summary>
        /// One record per listed branch. The constructor subscribes to its PropertyChanged to
        /// notice when a tick changes.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private bool _goButtonIsEnabled = true;
        private bool _closeButtonIsEnabled = true;
        private int _branchNameIndex = 1;
        private int _statusIndex = 2;

        /// <summary>
        /// Per-run state keyed by branch name. Go rebuilds it, the worker reads it before starting
        /// each branch, Stop replaces it, and ChangeBranchStatus updates it.
        /// </summary>
        private Dictionary<string, BranchStatus> _branchNames = new Dictionary<string, BranchStatus>();
        private DelegateCommand<object> _stopCommand;
        private DelegateCommand<object> _goCommand;

        /// <summary>
        /// Both commands exist before RawData is hooked, because RawData_PropertyChanged calls
        /// GoCommand.RaiseCanExecuteChanged.
        /// </summary>
        public AFAMPIMSBranchesSelectionViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            Container = container;
            EventAggregator = eventAggregator;
            GoCommand = new DelegateCommand<object>(ExecuteGoCommand, CanExecuteGoCommand);
            StopCommand = new DelegateCommand<object>(ExecuteStopCommand, CanExecuteStopCommand);

            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "Item[]" is the indexer-change notification; it carries no column index, so there is
            // nothing to recompute.
            if (e.PropertyName == "Item[]")
            {
                return;
            }

            // The sender must be a record, so notifications that come from the collection itself
            // are dropped after the index is parsed.
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (record == null)
            {
                return;
            }

            // Only a change in the tick column affects the header state and whether Go can run;
            // edits to name or status are ignored.
            if (index == _isCheckedIndex)
            {
                SetCheckCol();
                GoCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Derives the header state from the row ticks by counting ticked and unticked rows.
        /// Example: rows true, false, true stop after the second row with one of each and give
        /// null, the indeterminate state. All true gives true. No rows, or no ticked rows, gives
        /// false.
        /// </summary>
        private void SetCheckCol()
        {
            int checkedItems = 0;
            int uncheckedItems = 0;
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                if (record.DataColumns.Count > 0)
                {
                    bool? isNeedReCut = record.DataColumns[_isCheckedIndex] as bool?;
                    if (!isNeedReCut.HasValue)
                    {
                        if (CheckCol != null)
                        {
                            CheckCol.IsChecked = null;
                        }

                        break;
                    }

                    if (isNeedReCut.Value)
                    {
                        checkedItems++;
                    }
                    else if (!isNeedReCut.Value)
                    {
                        uncheckedItems++;
                    }

                    // Once both kinds have been seen the answer is already mixed, so the remaining
                    // rows are not scanned.
                    if (checkedItems > 0 && uncheckedItems > 0)
                    {
                        break;
                    }
                }
            }

            // The header is updated only after CreateBindingFields has created it; before that
            // this method only counts.
            if (CheckCol != null)
            {
                if (checkedItems == 0)
                {
                    SetCheckColValue(false);
                    return;
                }

                if (uncheckedItems == 0)
                {
                    SetCheckColValue(true);
                    return;
                }

                SetCheckColValue(null);
            }
        }

        /// <summary>
        /// Detaches the header handler while writing, so that reflecting the rows in the header
        /// does not run Checkcol_PropertyChanged, which would rewrite every row and raise
        /// CanExecuteChanged again. Callers reach this only after checking that CheckCol is not
        /// null.
        /// </summary>
        private void SetCheckColValue(bool? isChecked)
        {
            _checkCol.PropertyChanged -= new PropertyChangedEventHandler(Checkcol_PropertyChanged);
            CheckCol.IsChecked = isChecked;
            _checkCol.PropertyChanged += new PropertyChangedEventHandler(Checkcol_PropertyChanged);
        }

        /// <summary>
        /// Publishes a NextStep notification that carries a status keyword and no branch name;
        /// SendMessage is the variant that names a branch.
        /// </summary>
        private void SendOperation(string status)
        {
            EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Publish(new VALVARIAUpdateAllPIMSTablesEventArgs() 
            {
                Operation = OperationType.NextStep,
                Status = status,
            });
        }

        /// <summary>
        /// Runs on the STA worker started by Go. It marks the branches to run as Waiting, then runs
        /// the update on each Ready branch one after another, then tells listeners the run is over.
        /// </summary>
        private void UpdatePIMSTables()
        {
            var success = string.Empty;
            SendOperation("ShowIndicatorWait");
            IValvariaDocument document = Container.Resolve<IValvariaDocument>();

            // Here pimsModel is the branch root itself, the child typed
            // VALVARIAPimsAssayBranchesViewModel, and not the table model.
            IValvariaViewModel pimsModel = document.GetPimsTableModel().Children.FirstOrDefault(c => string.Equals(c.Type, "VALVARIAPimsAssayBranchesViewModel"));

            // Every listed name was added to _branchNames by Go, so the indexer finds each
            // record's branch.
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                string branchName = record.DataColumns[_branchNameIndex] as string;
                if (_branchNames[branchName] == BranchStatus.Ready)
                {
                    record.DataColumns[_statusIndex] = Waiting;
                }
            }

            // _branchNames is read again for each branch. After Stop swaps in its copy, branches
            // not reached yet show StoppedWithoutStart and are skipped, while the branch already
            // running keeps going until its stop flag takes effect.
            foreach (IValvariaViewModel branchModel in pimsModel.Children)
            {
                VALVARIAPimsAssayBranchViewModel viewModel = branchModel as VALVARIAPimsAssayBranchViewModel;
                if (viewModel != null && viewModel.Children != null && viewModel.Children.Count != 0 &&
                    _branchNames.ContainsKey(viewModel.Name) && _branchNames[viewModel.Name] == BranchStatus.Ready)
                {
                    IValvariaViewModel reCutModel = viewModel.GetChildByType("VALVARIAReCutViewModel");
                    if (reCutModel != null)
                    {
                        VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                        // The service switch runs first, and the branch is marked Started before
                        // the long UpdateAllPIMSTables call, so a Stop during that call finds it
                        // Started and sends ChangeFlagForStopProgress.
                        reCutModel.RunCommand("ChangeToUpdateAllPIMSTableService", null);
                        _branchNames[viewModel.Name] = BranchStatus.Started;
                        reCutModel.RunCommand("UpdateAllPIMSTables", result);
                        // Only the first non-empty string result is kept. Example: if branch A
                        // returns null and branch B returns "B", success becomes "B".
                        if (result.Result != null && result.Result is string && string.IsNullOrEmpty(success))
                        {
                            success = result.Result as string;
                        }
                    }
                }
            }

            // These three notifications go out after the loop even when Stop cut it short.
            // EnableGridControl comes back through RunCommand and unlocks the tick column.
            SendOperation("AllFinished");
            SendOperation("EnableGridControl");
            SendOperation("ShowIndicatorArrow");

            // Hands the kept result to the branch whose name matches it. Nothing happens if no
            // branch returned a string.
            foreach (IValvariaViewModel branchModel in pimsModel.Children)
            {
                VALVARIAPimsAssayBranchViewModel viewModel = branchModel as VALVARIAPimsAssayBranchViewModel;
                if (viewModel != null && viewModel.Children != null && viewModel.Children.Count != 0 && string.Equals(success, viewModel.Name))
                {
                    viewModel.GetChildByType("VALVARIAReCutViewModel").RunCommand("SetCurrentBranchName", success);
                    break;
                }
            }
        }

        #region Property

        public IEventAggregator EventAggregator
        {
            get;
            set;
        }

        public DataTable Table
        {
            get
            {
                return this._table;
            }

            private set
            {
                this._table = value;
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Replacing Table raises PropertyChanged("Table"), so a bound grid picks up the new
        /// columns and rows.
        /// </summary>
        public override void BuildData()
        {
            Table = BuildBindingData();
        }

        private DataTable BuildBindingData()
        {
            // CreateBindingFields runs as the constructor argument, before BuildTable, so CheckCol
            // already exists when BuildTable calls SetCheckCol.
            BindingDataTable table = new BindingDataTable(CreateBindingFields());
            BuildTable(table);
            return table;
        }

        /// <summary>
        /// Rebuilds RawData from the document. Clearing it first means calling BuildData again
        /// lists each branch once instead of appending duplicates.
        /// </summary>
        private void BuildTable(BindingDataTable table)
        {
            RawData.Clear();
            IValvariaDocument document = Container.Resolve<IValvariaDocument>();
            IValvariaViewModel pimsModel = document.GetPimsTableModel();
            if (pimsModel != null)
            {
                IValvariaViewModel pimsBranchRootModel = pimsModel.Children.FirstOrDefault(c => string.Equals(c.Type, "VALVARIAPimsAssayBranchesViewModel"));

                if (pimsBranchRootModel != null)
                {
                    foreach (IValvariaViewModel branchModel in pimsBranchRootModel.Children)
                    {
                        VALVARIAPimsAssayBranchViewModel viewModel = branchModel as VALVARIAPimsAssayBranchViewModel;
                        bool isUpdateAssay = false;
                        // Every re-cut child is asked; if there are several, the last one
                        // returning a bool decides isUpdateAssay.
                        foreach (IValvariaViewModel child in viewModel.Children)
                        {
                            if (child is VALVARIAReCutViewModel)
                            {
                                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                                // Parameter is set to false before the query, and a result that is
                                // not a bool leaves isUpdateAssay false.
                                result.Parameter = false;
                                child.RunCommand("GetIsUpdateAssaysEnabled", result);
                                if (result.Result != null && result.Result is bool)
                                {
                                    isUpdateAssay = (result.Result as bool?).Value;
                                }
                            }
                        }

                        // A branch is listed only when it can re-cut and assay updates are enabled
                        // for it.
                        if (viewModel != null && viewModel.CanExecuteReCutPIMSCommand(null) && isUpdateAssay)
                        {
                            VALVARIADataRecord record = new VALVARIADataRecord();
                            // New rows start ticked with status NoOperation, so a freshly built
                            // list has every branch selected and Go enabled.
                            record.DataColumns.Add(true);
                            record.DataColumns.Add(viewModel.Name);
                            record.DataColumns.Add(NoOperation);
                            RawData.DataRecords.Add(record);
                        }
                    }
                }
            }

            // The header is recomputed after all rows exist, which gives true when any branch was
            // listed. ItemsSource is set last so the grid binds to the finished list.
            SetCheckCol();
            table.ItemsSource = RawData.DataRecords;
        }

        public VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }

            set
            {
                this._rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// Set false by Go and true again only by the AllUpdateSuccessfully callback.
        /// </summary>
        public bool GoButtonIsEnabled
        {
            get
            {
                return _goButtonIsEnabled;
            }

            set
            {
                _goButtonIsEnabled = value;
                OnPropertyChanged("GoButtonIsEnabled");
            }
        }

        /// <summary>
        /// Locked during a run; GetCloseStatus reports this value to callers.
        /// </summary>
        public bool CloseButtonIsEnabled
        {
            get
            {
                return _closeButtonIsEnabled;
            }

            set
            {
                _closeButtonIsEnabled = value;
                OnPropertyChanged("CloseButtonIsEnabled");
            }
        }

        /// <summary>
        /// True only between Go and either Stop or AllUpdateSuccessfully.
        /// </summary>
        public bool StopButtonIsEnabled
        {
            get
            {
                return _stopButtonIsEnabled;
            }

            set
            {
                _stopButtonIsEnabled = value;
                OnPropertyChanged("StopButtonIsEnabled");
            }
        }

        /// <summary>
        /// Only the first column is editable; its two-way binding writes ticks back into the
        /// records, which RawData_PropertyChanged then sees. Name and status are read-only.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            // Binding paths are built from the same indices used to read DataColumns, so changing
            // an index moves both together.
            VALVARIADataColumnWithSetting isSelectable = new VALVARIADataColumnWithSetting("[" + _isCheckedIndex + "]")
            {
                DefaultDataType = DataRow.BooleanType,
                Width = 60,
                CanSorting = false,
                IsChecked = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = false
            };
            // Assigning through the property, not the field, attaches Checkcol_PropertyChanged to
            // the new header.
            this.CheckCol = isSelectable;
            columns.Add(this.CheckCol);
            VALVARIADataColumnWithSetting branchName = new VALVARIADataColumnWithSetting("[" + _branchNameIndex + "]")
            {
                Header = VALVARIAPimsWrapperResource.TextPIMSAssayBranch,
                DefaultDataType = DataRow.StringType,
                Width = 200,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = true
            };

            columns.Add(branchName);
            VALVARIADataColumnWithSetting status = new VALVARIADataColumnWithSetting("[" + _statusIndex + "]")
            {
                Header = VALVARIAPimsWrapperResource.TextStatus,
                DefaultDataType = DataRow.StringType,
                Width = 200,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = true
            };

            columns.Add(status);
            return columns;
        }

        public IUnityContainer Container { get; set; }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises on the calling thread; setters such as StopButtonIsEnabled are called from UI
        /// command handlers.
        /// </summary>
        private void OnPropertyChanged(string property)
        {
            if (null != this.PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region The function of reselecting branch

        /// <summary>
        /// Moves the IsChecked handler with the column so that an old header cannot keep rewriting
        /// rows.
        /// </summary>
        private VALVARIADataColumnWithSetting CheckCol 
        {
            get { return _checkCol; }

            set
            {
                if (_checkCol != null)
                {
                    _checkCol.PropertyChanged -= new PropertyChangedEventHandler(Checkcol_PropertyChanged);
                }

                if (value != null)
                {
                    value.PropertyChanged += new PropertyChangedEventHandler(Checkcol_PropertyChanged);
                }

                _checkCol = value; 
            }
        }

        /// <summary>
        /// Pushes a header click down to the rows. True ticks every unticked row and false clears
        /// every ticked row; an indeterminate header leaves the rows alone. Either way Go's enabled
        /// state is re-evaluated.
        /// </summary>
        private void Checkcol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsChecked"))
            {
                var column = sender as VALVARIADataColumnWithSetting;

                if (column != null && column.IsChecked != null)
                {
                    if (column.IsChecked.Value)
                    {
                        foreach (VALVARIADataRecord record in RawData.DataRecords)
                        {
                            bool? isNeedReCut = record.DataColumns[_isCheckedIndex] as bool?;
                            if (record.DataColumns.Count > 0 && !isNeedReCut.Value)
                            {
                                record.DataColumns[_isCheckedIndex] = true;
                            }
                        }
                    }
                    else if (!column.IsChecked.Value)
                    {
                        foreach (VALVARIADataRecord record in RawData.DataRecords)
                        {
                            bool? isNeedReCut = record.DataColumns[_isCheckedIndex] as bool?;
                            if (record.DataColumns.Count > 0 && isNeedReCut.Value)
                            {
                                record.DataColumns[_isCheckedIndex] = false;
                            }
                        }
                    }
                }

                GoCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Command of Stop

        public DelegateCommand<object> StopCommand
        {
            get { return _stopCommand; }
            set
            {
                _stopCommand = value;
            }
        }
        
        /// <summary>
        /// Always true, so the command never blocks itself; StopButtonIsEnabled is set false on
        /// entry instead.
        /// </summary>
        private bool CanExecuteStopCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Stops the run started by Go. Started branches get a stop flag, Ready branches are marked
        /// as never started, and the user is told how the affected branches will end up.
        /// </summary>
        private void ExecuteStopCommand(object obj)
        {
            StopButtonIsEnabled = false;
            // The new statuses are collected into a copy rather than written back into the
            // dictionary being enumerated.
            var branchNamesCopy = new Dictionary<string, BranchStatus>();
            foreach (KeyValuePair<string, BranchStatus> pair in _branchNames)
            {
                if (pair.Value == BranchStatus.Started)
                {
                    branchNamesCopy.Add(pair.Key, pair.Value);
                    IValvariaViewModel recutModel = GetRecutViewModelByBranchName(pair.Key);
                    // The running branch is asked to stop through its re-cut child; its status
                    // stays Started.
                    recutModel.RunCommand("ChangeFlagForStopProgress", null);
                }
                else if (pair.Value == BranchStatus.Ready)
                {
                    // Ready branches have not begun, so their displayed status is reset to
                    // NoOperation and they are marked StoppedWithoutStart.
                    this.SendMessage(NoOperation, pair.Key, OperationType.UpdateBranchStatus);
                    branchNamesCopy.Add(pair.Key, BranchStatus.StoppedWithoutStart);
                }
                else
                {
                    branchNamesCopy.Add(pair.Key, pair.Value);
                }
            }

            // Swapping the field is what the worker loop in UpdatePIMSTables observes on its next
            // branch.
            _branchNames = branchNamesCopy;
            string message = string.Empty;
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                bool? isNeedReCut = record.DataColumns[_isCheckedIndex] as bool?;
                string status = record.DataColumns[_statusIndex] as string;
                string branchName = record.DataColumns[_branchNameIndex] as string;
                // Only ticked rows that are mid-way through a run count; Completed, NoOperation
                // and Waiting rows need no warning.
                if (isNeedReCut.Value && !string.Equals(status, this.Completed) && !string.Equals(status, this.NoOperation) && !string.Equals(status, this.Waiting))
                {
                    if (string.Equals(this.CuttingInProgress, status))
                    {
                        message = string.Format(VALVARIAPimsWrapperResource.TextBranchWillNotBeUpdated, branchName);
                    }
                    else if(string.Equals(this.CuttingFinished, status) || string.Equals(this.UpdateInProgress, status))
                    {
                        message = string.Format(VALVARIAPimsWrapperResource.TextBranchWillBeUpdated, branchName);
                    }
                }
            }

            // message is overwritten in the loop, so when several rows qualify only the last one
            // is shown.
            if (!string.IsNullOrEmpty(message))
            {
                VALVARIAMessageService.HandleMessageWithVALVARIAStyle(message, VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Information);
            }
        }

        /// <summary>
        /// Returns the re-cut child of the first branch whose name matches. It returns null when
        /// the document has no PIMS table model, no branch root, or no branch with that name.
        /// </summary>
        private IValvariaViewModel GetRecutViewModelByBranchName(string branchName)
        {
            IValvariaViewModel result = null;
            IValvariaDocument document = Container.Resolve<IValvariaDocument>();
            IValvariaViewModel pimsModel = document.GetPimsTableModel();
            if (pimsModel != null)
            {
                IValvariaViewModel pimsBranchRootModel = pimsModel.Children.FirstOrDefault(c => string.Equals(c.Type, "VALVARIAPimsAssayBranchesViewModel"));

                if (pimsBranchRootModel != null)
                {
                    foreach (IValvariaViewModel branchModel in pimsBranchRootModel.Children)
                    {
                        VALVARIAPimsAssayBranchViewModel viewModel = branchModel as VALVARIAPimsAssayBranchViewModel;
                        if (viewModel != null && string.Equals(viewModel.Name, branchName))
                        {
                            return viewModel.GetChildByType("VALVARIAReCutViewModel");
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Command of Go

        public DelegateCommand<object> GoCommand
        {
            get { return _goCommand; }
            set
            {
                _goCommand = value;
            }
        }

        /// <summary>
        /// True when at least one record is ticked. Comparing with == true also treats a missing or
        /// non-bool value as unticked. Example: ticks false, true gives true; an empty list gives
        /// false.
        /// </summary>
        private bool CanExecuteGoCommand(object arg)
        {
            bool canExecutegoCommand = false;
            if (RawData != null && RawData.DataRecords.Count != 0)
            {
                foreach (VALVARIADataRecord record in RawData.DataRecords)
                {
                    bool? isNeedReCut = record.DataColumns[_isCheckedIndex] as bool?;
                    if (isNeedReCut == true)
                    {
                        canExecutegoCommand = true;
                        break;
                    }
                }
            }

            return canExecutegoCommand;
        }

        /// <summary>
        /// Runs on the UI thread. It locks the tick column, decides each branch's starting status,
        /// asks about already completed branches, then hands the work to a background thread and
        /// returns.
        /// </summary>
        private void ExecuteGoCommand(object obj)
        {
            GoButtonIsEnabled = false;
            CloseButtonIsEnabled = false;
            StopButtonIsEnabled = true;

            _branchNames.Clear();

            BindingDataTable table = (BindingDataTable)Table;
            // Ticks are frozen for the whole run; the EnableGridControl command undoes this.
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                table.Rows[i][_isCheckedIndex].IsReadOnly = true;
            }

            table.Columns[_isCheckedIndex].IsReadOnly = true;

            // Collects ticked branches whose status already reads Completed, so the user can
            // choose whether to run them again.
            List<string> completedBranches = new List<string>();
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                if ((record.DataColumns[_isCheckedIndex] as bool?).Value)
                {
                    string branchName = record.DataColumns[_branchNameIndex] as string;
                    string status = record.DataColumns[_statusIndex] as string;
                    if (string.Equals(this.Completed, status))
                    {
                        completedBranches.Add(branchName);
                    }
                }
            }

            if (completedBranches.Count != 0)
            {
                if (VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIAPimsWrapperResource.MsgDoYouStillWantToUpdateCompletedBranches, 
                    VALVARIAMessageBoxWindowButton.YesNo, VALVARIAMessageBoxWindowImage.Warning) == MessageBoxResult.Yes)
                {
                    // Answering Yes empties the list, so completed branches are treated like the
                    // others and become Ready; answering No leaves them marked Finished, and they
                    // are skipped.
                    completedBranches.Clear();
                }
            }

            // Each listed branch gets exactly one entry. Branch names must be unique, since
            // Dictionary.Add throws on a repeated key.
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                bool? isNeedReCut = record.DataColumns[_isCheckedIndex] as bool?;
                string branchName = record.DataColumns[_branchNameIndex] as string;
                if (!isNeedReCut.Value)
                {
                    _branchNames.Add(branchName, BranchStatus.NotReady);
                    continue;
                }

                if (!completedBranches.Contains(branchName))
                {
                    _branchNames.Add(branchName, BranchStatus.Ready);
                }
                else
                {
                    _branchNames.Add(branchName, BranchStatus.Finished);
                }
            }

            // Start Update
            Thread newThread = new Thread(UpdatePIMSTables)
            {
                IsBackground = true,
                CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture,
                CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture
            };
            // A branch that needs a cut is cut behind the preview's progress dialog, which only an STA thread can show.
            newThread.SetApartmentState(ApartmentState.STA);
            // The worker receives the UI thread's cultures so that resource texts such as Waiting,
            // read inside UpdatePIMSTables, match the texts compared on the UI thread.
            newThread.Start();
        }

        /// <summary>
        /// Returns the document's current case. If there is none, it asks the document to create
        /// one and reads it again. It returns null if there is no document or creation fails.
        /// </summary>
        private IValvariaCase ValvariaCase
        {
            get
            {
                IValvariaCase result = null;
                IValvariaDocument document = Container.Resolve<IValvariaDocument>();
                if (document != null)
                {
                    result = document.GetCurrentCase();

                    if (result == null && document.CreateNewCase(string.Empty))
                    {
                        result = document.GetCurrentCase();
                    }
                }

                return result;
            }
        }
        #endregion

        /// <summary>
        /// Publishes a status for one branch, or for the whole run when branchName is null, using
        /// the given operation type.
        /// </summary>
        public void SendMessage(string info, string branchName, OperationType type)
        {
            EventAggregator.GetEvent<VALVARIAUpdateAllPIMSTablesEvent>().Publish(new VALVARIAUpdateAllPIMSTablesEventArgs()
            {
                Status = info,
                Operation = type,
                BranchName = branchName
            });
        }

        /// <summary>
        /// Entry point for callbacks and requests addressed by name. Most cases look up a branch by
        /// name under the branch root and forward the request; unknown names do nothing.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                // Forwards to the branch's VALVARIAReCutPreviewViewModel child and returns once
                // the first branch with that name is found.
                case "BuildBindingDataPreview":
                    string branchName = args as string;
                    if (!string.IsNullOrEmpty(branchName))
                    {
                        IValvariaDocument document = Container.Resolve<IValvariaDocument>();
                        IValvariaViewModel pimsModel = document.GetPimsTableModel();
                        if (pimsModel != null)
                        {
                            IValvariaViewModel pimsBranchRootModel = pimsModel.Children.FirstOrDefault(c => string.Equals(c.Type, "VALVARIAPimsAssayBranchesViewModel"));
                            if (pimsBranchRootModel != null)
                            {
                                foreach (IValvariaViewModel branchModel in pimsBranchRootModel.Children)
                                {
                                    VALVARIAPimsAssayBranchViewModel viewModel = branchModel as VALVARIAPimsAssayBranchViewModel;
                                    if (string.Equals(viewModel.Name, branchName))
                                    {
                                        viewModel.GetChildByType("VALVARIAReCutPreviewViewModel").RunCommand("BuildBindingDataPreview", null);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    break;
                // Refreshes the branch's own UI and then publishes Completed for it.
                case "UpdateExcelUI":
                    branchName = args as string;
                    if (!string.IsNullOrEmpty(branchName))
                    {
                        IValvariaDocument document = Container.Resolve<IValvariaDocument>();
                        IValvariaViewModel pimsModel = document.GetPimsTableModel();
                        if (pimsModel != null)
                        {
                            IValvariaViewModel pimsBranchRootModel = pimsModel.Children.FirstOrDefault(c => string.Equals(c.Type, "VALVARIAPimsAssayBranchesViewModel"));

                            if (pimsBranchRootModel != null)
                            {
                                foreach (IValvariaViewModel branchModel in pimsBranchRootModel.Children)
                                {
                                    VALVARIAPimsAssayBranchViewModel viewModel = branchModel as VALVARIAPimsAssayBranchViewModel;
                                    if (string.Equals(viewModel.Name, branchName))
                                    {
                                        viewModel.RunCommand("UpdateExcelUI", null);
                                        this.SendMessage(VALVARIAPimsWrapperResource.TextCompleted, viewModel.Name, OperationType.UpdateBranchStatus);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    break;
                // A null or unknown name gives a null re-cut model, so the request is dropped.
                case "BuildDataForSetup":
                    string curretBranchName = args as string;
                    IValvariaViewModel recutModel = GetRecutViewModelByBranchName(curretBranchName);
                    if (recutModel != null)
                    {
                        recutModel.RunCommand("BuildDataForSetup", null);
                    }
                    break;

                // This is where a finished run saves the case and re-enables Go and Close.
                case "AllUpdateSuccessfully":
                    IValvariaCaseManager caseManager = Container.Resolve<IValvariaCaseManager>();
                    caseManager.SaveCase(ValvariaCase);

                    this.SendMessage(VALVARIAPimsWrapperResource.TextAllFinished, null, OperationType.UpdateStatus);
                    GoButtonIsEnabled = true;
                    CloseButtonIsEnabled = true;
                    StopButtonIsEnabled = false;
                    break;
                // Expects a VALVARIACommandComplexResult with exactly two parameters, branch name
                // then status text; any other count is ignored.
                case "ChangeBranchStatus":
                    VALVARIACommandComplexResult runCommandResult = args as VALVARIACommandComplexResult;
                    if (runCommandResult.Parameters != null && runCommandResult.Parameters.Count == 2)
                    {
                        string branchName1 = runCommandResult.Parameters[0] as string;
                        string status = runCommandResult.Parameters[1] as string;
                        ChangeBranchStatus(branchName1, status);
                    }

                    break;

                // Marks the first ticked row with that branch name as Error and puts the error
                // text in its tooltip. It works on the grid's DataRow cells because the tooltip
                // lives there; the rows are copied with ToList before the loop.
                case "BranchError":
                    runCommandResult = args as VALVARIACommandComplexResult;
                    if (runCommandResult.Parameters != null && runCommandResult.Parameters.Count == 2)
                    {
                        string branchName1 = runCommandResult.Parameters[0] as string;
                        string error = runCommandResult.Parameters[1] as string;
                        if (!string.IsNullOrEmpty(branchName1) && !string.IsNullOrEmpty(error))
                        {
                            foreach (DataRow row in Table.Rows.ToList())
                            {
                                bool? isNeedReCut = row[_isCheckedIndex].Value as bool?;
                                string rowBranchName = row[_branchNameIndex].Value as string;
                                if (isNeedReCut.Value && string.Equals(rowBranchName, branchName1))
                                {
                                    row[_statusIndex].Value = VALVARIAPimsWrapperResource.TextError;
                                    row[_statusIndex].Tooltip = error;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                // Reports whether closing is allowed; this is false while a run is in progress.
                case "GetCloseStatus":
                    VALVARIACommandGeneralResult getCloseResult = args as VALVARIACommandGeneralResult;
                    if (getCloseResult != null)
                    {
                        getCloseResult.Result = CloseButtonIsEnabled;
                    }
                    break;
                case "BuildPreviewWithoutCalculating":
                    string name = args as string;
                    recutModel = GetRecutViewModelByBranchName(name);
                    if (recutModel != null)
                    {
                        recutModel.RunCommand("BuildPreviewWithoutCalculating", null);
                    }

                    break;
                // Reverses the read-only lock that Go places on the tick column; UpdatePIMSTables
                // publishes this once its loop ends.
                case "EnableGridControl":
                    BindingDataTable table = (BindingDataTable)Table;
                    for (int i = 0; i < Table.Rows.Count; i++)
                    {
                        table.Rows[i][_isCheckedIndex].IsReadOnly = false;
                    }

                    table.Columns[_isCheckedIndex].IsReadOnly = false;
                    break;
            }
        }

        /// <summary>
        /// Updates the first record with that branch name. Only the Completed and CuttingFinished
        /// texts change the branch's run state, to Finished and CuttingFinished; any other text
        /// changes just the displayed status.
        /// </summary>
        private void ChangeBranchStatus(string branchName, string status)
        {
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                string tempBranchName = record.DataColumns[_branchNameIndex] as string;
                if (string.Equals(tempBranchName, branchName))
                {
                    record.DataColumns[_statusIndex] = status;
                    if (string.Equals(this.Completed, status))
                    {
                        _branchNames[tempBranchName] = BranchStatus.Finished;
                    }
                    else if (string.Equals(this.CuttingFinished, status))
                    {
                        _branchNames[tempBranchName] = BranchStatus.CuttingFinished;
                    }

                    break;
                }
                
            }
        }
    }
}
