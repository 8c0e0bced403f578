/*
 * Shows the cut list of the current branch's cut crude object as a four-column grid (cut code,
 * description, old FVT, new FVT), with pure component rows listed first and micro cut rows after
 * them, and writes grid edits back into the cut info objects. The parent view model supplies
 * shared data through named RunCommand requests, and the Unity container supplies services.
 * BuildData is the central refresh: it rebuilds the records, marks cells read-only and recomputes
 * IsValid. Nearly every change to the cut list ends by calling it and, when cuts are added or
 * removed, by rebuilding the sibling property-cut map view. New cuts are inserted so that pure
 * components stay ordered by boiling point and micro cuts by new FVT, and each micro cut's new IBP
 * is chained to the new FBP of the cut before it.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Data;
using System.Text.RegularExpressions;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIACutInfoOfMicroCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IItemFilter
    {
        /// <summary>
        /// These four indexes do two jobs. They build the binding paths "[0]" to "[3]" for the grid
        /// columns, and they give the positions of the values in each record's DataColumns.
        /// RawData_PropertyChanged compares the changed index against them, so a column's index,
        /// its binding path and its place in CreateDataRecord must stay in step.
        /// </summary>
        private const int _cutCodeColumnIndex = 0;
        private const int _cutDescriptionColumnIndex = 1;
        private const int _oldFvtColumnIndex = 2;
        private const int _newFvtColumnIndex = 3;

        /// <summary>
        /// Two micro cuts whose new FVTs differ by less than this are treated as the same cut. For
        /// example, 100.005 and 100 count as duplicates, while 100.01 and 100 do not.
        /// </summary>
        private const double _fvtTolerence = 0.01;

        /// <summary>
        /// Resolved from the Unity container the first time UnitTable is read, and reused after
        /// that.
        /// </summary>
        private IValvariaUnitTable _unitTable = null;
        private DataTable _table = null;
        /// <summary>
        /// Holds the grid's records. The constructor subscribes to its PropertyChanged event, so
        /// any cell edit reaches RawData_PropertyChanged.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        /// <summary>
        /// Only a cache. The CutCrudeObject getter overwrites it on every read while a parent
        /// exists.
        /// </summary>
        private IValvariaCutCrudes _cutCrudeObject = null;
        /// <summary>
        /// Cached once the parent first returns a non-null unit. Every temperature conversion and
        /// every new cut in this class uses its Unit.
        /// </summary>
        private ComponentPropertyValueAndUnit _cutUnit = null;

        private bool _isValid = false;

        /// <summary>
        /// Keeps the last list the parent returned, so a later failed lookup still yields the
        /// previous list.
        /// </summary>
        private List<VALVARIAPimsCutCrudesSetupInfo> _recutList;

        public VALVARIACutInfoOfMicroCutViewModel(IEventAggregator eventAggregator)
        {
            this.EventAggregator = eventAggregator;

            // Sibling view models are found by this Type string, the same way
            // PropertyCutMapViewModel below finds its target.
            this.Type = "VALVARIACutInfoOfMicroCutViewModel";

            this.AddASingleCut = new DelegateCommand<object>(this.ExecuteAddASingleCut);
            this.GenerateMicroCuts = new DelegateCommand<object>(this.ExecuteGenerateMicroCuts);

            // Handler is hooked to the collection created in the field initializer. Cell edits in
            // the grid are routed through this subscription.
            this.RawData.PropertyChanged += new PropertyChangedEventHandler(this.RawData_PropertyChanged);
        }

        protected IEventAggregator EventAggregator { get; private set; }

        public IValvariaUnitTable UnitTable
        {
            get
            {
                if (this._unitTable == null)
                {
                    this._unitTable = this.UnityContainer.Resolve<IValvariaUnitTable>();
                }

                return this._unitTable;
            }
        }

        public DataTable Table
        {
            get
            {
                return this._table;
            }

            set
            {
                if (this._table != value)
                {
                    this._table = value;
                    this.OnPropertyChanged("Table");
                }
            }
        }

        /// <summary>
        /// Asks the parent again on every read, so the result always reflects the branch the parent
        /// considers current. When there is no parent, the last fetched object is returned, and it
        /// stays null if nothing was ever fetched.
        /// </summary>
        protected IValvariaCutCrudes CutCrudeObject
        {
            get
            {
                if (this.Parent != null)
                {
                    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                    this.Parent.RunCommand("GetCutCrudeObjectOfCurrentBranch", result);
                    this._cutCrudeObject = result.Result as IValvariaCutCrudes;
                }

                return this._cutCrudeObject;
            }
        }

        public ComponentPropertyValueAndUnit CutUnit
        {
            get
            {
                // The lookup repeats until the parent returns a non-null unit. After that the
                // cached value is used and the parent is no longer asked.
                if (this._cutUnit == null && this.Parent != null)
                {
                    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                    this.Parent.RunCommand("GetCutUnit", result);

                    ComponentPropertyValueAndUnit cutUnit = result.Result as ComponentPropertyValueAndUnit;
                    if (cutUnit != null)
                    {
                        this._cutUnit = cutUnit;
                    }
                }

                return this._cutUnit;
            }
        }

        protected VALVARIADataCollection RawData
        {
            get
            {
                return this._rawData;
            }

            set
            {
                this._rawData = value;
                this.OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// Resolves the document and its current case on every read, so the result always refers to
        /// the case that is current at that moment.
        /// </summary>
        IValvariaPIMSTables PimsTable
        {
            get
            {
                return this.UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            }
        }

        /// <summary>
        /// Lists the PIMS property codes that have an assay manager property attached. The list is
        /// empty when there is no PIMS table. CreateDefaultPropertyCutMap creates one map entry per
        /// code in this list.
        /// </summary>
        protected List<String> MappedPropertyTags
        {
            get
            {
                List<String> mappedPropertyTags = new List<String>();

                if (PimsTable != null)
                {
                    mappedPropertyTags = PimsTable.PropInfoList
                                        .Where(x => x.AssayManagerPropInstance != null)
                                        .Select(x => x.PIMSPropertyCode)
                                        .ToList();
                }

                return mappedPropertyTags;
            }
        }

        /// <summary>
        /// Returns the first child of the parent whose Type matches. This class rebuilds that view
        /// model after it changes the cut-code keys in the property-cut map.
        /// </summary>
        protected IValvariaViewModel PropertyCutMapViewModel
        {
            get
            {
                return this.Parent.Children.FirstOrDefault(x => x.Type == "VALVARIARecutPropertyCutMapViewModel");
            }
        }

        /// <summary>
        /// Non-null only when the parent is a recut view model. The IItemFilter members below
        /// depend on that.
        /// </summary>
        protected VALVARIAReCutViewModel ReCutViewModel
        {
            get { return this.Parent as VALVARIAReCutViewModel; }
        }

        protected IValvariaComponentList ComponentList
        {
            get
            {
                return this.UnityContainer.Resolve<IValvariaComponentList>();
            }
        }

        public bool IsValid
        {
            get
            {
                return this._isValid;
            }

            set
            {
                this._isValid = value;
                this.OnPropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// Asks the parent again on every read. The cached list is replaced only when the parent
        /// returns a list of the expected type.
        /// </summary>
        public List<VALVARIAPimsCutCrudesSetupInfo> RecutList
        {
            get
            {
                if (this.Parent != null)
                {
                    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                    this.Parent.RunCommand("GetRecutList", result);

                    if (result != null && result.Result != null && result.Result is List<VALVARIAPimsCutCrudesSetupInfo>)
                    {
                        this._recutList = result.Result as List<VALVARIAPimsCutCrudesSetupInfo>;
                    }
                }

                return this._recutList;
            }
        }

        /// <summary>
        /// The order of these calls matters. BuildBindingData refills RawData and creates the
        /// table, FormatTable needs the new table's rows, and validation scans the refilled
        /// RawData.
        /// </summary>
        public override void BuildData()
        {
            this.Table = this.BuildBindingData();
            this.FormatTable();
            this.ValidateMicroCutData();
        }

        /// <summary>
        /// IsValid ends up true only when every record that has a VALVARIADataTag carries an
        /// IValvariaCutCrudesCutInfo and at least one of those cut infos is not a pure component. A
        /// tagged record without a cut info stops the scan and forces false. An empty grid also
        /// gives false.
        /// </summary>
        private void ValidateMicroCutData()
        {
            bool isExistPureCompnent = false;
            bool isExistMicroCut = false;

            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                VALVARIADataTag dataTag = record.Tag as VALVARIADataTag;
                if (dataTag != null)
                {
                    IValvariaCutCrudesCutInfo cutInfo = dataTag.CustomizedObject as IValvariaCutCrudesCutInfo;
                    if (cutInfo == null)
                    {
                        isExistMicroCut = true;
                        break;
                    }

                    if (!cutInfo.IsPureComponent)
                    {
                        isExistPureCompnent = true;
                    }
                }
            }

            if (!isExistMicroCut && isExistPureCompnent)
            {
                this.IsValid = true;
            }
            else
            {
                this.IsValid = false;
            }
        }

        /// <summary>
        /// RawData is rebuilt before it is assigned as the items source, so the new table binds to
        /// a record list that is already complete.
        /// </summary>
        private DataTable BuildBindingData()
        {
            BindingDataTable table = new BindingDataTable(this.CreateBindingFields());
            this.BuildRawData();
            table.ItemsSource = this.RawData.DataRecords;

            return table;
        }

        /// <summary>
        /// Columns are created in the same order as the index constants: code, description, old
        /// FVT, new FVT.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>()
              {
                this.BuildCutCodeColumn(),
                this.BuildCutDescriptionColumn(),
              };
            columns.AddRange(this.BuildFVTColumns());

            return columns;
        }

        private BindingDataColumn BuildCutCodeColumn()
        {
            // Binding path "[0]" ties this column to the first entry of each record's DataColumns.
            VALVARIADataColumnWithSetting column = new VALVARIADataColumnWithSetting("[" + _cutCodeColumnIndex + "]");
            column.Header = VALVARIABasicScreensResource.TextCutTagColumn;
            column.DefaultDataType = DataRow.StringType;
            column.IsFrozen = true;
            column.BindingMode = BindingMode.TwoWay;
            column.Width = 150;
            column.CanSorting = false;
            column.HeaderTextHorizontalAlignment = HorizontalAlignment.Left;

            return column;
        }

        private BindingDataColumn BuildCutDescriptionColumn()
        {
            VALVARIADataColumnWithSetting column = new VALVARIADataColumnWithSetting("[" + _cutDescriptionColumnIndex + "]");
            column.Header = VALVARIABasicScreensResource.TextCutDescriptionColumn;
            column.DefaultDataType = DataRow.StringType;
            column.IsFrozen = true;
            column.BindingMode = BindingMode.TwoWay;
            column.Width = 150;
            column.CanSorting = false;
            column.HeaderTextHorizontalAlignment = HorizontalAlignment.Left;
            return column;
        }

        /// <summary>
        /// Only the new FVT column carries the FVT data tag, along with the unit table and the PIMS
        /// temperature unit. The old FVT column is read-only for every row, while the new FVT
        /// column stays editable except in the rows that FormatTable locks.
        /// </summary>
        private List<BindingDataColumn> BuildFVTColumns()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();

            VALVARIADataTag gasOilTag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.FVT,
                UnitTable = this.UnitTable,
                TemperatureUnitForPIMS = this.CutUnit,
            };

            VALVARIADataColumnWithSetting oldFvtColumn = new VALVARIADataColumnWithSetting("[" + _oldFvtColumnIndex + "]");
            oldFvtColumn.Header = VALVARIABasicScreensResource.TextOldFBP;
            oldFvtColumn.DefaultDataType = DataRow.StringType;
            oldFvtColumn.IsFrozen = true;
            oldFvtColumn.BindingMode = BindingMode.TwoWay;
            oldFvtColumn.Width = 150;
            oldFvtColumn.CanSorting = false;
            oldFvtColumn.CellContentHorizontalAlignment = HorizontalAlignment.Right;
            oldFvtColumn.HeaderTextHorizontalAlignment = HorizontalAlignment.Right;
            oldFvtColumn.IsReadOnly = true;

            VALVARIADataColumnWithSetting newFvtColumn = new VALVARIADataColumnWithSetting("[" + _newFvtColumnIndex + "]");
            newFvtColumn.Header = VALVARIABasicScreensResource.TextNewFBP;
            newFvtColumn.DefaultDataType = DataRow.StringType;
            newFvtColumn.IsFrozen = true;
            newFvtColumn.BindingMode = BindingMode.TwoWay;
            newFvtColumn.Width = 150;
            newFvtColumn.CanSorting = false;
            newFvtColumn.Tag = gasOilTag;
            newFvtColumn.CellContentHorizontalAlignment = HorizontalAlignment.Right;

            columns.Add(oldFvtColumn);
            columns.Add(newFvtColumn);

            return columns;
        }

        /// <summary>
        /// Clears the records first, then adds all pure component rows followed by all micro cut
        /// rows. The grid is therefore grouped by kind, whatever order the entries have in
        /// CutInfoList.
        /// </summary>
        private void BuildRawData()
        {
            this.RawData.Clear();

            this.BuildPureComponentRows();
            this.BuildMicroCutRows();
        }

        /// <summary>
        /// Each pure component row also gets a property parameter. When the cut description maps to
        /// a known component, the parameter holds that component's group and name. Otherwise the
        /// parameter stays empty but is still attached.
        /// </summary>
        private void BuildPureComponentRows()
        {
            // pure components
            var pureComponents = this.CutCrudeObject.CutInfoList.Where(x => x.IsPureComponent);
            foreach (var cutInfo in pureComponents)
            {
                VALVARIADataRecord record = this.CreateDataRecord(cutInfo);

                VALVARIAPropertyParameter propertyParameter = new VALVARIAPropertyParameter();
                // The description is stored as a display name and is converted to a component name
                // before the component list is searched.
                string componentName = VALVARIAUtility.getCompNameByDisplayName(UnityContainer, cutInfo.PIMSCutDescription);
                IValvariaComponent valvariaComponent = this.ComponentList.FindComponent(componentName);
                if (valvariaComponent != null)
                {
                    propertyParameter.Group = valvariaComponent.GroupName;
                    propertyParameter.PropertyName = componentName;
                }

                record.Tag = new VALVARIADataTag
                {
                    CustomizedObject = cutInfo,
                    PropertyParameter = propertyParameter,
                };
                (record.Tag as VALVARIADataTag).PropertyParameter.Record = record;

                this.RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// Converts the engine's FBP values into display strings before the record is built.
        /// Because of this, all four columns hold strings, which matches their StringType setting.
        /// </summary>
        private VALVARIADataRecord CreateDataRecord(IValvariaCutCrudesCutInfo cutInfo)
        {
            string oldFbp = VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.OldFBP);
            string newFbp = VALVARIAPimsRecutHeartCutSupport.GetUIBpFromEngine(cutInfo.NewFBP);

            return this.CreateDataRecord(cutInfo.PIMSCutCode, cutInfo.PIMSCutDescription, oldFbp, newFbp);
        }

        /// <summary>
        /// The values go in index order, so DataColumns[0] is the code and DataColumns[3] is the
        /// new FVT.
        /// </summary>
        private VALVARIADataRecord CreateDataRecord(string cutCode, string cutDescription, string oldFvt, string newFvt)
        {
            return new VALVARIADataRecord()
            {
                DataColumns =
                {
                    cutCode,
                    cutDescription,
                    oldFvt,
                    newFvt,
                }
            };
        }

        /// <summary>
        /// Micro cut rows carry only the cut info in their tag and have no property parameter,
        /// unlike pure component rows.
        /// </summary>
        private void BuildMicroCutRows()
        {
            // add micro cut
            var microCuts = this.CutCrudeObject.CutInfoList.Where(x => x.IsNormalCut());
            foreach (var cutInfo in microCuts)
            {
                VALVARIADataRecord record = this.CreateDataRecord(cutInfo);
                record.Tag = new VALVARIADataTag()
                {
                    CustomizedObject = cutInfo,
                };

                this.RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// Read-only flags are set before the background is applied, so the cells locked just now
        /// are shaded as well.
        /// </summary>
        private void FormatTable()
        {
            this.SetFvtCellsOfPureComponentsAsReadonly();
            this.SetBackgroundOfReadonlyCells();
        }

        private void SetFvtCellsOfPureComponentsAsReadonly()
        {
            // Selects every row that is not a micro cut row. That includes pure component rows and
            // any row whose tag has no cut info.
            var pureComponents = this.Table.Rows.Where(x => !this.IsMicroCutRow(x));
            foreach (DataRow componentRow in pureComponents)
            {
                componentRow[_oldFvtColumnIndex].IsReadOnly = true;
                componentRow[_newFvtColumnIndex].IsReadOnly = true;
            }
        }

        private void SetBackgroundOfReadonlyCells()
        {
            this.Table.SetReadonlyBackground();
        }

        /// <summary>
        /// Edits are routed by the column index parsed from the changed property name. Events that
        /// come from something other than a record, that carry no old/new values, that have no
        /// column index, or whose record has no tagged object are ignored. A description edit is
        /// handled differently for pure components and micro cuts, and new FVT edits are handled
        /// only for micro cuts.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            if (record == null)
            {
                return;
            }

            PropertyChangedWithValueEventArgs eData = e as PropertyChangedWithValueEventArgs;
            if (eData == null)
            {
                return;
            }

            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (index < 0)
            {
                return;
            }

            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag == null || tag.CustomizedObject == null)
            {
                return;
            }

            if (index == _cutCodeColumnIndex)
            {
                this.OnCutCodeChanged(record, eData.OldValue, eData.NewValue);
            }
            else if (index == _cutDescriptionColumnIndex)
            {
                if (this.IsPureComponentRow(record))
                {
                    this.OnDescriptionOfPureComponentChanged(record, eData.NewValue);
                }
                else if (this.IsMicroCutRow(record))
                {
                    this.OnDescriptionOfMicroCutChanged(record, eData.NewValue);
                }
            }
            else if (index == _newFvtColumnIndex)
            {
                if (this.IsMicroCutRow(record))
                {
                    this.OnNewFvtOfMicroCutChanged(record, eData.NewValue);
                }
            }
        }

        /// <summary>
        /// Needs both the old and the new value. The old code is required to find the property-cut
        /// map entry that has to move to the new code.
        /// </summary>
        private void OnCutCodeChanged(VALVARIADataRecord record, object oldValue, object newValue)
        {
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag != null)
            {
                IValvariaCutCrudesCutInfo cutInfo = tag.CustomizedObject as IValvariaCutCrudesCutInfo;
                if (cutInfo != null)
                {
                    if (oldValue != null && newValue != null)
                    {
                        cutInfo.PIMSCutCode = newValue.ToString();
                        UpdateCutCodeInPropertyCutMap(oldValue.ToString(), newValue.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// The entry under the old code, if any, is copied and re-added under the new code. This
        /// assumes none exists for the new one. The map view is rebuilt so it shows the renamed cut.
        /// </summary>
        private void UpdateCutCodeInPropertyCutMap(string oldCutCode, string newCutCode)
        {
            // update dictionary
            if (this.CutCrudeObject.PropertyCutTableInfoDic.ContainsKey(oldCutCode))
            {
                var properties = new Dictionary<string, IValvariaPropertyCutTableInfo>(this.CutCrudeObject.PropertyCutTableInfoDic[oldCutCode]);
                this.CutCrudeObject.PropertyCutTableInfoDic.Remove(oldCutCode);

                this.CutCrudeObject.PropertyCutTableInfoDic.Add(newCutCode, properties);
            }

            // update view
            this.PropertyCutMapViewModel.BuildData();
        }

        /// <summary>
        /// Stores the edited FBP and copies it to the next entry in CutInfoList as that entry's new
        /// IBP. For example, if micro cut A has FBP 100 and the next cut B has IBP 100, changing A
        /// to 150 sets B's new IBP to 150. After that, every recut setup is switched from
        /// distillation recut to sharp-separation recut.
        /// </summary>
        private void OnNewFvtOfMicroCutChanged(VALVARIADataRecord record, object newValue)
        {
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag != null)
            {
                IValvariaCutCrudesCutInfo cutInfo = tag.CustomizedObject as IValvariaCutCrudesCutInfo;
                if (cutInfo != null && newValue != null)
                {
                    // The cell text is parsed as a double, so the new FBP stored here is a number
                    // and not the display string.
                    double fbp = double.Parse(newValue.ToString());
                    cutInfo.NewFBP = fbp;
                    // set new new ibp or next cut
                    int index = this.CutCrudeObject.CutInfoList.IndexOf(cutInfo) + 1;
                    if (index < this.CutCrudeObject.CutInfoList.Count)
                    {
                        this.CutCrudeObject.CutInfoList[index].NewIBP = fbp;
                    }
                }
            }

            // This step runs whenever the handler is reached, even if the cut info or the value
            // was missing above.
            if (this.RecutList != null)
            {
                foreach (VALVARIAPimsCutCrudesSetupInfo setupInfo in this.RecutList)
                {
                    setupInfo.IsDistillationRecutNeeded = false;
                    setupInfo.IsSharpseperationRecutNeeded = true;
                }
            }
        }

        /// <summary>
        /// Only the description text changes here. The position and the cut code of the micro cut
        /// stay as they are.
        /// </summary>
        private void OnDescriptionOfMicroCutChanged(VALVARIADataRecord record, object newValue)
        {
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag != null)
            {
                IValvariaCutCrudesCutInfo cutInfo = tag.CustomizedObject as IValvariaCutCrudesCutInfo;
                if (cutInfo != null && newValue != null)
                {
                    cutInfo.PIMSCutDescription = newValue.ToString();
                }
            }
        }

        /// <summary>
        /// Changing a pure component's description changes which component the row stands for, so
        /// the entry is replaced rather than edited in place. This way it is re-sorted by boiling
        /// point.
        /// </summary>
        private void OnDescriptionOfPureComponentChanged(VALVARIADataRecord record, object newValue)
        {
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag != null)
            {
                IValvariaCutCrudesCutInfo cutInfo = tag.CustomizedObject as IValvariaCutCrudesCutInfo;
                if (cutInfo != null && newValue != null)
                {
                    string cutDescription = newValue.ToString();
                    string cutCode = cutInfo.PIMSCutCode;

                    // The entry being edited is excluded, so keeping its own description does not
                    // count as a duplicate.
                    bool isDuplicate = this.CutCrudeObject.CutInfoList.Any(x => x != cutInfo && x.IsPureComponent && x.PIMSCutDescription == cutDescription);
                    // A duplicate name or a name with no known component undoes the edit by
                    // rebuilding the grid from the unchanged cut list. Only the duplicate case
                    // shows a warning.
                    if (isDuplicate || double.IsNaN(this.GetBoilingPointOfPureComponent(cutDescription)))
                    {
                        if (isDuplicate)
                        {
                            VALVARIAMessageService.HandleMessage(VALVARIAPimsWrapperResource.WarningMessageDuplicatePureComponentOrMicroCut);
                        }

                        this.BuildData();
                        return;
                    }

                    // remove old pure component
                    this.CutCrudeObject.CutInfoList.Remove(cutInfo);

                    // add new pure component
                    this.AddPureComponent(cutCode, cutDescription);
                }
            }
        }

        /// <summary>
        /// Commands are dispatched by name and return values through
        /// VALVARIACommandGeneralResult.Result. Unknown names, or args of another type, leave the
        /// result untouched.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "GetCase":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        if (result != null)
                        {
                            IValvariaDocument document = this.UnityContainer.Resolve<IValvariaDocument>();
                            result.Result = document.GetCurrentCase();
                        }
                    }
                    break;

                case "GetComponentList":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        if (result != null)
                        {
                            result.Result = this.ComponentList;
                        }
                    }
                    break;

                // Returns the entry that follows the given cut info in CutInfoList. When the given
                // cut is the last one, Result is left untouched.
                case "GetNextCutInfo":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        IValvariaCutCrudesCutInfo cutInfo = result?.Parameter as IValvariaCutCrudesCutInfo;
                        if (result != null && cutInfo != null)
                        {
                            int index = this.CutCrudeObject.CutInfoList.IndexOf(cutInfo) + 1;
                            if (index < this.CutCrudeObject.CutInfoList.Count)
                            {
                                result.Result = this.CutCrudeObject.CutInfoList[index];
                            }
                        }
                    }
                    break;

                case "HasDuplicateCutCode":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        if (result != null && result.Parameter != null)
                        {
                            result.Result = this.HasDuplicateCutCode(result.Parameter.ToString());
                        }
                    }
                    break;

                case "HasDuplicatePureComponent":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        if (result != null && result.Parameter != null)
                        {
                            result.Result = this.HasDuplicatePureComponent(result.Parameter.ToString());
                        }
                    }
                    break;

                case "IsCutCodeColumn":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        DataColumn column = result?.Parameter as DataColumn;
                        if (result != null && column != null)
                        {
                            result.Result = this.IsCutCodeColumn(column);
                        }
                    }
                    break;

                case "IsCutDescriptionColumn":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        DataColumn column = result?.Parameter as DataColumn;
                        if (result != null && column != null)
                        {
                            result.Result = this.IsCutDescriptionColumn(column);
                        }
                    }
                    break;

                case "IsMicroCutRow":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        DataRow row = result?.Parameter as DataRow;
                        if (result != null && row != null)
                        {
                            result.Result = this.IsMicroCutRow(row);
                        }
                    }
                    break;

                case "IsNewFvtColumn":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        DataColumn column = result?.Parameter as DataColumn;
                        if (result != null && column != null)
                        {
                            result.Result = this.IsNewFvtColumn(column);
                        }
                    }
                    break;

                case "IsPureComponentRow":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        DataRow row = result?.Parameter as DataRow;
                        if (result != null && row != null)
                        {
                            result.Result = this.IsPureComponentRow(row);
                        }
                    }
                    break;

                // Both removal commands expect a List<object> of grid records. This one passes
                // true, which skips recomputing the IBPs and rebuilding the grid.
                case "RemovePureComponent":
                    {
                        List<object> cuts = args as List<object>;
                        if (cuts != null)
                        {
                            this.RemoveSelectedCuts(cuts, true);
                        }
                    }
                    break;

                case "RemoveSelectedCuts":
                    {
                        List<object> cuts = args as List<object>;
                        if (cuts != null)
                        {
                            this.RemoveSelectedCuts(cuts, false);
                        }
                    }
                    break;

                // Needs no arguments, and args is ignored.
                case "SyncCutPointsOfMicroCut":
                    this.SyncCutPointsOfMicroCut();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Each record that carries a cut info is removed from the grid records, and its cut is
        /// removed from the cut crude object by cut code. For general removals, the IBPs of the
        /// remaining micro cuts are chained again and the grid is rebuilt. In every case the map
        /// entries of the removed cuts are dropped.
        /// </summary>
        private void RemoveSelectedCuts(IEnumerable<object> cuts, bool isPureComponent)
        {
            foreach (object cut in cuts)
            {
                var record = cut as VALVARIADataRecord;
                if (record != null)
                {
                    var tag = record.Tag as VALVARIADataTag;
                    if (tag != null)
                    {
                        var cutInfo = tag.CustomizedObject as IValvariaCutCrudesCutInfo;
                        if (cutInfo != null)
                        {
                            this.RawData.DataRecords.Remove(record);
                            this.CutCrudeObject.RemoveCutInfo(cutInfo.PIMSCutCode);
                        }
                    }
                }
            }

            if (!isPureComponent)
            {
                this.UpdateAllMicroCutsNewIbp();
                this.BuildData();
            }

            this.RemoveCutsInPropertyCutMap(cuts);
        }

        /// <summary>
        /// Walks CutInfoList in order. The first micro cut gets the predefined value PC as its new
        /// IBP, and every later micro cut gets the new FBP of the entry just before it. For
        /// example, after the middle cut of [P, M100, M200, M300] is removed, M300's new IBP
        /// becomes 100.
        /// </summary>
        private void UpdateAllMicroCutsNewIbp()
        {
            for (int index = 0; index < this.CutCrudeObject.CutInfoList.Count; ++index)
            {
                IValvariaCutCrudesCutInfo cutInfo = this.CutCrudeObject.CutInfoList[index];

                if (cutInfo.IsNormalCut())
                {
                    double ibp = VALVARIAPreDefineValue.PC;
                    if (!this.IsFirstMicroCut(index))
                    {
                        ibp = this.CutCrudeObject.CutInfoList[index - 1].NewFBP;
                    }

                    cutInfo.NewIBP = ibp;
                }
            }
        }

        /// <summary>
        /// Counts as first when the index equals the number of pure components, meaning the
        /// position directly after the pure component block at the front of the list.
        /// </summary>
        private bool IsFirstMicroCut(int index)
        {
            return index == this.CutCrudeObject.CutInfoList.Where(x => x.IsPureComponent).Count();
        }

        /// <summary>
        /// Reads the cut code from each record's tagged cut info, which stays readable after the
        /// cut has been removed from the cut crude object.
        /// </summary>
        private void RemoveCutsInPropertyCutMap(IEnumerable<object> cuts)
        {
            foreach (object cut in cuts)
            {
                var record = cut as VALVARIADataRecord;
                if (record != null)
                {
                    var tag = record.Tag as VALVARIADataTag;
                    if (tag != null)
                    {
                        var cutInfo = tag.CustomizedObject as IValvariaCutCrudesCutInfo;
                        if (cutInfo != null)
                        {
                            string cutCode = cutInfo.PIMSCutCode;
                            if (this.CutCrudeObject.PropertyCutTableInfoDic.ContainsKey(cutCode))
                            {
                                this.CutCrudeObject.PropertyCutTableInfoDic.Remove(cutCode);
                            }
                        }
                    }
                }
            }

            // update view
            this.PropertyCutMapViewModel.BuildData();
        }

        /// <summary>
        /// Copies each micro cut's new cut points into its old ones, then rebuilds the grid so the
        /// old FVT column shows the new values.
        /// </summary>
        private void SyncCutPointsOfMicroCut()
        {
            var components = this.CutCrudeObject.CutInfoList.Where(x => x.IsNormalCut());
            foreach (IValvariaCutCrudesCutInfo cutInfo in components)
            {
                cutInfo.OldFBP = cutInfo.NewFBP;
                cutInfo.OldIBP = cutInfo.NewIBP;
            }

            this.BuildData();
        }

        #region ICommand

        public ICommand AddASingleCut { get; private set; }
        /// <summary>
        /// Shows a modal dialog whose OK button runs the dialog view model's own add command, with
        /// the default button suppressed. The cut is added only when the dialog returns true. What
        /// happens next depends on whether the dialog marked it as a pure component or as a micro
        /// cut.
        /// </summary>
        private void ExecuteAddASingleCut(object args)
        {
            AddASingleCutControl view = this.CreateAndInitAddASingleCutControl();
            GenericWindow window = new GenericWindow()
            {
                Title = VALVARIAPimsWrapperResource.ButtonAddASingleCut,
                ShowInTaskbar = this.UnityContainer.Resolve<IValvariaOptions>().IsShowDialogOnTaskBar,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            window.SetContent(view);
            window.SetButtonCation(Infrastructure.VALVARIAGenericWindowButtonType.Custom, VALVARIABasicScreensResource.Text_Common_OK, view.ViewModel.AddASingleCutCommand);
            window.SuppressDefaultButton();

            bool? result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                if (view.ViewModel.IsPureComponent)
                {
                    string cutCode = view.ViewModel.CutCode;
                    string componentName = view.ViewModel.SelectedComponentName;
                    this.AddPureComponent(cutCode, componentName);
                }
                else
                {
                    string cutCode = view.ViewModel.CutCode;
                    string cutDescription = view.ViewModel.CutDescription;
                    double newFvt = view.ViewModel.NewFvt;
                    this.AddMicroCut(cutCode, cutDescription, newFvt);
                }
            }
        }

        private AddASingleCutControl CreateAndInitAddASingleCutControl()
        {
            AddASingleCutControl view = new AddASingleCutControl() { ViewModel = this.UnityContainer.Resolve<AddASingleCutViewModel>() };
            // The dialog starts with the cut temperature unit, so the FVT the user enters is in
            // the same unit the grid uses.
            view.ViewModel.Init(this.CutUnit.Unit);

            return view;
        }

        /// <summary>
        /// 1. Inserting pure components according to their boiling points.
        /// </summary>
        private void AddPureComponent(string cutCode, string cutDescription)
        {
            // Duplicates are checked first: a pure component with the same description, or any cut
            // with the same code. Either one shows the warning and adds nothing.
            if (this.HasDuplicatePureComponent(cutDescription) || this.HasDuplicateCutCode(cutCode))
            {
                VALVARIAMessageService.HandleMessage(VALVARIAPimsWrapperResource.WarningMessageDuplicatePureComponentOrMicroCut);
                return;
            }

            double currentBoilingPoint = this.GetBoilingPointOfPureComponent(cutDescription);
            // A description with no known component yields NaN and is dropped without any message.
            if (double.IsNaN(currentBoilingPoint))
            {
                return;
            }

            // The new entry goes right after the last pure component whose boiling point is not
            // higher, or at index 0 when there is none. For example, with pure components boiling
            // at 10 and 30 at indexes 0 and 1, a new one at 20 goes to index 1.
            IValvariaCutCrudesCutInfo lastPureCutInfo = this.GetLastPureComponentCutInfoWithBoilingPointLessThan(currentBoilingPoint);
            int insertionIndex = 0;
            if (lastPureCutInfo != null)
            {
                insertionIndex = this.CutCrudeObject.CutInfoList.IndexOf(lastPureCutInfo) + 1;
            }

            this.CreatePureComponentCutInfoAt(cutCode, cutDescription, insertionIndex);
            this.BuildData();
            this.CreateDefaultPropertyCutMap();
        }

        /// <summary>
        /// Returns the component's boiling point converted into the cut temperature unit, so it can
        /// be compared with the other values in this class. Returns NaN when no component matches
        /// the description.
        /// </summary>
        private double GetBoilingPointOfPureComponent(string cutDescription)
        {
            double boilingPoint = double.NaN;
            IValvariaComponent component = VALVARIAUtility.GetValvariaComponent(this.UnityContainer, cutDescription);
            if (component != null)
            {
                IValvariaUnitValue tempUnit = this.UnitTable.FindDimension("Temperature").FindValue(this.CutUnit.Unit);
                boilingPoint = component.BoilingPoint.GetValueInUnits(tempUnit);
            }

            return boilingPoint;
        }

        /// <summary>
        /// Compares descriptions among pure components only, so a micro cut with the same
        /// description does not count.
        /// </summary>
        private bool HasDuplicatePureComponent(string cutDescription)
        {
            // HasDuplicatedComponent
            return this.CutCrudeObject.CutInfoList.Where(x => x.IsPureComponent).Any(x => x.PIMSCutDescription == cutDescription);
        }

        /// <summary>
        /// Checks codes across every entry in CutInfoList, both pure components and micro cuts.
        /// </summary>
        private bool HasDuplicateCutCode(string cutCode)
        {
            return this.CutCrudeObject.CutInfoList.Any(x => x.PIMSCutCode == cutCode);
        }

        /// <summary>
        /// returns null if there is no pure component in current cutInfo list
        /// </summary>
        private IValvariaCutCrudesCutInfo GetLastPureComponentCutInfoWithBoilingPointLessThan(double currentBoilingPoint)
        {
            // The scan stops at the first boiling point that is strictly higher, which assumes the
            // pure components are already in ascending order. Entries with an equal boiling point
            // are passed over, so a newcomer goes after them. Entries whose boiling point is NaN
            // are skipped without ending the scan.
            var pureComponents = this.CutCrudeObject.CutInfoList.Where(x => x.IsPureComponent);
            IValvariaCutCrudesCutInfo lastPureCutInfo = null;
            foreach (IValvariaCutCrudesCutInfo cutInfo in pureComponents)
            {
                double boilingPoint = this.GetBoilingPointOfPureComponent(cutInfo.PIMSCutDescription);
                if (!double.IsNaN(boilingPoint))
                {
                    if (boilingPoint > currentBoilingPoint)
                    {
                        break;
                    }

                    lastPureCutInfo = cutInfo;
                }
            }

            return lastPureCutInfo;
        }

        /// <summary>
        /// The flags set here make the entry a pure component. Its FBP and IBP are not set.
        /// </summary>
        private void CreatePureComponentCutInfoAt(string cutCode, string cutDescription, int index)
        {
            IValvariaCutCrudesCutInfo cutInfo = this.CutCrudeObject.CreateCutInfoAt(cutCode, index);
            cutInfo.PIMSCutDescription = cutDescription;
            cutInfo.TemperatureUnit = this.CutUnit.Unit;
            cutInfo.IsLossStream = false;
            cutInfo.IsNonDistillationCut = false;
            cutInfo.IsPureComponent = true;
        }

        /// <summary>
        /// 2. Inserting micro cuts according to their fvts.
        /// 3. Syncing micro cuts' new ibp.
        /// </summary>
        private void AddMicroCut(string cutCode, string cutDescription, double newFvt)
        {
            // A micro cut is a duplicate when another micro cut's new FBP lies within the
            // tolerance of the new FVT, or when any cut already uses the code.
            if (this.HasDuplicateMicroCut(newFvt) || this.HasDuplicateCutCode(cutCode))
            {
                VALVARIAMessageService.HandleMessage(VALVARIAPimsWrapperResource.WarningMessageDuplicatePureComponentOrMicroCut);
                return;
            }

            // Without a lower micro cut, the new cut goes right after the pure components with IBP
            // PC. Otherwise it goes after the last micro cut whose FBP is not higher and takes
            // that cut's FBP as its IBP. For example, with [P1, P2, M100, M200] and FVT 150, the
            // new cut is inserted at index 3 with IBP 100.
            IValvariaCutCrudesCutInfo lastMicroCutInfo = this.GetLastMicroCutCutInfoWithNewFbpLessThan(newFvt);
            int insertionIndex = this.CutCrudeObject.CutInfoList.Where(x => x.IsPureComponent).Count();
            double ivt = VALVARIAPreDefineValue.PC;
            if (lastMicroCutInfo != null)
            {
                insertionIndex = this.CutCrudeObject.CutInfoList.IndexOf(lastMicroCutInfo) + 1;
                ivt = lastMicroCutInfo.NewFBP;
            }

            this.CreateMicroCutInfoAt(cutCode, cutDescription, ivt, newFvt, insertionIndex);

            // sync new ibp
            int nextMicroCutIndex = insertionIndex + 1;
            if (nextMicroCutIndex < this.CutCrudeObject.CutInfoList.Count)
            {
                this.CutCrudeObject.CutInfoList[nextMicroCutIndex].NewIBP = newFvt;
            }

            this.BuildData();
            this.CreateDefaultPropertyCutMap();
        }

        /// <summary>
        /// Uses the tolerance comparison instead of exact equality, so FVTs that differ only by
        /// rounding count as the same cut.
        /// </summary>
        private bool HasDuplicateMicroCut(double newFvt)
        {
            // HasDuplicateMicroCut
            return this.CutCrudeObject.CutInfoList.Where(x => x.IsNormalCut()).Any(x => this.IsSameMicroCut(x.NewFBP, newFvt));
        }

        private bool IsSameMicroCut(double baseFvt, double fvtToCompare)
        {
            return Math.Abs(baseFvt - fvtToCompare) < _fvtTolerence;
        }

        /// <summary>
        /// returns null if there is no micro cut in current cutInfo list
        /// </summary>
        private IValvariaCutCrudesCutInfo GetLastMicroCutCutInfoWithNewFbpLessThan(double currentFbp)
        {
            // Same ascending-order assumption as the pure component search, applied to new FBPs. A
            // cut with an equal FBP counts as lower, but equal values are already stopped by the
            // duplicate check within the tolerance.
            var microCuts = this.CutCrudeObject.CutInfoList.Where(x => x.IsNormalCut());
            IValvariaCutCrudesCutInfo lastMicroCutInfo = null;
            foreach (IValvariaCutCrudesCutInfo cutInfo in microCuts)
            {
                if (cutInfo.NewFBP > currentFbp)
                {
                    break;
                }

                lastMicroCutInfo = cutInfo;
            }

            return lastMicroCutInfo;
        }

        /// <summary>
        /// The flags set here make the entry a micro cut. Its IBP and FBP are given explicitly and
        /// are expected to be in the cut temperature unit.
        /// </summary>
        private void CreateMicroCutInfoAt(string cutCode, string cutDescription, double ivt, double fvt, int index)
        {
            IValvariaCutCrudesCutInfo cutInfo = this.CutCrudeObject.CreateCutInfoAt(cutCode, index);
            cutInfo.PIMSCutDescription = cutDescription;
            cutInfo.NewIBP = ivt;
            cutInfo.NewFBP = fvt;
            cutInfo.TemperatureUnit = this.CutUnit.Unit;
            cutInfo.IsLossStream = false;
            cutInfo.IsNonDistillationCut = false;
            cutInfo.IsPureComponent = false;
        }

        public ICommand GenerateMicroCuts { get; private set; }
        /// <summary>
        /// Shows a modal dialog that produces a list of FVTs. Its OK button runs the dialog's
        /// generate command. The micro cuts are added only when the dialog returns true.
        /// </summary>
        private void ExecuteGenerateMicroCuts(object args)
        {
            GenerateMicroCutsView view = this.CreateAndInitGenerateMicroCutsView();
            GenericWindow window = new GenericWindow()
            {
                Title = VALVARIAPimsWrapperResource.ButtonGenerateMicroCuts,
                ShowInTaskbar = this.UnityContainer.Resolve<IValvariaOptions>().IsShowDialogOnTaskBar,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            window.SetContent(view);
            window.SetButtonCation(Infrastructure.VALVARIAGenericWindowButtonType.Custom, VALVARIABasicScreensResource.Text_Common_OK, view.ViewModel.GenerateFvtsCommand);
            window.SuppressDefaultButton();

            bool? result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                this.AddMultipleMicroCuts(view.ViewModel.Fvts);
            }
        }

        private GenerateMicroCutsView CreateAndInitGenerateMicroCutsView()
        {
            GenerateMicroCutsView view = new GenerateMicroCutsView() { ViewModel = this.UnityContainer.Resolve<GenerateMicroCutsViewModel>() };
            view.ViewModel.Init(this.CutUnit.Unit);

            return view;
        }

        /// <summary>
        /// FVTs are inserted one at a time. Each insertion updates CutInfoList, so the duplicate
        /// check and the insertion search for later FVTs see the cuts added earlier in the same
        /// loop. Duplicates are skipped silently, and the grid and property-cut map are refreshed
        /// once at the end.
        /// </summary>
        private void AddMultipleMicroCuts(IEnumerable<double> fvts)
        {
            foreach (double fvt in fvts)
            {
                if (this.HasDuplicateMicroCut(fvt))
                {
                    continue;
                }

                // The new code is one above the largest existing default code, padded to two
                // digits, skipping codes already used by any cut. Example: existing C03 and C07
                // give C08, and no existing default code gives C01.
                int largestDefaultMicroCutCodeIndex = this.GetLargestDefaultMicroCutCodeIndex() + 1;
                string cutCode = "C" + largestDefaultMicroCutCodeIndex.ToString("D2");
                while (this.HasDuplicateCutCode(cutCode))
                {
                    largestDefaultMicroCutCodeIndex++;
                    cutCode = "C" + largestDefaultMicroCutCodeIndex.ToString("D2");
                }

                IValvariaCutCrudesCutInfo lastMicroCutInfo = this.GetLastMicroCutCutInfoWithNewFbpLessThan(fvt);
                int insertionIndex = this.CutCrudeObject.CutInfoList.Where(x => x.IsPureComponent).Count();
                double ivt = VALVARIAPreDefineValue.PC;
                if (lastMicroCutInfo != null)
                {
                    insertionIndex = this.CutCrudeObject.CutInfoList.IndexOf(lastMicroCutInfo) + 1;
                    ivt = lastMicroCutInfo.NewFBP;
                }

                // Generated cuts get an empty description. Their position and IBP are chosen the
                // same way as in AddMicroCut.
                this.CreateMicroCutInfoAt(cutCode, string.Empty, ivt, fvt, insertionIndex);

                // sync new ibp
                int nextMicroCutIndex = insertionIndex + 1;
                if (nextMicroCutIndex < this.CutCrudeObject.CutInfoList.Count)
                {
                    this.CutCrudeObject.CutInfoList[nextMicroCutIndex].NewIBP = fvt;
                }
            }

            this.BuildData();
            this.CreateDefaultPropertyCutMap();
        }

        /// <summary>
        /// if there is no default micro cut code, return 0;
        /// </summary>
        private int GetLargestDefaultMicroCutCodeIndex()
        {
            // Only micro cut codes of the form C followed by two digits are considered. With a
            // fixed width of two digits, string sorting matches numeric order, so the last code is
            // the largest. Substring(1) drops the C before the number is parsed.
            var microCutCodes = this.CutCrudeObject.CutInfoList.Where(x => x.IsNormalCut()).Select(x => x.PIMSCutCode).Where(x => this.IsDefaultMicroCutCode(x)).ToList();
            microCutCodes.Sort();

            int largestIndex = 0;
            if (microCutCodes.Any())
            {
                largestIndex = int.Parse(microCutCodes.Last().Substring(1));
            }

            return largestIndex;
        }

        /// <summary>
        /// Matches exactly two digits, so a code such as C100 is not counted as a default code.
        /// </summary>
        private bool IsDefaultMicroCutCode(string cutCode)
        {
            string defMicroCutCodeRe = @"^C\d{2}$";
            return Regex.IsMatch(cutCode, defMicroCutCodeRe);
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }


        #region IItemFilter Members

        /// <summary>
        /// The three IItemFilter members forward to the parent when it is a recut view model.
        /// Otherwise each returns a new empty list.
        /// </summary>
        public List<object> GetDisplayGroup()
        {
            List<object> dispGroup = new List<object>();
            if (this.ReCutViewModel != null)
            {
                dispGroup = ((IItemFilter)this.ReCutViewModel).GetDisplayGroup();
            }

            return dispGroup;
        }

        public List<object> GetDisplayItems()
        {
            List<object> dispItems = new List<object>();
            if (this.ReCutViewModel != null)
            {
                dispItems = ((IItemFilter)this.ReCutViewModel).GetDisplayItems();
            }

            return dispItems;
        }

        public List<object> GetCustomerizedItems(VALVARIAFilterItemType itemType)
        {
            List<object> dispItems = new List<object>();
            if (this.ReCutViewModel != null)
            {
                dispItems = ((IItemFilter)this.ReCutViewModel).GetCustomerizedItems(itemType);
            }

            return dispItems;
        }


        #endregion


        /// <summary>
        /// A row is looked up through its data record. A record with no tag or no cut info is
        /// neither a micro cut row nor a pure component row.
        /// </summary>
        private bool IsMicroCutRow(DataRow row)
        {
            VALVARIADataRecord record = VALVARIAGridCellHelp.GetDataRecordFromRow(row);
            return this.IsMicroCutRow(record);
        }

        private bool IsMicroCutRow(VALVARIADataRecord record)
        {
            bool isMicrocut = false;
            if (record != null)
            {
                var tag = record.Tag as VALVARIADataTag;
                if (tag != null)
                {
                    var cutInfo = tag.CustomizedObject as IValvariaCutCrudesCutInfo;
                    if (cutInfo != null)
                    {
                        isMicrocut = cutInfo.IsNormalCut();
                    }
                }
            }

            return isMicrocut;
        }

        private bool IsPureComponentRow(DataRow row)
        {
            VALVARIADataRecord record = VALVARIAGridCellHelp.GetDataRecordFromRow(row);
            return this.IsPureComponentRow(record);
        }

        private bool IsPureComponentRow(VALVARIADataRecord record)
        {
            bool isPureComponent = false;
            if (record != null)
            {
                var tag = record.Tag as VALVARIADataTag;
                if (tag != null)
                {
                    var cutInfo = tag.CustomizedObject as IValvariaCutCrudesCutInfo;
                    if (cutInfo != null)
                    {
                        isPureComponent = cutInfo.IsPureComponent;
                    }
                }
            }

            return isPureComponent;
        }

        /// <summary>
        /// Columns are identified by their header text, compared against the same resource strings
        /// used when the columns were built.
        /// </summary>
        private bool IsNewFvtColumn(DataColumn column)
        {
            return column.Header.Equals(VALVARIABasicScreensResource.TextNewFBP);
        }

        private bool IsCutDescriptionColumn(DataColumn column)
        {
            return column.Header.Equals(VALVARIABasicScreensResource.TextCutDescriptionColumn);
        }

        private bool IsCutCodeColumn(DataColumn column)
        {
            return column.Header.Equals(VALVARIABasicScreensResource.TextCutTagColumn);
        }

        /// <summary>
        /// create dictionary for every cuts and set all mapped property items' IsChecked to true except "DBAL"
        /// </summary>
        private void CreateDefaultPropertyCutMap()
        {
            // init all selected property items' IsChecked value as true
            foreach (string cutCode in this.CutCrudeObject.CutInfoList.Select(x => x.PIMSCutCode))
            {
                if (this.CutCrudeObject.PropertyCutTableInfoDic.ContainsKey(cutCode))
                {
                    continue;
                }

                foreach (string tag in this.MappedPropertyTags)
                {
                    IValvariaPropertyCutTableInfo prop = this.CutCrudeObject.CreatePropertyCutTableInfo(cutCode, tag);

                    // this tag is default unchecked
                    if (tag != "DBAL")
                    {
                        prop.IsChecked = true;
                    }
                }
            }

            // update view
            this.PropertyCutMapViewModel.BuildData();
        }
    }
}
