/*
 * Builds a read-only, three-column grid table from the branch view models found among
 * DataViewModel's children, and keeps each row current when a branch's consistency changes. The
 * three columns are branch name, status and action. Setting DataViewModel moves the UpdateData
 * subscription from the old branches to the new ones and then rebuilds the whole table through
 * BuildData. RawData holds one record per branch, tagged with that branch, and serves as the
 * ItemsSource of the table. UpdateData finds a branch's record by that tag, rewrites its three
 * cells and re-binds the source. Raising PropertyChanged for Table tells the bound view to redraw.
 */
using System.Collections.Generic;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.ComponentModel;
using System.Windows.Data;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsAssayBranchesGridControlViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        private DataTable _table;

        /// <summary>
        /// Gets or sets table for PIMS Assay View
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            private set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// The backing store view data model of PIMS Assays.
        /// </summary>
        private VALVARIAPimsAssayBranchesViewModel _DataViewModel;

        /// <summary>
        /// Gets or sets the view data model of PIMS Assays, if it 
        /// is changed, it will update the grid table.
        /// </summary>
        public VALVARIAPimsAssayBranchesViewModel DataViewModel
        {
            get { return _DataViewModel; }
            set
            {
                // Handlers are removed before _DataViewModel is reassigned because GetPimsAssayVMs
                // reads the current model; doing it afterwards would leave the old branches still
                // calling UpdateData.
                if (_DataViewModel != null && _DataViewModel != value)
                {
                    foreach (VALVARIAPimsAssayBranchViewModel Branch in GetPimsAssayVMs())
                    {
                        Branch.IsDataConsistentChanged -= UpdateData;
                    }
                    _DataViewModel = value;
                    foreach (VALVARIAPimsAssayBranchViewModel Branch in GetPimsAssayVMs())
                    {
                        Branch.IsDataConsistentChanged += UpdateData;
                    }
                    this.BuildData();
                }
                else
                {
                    // Reached on the first assignment or when the old value is null. With a null
                    // value GetPimsAssayVMs returns an empty list, so nothing is subscribed, and
                    // BuildData sets Table to null.
                    _DataViewModel = value;
                    foreach (VALVARIAPimsAssayBranchViewModel Branch in GetPimsAssayVMs())
                    {
                        Branch.IsDataConsistentChanged += UpdateData;
                    }
                    this.BuildData();
                }

            }
        }

        /// <summary>
        /// Refresh a single branch when data change
        /// </summary>
        /// <param name="vm"></param>
        private void UpdateData(VALVARIAPimsAssayBranchViewModel vm)
        {
            // Scans RawData for the record whose Tag is this exact branch instance and stops at
            // the first match. If no record carries that tag, the table is left unchanged.
            if (RawData != null)
            {
                for (int i = 0; i < RawData.DataRecords.Count; i++)
                {
                    var rowdata = RawData.DataRecords[i];
                    if ((rowdata).Tag as VALVARIAPimsAssayBranchViewModel == vm)
                    {
                        // Cells are re-added in the same order BuildBindingData uses, so the
                        // column paths "[0]", "[1]" and "[2]" keep pointing at name, status and
                        // action.
                        RawData.DataRecords[i].DataColumns.Clear();
                        RawData.DataRecords[i].DataColumns.Add(vm.Name);
                        RawData.DataRecords[i].DataColumns.Add(getStatusFromPimsAssayVM(vm));
                        RawData.DataRecords[i].DataColumns.Add(getActionFromPimsAssayVM(vm));
                        // Table is only ever set by BuildBindingData, which creates a
                        // BindingDataTable, so the cast holds whenever Table is non-null.
                        // Re-assigning the same record list and raising the Table change is what
                        // makes the grid show the rewritten row.
                        if (this.Table != null)
                        {
                            (this.Table as BindingDataTable).ItemsSource = this.RawData.DataRecords;
                            OnPropertyChanged("Table");
                        }
                        break;
                    }
                }
            }

        }
        /// <summary>
        /// Gets raw data model of PIMS Assays.
        /// </summary>
        private VALVARIADataCollection RawData
        {
            get { return _rawData; }
        }
        /// <summary>
        /// Created once and cleared on rebuild rather than replaced, so the same collection object
        /// serves as ItemsSource across rebuilds.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        public VALVARIAPimsAssayBranchesGridControlViewModel()
            : base()
        {

        }

        #region Create PIMS Assay Data for Grid Control

        /// <summary>
        /// Create PIMS Assay Data
        /// </summary>
        public override void BuildData()
        {
            // A null model clears the grid instead of building an empty table.
            if (DataViewModel == null)
            {
                this.Table = null;
                return;
            }
            this.Table = this.BuildBindingData();
        }

        /// <summary>
        /// Build Binding Grid Table
        /// </summary>
        /// <returns></returns>
        private DataTable BuildBindingData()
        {
            // A new table with fresh column definitions is built on every call, replacing the
            // previous one through the Table setter.
            BindingDataTable bindingTabe = new BindingDataTable(this.CreateBindingFields());
            this.RawData.Clear();
            foreach (VALVARIAPimsAssayBranchViewModel Branch in GetPimsAssayVMs())
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                // The branch itself is stored as the tag so UpdateData can match an event's sender
                // back to its row.
                record.Tag = Branch;
                record.DataColumns.Add(Branch.Name);
                record.DataColumns.Add(getStatusFromPimsAssayVM(Branch));
                record.DataColumns.Add(getActionFromPimsAssayVM(Branch));
                RawData.DataRecords.Add(record);
            }

            bindingTabe.ItemsSource = RawData.DataRecords;
            return bindingTabe;
        }

        /// <summary>
        /// Get All PIMS Assay Viewmodels from DataViewModel.
        /// </summary>
        /// <returns>the viewmodel list</returns>
        private List<VALVARIAPimsAssayBranchViewModel> GetPimsAssayVMs()
        {
            List<VALVARIAPimsAssayBranchViewModel> ret = new List<VALVARIAPimsAssayBranchViewModel>();
            // Returns an empty list rather than null, so the setter's loops need no checks.
            // Children of other types are skipped: children [branch A, other, branch B] give [A,
            // B].
            if (DataViewModel == null || DataViewModel.Children == null)
            {
                return ret;
            }
            for (int i = 0; i < DataViewModel.Children.Count; i++)
            {
                if (DataViewModel.Children[i] is VALVARIAPimsAssayBranchViewModel)
                {
                    ret.Add(DataViewModel.Children[i] as VALVARIAPimsAssayBranchViewModel);
                }
            }

            return ret;
        }


        /// <summary>
        /// Status String from the branch view model
        /// </summary>
        /// <param name="vm">The branch view model</param>
        /// <returns>The Status String</returns>
        private string getStatusFromPimsAssayVM(VALVARIAPimsAssayBranchViewModel vm)
        {
            // IsDataConsistent true gives the OK text, false gives the inconsistency text.
            return vm.IsDataConsistent ? VALVARIABasicScreensResource.TextOKString : VALVARIABasicScreensResource.TextInconsistency;
        }

        private string getActionFromPimsAssayVM(VALVARIAPimsAssayBranchViewModel vm)
        {
            // Keyed on the same flag as the status, so a consistent branch reads OK with no
            // action, and an inconsistent one reads as an inconsistency with refresh required.
            return vm.IsDataConsistent ? VALVARIABasicScreensResource.TextNone : VALVARIABasicScreensResource.TextRefreshRequired;
        }

        /// <summary>
        /// Create Binding Fields for PIMS Assay Grid Table
        /// </summary>
        /// <returns>The list of Binding Fileds</returns>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            // Each binding path indexes a record's DataColumns by position, so the column order
            // here must match the order in which cells are added.
            List<BindingDataColumn> Fileds = new List<BindingDataColumn>()
            {
                this.createNewDataColumn(VALVARIABasicScreensResource.TextBranch,"[0]"),
                this.createNewDataColumn(VALVARIABasicScreensResource.TextStatus,"[1]"),
                this.createNewDataColumn("Action","[2]")
            };
            return Fileds;
        }

        /// <summary>
        /// Create a DataColumn
        /// </summary>
        /// <param name="HeaderStr">The Header String</param>
        /// <param name="BindingPathStr">The data key</param>
        /// <returns>The created DataColumn</returns>
        private BindingDataColumn createNewDataColumn(string HeaderStr, string BindingPathStr)
        {
            VALVARIADataTag dataTag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.String
            };

            // Every column is a string column with one-way binding, 180 wide, read-only and not
            // sortable; the grid only displays the values and never writes back.
            BindingDataColumn dataColumn = new BindingDataColumn(BindingPathStr)
            {
                Header = HeaderStr,
                DefaultDataType = DataRow.StringType,
                Width = 180,
                Tag = dataTag,
                IsColumnSelected = true,
                BindingMode = BindingMode.OneWay,
                CanSorting = false,
                IsReadOnly = true
            };
            return dataColumn;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached; with no subscribers the call does
        /// nothing.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

    }
}
