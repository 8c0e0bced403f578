/*
 * Backs an editable grid of the buy table in the current case's PIMS tables. Each row holds one
 * buy entry's code, its text and one numeric column per specification key of the first entry. A
 * grid edit travels from RawData's change notification into UpdateChangeToEngine, which writes the
 * parsed value into the matching BuySpecify entry, and then into Validate, which refreshes status,
 * the warning text and a validation event. Crude map events add, rename, retag or remove entries
 * and patch RawData in place, while the build event rebuilds the whole grid through BuildData.
 * Validity counts only entries not taken from PIMS, and UpdateToPims copies newly added entries of
 * that kind as crudes into the first PIMS supply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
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
using PSCMessageContract;
using DataTable = BelneLia.TorroRex.GridControls.DataTable;
using BelneLia.TorroRex.UI;
using System.Windows.Data;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The specification keys of BuySpecify are the localized header strings below, so the same
    /// texts serve as grid column headers, dictionary keys for lookups and property names sent to
    /// PIMS.
    /// </summary>
    public class VALVARIAPimsBuyTableViewModel : VALVARIAPimsBaseViewModel
    {
        #region fields

        /// <summary>
        /// Grid built by BuildBindingData; it is null when the case has no buy entries, and each
        /// style step checks for that.
        /// </summary>
        private DataTable _table;
        /// <summary>
        /// Cached on first use by the ValvariaUnitTable property.
        /// </summary>
        private IValvariaUnitTable _valvariaUnitTable;
        private string _warningMessage;
        /// <summary>
        /// Cached on first use by the ValvariaOptions property; IsEnable resolves its own instance
        /// on every read instead.
        /// </summary>
        private IValvariaOptions _valvariaOptions;

        #endregion

        #region screen text proerties

        /// <summary>
        /// Header of the read-only text column; the other texts name both value columns and
        /// BuySpecify keys.
        /// </summary>
        private string HeaderText
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyText;
            }
        }
        /// <summary>
        /// Key of the lower bound; together with Max and Cost it decides whether a non-PIMS entry
        /// counts as complete.
        /// </summary>
        public string Min
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyMin;
            }
        }
        public string Max
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyMax;
            }
        }
        public string Fix
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyFix;
            }
        }
        public string Cost
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyCost;
            }
        }
        public string IPrice
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyIPrice;
            }
        }
        public string Wgt
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyWGT;
            }
        }
        /// <summary>
        /// Key whose value shows blank in the grid when it equals PimsEmptyValue, and which is cast
        /// to int when sent to PIMS.
        /// </summary>
        public string Group
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyGroup;
            }
        }
        /// <summary>
        /// Key whose value goes through GetUILiqFromEngine before it is sent to PIMS as the crude's
        /// Liquid field.
        /// </summary>
        public string Liq
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyLIQ;
            }
        }
        /// <summary>
        /// Key filled from the assay's whole-crude density in the API unit when a crude is added to
        /// the map.
        /// </summary>
        public string API
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuyAPI;
            }
        }
        public string SPG
        {
            get
            {
                return VALVARIABasicScreensResource.ColumnHeaderBuySPG;
            }
        }

        #endregion

        #region regist events

        /// <summary>
        /// Each subscription here has a matching Unsubscribe in UnregisterEvents, and a handler
        /// added to one list must be added to the other, or it stays attached after unregistering.
        /// </summary>
        protected override void RegisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>().Subscribe(CrudeMapUpdatedEventHandler);
            aggregator.GetEvent<VALVARIAPimsGetBuyTableIsValidEvent>().Subscribe(GetBuyTableIsValidEventHandler);
            aggregator.GetEvent<VALVARIAPimsValidateBuyTableEvent>().Subscribe(ValidateBuyTableEventHandler);
            aggregator.GetEvent<VALVARIAPimsUpdateBuyToPimsEvent>().Subscribe(UpdateBuyToPimsEventHandler);
            aggregator.GetEvent<VALVARIABuildBuyEvent>().Subscribe(BuildBuyEventHandler);
        }

        protected override void UnregisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAPimsCrudeMapUpdatedEvent>().Unsubscribe(CrudeMapUpdatedEventHandler);
            aggregator.GetEvent<VALVARIAPimsGetBuyTableIsValidEvent>().Unsubscribe(GetBuyTableIsValidEventHandler);
            aggregator.GetEvent<VALVARIAPimsValidateBuyTableEvent>().Unsubscribe(ValidateBuyTableEventHandler);
            aggregator.GetEvent<VALVARIAPimsUpdateBuyToPimsEvent>().Unsubscribe(UpdateBuyToPimsEventHandler);
            aggregator.GetEvent<VALVARIABuildBuyEvent>().Unsubscribe(BuildBuyEventHandler);
        }

        #endregion

        /// <summary>
        /// Rows behind the grid. BuildBindingData clears and refills it, the crude map handlers
        /// add, replace or remove records, and its PropertyChanged carries grid edits to the
        /// engine.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        /// <summary>
        /// The field initializer creates RawData before this body runs, so the handler can attach
        /// here.
        /// </summary>
        public VALVARIAPimsBuyTableViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            Type = "VALVARIAPimsBuyTableViewModel";
            Name = "PIMSBuyTable";

            // Removing before adding keeps at most one attachment of RawData_PropertyChanged.
            UnsubscribePropertyChanged();
            SubscribePropertyChanged();
        }

        /// <summary>
        /// Built anew on every read, so the node icon follows the current validity; values assigned
        /// to the setter are dropped.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                var config = new VALVARIANodeConfig { MainFactoryKey = "AFAMPIMSBuyTableScreenFactory" };
                config.MainSubject = new VALVARIAScreenSubject { ViewModel = this };
                config.NodeDisplayText = VALVARIABasicScreensResource.TextPimsBuyTableNode;
                // Entries taken from PIMS do not affect the icon, because GetIsValid ignores them.
                Boolean tempIsValid = GetIsValid();
                ImageSource tempImagePath = null;
                if (!tempIsValid)
                {
                    tempImagePath = ImageResources.StatusInComplete16;
                }
                else
                {
                    tempImagePath = ImageResources.StatusComplete16;
                }
                config.Image = tempImagePath;
                return config;
            }
            set
            {
            }
        }

        /// <summary>
        /// Disables the node only in the RecutMix run mode; every other mode enables it.
        /// </summary>
        public override Boolean IsEnable
        {
            get
            {
                IValvariaOptions tempOption = this.UnityContainer.Resolve<IValvariaOptions>();

                if (tempOption.RunMode == VALVARIARunMode.RecutMix)
                {
                    return false;
                }

                return true;
            }
        }

        private VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            set
            {
                _rawData = value;
            }
        }

        /// <summary>
        /// The setter clears the outgoing table through ClearByGalvara before storing the new one
        /// and raising the change for Table.
        /// </summary>
        public DataTable Table
        {
            get
            {
                return _table;
            }
            set
            {
                _table.ClearByGalvara();

                _table = value;
                RaisePropertyChanged("Table");
            }
        }

        /// <summary>
        /// Resolved from the document's current case on every read, so it follows a case switch; no
        /// result is cached.
        /// </summary>
        private IValvariaPIMSTables PimsTable
        {
            get
            {
                return UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            }
        }

        /// <summary>
        /// Opens an unnamed case when none is current. Returns null when no document resolves or a
        /// new case cannot be created.
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                IValvariaCase valvariaCase = null;
                IValvariaDocument document = this.UnityContainer.Resolve<IValvariaDocument>();
                if (document != null)
                {
                    valvariaCase = document.GetCurrentCase();
                    //if there is no case open, create it
                    if (valvariaCase == null)
                    {
                        if (document.CreateNewCase(String.Empty))
                        {
                            valvariaCase = document.GetCurrentCase();
                        }
                    }
                }
                return valvariaCase;
            }
        }

        /// <summary>
        /// Resolved once and reused by AddBuySpecifyApiOrSpg for its unit conversions.
        /// </summary>
        public IValvariaUnitTable ValvariaUnitTable
        {
            get
            {
                if (_valvariaUnitTable == null)
                {
                    _valvariaUnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                }

                return _valvariaUnitTable;
            }
        }

        #region PropertyChanged

        private void SubscribePropertyChanged()
        {
            RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);
        }

        private void UnsubscribePropertyChanged()
        {
            RawData.PropertyChanged -= new PropertyChangedEventHandler(RawData_PropertyChanged);
        }

        public ControlTemplate ColumnTemplate { get; set; }

        #endregion

        /// <summary>
        /// Table must exist before SetStyle looks up its rows, and Validate refreshes status and
        /// warning for the freshly loaded entries.
        /// </summary>
        public override void BuildData()
        {
            Table = BuildBindingData();

            Validate();

            SetStyle();
        }

        //build the layout and data
        private BindingDataTable BuildBindingData()
        {
            // Clearing first drops the records of an earlier build, so the early return below
            // leaves RawData empty and Table null.
            RawData.Clear(); //clear the raw data, very important

            if (PimsTable == null || PimsTable.BuyTable == null || PimsTable.BuyTable.Count == 0)
            {
                return null;
            }

            //when the buy specify is deleted, the grid should also remove the data.
            //the binding data table has a binding to the RawData, so the grid will automaticly remove data after Raw data is changed

            BindingDataTable tempTable = new BindingDataTable(CreateBindingFields(GetHeaders()));

            // Each record holds the code at position 0, the text at position 1 and then one value
            // per BuySpecify entry in that dictionary's own order. This order must line up with
            // the headers taken from the first entry's keys.
            PimsTable.BuyTable.ToList().ForEach(buyInfo =>
                {
                    VALVARIADataRecord tempRecord = new VALVARIADataRecord();
                    tempRecord.DataColumns.Add(buyInfo.PIMSAssayCode);
                    tempRecord.DataColumns.Add(buyInfo.BuyTableText);
                    if (buyInfo.BuySpecify != null)
                    {
                        foreach (var specifyInfo in buyInfo.BuySpecify)
                        {
                            object value = null;
                            // A null from the engine service shows as an empty cell. For Group,
                            // PimsEmptyValue also shows as empty, so a Group of 5 shows 5 while an
                            // unset Group shows blank.
                            var tempDouble = VALVARIARecutUIEngineService.Buy.GetUIDoubleValueFromEngine(specifyInfo.Value);
                            if (tempDouble == null)
                            {
                                value = string.Empty;
                            }
                            else
                            {
                                if (specifyInfo.Key == Group)
                                {
                                    if (tempDouble == VALVARIAPreDefineValue.PimsEmptyValue)
                                    {
                                        value = string.Empty;
                                    }
                                    else
                                    {
                                        value = tempDouble;
                                    }
                                }
                                else
                                {
                                    value = tempDouble;
                                }
                            }
                            
                            tempRecord.DataColumns.Add(value);
                        }
                    }
                    // The code is kept both in position 0 and in the tag object, and later lookups
                    // match records by position 0.
                    VALVARIADataTag tag = new VALVARIADataTag { CustomizedObject = buyInfo.PIMSAssayCode };
                    tempRecord.Tag = tag;
                    RawData.DataRecords.Add(tempRecord);
                }
            );

            // Binding the grid to RawData.DataRecords lets later additions, replacements and
            // removals in that list reach the grid without a rebuild.
            tempTable.ItemsSource = RawData.DataRecords;

            return tempTable;
        }

        /// <summary>
        /// Produces two fixed read-only columns followed by one editable, non-sortable double
        /// column per header, each bound by an index path. Headers Min, Max and Cost give paths
        /// [2], [3] and [4] after the tag and text columns.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields(IEnumerable<String> headers)
        {
            List<BindingDataColumn> res = new List<BindingDataColumn>();

            var tempTag = new BindingDataColumn(VALVARIAPimsHostWrapperUtility.GetGridCtrlBindingPath(VALVARIAPimsBuyTableColIndexes.Tag))
                {
                    Header = string.Empty,
                    DefaultDataType = DataRow.StringType,
                    Tag = null,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    Width = 80,
                    IsReadOnly = true
                };
            res.Add(tempTag);

            var tempText = new BindingDataColumn(VALVARIAPimsHostWrapperUtility.GetGridCtrlBindingPath(VALVARIAPimsBuyTableColIndexes.Text))
            {
                Header = HeaderText,                
                DefaultDataType = DataRow.StringType,
                Tag = null,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                Width = 120,
                IsReadOnly = true
            };
            res.Add(tempText);

            // Starts at 2 because the tag and text columns take record positions 0 and 1.
            Int32 index = 2;
            foreach (var header in headers)
            {
                var temp = new BindingDataColumn(String.Format("[{0}]", index))
                {
                    Header = header,                    
                    DefaultDataType = DataRow.Double,
                    Tag = null,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    CanSorting = false,
                    Width = 70
                };
                res.Add(temp);

                index++;
            }

            return res;
        }

        /// <summary>
        /// Headers come only from the first entry's BuySpecify keys; the list is empty when there
        /// are no entries.
        /// </summary>
        private IEnumerable<String> GetHeaders()
        {
            List<String> res = new List<String>();

            if (PimsTable != null && PimsTable.BuyTable != null 
                && PimsTable.BuyTable != null && PimsTable.BuyTable.Count != 0)
            {
                res = PimsTable.BuyTable.First().BuySpecify.Keys.ToList();
            }
                        
            return res;
        }

        /// <summary>
        /// Carries one grid edit into the engine and then revalidates.
        /// </summary>
        void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 'Item[]' is the indexer-wide change name and names no single column, so it is
            // ignored.
            if (e.PropertyName == "Item[]")
            {
                return;
            }

            // The property name is turned into a column index so that it can be compared with
            // VALVARIAPimsBuyTableColIndexes.
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            VALVARIADataRecord mainDR = sender as VALVARIADataRecord;

            if (mainDR == null)
            {
                return;
            }

            // Code and text cells are read-only in the grid and are also rewritten by
            // OnAssayPIMSTagChanged; changes to them are never written back.
            if (index == VALVARIAPimsBuyTableColIndexes.Tag)
            {
                return;
            }

            if (index == VALVARIAPimsBuyTableColIndexes.Text)
            {
                return;
            }

            UpdateChangeToEngine(index, mainDR);

            Validate();
        }

        /// <summary>
        /// Finds the buy entry by the code in the record's tag column and writes the parsed cell
        /// into the key picked by the column index. The index constants must match the order in
        /// which BuySpecify keys appear as columns, or the value lands under another key.
        /// </summary>
        private void UpdateChangeToEngine(int index, VALVARIADataRecord dr)
        {
            int tagIndex = VALVARIAPimsBuyTableColIndexes.Tag;
            String tag = dr[tagIndex] as string;

            if (PimsTable == null || PimsTable.BuyTable == null)
            {
                return;
            }

            var buyInfo = PimsTable.BuyTable.FirstOrDefault(x => x.PIMSAssayCode == tag);

            if (buyInfo == null)
            {
                return;
            }

            if (buyInfo.BuySpecify == null)
            {
                return;
            }

            // The cell is read as a string, and ParseString turns it into the double that gets
            // stored.
            double dv = VALVARIAPimsHostWrapperUtility.ParseString(dr[index] as string);

            if (index == VALVARIAPimsBuyTableColIndexes.Min)
            {
                string buyName = Min;
                SetBuySepcify(buyInfo, buyName, dv);
            }
            else if (index == VALVARIAPimsBuyTableColIndexes.Max)
            {
                string buyName = Max;
                SetBuySepcify(buyInfo, buyName, dv);
            }
            else if (index == VALVARIAPimsBuyTableColIndexes.Fix)
            {
                string buyName = Fix;
                SetBuySepcify(buyInfo, buyName, dv);
            }
            else if (index == VALVARIAPimsBuyTableColIndexes.Cost)
            {
                string buyName = Cost;
                SetBuySepcify(buyInfo, buyName, dv);
            }
            else if (index == VALVARIAPimsBuyTableColIndexes.IPrice)
            {
                string buyName = IPrice;
                SetBuySepcify(buyInfo, buyName, dv);
            }
            else if (index == VALVARIAPimsBuyTableColIndexes.WGT)
            {
                string buyName = Wgt;
                SetBuySepcify(buyInfo, buyName, dv);
            }
            else if (index == VALVARIAPimsBuyTableColIndexes.Group)
            {
                string buyName = Group;
                SetBuySepcify(buyInfo, buyName, dv);
            }
            else if (index == VALVARIAPimsBuyTableColIndexes.LIQ)
            {
                string buyName = Liq;
                SetBuySepcify(buyInfo, buyName, dv);
            }
            else if (index == VALVARIAPimsBuyTableColIndexes.API)
            {
                string buyName = API;
                SetBuySepcify(buyInfo, buyName, dv);
            }
            else if (index == VALVARIAPimsBuyTableColIndexes.SPG)
            {
                string buyName = SPG;
                SetBuySepcify(buyInfo, buyName, dv);
            }

            // The entry is marked dirty after any edit to a data column, even when no branch above
            // matched the index.
            buyInfo.SetBuyTableDirty();
        }

        /// <summary>
        /// Only overwrites an existing key; an unknown key is ignored rather than added, so an edit
        /// never grows the column set.
        /// </summary>
        private static void SetBuySepcify(IValvariaCutCrudesBuyTable buyInfo, string buyKey, double buyValue)
        {
            if (buyInfo == null || buyInfo.BuySpecify == null)
            {
                return;
            }

            if (!buyInfo.BuySpecify.ContainsKey(buyKey))
            {
                return;
            }

            buyInfo.BuySpecify[buyKey] = buyValue;
        }

        /// <summary>
        /// Raises a change only when the text differs, so an unchanged warning causes no view
        /// update.
        /// </summary>
        public String WarningMessage
        {
            get
            {
                return _warningMessage;
            }
            set
            {
                if (_warningMessage != value)
                {
                    _warningMessage = value;
                    RaisePropertyChanged("WarningMessage");
                }
            }
        }

        /// <summary>
        /// Status is raised first, then the warning text is set, and then the validation event is
        /// published for other screens.
        /// </summary>
        private void Validate()
        {
            RaiseStatusChanged();

            WarningMessage = GetWarningMessage();

            PublishValidateRecutEvent();
        }

        /// <summary>
        /// Valid when the table has entries and no non-PIMS entry is incomplete. For three entries,
        /// two from PIMS and one not from PIMS with Cost NaN, the result is false.
        /// </summary>
        private Boolean GetIsValid()
        {
            if (PimsTable.BuyTable == null || PimsTable.BuyTable.Count == 0)
            {
                return false;
            }

            var uncompletedBuyInfos = GetNotPimsIncompletedBuyInfos();

            if (uncompletedBuyInfos == null || uncompletedBuyInfos.Count == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns non-PIMS entries minus the complete ones, so an entry with no BuySpecify or
        /// lacking Min, Max or Cost counts as incomplete.
        /// </summary>
        private List<IValvariaCutCrudesBuyTable> GetNotPimsIncompletedBuyInfos()
        {
            var notPimsBuyInfos = GetNotPimsBuyInfos();

            if (notPimsBuyInfos == null || notPimsBuyInfos.Count == 0)
            {
                return new List<IValvariaCutCrudesBuyTable>();
            }

            var completedBuyInfos = GetNotPimsCompletedBuyInfos();

            if (completedBuyInfos == null)
            {
                return new List<IValvariaCutCrudesBuyTable>();
            }

            return notPimsBuyInfos.Where(x => !completedBuyInfos.Contains(x)).ToList();
        }

        /// <summary>
        /// Entries created through OnCrudeMapItemAdded have IsFromPIMS set to false and so land
        /// here.
        /// </summary>
        private List<IValvariaCutCrudesBuyTable> GetNotPimsBuyInfos()
        {
            return PimsTable.BuyTable.Where(x => !x.IsFromPIMS).ToList();
        }

        /// <summary>
        /// Complete means the Min, Max and Cost keys are all present and none of them is NaN; other
        /// keys such as Fix may stay NaN.
        /// </summary>
        private List<IValvariaCutCrudesBuyTable> GetNotPimsCompletedBuyInfos()
        {
            var notPimsBuyInfos = GetNotPimsBuyInfos();

            if (notPimsBuyInfos == null || notPimsBuyInfos.Count == 0)
            {
                return new List<IValvariaCutCrudesBuyTable>();
            }
            //if Min, Max, Cost is empty, the lv row will show a warning text block

            return notPimsBuyInfos.Where(x =>
                    {
                        if (x.BuySpecify == null)
                        {
                            return false;
                        }
                        if (!x.BuySpecify.ContainsKey(Min))
                        {
                            return false;
                        }
                        if (!x.BuySpecify.ContainsKey(Max))
                        {
                            return false;
                        }
                        if (!x.BuySpecify.ContainsKey(Cost))
                        {
                            return false;
                        }

                        if (!Double.IsNaN(x.BuySpecify[Min])
                            && !Double.IsNaN(x.BuySpecify[Max])
                            && !Double.IsNaN(x.BuySpecify[Cost]))
                        {
                            return true;
                        }

                        return false;
                    }
                ).ToList();
        }

        /// <summary>
        /// Joins the incomplete codes with commas into the localized warning format, so codes A and
        /// B give 'A,B'. The comma test compares against the last code's value, which works because
        /// the list holds no duplicates.
        /// </summary>
        private String GetWarningMessage()
        {
            var incompAssayCodes = GetIncompletedAssayCodes();

            if (incompAssayCodes == null || incompAssayCodes.Count == 0)
            {
                return String.Empty;
            }

            StringBuilder message = new StringBuilder();

            incompAssayCodes.ToList().ForEach(x =>
                {
                    message.Append(x);
                    if (x != incompAssayCodes.Last())
                    {
                        message.Append(",");
                    }
                });

            return String.Format(VALVARIABasicScreensResource.TextWarningMessageForBuyMissValue, message.ToString());
        }

        /// <summary>
        /// Names only entries that have all three keys with a NaN among them. An incomplete entry
        /// that misses a key or has no BuySpecify makes GetIsValid false without being named here.
        /// The Contains check keeps each code once.
        /// </summary>
        private List<String> GetIncompletedAssayCodes()
        {
            List<String> incompAssayNames = new List<String>();
            
            var uncompletedBuyInfos = GetNotPimsIncompletedBuyInfos();

            if (uncompletedBuyInfos == null || uncompletedBuyInfos.Count == 0)
            {
                return new List<String>();
            }

            uncompletedBuyInfos.ToList().ForEach(buyInfo =>
                {
                    if (buyInfo.BuySpecify == null)
                    {
                        return;
                    }

                    if (!buyInfo.BuySpecify.ContainsKey(Min) ||
                        !buyInfo.BuySpecify.ContainsKey(Max) ||
                        !buyInfo.BuySpecify.ContainsKey(Cost))
                    {
                        return;
                    }

                    if (Double.IsNaN(buyInfo.BuySpecify[Min]) ||
                        Double.IsNaN(buyInfo.BuySpecify[Max]) ||
                        Double.IsNaN(buyInfo.BuySpecify[Cost]))
                    {
                        if (!incompAssayNames.Contains(buyInfo.PIMSAssayCode))
                        {
                            incompAssayNames.Add(buyInfo.PIMSAssayCode);
                        }
                    }
                }
            );

            return incompAssayNames;
        }

        #region style

        private void SetStyle()
        {
            SetReadonly();
            SetReadonlyBackground();
        }

        /// <summary>
        /// PIMS rows are locked before non-PIMS rows are unlocked; the two sets do not overlap
        /// because they split on IsFromPIMS.
        /// </summary>
        private void SetReadonly()
        {
            SetReadonlyForPimsRows();

            SetReadonlyForNonPimsRows();
        }

        /// <summary>
        /// Locks every cell of rows whose code matches an entry taken from PIMS; rows with no
        /// matching entry are left as they are.
        /// </summary>
        private void SetReadonlyForPimsRows()
        {
            if (Table == null || Table.Rows == null || Table.Columns == null)
            {
                return;
            }

            Table.Rows.Where(row =>
                {
                    // The tag cell's value is matched as a string against the entry codes.
                    string tagValue = row[VALVARIAPimsBuyTableColIndexes.Tag].Value as string;
                    var buyInfo = PimsTable.BuyTable.FirstOrDefault(x => x.PIMSAssayCode == tagValue);

                    if (buyInfo == null)
                    {
                        return false;
                    }

                    return buyInfo.IsFromPIMS;
                }
            ).ToList().ForEach(row =>
                {
                    Table.Columns.ToList().ForEach(col =>
                        {
                            row[col].IsReadOnly = true;
                        }
                    );
                }
            );
        }

        /// <summary>
        /// Unlocks each value cell of the non-PIMS rows, while the tag and text columns, found by
        /// column position, stay read-only.
        /// </summary>
        private void SetReadonlyForNonPimsRows()
        {
            if (Table == null || Table.Rows == null || Table.Columns == null)
            {
                return;
            }

            var notPimsBuyInfos = GetNotPimsBuyInfos();

            if (notPimsBuyInfos == null || notPimsBuyInfos.Count == 0)
            {
                return;
            }

            if (Table == null || Table.Rows == null)
            {
                return;
            }

            int tagIndex = VALVARIAPimsBuyTableColIndexes.Tag;
            int textIndex = VALVARIAPimsBuyTableColIndexes.Text;
            var rows = Table.Rows.Where(row =>
            {
                string tagValue = row[tagIndex].Value as string;
                var tempBuyInfo = notPimsBuyInfos.FirstOrDefault(x => x.PIMSAssayCode == tagValue);
                if (tempBuyInfo != null)
                {
                    return true;
                }
                return false;
            });

            if (rows == null || rows.Count() == 0)
            {
                return;
            }

            rows.ToList().ForEach(row =>
            {
                Table.Columns.ToList().ForEach(col =>
                {
                    // The position in Table.Columns is compared with the record index constants,
                    // which holds because CreateBindingFields adds the tag and text columns first.
                    int index = Table.Columns.IndexOf(col);
                    if (index == tagIndex)
                    {
                        return;
                    }
                    if (index == textIndex)
                    {
                        return;
                    }
                    row[col].IsReadOnly = false;
                });
            });
        }

        private void SetReadonlyBackground()
        {
            if (Table == null)
            {
                return;
            }

            Table.SetReadonlyBackground();
        }

        #endregion

        #region Event handlers

        //when crude map changed, need to update buy table
        void CrudeMapUpdatedEventHandler(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            // Without a buy table or event items the event is ignored entirely, with no
            // revalidation.
            if (PimsTable == null || PimsTable.BuyTable == null)
            {
                return;
            }

            if (e == null || e.Items == null)
            {
                return;
            }

            // Every case except AssayPIMSTagChanged revalidates and restyles, since the set of
            // non-PIMS rows or their completeness may have changed.
            switch (e.UpdateType)
            {
                case VALVARIAPimsCrudeMapUpdateType.AssayNameChanged:
                    OnAssayNameAndAssayStatusChanged(e);
                    Validate();
                    SetStyle();
                    break;
                case VALVARIAPimsCrudeMapUpdateType.AddedToCrudeMap:
                    OnCrudeMapItemAdded(e);
                    Validate();
                    SetStyle();
                    break;
                case VALVARIAPimsCrudeMapUpdateType.RemovedFromCrudeMap:
                    OnCrudeMapItemRemoved(e);
                    Validate();
                    SetStyle();
                    break;
                case VALVARIAPimsCrudeMapUpdateType.AssayPIMSTagChanged:
                    // The code is renamed in the buy row and its grid row without revalidating or
                    // restyling the table.
                    OnAssayPIMSTagChanged(e);
                    break;
                default:
                    Validate();
                    SetStyle();
                    break;
            }
        }

        /// <summary>
        /// Rows are matched by their text to the assay name, because the code itself is what is
        /// changing here. The grid row is found by the old code and given the new one, so later
        /// edits of the row still find its buy row.
        /// </summary>
        private void OnAssayPIMSTagChanged(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            e.Items.ToList().ForEach(item =>
                {
                    var buyInfo = PimsTable.BuyTable.FirstOrDefault(x => x.BuyTableText == item.AssayName);

                    if (buyInfo == null)
                    {
                        return;
                    }

                    // The record is looked up before the next line replaces the code, because
                    // records are matched by the old code at position 0.
                    var dr = RawData.DataRecords.FirstOrDefault(r => String.Equals(buyInfo.PIMSAssayCode, r.DataColumns[0].ToString()));
                    buyInfo.PIMSAssayCode = item.CrudeCode;
                    if (dr != null)
                    {
                        // RawData_PropertyChanged returns early for the tag column, so a
                        // notification from this write reaches no engine update.
                        dr[VALVARIAPimsBuyTableColIndexes.Tag] = item.CrudeCode;
                        dr.Tag = new VALVARIADataTag { CustomizedObject = item.CrudeCode };
                    }
                }
            );
        }

        /// <summary>
        /// Renames each entry found by code; items with no matching entry are skipped.
        /// </summary>
        private void OnAssayNameAndAssayStatusChanged(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            e.Items.ToList().ForEach(item =>
                {
                    var buyInfo = PimsTable.BuyTable.FirstOrDefault(x => x.PIMSAssayCode == item.CrudeCode);

                    if (buyInfo == null)
                    {
                        return;
                    }

                    buyInfo.BuyTableText = item.AssayName;
                }
            );
        }

        /// <summary>
        /// For each item, finds or creates the entry, marks it as not from PIMS and fills missing
        /// keys. It then sets Min to 0, loads API, SPG and the SCE values, and shows the entry as a
        /// grid record.
        /// </summary>
        private void OnCrudeMapItemAdded(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            e.Items.ToList().ForEach(item =>
            {
                var buyInfo = PimsTable.BuyTable.FirstOrDefault(x => x.PIMSAssayCode == item.CrudeCode);

                //add the buy item to pims table, do not add any buy items from buy table
                if (buyInfo == null)
                {
                    buyInfo = PimsTable.CreateBuyTable(item.CrudeCode);
                }

                buyInfo.BuyTableText = item.AssayName;

                // Marking it as non-PIMS makes it count toward validity and become editable in
                // SetStyle.
                buyInfo.IsFromPIMS = false;

                AddBuySpecify(buyInfo);

                SetMinByDefault(buyInfo);

                // These returns leave the lambda for this item only, before the record is built,
                // so that item gets no grid record here.
                if (ValvariaCase == null)
                {
                    return;
                }

                IValvariaAssay assay = ValvariaCase.FindAssay(item.AssayName);

                if (assay == null)
                {
                    return;
                }

                //get api and spg from sdb by the engine
                var buySpecifyKey = API;

                // The same assay density is read twice, first in API and then in SG_60/60, each
                // into its own key.
                var buySpecifyUnit = "API";
                AddBuySpecifyApiOrSpg(buyInfo, buySpecifyKey, assay, buySpecifyUnit);

                buySpecifyKey = SPG;
                buySpecifyUnit = "SG_60/60";
                AddBuySpecifyApiOrSpg(buyInfo, buySpecifyKey, assay, buySpecifyUnit);

                #region update SCE info

                // Min and Max both take the SCE quality and Cost takes its price; this runs after
                // SetMinByDefault, so it can replace that 0.
                if (item.Sce != null)
                {
                    buyInfo.UpdateSpecifyInfo(Min, item.Sce.Quality);
                    buyInfo.UpdateSpecifyInfo(Max, item.Sce.Quality);
                    buyInfo.UpdateSpecifyInfo(Cost, item.Sce.Price);
                }
                #endregion

                #region build the data

                VALVARIADataRecord tempRecord = new VALVARIADataRecord();
                tempRecord.DataColumns.Add(buyInfo.PIMSAssayCode);
                tempRecord.DataColumns.Add(buyInfo.BuyTableText);
                if (buyInfo.BuySpecify != null)
                {
                    foreach (var specifyInfo in buyInfo.BuySpecify)
                    {
                        // Unlike BuildBindingData, values are added as returned, without turning a
                        // null or an empty Group into an empty string.
                        var tempDouble = VALVARIARecutUIEngineService.Buy.GetUIDoubleValueFromEngine(specifyInfo.Value);
                        tempRecord.DataColumns.Add(tempDouble);
                    }
                }
                VALVARIADataTag tag = new VALVARIADataTag { CustomizedObject = buyInfo.PIMSAssayCode };
                tempRecord.Tag = tag;
                // A grid row already shown for the code is replaced in place, so the row is not
                // shown twice.
                var oldRecord = RawData.DataRecords.FirstOrDefault(r => String.Equals(buyInfo.PIMSAssayCode, r.DataColumns[0].ToString()));
                if (oldRecord != null)
                {
                    RawData.DataRecords[RawData.DataRecords.IndexOf(oldRecord)] = tempRecord;
                }
                else
                {
                    RawData.DataRecords.Add(tempRecord);
                }

                #endregion
            });
        }

        /// <summary>
        /// Adds, as NaN, each key of the first entry that this entry lacks, so new entries share
        /// the first entry's columns; values already present stay as they are.
        /// </summary>
        private void AddBuySpecify(IValvariaCutCrudesBuyTable buyInfo)
        {
            if (PimsTable == null || PimsTable.BuyTable == null || PimsTable.BuyTable.Count == 0)
            {
                return;
            }

            IValvariaCutCrudesBuyTable tempBuyInfo = PimsTable.BuyTable.First();

            if (tempBuyInfo.BuySpecify == null)
            {
                return;
            }

            tempBuyInfo.BuySpecify.Keys.ToList().ForEach(key =>
                    {
                        if (!buyInfo.BuySpecify.ContainsKey(key))
                        {
                            buyInfo.BuySpecify.Add(key, double.NaN);
                        }
                    }
                );
        }

        /// <summary>
        /// Starting Min at 0 means a new entry needs only Max and Cost to become complete.
        /// </summary>
        private void SetMinByDefault(IValvariaCutCrudesBuyTable buyInfo)
        {
            if (buyInfo == null || buyInfo.BuySpecify == null)
            {
                return;
            }

            if (!buyInfo.BuySpecify.ContainsKey(Min))
            {
                return;
            }

            //Initializes the Min specification.
            buyInfo.BuySpecify[Min] = 0;
        }

        /// <summary>
        /// Reads the assay's whole-crude StdLiquidDensity in the given unit and stores it under the
        /// key, creating the dictionary and the key as needed; any existing value is overwritten.
        /// </summary>
        private void AddBuySpecifyApiOrSpg(IValvariaCutCrudesBuyTable buyInfo, 
            string buySpecifyKey, IValvariaAssay assay, string unit)
        {
            if (buyInfo == null)
            {
                return;
            }

            if (assay == null)
            {
                return;
            }

            double value = VALVARIAPimsHostWrapperUtility.GetWholeCrudeProperty(assay, "StdLiquidDensity", null, ValvariaUnitTable, unit);
            if (buyInfo.BuySpecify == null)
            {
                buyInfo.BuySpecify = new Dictionary<string, double>();
            }
            if (!buyInfo.BuySpecify.ContainsKey(buySpecifyKey))
            {
                buyInfo.BuySpecify.Add(buySpecifyKey, double.NaN);
            }
            buyInfo.BuySpecify[buySpecifyKey] = value;
        }

        /// <summary>
        /// Removes the entry by code and the grid record carrying the same code; items with no
        /// matching entry leave RawData untouched.
        /// </summary>
        private void OnCrudeMapItemRemoved(VALVARIAPimsCrudeMapUpdatedEventArgs e)
        {
            e.Items.ToList().ForEach(item =>
                {
                    var buyInfo = PimsTable.BuyTable.FirstOrDefault(x => x.PIMSAssayCode == item.CrudeCode);

                    if (buyInfo == null)
                    {
                        return;
                    }

                    // buyInfo was read before the removal, so its code is still at hand for the
                    // record lookup below.
                    PimsTable.RemoveBuyTable(item.CrudeCode);

                    //remove the row from raw data
                    var dr = RawData.DataRecords.FirstOrDefault(r => String.Equals(buyInfo.PIMSAssayCode, r.DataColumns[0].ToString()));
                    if (dr != null)
                    {
                        RawData.DataRecords.Remove(dr);
                    }
                }
            );
        }

        /// <summary>
        /// Answers the request through the event args rather than through a return value.
        /// </summary>
        private void GetBuyTableIsValidEventHandler(VALVARIAPimsGetBuyTableIsValidEventArgs e)
        {
            e.IsValid = GetIsValid();
        }

        private void ValidateBuyTableEventHandler(VALVARIAPimsValidateBuyTableEventArgs e)
        {
            Validate();
            SetStyle();
        }

        void UpdateBuyToPimsEventHandler(VALVARIAPimsUpdateBuyToPimsEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            UpdateToPims(e.AddedCrudeTags);
        }

        #endregion

        private IValvariaOptions ValvariaOptions
        {
            get
            {
                if (_valvariaOptions == null)
                {
                    _valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                }

                return _valvariaOptions;
            }
        }

        private VALVARIAPscBuilder PscBuilder { get; set; }

        /// <summary>
        /// Updates to pims.
        /// Only update the buy tables the engine changes, because the data change.
        /// </summary>
        /// <param name="addedCrudeTags">The added crude tags.</param>
        private void UpdateToPims(List<string> addedCrudeTags)
        {
            Supplies supplies = AFAMPIMSServiceProxy.GetSupplies();
            if (supplies == null || supplies.Count == 0)
            {
                return;
            }

            // Only the first supply receives new crudes, but SetSupplies writes the whole list
            // back.
            var firstSupply = supplies.FirstOrDefault();
            if (firstSupply == null)
            {
                return;
            }

            // Returning here skips SetSupplies, so nothing is sent to the service.
            if (PimsTable == null || PimsTable.BuyTable == null)
            {
                return;
            }

            AddCrudesToPims(firstSupply, addedCrudeTags);
            AFAMPIMSServiceProxy.Proxy.SetSupplies(supplies);
        }

        private void AddCrudesToPims(Supply firstSupply, List<string> addedCrudeTags)
        {
            // A null or empty tag list leaves the supply's crudes as they were.
            if (addedCrudeTags == null || addedCrudeTags.Count() == 0)
            {
                return;
            }

            var existingCruds = firstSupply.Crudes.ToList();
            if (existingCruds == null)
            {
                return;
            }

            // Only non-PIMS entries whose code is in addedCrudeTags are added, and a code that
            // already names a crude is skipped. With tags C1 and C2 and C1 already present, only
            // C2 is added.
            PimsTable.BuyTable.Where(x => !x.IsFromPIMS
                    && addedCrudeTags.Contains(x.PIMSAssayCode)).ToList().
                        ForEach(buyInfo =>
                            {
                                #region if the crude already exit, do not add
                                var crudeExists = existingCruds.FirstOrDefault(x => x.Name == buyInfo.PIMSAssayCode);
                                if (crudeExists != null)
                                {
                                    return;
                                }
                                #endregion
                                Crude newCrude = GetAddedPimsCrude(buyInfo);
                                existingCruds.Add(newCrude);
                            }
                        );
            // The list is assigned back because ToList made it as a copy of firstSupply.Crudes.
            firstSupply.Crudes = existingCruds;
        }

        /// <summary>
        /// Gets the added pims crude.
        /// </summary>
        /// <param name="buyInfo">The buy info.</param>
        /// <returns></returns>
        private Crude GetAddedPimsCrude(IValvariaCutCrudesBuyTable buyInfo)
        {
            Crude newCrude = new Crude();
            newCrude.Name = buyInfo.PIMSAssayCode;
            newCrude.Description = buyInfo.BuyTableText;

            // Cost fields take the Min, Max, Fix, Cost and IPrice keys, and a missing or NaN value
            // goes out as PimsEmptyValue through GetValue.
            if (newCrude.Cost == null)
            {
                newCrude.Cost = new PSCAssayContract.DataValue();
            }
            newCrude.Cost.Min = GetValue(buyInfo, Min);
            newCrude.Cost.Max = GetValue(buyInfo, Max);
            newCrude.Cost.Fix = GetValue(buyInfo, Fix);
            newCrude.Cost.Value = GetValue(buyInfo, Cost);
            newCrude.Cost.IPrice = GetValue(buyInfo, IPrice);

            // The double is cast to int, so any fraction is dropped: 3.7 becomes 3, and
            // PimsEmptyValue is cast the same way.
            newCrude.Group = (int)GetValue(buyInfo, Group);
            //LIQ need a UI / Miscellaneous / Engine conversion
            newCrude.Liquid =
                VALVARIARecutUIEngineService.Buy.GetUILiqFromEngine(GetValue(buyInfo, Liq));

            AddWgtApiSpgProperty(buyInfo, newCrude);
           
            return newCrude;
        }

        /// <summary>
        /// Adds the WGT API SPG property.
        /// </summary>
        /// <param name="buyInfo">The buy info.</param>
        /// <param name="newCrude">The new crude.</param>
        private void AddWgtApiSpgProperty(IValvariaCutCrudesBuyTable buyInfo, Crude newCrude)
        {
            // Replaces any properties on the crude with exactly three, named by the localized WGT,
            // API and SPG texts.
            List<Property> properties = new List<Property>();

            var wgtProperty = CreatePimsProperty(buyInfo, Wgt);
            properties.Add(wgtProperty);
            var apiProperty = CreatePimsProperty(buyInfo, API);
            properties.Add(apiProperty);
            var spgProperty = CreatePimsProperty(buyInfo, SPG);
            properties.Add(spgProperty);

            newCrude.Properties = properties;
        }

        /// <summary>
        /// The value comes from GetValue, so an unset key is sent as PimsEmptyValue.
        /// </summary>
        private Property CreatePimsProperty(IValvariaCutCrudesBuyTable buyInfo, string propName)
        {
            Property property = new Property(); 
            property.Name = propName;
            property.Value = GetValue(buyInfo, propName);
            return property;
        }

        /// <summary>
        /// Returns the stored value, or PimsEmptyValue when the entry, its dictionary or the key is
        /// missing or when the value is NaN.
        /// </summary>
        private double GetValue(IValvariaCutCrudesBuyTable buyInfo, string buySpecifyName)
        {
            if (buyInfo == null || buyInfo.BuySpecify == null)
            {
                return VALVARIAPreDefineValue.PimsEmptyValue;
            }

            if (!buyInfo.BuySpecify.ContainsKey(buySpecifyName))
            {
                return VALVARIAPreDefineValue.PimsEmptyValue;
            }

            if (Double.IsNaN(buyInfo.BuySpecify[buySpecifyName]))
            {
                return VALVARIAPreDefineValue.PimsEmptyValue;
            }

            return buyInfo.BuySpecify[buySpecifyName];
        }

        /// <summary>
        /// Rebuilds the whole grid, dropping records patched in by the crude map handlers and
        /// reloading every row from the buy table.
        /// </summary>
        void BuildBuyEventHandler(VALVARIABuildBuyEventArgs e)
        {
            //Because the changing of file has moved from the engine to the document
            //so build the data above event
            BuildData();
        }
    }
}
