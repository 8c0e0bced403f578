/*
 * Builds and edits the cut point grid of one assay branch. BuildData turns each cut info into a
 * seven-column record, wraps the records in a BindingDataTable, marks read-only cells and sets the
 * status image. RawData_PropertyChanged handles the user's edits: it flags a reimport and copies
 * cut point edits to sibling branches when the parent asks for all temperatures to change. It also
 * passes pure component renames to the parent and marks the parent changed. Unit changes and row
 * moves first call SetCutMapDataToEngine and then rebuild. Every write the code makes to a record
 * detaches the handler around it, so it is not handled as a user edit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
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
    /// The cut points of one assay branch in the define cut points step: one row per cut info of
    /// the branch's recut view model (the model's cuts when the branch has none yet), in the
    /// columns of VALVARIACutCrudesWzdDefCutPtsIndexes.
    /// Edits stay in the rows until SetCutMapDataToEngine writes them back to the cut infos.
    /// </summary>
    public class VALVARIACutCrudesCutMapViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IItemFilter
    {
        private DataTable _table;
        /// <summary>
        /// RawData_PropertyChanged must be detached whenever these records are replaced or written
        /// by the code itself, otherwise the write is treated as a user edit.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private ImageSource _imageSourceStatus;
        /// <summary>
        /// The unit the cut point values in the rows are in. Each BuildData sets it to CutUnit, and
        /// UpdateCutUnit sets it to the unit before a change; SynchronizeCutTemperatureUnit
        /// converts from it.
        /// </summary>
        private string _rowUnit;

        public VALVARIACutCrudesCutMapViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "VALVARIACutCrudesCutMapViewModel";
            // The command always sets the flag, so every edited cell asks for validation.
            NeedValidateCellValueCommand = new DelegateCommand<VALVARIANeedValidateCellValueCommandParameter>(p => p.NeedValidateCellValue = true);
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<EventArgs> RebuildDataTableEvent;

        public IEventAggregator EventAggregator { get; set; }

        public IValvariaCase ValvariaCase { get; set; }

        public VALVARIAReCutViewModel RecutViewModel { get; set; }

        /// <summary>
        /// Set when a cut point changed, so assays read with the old cut points should be imported
        /// again.
        /// </summary>
        public bool RemindUserReimport { get; set; }

        public DelegateCommand<VALVARIANeedValidateCellValueCommandParameter> NeedValidateCellValueCommand { get; private set; }

        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
        }

        public IValvariaComponentList ComponentList
        {
            // The list is fetched again through GetComponentList on every read.
            get { return GetComponentList(); }
        }

        /// <summary>
        /// The highest boiling point, in the cut unit, of the branch's pure components.
        /// </summary>
        public double PureCompMaxBoilingPoint
        {
            get
            {
                // NaN is returned when no pure component has a known boiling point. For components
                // boiling at 100 and 150 in the cut unit, the loop keeps 150.
                double max = double.NaN;
                foreach (IValvariaCutCrudesCutInfo cutInfo in CutInfos.Where(x => x.IsPureComponent))
                {
                    IValvariaComponent comp = VALVARIAUtility.GetValvariaComponent(UnityContainer, cutInfo.PIMSCutDescription);
                    if (comp != null && comp.BoilingPoint != null)
                    {
                        double bp = comp.BoilingPoint.GetValueInUnits(TemperatureUnitValue(CutUnit));
                        if (double.IsNaN(max) || bp > max)
                        {
                            max = bp;
                        }
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// The status image of the branch tab: complete when the cut map is valid.
        /// </summary>
        public ImageSource ImageSourceStatus
        {
            get { return _imageSourceStatus; }
            set
            {
                _imageSourceStatus = value;
                OnPropertyChanged("ImageSourceStatus");
            }
        }

        /// <summary>
        /// Every row has its cut info, and every distilled cut has a readable IVT and FVT (a loss
        /// stream a readable loss fraction).
        /// </summary>
        public bool IsValidPimsCutMap
        {
            get
            {
                foreach (VALVARIADataRecord record in RawData.DataRecords)
                {
                    // A row whose code has no cut info makes the map invalid even if its values
                    // are fine.
                    if (FindCutInfo(record[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode] as string) == null)
                    {
                        return false;
                    }
                    if (IsRecordPureComp(record) || IsRecordNonDist(record))
                    {
                        continue;
                    }
                    // A loss stream keeps its loss fraction in the FBP column, because its IBP
                    // cell only holds a label. Every other distilled row needs both cut point
                    // cells to convert to numbers.
                    if (IsRecordLossStream(record))
                    {
                        if (double.IsNaN(ParseDouble(record[VALVARIACutCrudesWzdDefCutPtsIndexes.FBP])))
                        {
                            return false;
                        }
                    }
                    else if (double.IsNaN(GetEngineBp(record[VALVARIACutCrudesWzdDefCutPtsIndexes.IBP]))
                        || double.IsNaN(GetEngineBp(record[VALVARIACutCrudesWzdDefCutPtsIndexes.FBP])))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private string CutUnit
        {
            get
            {
                if (RecutViewModel != null && RecutViewModel.CutUnit != null && !string.IsNullOrEmpty(RecutViewModel.CutUnit.Unit))
                {
                    return RecutViewModel.CutUnit.Unit;
                }
                // When the recut view model has no unit, cut points are taken as Celsius.
                return "C";
            }
        }

        private List<IValvariaCutCrudesCutInfo> CutInfos
        {
            get
            {
                // Without a cut info list a new empty list is returned and stored nowhere, so
                // changes made to it are not kept.
                if (RecutViewModel == null || RecutViewModel.CutCrudeObject == null || RecutViewModel.CutCrudeObject.CutInfoList == null)
                {
                    return new List<IValvariaCutCrudesCutInfo>();
                }
                // Every read first calls CreateCutInfosFromUICuts, so each use, including each
                // FindCutInfo call inside a loop, runs it again before the list is returned.
                RecutViewModel.CreateCutInfosFromUICuts();
                return RecutViewModel.CutCrudeObject.CutInfoList;
            }
        }

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override void BuildData()
        {
            // The handler is detached while records are cleared and added, so building rows raises
            // no edits.
            RawData.PropertyChanged -= RawData_PropertyChanged;
            RawData.Clear();
            // The rows show the values in the current cut unit, which is remembered for a later
            // unit conversion.
            _rowUnit = CutUnit;
            foreach (IValvariaCutCrudesCutInfo cutInfo in CutInfos)
            {
                RawData.DataRecords.Add(CreateRecord(cutInfo));
            }
            RawData.PropertyChanged += RawData_PropertyChanged;

            // Each column binds to a record by its index, so the records become the rows of the
            // table.
            BindingDataTable table = new BindingDataTable(CreateColumns());
            table.ItemsSource = RawData.DataRecords;
            Table = table;
            // Read-only cells need the table to be set first, and the status is computed from the
            // new records.
            SetReadonlyCells();
            UpdateStatus();
            // Listeners are told only after the table, the read-only cells and the status are all
            // in place.
            if (RebuildDataTableEvent != null)
            {
                RebuildDataTableEvent(this, EventArgs.Empty);
            }
        }

        public override void ClearData()
        {
            // After this, RecutViewModel is null, so CutInfos is empty until a new recut view
            // model is assigned.
            RawData.PropertyChanged -= RawData_PropertyChanged;
            RawData.Clear();
            Table = null;
            RecutViewModel = null;
        }

        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "MoveCutUpByCutName":
                    // -1 moves up and 1 moves down; arguments that are not a List<string> become
                    // null and nothing moves.
                    MoveCuts(args as List<string>, -1);
                    break;
                case "MoveCutDownByCutName":
                    MoveCuts(args as List<string>, 1);
                    break;
                default:
                    base.RunCommand(commandname, args);
                    break;
            }
        }

        /// <summary>
        /// Writes the rows back to the branch's cut infos: description, flags, cut points in the
        /// cut unit or the loss fraction, and the row order.
        /// </summary>
        public void SetCutMapDataToEngine()
        {
            // The list is read once and kept, because it is cleared and refilled in place at the
            // end.
            List<IValvariaCutCrudesCutInfo> cutInfos = CutInfos;
            List<IValvariaCutCrudesCutInfo> ordered = new List<IValvariaCutCrudesCutInfo>();
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                // Rows without a cut info are skipped and do not take part in the new order.
                IValvariaCutCrudesCutInfo cutInfo = FindCutInfo(record[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode] as string);
                if (cutInfo == null)
                {
                    continue;
                }
                cutInfo.PIMSCutDescription = record[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutDescription] as string;
                cutInfo.IsNonDistillationCut = IsRecordNonDist(record);
                cutInfo.IsLossStream = IsRecordLossStream(record);
                if (cutInfo.IsLossStream)
                {
                    // A loss fraction that does not parse is stored as NaN.
                    cutInfo.LossFraction = ParseDouble(record[VALVARIACutCrudesWzdDefCutPtsIndexes.FBP]);
                }
                else if (!cutInfo.IsPureComponent && !cutInfo.IsNonDistillationCut)
                {
                    // Pure component and non-distilled cuts keep their cut points. Other cuts take
                    // the parsed cell values, and the current cut unit as their temperature unit.
                    cutInfo.NewIBP = GetEngineBp(record[VALVARIACutCrudesWzdDefCutPtsIndexes.IBP]);
                    cutInfo.NewFBP = GetEngineBp(record[VALVARIACutCrudesWzdDefCutPtsIndexes.FBP]);
                    cutInfo.TemperatureUnit = CutUnit;
                }
                ordered.Add(cutInfo);
            }
            // Cut infos with no row follow in their old order; rows B, A and cut infos A, B, C
            // give B, A, C.
            ordered.AddRange(cutInfos.Where(x => !ordered.Contains(x)).ToList());
            // The same list object is cleared and refilled, so the cut crude object that holds it
            // sees the new order.
            cutInfos.Clear();
            cutInfos.AddRange(ordered);
        }

        /// <summary>
        /// The row of the cut gets the new component name as its description.
        /// </summary>
        public void UpdatePureComponentMap(string cutTag, string newComponentName)
        {
            VALVARIADataRecord record = FindRecord(cutTag);
            // Only pure component rows are renamed. The handler is detached so the new name is not
            // passed back to the parent as a user edit.
            if (record != null && IsRecordPureComp(record))
            {
                RawData.PropertyChanged -= RawData_PropertyChanged;
                record[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutDescription] = newComponentName;
                RawData.PropertyChanged += RawData_PropertyChanged;
            }
        }

        /// <summary>
        /// Takes the temperature unit of a new unit set for the cut points.
        /// </summary>
        public void UpdateCutUnit(string unit)
        {
            // Nothing happens without a recut view model or unit, or when the unit is already the
            // same.
            if (RecutViewModel == null || RecutViewModel.CutUnit == null || string.Equals(RecutViewModel.CutUnit.Unit, unit))
            {
                return;
            }
            // The old unit is taken before it is replaced, because the rows may not have been
            // built since the unit was last set.
            _rowUnit = CutUnit;
            RecutViewModel.CutUnit.Unit = unit;
            SynchronizeCutTemperatureUnit(unit);
        }

        /// <summary>
        /// Converts the cut points, old and new, from the unit the rows were built in to the new
        /// unit and stores them with it. The callers set the new cut unit first, which relabels the
        /// cut infos, so their own unit is no longer the one their values are in (UpdateCutUnit
        /// gives the unit before the change, as the rows may not be built yet).
        /// </summary>
        public void SynchronizeCutTemperatureUnit(string unitName)
        {
            // Edits still in the rows are written to the cut infos first, so the conversion starts
            // from the values shown.
            SetCutMapDataToEngine();
            // Without a known origin unit the values are not converted, only relabeled with the
            // new unit.
            IValvariaUnitValue origin = string.IsNullOrEmpty(_rowUnit) ? null : TemperatureUnitValue(_rowUnit);
            IValvariaUnitValue target = TemperatureUnitValue(unitName);
            // Only distilled cuts carry temperatures; pure components, non-distilled cuts and loss
            // streams are left alone.
            foreach (IValvariaCutCrudesCutInfo cutInfo in CutInfos.Where(x => !x.IsPureComponent && !x.IsNonDistillationCut && !x.IsLossStream))
            {
                if (origin != null && target != null)
                {
                    cutInfo.OldIBP = ConvertCutPoint(origin, target, cutInfo.OldIBP);
                    cutInfo.OldFBP = ConvertCutPoint(origin, target, cutInfo.OldFBP);
                    cutInfo.NewIBP = ConvertCutPoint(origin, target, cutInfo.NewIBP);
                    cutInfo.NewFBP = ConvertCutPoint(origin, target, cutInfo.NewFBP);
                }
                cutInfo.TemperatureUnit = unitName;
            }
            // The rebuild shows the converted values, and it sets _rowUnit to CutUnit again.
            BuildData();
        }

        public bool IsPureComponent(string cutCode)
        {
            IValvariaCutCrudesCutInfo cutInfo = FindCutInfo(cutCode);
            return cutInfo != null && cutInfo.IsPureComponent;
        }

        public bool IsRecordPureComp(VALVARIADataRecord rd)
        {
            // Only a boxed true counts; a null record or a cell of another type gives false.
            return rd != null && rd[VALVARIACutCrudesWzdDefCutPtsIndexes.CutIsPureComp] is bool && (bool)rd[VALVARIACutCrudesWzdDefCutPtsIndexes.CutIsPureComp];
        }

        public bool IsRecordNonDist(VALVARIADataRecord rd)
        {
            return rd != null && rd[VALVARIACutCrudesWzdDefCutPtsIndexes.NonDistCut] is bool && (bool)rd[VALVARIACutCrudesWzdDefCutPtsIndexes.NonDistCut];
        }

        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            // The property list is resolved from the container on each call.
            return UnityContainer.Resolve<IValvariaPropertyList>().GroupList.Groups;
        }

        public IEnumerable<string> GetComponentGroup()
        {
            return ComponentList.Groups;
        }

        #region IItemFilter: the branch's recut view model decides

        public List<object> GetDisplayGroup()
        {
            // Each filter method gives an empty list when the recut view model is null or is not
            // an IItemFilter.
            IItemFilter filter = RecutViewModel as IItemFilter;
            return filter == null ? new List<object>() : filter.GetDisplayGroup();
        }

        public List<object> GetDisplayItems()
        {
            IItemFilter filter = RecutViewModel as IItemFilter;
            return filter == null ? new List<object>() : filter.GetDisplayItems();
        }

        public List<object> GetCustomerizedItems(VALVARIAFilterItemType itemType)
        {
            IItemFilter filter = RecutViewModel as IItemFilter;
            return filter == null ? new List<object>() : filter.GetCustomerizedItems(itemType);
        }

        #endregion

        private VALVARIADataRecord CreateRecord(IValvariaCutCrudesCutInfo cutInfo)
        {
            string ibp = VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewIBP);
            string fbp = VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewFBP);
            // For a loss stream, the IBP cell shows the loss fraction label and the FBP cell the
            // fraction, or empty text when it is NaN.
            if (cutInfo.IsLossStream)
            {
                ibp = VALVARIABasicScreensResource.Text_LossFraction;
                fbp = double.IsNaN(cutInfo.LossFraction) ? string.Empty : cutInfo.LossFraction.ToString();
            }
            // The order of these values must match the index constants that CreateColumns and
            // every record read use.
            VALVARIADataRecord record = new VALVARIADataRecord()
            {
                DataColumns = { cutInfo.PIMSCutCode, cutInfo.PIMSCutDescription, cutInfo.IsPureComponent, cutInfo.IsNonDistillationCut, cutInfo.IsLossStream, ibp, fbp }
            };

            // A pure component row carries its component, for the component picker of the
            // description cell.
            VALVARIAPropertyParameter parameter = new VALVARIAPropertyParameter();
            if (cutInfo.IsPureComponent && ComponentList != null)
            {
                // The description holds the display name, which is turned into the component name
                // before the lookup.
                IValvariaComponent comp = ComponentList.FindComponent(VALVARIAUtility.getCompNameByDisplayName(UnityContainer, cutInfo.PIMSCutDescription));
                if (comp != null)
                {
                    parameter.Group = comp.GroupName;
                    parameter.PropertyName = comp.Name;
                }
            }
            // The tag links the row to its cut info and its component parameter, and the parameter
            // links back to the row.
            record.Tag = new VALVARIADataTag { CustomizedObject = cutInfo, PropertyParameter = parameter };
            parameter.Record = record;
            return record;
        }

        private IEnumerable<BindingDataColumn> CreateColumns()
        {
            return new List<BindingDataColumn>
            {
                CreateColumn(VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode, VALVARIABasicScreensResource.TextCutTagColumn, DataRow.StringType, true, null),
                CreateColumn(VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutDescription, VALVARIABasicScreensResource.TextCutDescriptionColumn, DataRow.StringType, false,
                    new VALVARIADataTag { DataType = VALVARIADataColumnType.Temperature }),
                CreateColumn(VALVARIACutCrudesWzdDefCutPtsIndexes.CutIsPureComp, VALVARIABasicScreensResource.TextPureComponentColumn, DataRow.BooleanType, true, null),
                CreateColumn(VALVARIACutCrudesWzdDefCutPtsIndexes.NonDistCut, VALVARIABasicScreensResource.TextNonDistillationCutColumn, DataRow.BooleanType, false, null),
                CreateColumn(VALVARIACutCrudesWzdDefCutPtsIndexes.LossStream, VALVARIABasicScreensResource.TextLossStreamColumn, DataRow.BooleanType, false, null),
                CreateColumn(VALVARIACutCrudesWzdDefCutPtsIndexes.IBP, VALVARIAPimsWrapperResource.TextIVT, DataRow.StringType, false,
                    new VALVARIADataTag { DataType = VALVARIADataColumnType.Property }),
                CreateColumn(VALVARIACutCrudesWzdDefCutPtsIndexes.FBP, VALVARIAPimsWrapperResource.TextFVT, DataRow.StringType, false,
                    new VALVARIADataTag { DataType = VALVARIADataColumnType.Property }),
            };
        }

        private BindingDataColumn CreateColumn(int index, string header, Type dataType, bool isReadOnly, VALVARIADataTag tag)
        {
            // The binding path "[index]" binds the column to that position of the record's
            // indexer, in both directions.
            return new VALVARIADataColumnWithSetting("[" + index + "]")
            {
                Header = header,
                DefaultDataType = dataType,
                Width = 110,
                CanSorting = false,
                IsReadOnly = isReadOnly,
                BindingMode = BindingMode.TwoWay,
                Tag = tag
            };
        }

        /// <summary>
        /// Pure component and non-distilled rows have no cut points to edit.
        /// </summary>
        private void SetReadonlyCells()
        {
            // Cut point cells are locked for pure component and non-distilled rows, and the
            // description stays editable only for pure component rows.
            foreach (DataRow row in Table.Rows)
            {
                VALVARIADataRecord record = VALVARIAGridCellHelp.GetDataRecordFromRow(row);
                if (IsRecordPureComp(record) || IsRecordNonDist(record))
                {
                    row[VALVARIACutCrudesWzdDefCutPtsIndexes.IBP].IsReadOnly = true;
                    row[VALVARIACutCrudesWzdDefCutPtsIndexes.FBP].IsReadOnly = true;
                }
                if (!IsRecordPureComp(record))
                {
                    row[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutDescription].IsReadOnly = true;
                }
            }
            Table.SetReadonlyBackground();
        }

        private void UpdateStatus()
        {
            // The image is recomputed from every row each time, so a single bad row shows the
            // branch as incomplete.
            ImageSourceStatus = IsValidPimsCutMap ? ImageResources.StatusComplete16 : ImageResources.StatusInComplete16;
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            // "Item[]" is the indexer notification and carries no column index, so it is ignored.
            if (record == null || e.PropertyName == "Item[]")
            {
                return;
            }

            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            VALVARIACutCrudesWizardDefineCutPointsViewModel parent = Parent as VALVARIACutCrudesWizardDefineCutPointsViewModel;
            string cutCode = record[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode] as string;
            // Any change to a cut point flags a reimport. With the parent's change-all option on,
            // the same cut code gets the new value in each sibling branch.
            if (index == VALVARIACutCrudesWzdDefCutPtsIndexes.IBP || index == VALVARIACutCrudesWzdDefCutPtsIndexes.FBP)
            {
                RemindUserReimport = true;
                if (parent != null && IsChangeAllTemp(parent))
                {
                    foreach (VALVARIACutCrudesCutMapViewModel sibling in parent.Children.OfType<VALVARIACutCrudesCutMapViewModel>().Where(x => x != this))
                    {
                        // SetCutPoint writes with its own handler detached, so a sibling does not
                        // copy the value back or on to others.
                        sibling.SetCutPoint(cutCode, index, record[index]);
                    }
                }
            }
            else if (index == VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutDescription && IsRecordPureComp(record)
                && parent != null && parent.SynchronizeChanges)
            {
                // A renamed pure component is passed to the parent only when the parent's
                // SynchronizeChanges is set.
                parent.SyncPureComponentMap(DataId, cutCode, record[index] as string);
            }

            // Any handled edit marks the parent changed and refreshes this branch's status.
            if (parent != null)
            {
                parent.SetIsChanged(true);
            }
            UpdateStatus();
        }

        private static bool IsChangeAllTemp(IValvariaViewModel parent)
        {
            VALVARIAViewModelCommand command = new VALVARIAViewModelCommand { Name = "GetChangeAllTemp" };
            parent.RunCommand("GetChangeAllTemp", command);
            // Only a first output parameter that is a boxed true counts; a missing or other answer
            // gives false.
            object answer = command.Output.Parameters.FirstOrDefault();
            return answer is bool && (bool)answer;
        }

        private void SetCutPoint(string cutCode, int index, object value)
        {
            VALVARIADataRecord record = FindRecord(cutCode);
            // Missing rows, rows with locked cut points and unchanged values are left alone, so no
            // reimport is flagged for them.
            if (record != null && !IsRecordPureComp(record) && !IsRecordNonDist(record) && !object.Equals(record[index], value))
            {
                RawData.PropertyChanged -= RawData_PropertyChanged;
                record[index] = value;
                RawData.PropertyChanged += RawData_PropertyChanged;
                RemindUserReimport = true;
                UpdateStatus();
            }
        }

        /// <summary>
        /// Moves the named rows one place up (-1) or down (1), keeping their order; a row at the
        /// edge stays.
        /// </summary>
        private void MoveCuts(List<string> cutNames, int step)
        {
            if (cutNames == null || cutNames.Count == 0)
            {
                return;
            }
            IList<VALVARIADataRecord> records = RawData.DataRecords;
            // Rows are matched on the code in column 0, and their positions are taken before
            // anything moves.
            List<int> indexes = records.Select((r, i) => cutNames.Contains(r[0] as string) ? i : -1).Where(i => i >= 0).ToList();
            if (step > 0)
            {
                // Moving down starts from the bottom. For rows A, B, C, D with B and C moved down,
                // C goes first and then B, giving A, D, B, C; for C and D, D is at the edge and
                // C's neighbour is also named, so both stay.
                indexes.Reverse();
            }
            foreach (int i in indexes)
            {
                int j = i + step;
                if (j >= 0 && j < records.Count && !cutNames.Contains(records[j][0] as string))
                {
                    RawData.DataRecords.Move(i, j);
                }
            }
            // The new order is written to the cut infos before the rebuild, because the rebuild
            // reads its rows from them.
            SetCutMapDataToEngine();
            BuildData();
            VALVARIACutCrudesWizardDefineCutPointsViewModel parent = Parent as VALVARIACutCrudesWizardDefineCutPointsViewModel;
            if (parent != null)
            {
                parent.SetIsChanged(true);
            }
        }

        private VALVARIADataRecord FindRecord(string cutCode)
        {
            // When codes repeat, the first row with the code is used.
            return RawData.DataRecords.FirstOrDefault(r => string.Equals(r[VALVARIACutCrudesWzdDefCutPtsIndexes.PimsCutCode] as string, cutCode));
        }

        private IValvariaCutCrudesCutInfo FindCutInfo(string cutCode)
        {
            return CutInfos.FirstOrDefault(x => string.Equals(x.PIMSCutCode, cutCode));
        }

        private static bool IsRecordLossStream(VALVARIADataRecord rd)
        {
            return rd[VALVARIACutCrudesWzdDefCutPtsIndexes.LossStream] is bool && (bool)rd[VALVARIACutCrudesWzdDefCutPtsIndexes.LossStream];
        }

        private static double GetEngineBp(object uiBp)
        {
            // A null cell is passed on as null rather than as text.
            return VALVARIAPimsRecutHeartCutSupport.GetEngineBpFromUI(uiBp == null ? null : uiBp.ToString());
        }

        private static double ParseDouble(object value)
        {
            double result;
            // The text is parsed with the current culture; null or text that does not parse gives
            // NaN.
            return value != null && double.TryParse(value.ToString(), out result) ? result : double.NaN;
        }

        private IValvariaUnitValue TemperatureUnitValue(string unit)
        {
            // The unit table is resolved from the container on each call; the result is a
            // temperature unit value or whatever the lookup gives for an unknown name.
            return VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(UnityContainer.Resolve<IValvariaUnitTable>(), "Temperature", unit);
        }

        /// <summary>
        /// The reserved values (IVT, FVT, PC, C5, empty) are kept as they are.
        /// </summary>
        private static double ConvertCutPoint(IValvariaUnitValue origin, IValvariaUnitValue target, double value)
        {
            // A value is converted only when its UI text is the same as its plain number text; NaN
            // and values shown as reserved text come back unchanged.
            if (double.IsNaN(value) || !string.Equals(VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(value), value.ToString()))
            {
                return value;
            }
            return VALVARIAUtility.ConvertValueBetweenUnits(origin, target, value);
        }
    }
}
