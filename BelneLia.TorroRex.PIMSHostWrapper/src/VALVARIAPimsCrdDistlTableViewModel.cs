/*
 * Shows and edits the case's crude distillation table and answers its validation and update
 * events. BuildData turns the case's CrdDistTable into bound records: the row name, its text, then
 * one number per config key of the first row. Cell edits flow back through RawData_PropertyChanged
 * into that row's config, and Validate then refreshes the warning, the node status and the recut
 * check. SetStyle locks every row whose use type for the current branch is not NotFromPims, and
 * only such NotFromPims rows can make the table invalid. On the update event, rows of added crudes
 * are merged into each PIMS distillation mode and the modes are sent to PIMS.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using PSCAssayContract;
using DataTable = BelneLia.TorroRex.GridControls.DataTable;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The crude distillation table of the case: one row per tower, utility or estimated crude,
    /// one column per distillation mode. Rows that the current branch adds itself are edited here
    /// and sent back to PIMS.
    /// </summary>
    public class VALVARIAPimsCrdDistlTableViewModel : VALVARIAPimsBaseViewModel
    {
        private DataTable _table;
        private string _warningMessage;
        /// <summary>
        /// The grid binds to these records. Their change notifications, wired once in the
        /// constructor, carry edits back to the case table.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        public VALVARIAPimsCrdDistlTableViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "VALVARIAPimsCrdDistlTableViewModel";
            Name = "PIMSCrdDistlTable";
            _rawData.PropertyChanged += RawData_PropertyChanged;
        }

        protected override void RegisterEvents(IEventAggregator aggregator)
        {
            // Each event subscribed here is unsubscribed with the same handler below, so the two
            // lists must change together.
            aggregator.GetEvent<VALVARIAPimsGetCrdDistlTableIsValidEvent>().Subscribe(GetCrdDistlTableIsValidEventHandler);
            aggregator.GetEvent<VALVARIAPimsValidateCrdDistlTableEvent>().Subscribe(ValidateCrdDistlTableEventHandler);
            aggregator.GetEvent<VALVARIAPimsUpdateCrdDistlToPimsEvent>().Subscribe(UpdateCrdDistlToPimsEventHandler);
        }

        protected override void UnregisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAPimsGetCrdDistlTableIsValidEvent>().Unsubscribe(GetCrdDistlTableIsValidEventHandler);
            aggregator.GetEvent<VALVARIAPimsValidateCrdDistlTableEvent>().Unsubscribe(ValidateCrdDistlTableEventHandler);
            aggregator.GetEvent<VALVARIAPimsUpdateCrdDistlToPimsEvent>().Unsubscribe(UpdateCrdDistlToPimsEventHandler);
        }

        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig
                {
                    MainFactoryKey = VALVARIAPimsCrdDistlTableScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject { ViewModel = this },
                    NodeDisplayText = VALVARIABasicScreensResource.TextPimsCrdDistlTableNode,
                    Image = GetIsValid() ? ImageResources.StatusComplete16 : ImageResources.StatusInComplete16
                };
            }
            set
            {
            }
        }

        public DataTable Table
        {
            get
            {
                return _table;
            }
            set
            {
                // The table being replaced is cleared before the new one takes its place and the
                // view is told.
                _table.ClearByGalvara();
                _table = value;
                RaisePropertyChanged("Table");
            }
        }

        public string WarningMessage
        {
            get
            {
                return _warningMessage;
            }
            set
            {
                // Only a real change notifies, so repeated validations with the same missing rows
                // don't refresh the view.
                if (_warningMessage != value)
                {
                    _warningMessage = value;
                    RaisePropertyChanged("WarningMessage");
                }
            }
        }

        private IValvariaPIMSTables PimsTable
        {
            get
            {
                // Resolved from the current case on every access rather than cached.
                return UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            }
        }

        public override void BuildData()
        {
            // SetStyle walks Table's rows, so the new table must be assigned first. Validate runs
            // before it so the status and warning match the rebuilt data.
            Table = BuildBindingData();
            Validate();
            SetStyle();
        }

        /// <summary>
        /// The mode columns are the config keys of the first row; a value the engine holds as
        /// empty is shown as an empty cell.
        /// </summary>
        private BindingDataTable BuildBindingData()
        {
            // Cleared first, so records from an earlier build are gone even when this returns null
            // for a missing or empty table.
            _rawData.Clear();
            if (PimsTable == null || PimsTable.CrdDistTable == null || PimsTable.CrdDistTable.Count == 0)
            {
                return null;
            }

            // Columns come from the first row's keys only. A key found only in a later row gets no
            // column, and a later row lacking a key shows an empty cell.
            BindingDataTable table = new BindingDataTable(CreateBindingFields(GetModeNames()));
            foreach (IValvariaCutCrudesCrdDistTable crdDistlInfo in PimsTable.CrdDistTable.ToList())
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(crdDistlInfo.CrdDistName);
                record.DataColumns.Add(crdDistlInfo.CrdDistText);
                foreach (string modeName in GetModeNames())
                {
                    double? value = null;
                    if (crdDistlInfo.CrdDistConfig != null && crdDistlInfo.CrdDistConfig.ContainsKey(modeName))
                    {
                        value = CrdDistl.GetUIDoubleValueFromEngine(crdDistlInfo.CrdDistConfig[modeName]);
                    }
                    // A missing value is stored as an empty string rather than null, so the cell
                    // shows blank.
                    record.DataColumns.Add(value.HasValue ? (object)value.Value : string.Empty);
                }
                record.Tag = new VALVARIADataTag { CustomizedObject = crdDistlInfo.CrdDistName };
                _rawData.DataRecords.Add(record);
            }
            // The grid binds to the same records _rawData watches, which is how a grid edit
            // reaches RawData_PropertyChanged.
            table.ItemsSource = _rawData.DataRecords;
            return table;
        }

        private IEnumerable<BindingDataColumn> CreateBindingFields(List<string> modeNames)
        {
            // Binding paths are record indexes: [0] is the name, [1] is the text, and mode i sits
            // at [i + 2], so the third mode binds to [4]. RawData_PropertyChanged relies on this
            // offset of 2.
            List<BindingDataColumn> columns = new List<BindingDataColumn>
            {
                new BindingDataColumn("[0]") { Header = string.Empty, DefaultDataType = DataRow.StringType, Width = 100, IsReadOnly = true },
                new BindingDataColumn("[1]") { Header = VALVARIABasicScreensResource.ColumnHeaderBuyText, DefaultDataType = DataRow.StringType, Width = 160, IsReadOnly = true }
            };
            for (int i = 0; i < modeNames.Count; i++)
            {
                // Mode cells are two-way so edits reach the record. Sorting is off, which keeps
                // the row order of the case table.
                columns.Add(new BindingDataColumn(string.Format("[{0}]", i + 2))
                {
                    Header = modeNames[i],
                    DefaultDataType = DataRow.Double,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    CanSorting = false,
                    Width = 70
                });
            }
            return columns;
        }

        private List<string> GetModeNames()
        {
            // An empty list when the table has no first row or that row has no config. Callers
            // then see only the name and text columns.
            IValvariaCutCrudesCrdDistTable first = PimsTable.CrdDistTable.FirstOrDefault();
            if (first == null || first.CrdDistConfig == null)
            {
                return new List<string>();
            }
            return first.CrdDistConfig.Keys.ToList();
        }

        /// <summary>
        /// A cell edit is written to the row's config under the mode of its column; the name and
        /// text columns are read-only.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The indexer-wide notification carries no column index, so it is ignored.
            if (e.PropertyName == "Item[]")
            {
                return;
            }
            // The property name gives the changed column index; a change at [3] maps to the second
            // mode.
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            List<string> modeNames = GetModeNames();
            // The name and text columns, and indexes beyond the current modes, are never written
            // back.
            if (record == null || index < 2 || index - 2 >= modeNames.Count)
            {
                return;
            }
            string name = record[0] as string;
            // The row is matched by its name in column 0, so with duplicate names the first
            // matching row receives the value.
            IValvariaCutCrudesCrdDistTable crdDistlInfo = PimsTable.CrdDistTable.FirstOrDefault(x => x.CrdDistName == name);
            if (crdDistlInfo == null || crdDistlInfo.CrdDistConfig == null)
            {
                return;
            }
            // Text that does not parse to a number is handed on as no value instead of NaN.
            double value = VALVARIAPimsHostWrapperUtility.ParseString(Convert.ToString(record[index]));
            crdDistlInfo.CrdDistConfig[modeNames[index - 2]] = CrdDistl.GetEngineDoubleValueFromUI(double.IsNaN(value) ? (double?)null : value);
            // Validating after every edit updates the warning and node status at once.
            Validate();
        }

        private List<string> GetPimsCrdDistlNames()
        {
            return PimsTable.CrdDistTable.Where(x => x.IsFromPIMS).Select(x => x.CrdDistName).ToList();
        }

        /// <summary>
        /// The rows the current branch adds itself and that still miss a mode value.
        /// </summary>
        private List<IValvariaCutCrudesCrdDistTable> GetIncompletedCrdDistlInfos()
        {
            List<string> pimsNames = GetPimsCrdDistlNames();
            // A row counts when it is NotFromPims for the current branch and its config is missing
            // or holds any NaN. A present but empty config counts as complete.
            return PimsTable.CrdDistTable.Where(x =>
                x.GetBranchUseType(CurrentPimsBranchName, PimsTable, pimsNames) == VALVARIAPimsCrdDistlBranchUseType.NotFromPims
                && (x.CrdDistConfig == null || x.CrdDistConfig.Values.Any(v => double.IsNaN(v)))).ToList();
        }

        /// <summary>
        /// An empty or missing table counts as invalid, as for the buy table.
        /// </summary>
        private bool GetIsValid()
        {
            if (PimsTable == null || PimsTable.CrdDistTable == null || PimsTable.CrdDistTable.Count == 0)
            {
                return false;
            }
            return GetIncompletedCrdDistlInfos().Count == 0;
        }

        private void Validate()
        {
            // Raising the status makes the node re-read GetIsValid. The recut validation event is
            // published last, after the warning is up to date.
            RaiseStatusChanged();
            // Names are de-duplicated and joined with commas, so a name repeated across rows
            // appears once.
            List<string> names = PimsTable == null || PimsTable.CrdDistTable == null
                ? new List<string>()
                : GetIncompletedCrdDistlInfos().Select(x => x.CrdDistName).Distinct().ToList();
            WarningMessage = names.Count == 0 ? string.Empty : string.Format(VALVARIABasicScreensResource.TextWarningMessageForCrdDistlMissValue, string.Join(",", names));
            PublishValidateRecutEvent();
        }

        /// <summary>
        /// Only the rows the current branch adds itself stay editable.
        /// </summary>
        private void SetStyle()
        {
            if (Table == null || Table.Rows == null)
            {
                return;
            }
            List<string> pimsNames = GetPimsCrdDistlNames();
            foreach (DataRow row in Table.Rows)
            {
                string name = row[0].Value as string;
                IValvariaCutCrudesCrdDistTable crdDistlInfo = PimsTable.CrdDistTable.FirstOrDefault(x => x.CrdDistName == name);
                // A row whose name is not found in the case table is locked as well.
                bool isReadOnly = crdDistlInfo == null
                    || crdDistlInfo.GetBranchUseType(CurrentPimsBranchName, PimsTable, pimsNames) != VALVARIAPimsCrdDistlBranchUseType.NotFromPims;
                foreach (DataColumn column in Table.Columns)
                {
                    // A cell is read-only when its row or its column is, so the name and text
                    // cells stay locked in editable rows too.
                    row[column].IsReadOnly = isReadOnly || column.IsReadOnly;
                }
            }
            Table.SetReadonlyBackground();
        }

        private void GetCrdDistlTableIsValidEventHandler(VALVARIAPimsGetCrdDistlTableIsValidEventArgs e)
        {
            // The publisher reads the answer back from the args object.
            e.IsValid = GetIsValid();
        }

        private void ValidateCrdDistlTableEventHandler(VALVARIAPimsValidateCrdDistlTableEventArgs e)
        {
            // Both steps depend on CurrentPimsBranchName. Rerunning them applies the current
            // branch's view of which rows are its own.
            Validate();
            SetStyle();
        }

        /// <summary>
        /// Every distillation mode gets an estimated-crude entry for each added crude that PIMS
        /// does not hold yet, and a deactivated crude gets its estimate emptied; then the units are
        /// written back to PIMS.
        /// </summary>
        private void UpdateCrdDistlToPimsEventHandler(VALVARIAPimsUpdateCrdDistlToPimsEventArgs e)
        {
            DistillationUnits distlUnits = AFAMPIMSServiceProxy.GetDistillationUnits();
            // The units are fetched first. If the args, the units or the case table are missing,
            // nothing is sent to PIMS.
            if (e == null || distlUnits == null || distlUnits.Count == 0 || PimsTable == null || PimsTable.CrdDistTable == null)
            {
                return;
            }
            foreach (Mode mode in distlUnits)
            {
                // The mode's crudes are copied into a list that is edited and assigned back, so a
                // mode without crudes starts from an empty list.
                List<Crude> crudes = mode.Crudes == null ? new List<Crude>() : mode.Crudes.ToList();
                foreach (string tag in e.AddedCrudeTags ?? new List<string>())
                {
                    // A tag is skipped when no row carries it, when its row comes from PIMS, or
                    // when the mode already has that crude. A second call therefore adds no
                    // duplicates.
                    IValvariaCutCrudesCrdDistTable crdDistlInfo = PimsTable.CrdDistTable.FirstOrDefault(x => x.GetCrudeTag() == tag);
                    if (crdDistlInfo == null || crdDistlInfo.IsFromPIMS || crudes.Any(x => x.Name == tag))
                    {
                        continue;
                    }
                    // With no usable value for this mode in the row's config, the estimate is sent
                    // as PimsEmptyValue.
                    double value = VALVARIAPreDefineValue.PimsEmptyValue;
                    if (crdDistlInfo.CrdDistConfig != null && crdDistlInfo.CrdDistConfig.ContainsKey(mode.Name) && !double.IsNaN(crdDistlInfo.CrdDistConfig[mode.Name]))
                    {
                        value = crdDistlInfo.CrdDistConfig[mode.Name];
                    }
                    crudes.Add(new Crude
                    {
                        Name = tag,
                        Description = crdDistlInfo.CrdDistText,
                        Properties = new List<Property> { new Property { Name = VALVARIAPimsCrdDistlSupprot.EST, Description = "Estimated Crude Charge", Value = value } }
                    });
                }
                // Deactivated crudes keep their entry but get their EST value emptied, including
                // entries just added above.
                foreach (Crude crude in crudes.Where(x => e.DeactivatedCrudeTags != null && e.DeactivatedCrudeTags.Contains(x.Name) && x.Properties != null))
                {
                    Property est = crude.Properties.FirstOrDefault(x => x.Name == VALVARIAPimsCrdDistlSupprot.EST);
                    if (est != null)
                    {
                        est.Value = VALVARIAPreDefineValue.PimsEmptyValue;
                    }
                }
                mode.Crudes = crudes;
            }
            // All modes are sent in one call after every mode has been updated.
            AFAMPIMSServiceProxy.Proxy.SetDistUnits(distlUnits);
        }
    }
}
