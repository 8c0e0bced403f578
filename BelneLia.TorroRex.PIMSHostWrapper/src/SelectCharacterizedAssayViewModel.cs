/*
 * Backs a wizard step where the user ticks characterized assays in a two-column grid, with the
 * checkbox at index 0 and the name at index 1. BuildData clears the name list, refills it sorted
 * from the case, and builds rows whose checkboxes all start false. The header checkbox column and
 * the row checkboxes are kept in step. Setting the header checks or unchecks every row. A row
 * checkbox change reported through RawData recomputes the header as true, false or null for a mix.
 * Both kinds of change ask the sibling report view model to regenerate, and "GetAssayNameList"
 * returns the names of the ticked rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using BelneLia.TorroRex.GridControls.Bindings;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// All the logic need to define.
    /// </summary>
    public class SelectCharacterizedAssayViewModel : VALVARIAGenerateMicroCutBasicViewModel
    {
        #region Class Field

        /// <summary>
        /// Record column positions: the checkbox stays at its default of 0 and the name is at 1.
        /// This matches the order BuildTable adds values.
        /// </summary>
        private int _assayNameIndex = 1;
        private int _isCheckedIndex;
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        /// <summary>
        /// Names of characterized assays, sorted. BuildData clears and refills this list.
        /// </summary>
        private List<string> _assayNameList = new List<string>();
        private DataTable _table;

        /// <summary>
        /// The unit table.
        /// </summary>
        private IValvariaUnitTable _unitTable;
        /// <summary>
        /// The header checkbox column. It is kept behind CheckCol so its change handler moves along
        /// when the column is replaced.
        /// </summary>
        private VALVARIADataColumnWithSetting _checkCol;

        #endregion

        #region Class Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectCharacterizedAssayViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = @"SelectCharacterizedAssayViewModel";
            TextStepTitle = VALVARIABasicScreensResource.TextSelectAssayStepTitle;
            WizardIntroduction = VALVARIABasicScreensResource.TextInstructionalForSelectAssayStep;

            // Subscribes to the collection created with the field. The handler acts only when the
            // sender is a record.
            RawData.PropertyChanged += RawData_PropertyChanged;

        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Clicks for other steps are ignored; Close asks the parent wizard to close.
        /// </summary>
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            if (!string.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }
            
            if (e.ClickedButton == VALVARIAWizardButton.CloseButton)
            {
                VALVARIAWizardViewModel p = Parent as VALVARIAWizardViewModel;
                if (p != null)
                {
                    p.RaiseCloseWizard(e.ClickedButton);
                }
            }
        }

        /// <summary>
        /// Unlike Initialize, this also requires OverWriteType -1. It appends without clearing, so
        /// calling it on a filled list adds duplicates.
        /// </summary>
        internal void InitializeProperties(IValvariaCase valvariaCase)
        {
            if (valvariaCase.Assays != null && valvariaCase.Assays.Count() != 0)
            {
                foreach (IValvariaAssay assay in valvariaCase.Assays)
                {
                    if (assay.Description.Status == ValvariaAssayStatus.Characterized && 
                        assay.OverWriteType == -1)
                    {
                        _assayNameList.Add(assay.Name);
                    }
                }
                // Sorts with the default string comparer, so the grid lists assays alphabetically.
                _assayNameList.Sort();
            }
        }

        /// <summary>
        /// Table will be used in Wizard page.
        /// </summary>
        public DataTable Table
        {
            get
            {
                return _table;
            }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// The unit table.
        /// </summary>
        public IValvariaUnitTable UnitTable
        {
            get
            {
                // Each read resolves the table from the Unity container.
                return UnityContainer.Resolve<IValvariaUnitTable>();
            }

            set
            {
                _unitTable = value;
            }
        }

        /// <summary>
        /// Gets or sets the raw data.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        public List<string> AssayNameList
        {
            get
            {
                if (_assayNameList == null)
                {
                    Initialize();
                }
                return _assayNameList;
            }
        }
        #endregion




        #region Private Functions
        
        /// <summary>
        /// Takes every characterized assay whatever its OverWriteType. It appends, so BuildData
        /// clears the list before calling it.
        /// </summary>
        private void Initialize()
        {
            if (this.ValvariaCase.Assays != null && this.ValvariaCase.Assays.Count() != 0)
            {
                foreach (IValvariaAssay assay in ValvariaCase.Assays)
                {
                    if (assay.Description.Status == ValvariaAssayStatus.Characterized)
                    {
                        _assayNameList.Add(assay.Name);
                    }
                }
                _assayNameList.Sort();
            }
        }

        private DataTable BuildBindingData()
        {
            // Columns are created first, then BuildTable fills rows and sets ItemsSource on the
            // same table.
            BindingDataTable bindingTable = new BindingDataTable(CreateBindingFields());

            BuildTable(bindingTable);

            return bindingTable;
        }

        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            // The checkbox column has no header text. Its IsChecked value is the tri-state header
            // box, and assigning it to CheckCol hooks its change events.
            List<BindingDataColumn> ColumnList = new List<BindingDataColumn>();
            //*********************initialize the header***************************//
            VALVARIADataColumnWithSetting checkCol = new VALVARIADataColumnWithSetting("[" + _isCheckedIndex.ToString() + "]")
            {
                DefaultDataType = DataRow.BooleanType, 
                Width = 60,
                IsReadOnly = false,
                IsChecked = false,
                Visibility = Visibility.Visible,
                CellContentHorizontalAlignment = HorizontalAlignment.Center,
                BindingMode = System.Windows.Data.BindingMode.TwoWay
            };
            // Goes through the property setter so the previous column's handler is removed and
            // this column's handler attached.
            CheckCol = checkCol;

            ColumnList.Add(CheckCol);

            VALVARIADataColumnWithSetting assayNameCol = new VALVARIADataColumnWithSetting("[" + _assayNameIndex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.TextVALVARIAAssayNameColumn,
                DefaultDataType = DataRow.StringType,
                Width = 200,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CellContentHorizontalAlignment = HorizontalAlignment.Left,
                IsReadOnly = true
            };

            ColumnList.Add(assayNameCol);
            
            return ColumnList;
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "Item[]" names no single column, so it is skipped.
            if (e.PropertyName == @"Item[]")
            {
                return;
            }

            VALVARIADataRecord dataRecord = sender as VALVARIADataRecord;
            int dataIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (dataRecord == null || dataIndex < 0)
            {
                return;
            }

            // Only checkbox changes recompute the header; a change at the name index is ignored.
            if (dataIndex == _isCheckedIndex)
            {
                int checkedNum = 0;
                int noChecked = 0;

                // Counts ticked and unticked rows. Rows with no values are skipped, and the scan
                // stops once both counts are non-zero, because the header is mixed from then on.
                foreach (VALVARIADataRecord rd in RawData.DataRecords)
                {
                    if (rd.DataColumns.Count > 0)
                    {
                        bool? isChecked = rd.DataColumns[_isCheckedIndex] as bool?;
                        // A value that is not a bool sets the header to null and ends the scan.
                        // The checks after the loop then set the header again from the counts
                        // gathered so far.
                        if (isChecked == null)
                        {
                            if (CheckCol != null)
                            {
                                CheckCol.IsChecked = null;
                            }
                            break;
                        }
                        
                        if (isChecked.Value)
                        {
                            checkedNum++;
                        }
                        else if (!isChecked.Value)
                        {
                            noChecked++;
                        }

                        if (checkedNum > 0 && noChecked > 0)
                        {
                            break;
                        }
                    }

                }

                // Worked example: rows true, false, true stop after the second row with 1 and 1,
                // so the header becomes null. All true gives noChecked 0, so true. No rows gives
                // checkedNum 0, so false.
                if (checkedNum == 0)
                {
                    if (CheckCol != null)
                    {
                        CheckCol.IsChecked = false;
                    }
                }
                else if (noChecked == 0)
                {
                    if (CheckCol != null)
                    {
                        CheckCol.IsChecked = true;
                    }
                }
                else
                {
                    if (CheckCol != null)
                    {
                        CheckCol.IsChecked = null;
                    }
                }

                // The report is regenerated after every checkbox change, whatever the header ends
                // up as.
                IValvariaViewModel report = Parent.GetChildByType("VALVARIAGenerateReportViewModel");
                if (report != null)
                {
                    report.RunCommand("RaiseGenerateReportCommand", null);
                }
            }
        }

        #endregion

        #region Implement Remained Interface Methods

        private void BuildTable(BindingDataTable table)
        {
            if (AssayNameList == null)
            {
                return;
            }

            // Clears so a rebuild does not duplicate rows.
            RawData.Clear();

            foreach (string assayName in AssayNameList)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                // The checkbox value starts false at index 0 and the name goes to 1. No per-record
                // handler is attached here.
                record.DataColumns.Add(false);
                record.DataColumns.Add(assayName);
                RawData.DataRecords.Add(record);
            }

            // The grid shows the live records, so ticking a box writes into RawData, which
            // GetAssayNameList later reads.
            table.ItemsSource = RawData.DataRecords;
        }

        public override void BuildData()
        {
            // Clears before Initialize, which only appends.
            AssayNameList.Clear();
            Initialize();
            Table = BuildBindingData();
        }
        
        private VALVARIADataColumnWithSetting CheckCol 
        { 
            get
            {
                return _checkCol;
            }
            set
            {
                // Detaches the old column before attaching the new one, so changes on a replaced
                // column no longer reach this view model.
                if (_checkCol != null)
                {
                    _checkCol.PropertyChanged -= Checkcol_PropertyChanged;
                }
                if (value != null)
                {
                    value.PropertyChanged += Checkcol_PropertyChanged;
                }

                _checkCol = value;
            }
        }
        
        private void Checkcol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsChecked matters. A null header (mixed) leaves the rows as they are but still
            // triggers the report.
            if (e.PropertyName.Equals("IsChecked"))
            {
                VALVARIADataColumnWithSetting dataCol = sender as VALVARIADataColumnWithSetting;
                if (dataCol != null)
                {
                    if (dataCol.IsChecked != null && dataCol.IsChecked == true)
                    {
                        foreach (VALVARIADataRecord rd in RawData.DataRecords)
                        {
                            if (rd.DataColumns.Count > 0)
                            {
                                // Each write can in turn reach RawData_PropertyChanged, which
                                // recomputes the header from the rows.
                                rd.DataColumns[_isCheckedIndex] = true;
                            }
                        }
                    }
                    else if (dataCol.IsChecked != null && dataCol.IsChecked == false)
                    {
                        foreach (VALVARIADataRecord rd in RawData.DataRecords)
                        {
                            if (rd.DataColumns.Count > 0)
                            {
                                rd.DataColumns[_isCheckedIndex] = false;
                            }
                        }    
                    }

                    IValvariaViewModel report = Parent.GetChildByType("VALVARIAGenerateReportViewModel");
                    if (report != null)
                    {
                        report.RunCommand("RaiseGenerateReportCommand", null);
                    }
                }
            }
        }

        #endregion

        #region Interface IValvariaViewModel

        public override void RunCommand(string commandname, object args)
        {
            // A null or empty command name is ignored.
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }
            // The caller passes a VALVARIACommandGeneralResult to receive the result.
            VALVARIACommandGeneralResult argObject = args as VALVARIACommandGeneralResult;

            if (commandname == "GetAssayNameList")
            {
                List<string> nameList = new List<string>();

                foreach (VALVARIADataRecord rd in RawData.DataRecords)
                {
                    // Reads the values through the record's indexer at the same positions the grid
                    // binds to.
                    bool? isChecked = rd[_isCheckedIndex] as bool?;
                    string assayName = rd[_assayNameIndex] as string;

                    // Only ticked rows with a non-empty name are kept. They come out in grid
                    // order, which is sorted by name.
                    if(!string.IsNullOrEmpty(assayName) &&
                        isChecked != null && isChecked.Value)
                    {
                        nameList.Add(assayName);
                    }
                }

                // Result receives a newly built list, so later changes in the grid do not alter
                // it.
                argObject.Result = nameList;
            }
        }
        #endregion
    }
}
