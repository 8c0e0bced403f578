/*
 * Builds and backs the grid of micro cuts for one wizard step. BuildData clears the cut list and
 * refills it from the first characterized assay in the case whose OverWriteType is -1. It then
 * builds a three-column binding table (tag, lower temperature, upper temperature) whose rows are
 * VALVARIADataRecord objects kept in RawData. Each record holds its values in the same order as
 * the index fields: tag at 0, IBP at 1, FBP at 2. When a tag cell changes, the handler asks the
 * sibling report view model to regenerate its report. Other steps read the cut list through the
 * "GetCutsList" command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// View model of the wizard step that shows the defined micro cuts.
    /// </summary>
    public class DefineMicroCutViewModel : VALVARIAGenerateMicroCutBasicViewModel 
    {
        #region Class Field

        /// <summary>
        /// Column positions within each record's DataColumns. They must match the order BuildTable
        /// adds values (Tag, NewIBP, NewFBP), because the grid columns bind through "[n]" paths.
        /// </summary>
        private int _fbpIndex = 2;
        private int _ibpIndex = 1;
        /// <summary>
        /// Left at its default of 0, so the tag is the first value in each record.
        /// </summary>
        private int _cutTagIndex;
        /// <summary>
        /// Holds the records bound into the grid; BuildTable clears and refills it on every build.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        /// <summary>
        /// The unit table.
        /// </summary>
        private IValvariaUnitTable _unitTable;
        /// <summary>
        /// Cuts shown in the grid. BuildData clears and refills this list, and RunCommand hands out
        /// this same instance rather than a copy.
        /// </summary>
        private List<AFAMUICut> _defaultCutsList = new List<AFAMUICut>();
        private DataTable _table;

        #endregion

        #region Class Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public DefineMicroCutViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = @"DefineMicroCutViewModel";
            TextStepTitle = "Define Cut";
            WizardIntroduction = VALVARIABasicScreensResource.TextInstructionalForSelectAssayStep;

        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Clicks meant for other steps are ignored by comparing the event's step type with Type.
        /// Only Close is handled here, by asking the parent wizard to close.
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
                // Raises the change so bindings to RawData pick up the replaced collection.
                OnPropertyChanged("RawData");
            }
        }


        public List<AFAMUICut> DefaultCutsList
        {
            get
            {
                if (_defaultCutsList == null)
                {
                    Initialize();
                }
                return _defaultCutsList;
            }
        }


        public BelneLia.TorroRex.GridControls.DataTable Table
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


        #endregion

        #region Private Methods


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
            // Each column binds by a "[n]" path to position n of a record's DataColumns, so the
            // three index fields choose which value each column shows. The tag and FVT columns are
            // editable; the IVT column is made read-only just below.
            List<BindingDataColumn> ColumnList = new List<BindingDataColumn>();
            //*********************initialize the header***************************//
            VALVARIADataColumnWithSetting tagCol = new VALVARIADataColumnWithSetting("[" + _cutTagIndex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.TextCutTagColumn,
                DefaultDataType = DataRow.StringType,
                Width = 120,
                IsReadOnly = false,
                Visibility = Visibility.Visible,
                CellContentHorizontalAlignment = HorizontalAlignment.Center,
                BindingMode = System.Windows.Data.BindingMode.TwoWay
            };

            ColumnList.Add(tagCol);

            VALVARIADataColumnWithSetting ibpCol = new VALVARIADataColumnWithSetting("[" + _ibpIndex.ToString() + "]")
            {
                Header = VALVARIAPimsWrapperResource.TextIVT,
                DefaultDataType = DataRow.StringType,
                Width = 100,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CellContentHorizontalAlignment = HorizontalAlignment.Left
            };
            // Set after the initializer, so the IBP column ends up read-only.
            ibpCol.IsReadOnly = true;
            ColumnList.Add(ibpCol);

            VALVARIADataColumnWithSetting fbpCol = new VALVARIADataColumnWithSetting("[" + _fbpIndex.ToString() + "]")
            {
                Header = VALVARIAPimsWrapperResource.TextFVT,
                DefaultDataType = DataRow.StringType,
                Width = 100,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CellContentHorizontalAlignment = HorizontalAlignment.Left,
                IsReadOnly = false
            };

            ColumnList.Add(fbpCol);
            
            return ColumnList;
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "Item[]" reports a change to the indexer as a whole and names no single column, so
            // it is skipped.
            if (e.PropertyName == @"Item[]")
            {
                return;
            }

            VALVARIADataRecord dataRecord = sender as VALVARIADataRecord;
            // Turns the property name into a column index. A negative result means no column could
            // be taken from the name, and nothing further happens.
            int dataIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (dataRecord == null || dataIndex < 0)
            {
                return;
            }

            // Only tag edits trigger a report. For example, editing the FBP cell (index 2) reaches
            // this point but does nothing.
            if (dataIndex == _cutTagIndex)
            {
                // The report view model is looked up by type name through Parent, and the step may
                // have none.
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
            if (DefaultCutsList == null)
            {
                return;
            }

            // Clears first so a rebuild does not append a second set of rows.
            RawData.Clear();

            foreach (AFAMUICut cut in DefaultCutsList)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                // Subscribes on each record, because cell edits raise PropertyChanged on the
                // record itself.
                record.PropertyChanged += RawData_PropertyChanged;
                // The add order fixes the column indices: Tag goes to 0, NewIBP to 1, NewFBP to 2.
                record.DataColumns.Add(cut.Tag);
                record.DataColumns.Add(cut.NewIBP);
                record.DataColumns.Add(cut.NewFBP);
                RawData.DataRecords.Add(record);
            }

            // The grid shows the live records, so two-way edits change the values in RawData. The
            // AFAMUICut objects in DefaultCutsList are not changed by these edits.
            table.ItemsSource = RawData.DataRecords;
        }

        public override void BuildData()
        {
            // Clears before Initialize so repeated builds do not pile up cuts from earlier calls.
            // Assigning Table raises the change for the view.
            DefaultCutsList.Clear();
            Initialize();
            Table = BuildBindingData();
        }

        private void Initialize()
        {
            // Assays may be null or empty, and then the list stays empty.
            if (ValvariaCase.Assays != null && ValvariaCase.Assays.Count() != 0)
            {
                foreach (IValvariaAssay assay in ValvariaCase.Assays)
                {
                    // Only characterized assays with OverWriteType -1 qualify. The return after
                    // the first match lists that assay's cuts alone: with qualifying assays A then
                    // B, only A's cuts appear.
                    if (assay.Description.Status == ValvariaAssayStatus.Characterized && assay.OverWriteType == -1)
                    {
                        foreach (IValvariaCutDescription cutDefineByUser in assay.MicroCuts.Cuts.Cuts)
                        {
                            AFAMUICut cut = new AFAMUICut();

                            cut.Tag = cutDefineByUser.Name;
                            // Lower and upper temperatures are taken in SI units and converted to
                            // display strings.
                            cut.NewIBP = VALVARIAUtility.ConvertSpecialValueToString(cutDefineByUser.LowerTemperature.ValueSI);
                            cut.NewFBP = VALVARIAUtility.ConvertSpecialValueToString(cutDefineByUser.UpperTemperature.ValueSI);

                            DefaultCutsList.Add(cut);
                        }

                        return;
                    }
                }
            }
        }

        #endregion

        #region Interface IValvariaViewModel

        public override void RunCommand(string commandname, object args)
        {
            // Only "GetCutsList" is handled. The result is the live list, and other command names
            // or args of another type are ignored.
            if (commandname == "GetCutsList")
            {
                VALVARIACommandGeneralResult argObject = args as VALVARIACommandGeneralResult;
                if (argObject != null)
                {
                    argObject.Result = DefaultCutsList;
                }
                
            }
        }
        #endregion
    }
}
