/*
 * Serves as the view model for a recut branch's crude cutting results preview. Unity constructs
 * it, WPF binds to its properties, and the parent recut view model and the services drive it
 * through string commands in RunCommand. It keeps almost no branch data of its own. The current
 * case is resolved from the container on each read, and the cut crudes, recut list, cut unit and
 * sharp separation flag are asked of the parent through its RunCommand on each read. Calculation
 * and preview table building go to a swappable service, which SetService wires to this instance.
 * The fractionation model cache and the product distillation dictionaries are the shared state
 * that commands reset, fill and hand out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using SCDVisualization.SCDAccess;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Core of the crude cutting results (preview) step of a recut branch: its construction, the
    /// commands the branch and the other views send it, and the branch data it works on, taken
    /// from its parent recut view model and the current case.
    /// </summary>
    public partial class VALVARIAReCutPreviewViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Suffixes added to each assay name to form its three column headers;
        /// SetGrayBackgroundForFormulaCells finds the new-value columns by the MinusNew suffix, so
        /// header text and that check must change together.
        /// </summary>
        private const string MinusOld = " - Old";
        private const string MinusNew = " - New";
        private const string Diff = " - Diff(%)";
        /// <summary>
        /// Count of yield points; 31 points on 0..100 give a step of 100/30, about 3.333.
        /// </summary>
        private const int numYield = 31;

        /// <summary>
        /// Mass percents of a product at which its distillation curve is read: 0, 3.33 ... 100.
        /// </summary>
        private static readonly double[] YieldPoints31 = Enumerable.Range(0, numYield).Select(i => i * 100.0 / (numYield - 1)).ToArray();

        /// <summary>
        /// Replaced only by the "SetAssayValueList" command when its parameter has this type; until
        /// then it is an empty list.
        /// </summary>
        private VALVARIAReCutAssayValueList _assayValueList = new VALVARIAReCutAssayValueList();
        /// <summary>
        /// Readonly, so RawDataPreview hands out the same collection for the life of the view
        /// model.
        /// </summary>
        private readonly VALVARIADataCollection _rawDataPreview = new VALVARIADataCollection();

        /// <summary>
        /// Product distillation data of the last distillation run, keyed assay name + product:
        /// temperatures at the yield points, the yield points, flow; ProdDistNum is keyed by
        /// product. The engine fills them by reference.
        /// </summary>
        public Dictionary<string, double[]> ProdDistTemp = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> ProdDistYield = new Dictionary<string, double[]>();
        /// <summary>
        /// Handed out together with ProdDistTemp by the "GetDistTempAndFlow" command.
        /// </summary>
        public Dictionary<string, double> ProdFlow = new Dictionary<string, double>();
        /// <summary>
        /// Keyed by product alone, so a later assay's count for the same product overwrites the
        /// earlier one.
        /// </summary>
        public Dictionary<string, int> ProdDistNum = new Dictionary<string, int>();
        /// <summary>
        /// Starts as an empty string rather than null, so the bound note shows blank before any
        /// status is set.
        /// </summary>
        private string _crudeCuttingResultsStatusNote = string.Empty;

        /// <summary>
        /// Marks this constructor as the one Unity uses when it resolves the view model.
        /// </summary>
        [InjectionConstructor]
        public VALVARIAReCutPreviewViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            // Container and aggregator must be assigned before SetService below, because
            // SetService copies both into the service; moving that call up would wire the service
            // with nulls.
            _eventAggregator = eventAggregator;
            Type = "VALVARIAReCutPreviewViewModel";
            // The field is set directly, so no PropertyChanged is raised during construction; the
            // grid stays hidden until "SetCrudeCuttingResultsGridVisibility" changes it.
            _crudeCuttingResultsGridVisibility = Visibility.Collapsed;
            DiffDescription = GetDiffDescription();
            SetService(new VALVARIARecutPreviewUpdateOnePIMSTableService());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Bound properties

        public DataTable Table
        {
            get { return _table; }
            set
            {
                // Raises PropertyChanged on every set, even if the same table is set again;
                // "ClearDataTable" uses this setter to clear the grid.
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        public Visibility CrudeCuttingResultsGridVisibility
        {
            get { return _crudeCuttingResultsGridVisibility; }
            set
            {
                _crudeCuttingResultsGridVisibility = value;
                OnPropertyChanged("CrudeCuttingResultsGridVisibility");
            }
        }

        public string CrudeCuttingResultsStatusNote
        {
            get { return _crudeCuttingResultsStatusNote; }
            set
            {
                _crudeCuttingResultsStatusNote = value;
                OnPropertyChanged("CrudeCuttingResultsStatusNote");
            }
        }

        public bool IsPreviewSelected
        {
            get { return _isPreviewSelected; }
            set
            {
                _isPreviewSelected = value;
                OnPropertyChanged("IsPreviewSelected");
            }
        }

        public bool IsMessageExpandedPreview
        {
            get { return _isMessageExpandedPreview; }
            set
            {
                _isMessageExpandedPreview = value;
                OnPropertyChanged("IsMessageExpandedPreview");
            }
        }

        #endregion

        #region Branch data

        public IValvariaCase ValvariaCase
        {
            get
            {
                // Resolved again on every read, so a change of current case shows up at once; the
                // field only remembers the last answer, and every PimsTable access goes through
                // here.
                _valvariaCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
                return _valvariaCase;
            }
        }

        public IValvariaUnitTable ValvariaUnitTable
        {
            get
            {
                // Unlike ValvariaCase and ValvariaOptions, the unit table is resolved once and
                // then cached.
                if (_valvariaUnitTable == null)
                {
                    _valvariaUnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                }
                return _valvariaUnitTable;
            }
        }

        public IValvariaOptions ValvariaOptions
        {
            get { return UnityContainer.Resolve<IValvariaOptions>(); }
        }

        private IValvariaPIMSTables PimsTable
        {
            // Null when there is no current case, which is why the callers below check PimsTable
            // before use.
            get { return ValvariaCase == null ? null : ValvariaCase.PIMSTables; }
        }

        /// <summary>
        /// The branch (assay table) this preview belongs to: the recut view model's parent.
        /// </summary>
        public string AssayBranchName
        {
            // Two levels up; an empty string when either the parent or the grandparent is missing.
            get { return (Parent != null && Parent.Parent != null) ? Parent.Parent.Name : string.Empty; }
        }

        /// <summary>
        /// The branch's cut crudes, asked of the parent recut view model.
        /// </summary>
        public IValvariaCutCrudes CutCrudeObject
        {
            get
            {
                // Each read runs the parent command again. Without a parent, the last fetched
                // value is returned, and that may be null. A result that is not cut crudes becomes
                // null through the as cast and overwrites the cache.
                if (Parent != null)
                {
                    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                    Parent.RunCommand("GetCutCrudeObjectOfCurrentBranch", result);
                    _cutCrudeObject = result.Result as IValvariaCutCrudes;
                }
                return _cutCrudeObject;
            }
        }

        public List<VALVARIAPimsCutCrudesSetupInfo> RecutList
        {
            get
            {
                // Same pattern as CutCrudeObject: the list is fetched from the parent on each
                // read, and the cached value is returned only when there is no parent.
                if (Parent != null)
                {
                    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                    Parent.RunCommand("GetRecutList", result);
                    _recutList = result.Result as List<VALVARIAPimsCutCrudesSetupInfo>;
                }
                return _recutList;
            }
        }

        /// <summary>
        /// Whether the result list has been built for this branch; the parent is kept told.
        /// </summary>
        public bool HasBeenRecut
        {
            get { return _hasBeenRecut; }
            set
            {
                // The getter reads only the local field, while the setter also forwards every
                // assignment to the parent, even an unchanged one.
                _hasBeenRecut = value;
                if (Parent != null)
                {
                    Parent.RunCommand("SetHasBeenRecut", value);
                }
            }
        }

        public ComponentPropertyValueAndUnit CutUnit
        {
            get
            {
                if (Parent != null)
                {
                    VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                    Parent.RunCommand("GetCutUnit", result);
                    // A non-matching result leaves the previous unit in place rather than clearing
                    // it, unlike the other parent lookups.
                    if (result.Result is ComponentPropertyValueAndUnit)
                    {
                        _cutUnit = (ComponentPropertyValueAndUnit)result.Result;
                    }
                }
                // With no unit ever supplied, it falls back to a new value whose Unit is "F", so
                // callers never get null here.
                if (_cutUnit == null)
                {
                    _cutUnit = new ComponentPropertyValueAndUnit();
                    _cutUnit.Unit = "F";
                }
                return _cutUnit;
            }
        }

        public VALVARIAReCutPropertyValueGetter RecutPropertyValueGetter
        {
            // A new getter is built on every access from the current case and cut crudes;
            // PureComponentTags, MappedPropertyTags and GetCutPropertyIsChecked each create their
            // own.
            get { return new VALVARIAReCutPropertyValueGetter(UnityContainer, ValvariaCase, CutCrudeObject); }
        }

        /// <summary>
        /// Codes of the distillation cuts and pure components, in cut map order.
        /// </summary>
        public IEnumerable<string> CutTags
        {
            get
            {
                // Each CutCrudeObject read here runs the parent command again; with no cut crudes
                // or cut list the result is empty, not null.
                if (CutCrudeObject == null || CutCrudeObject.CutInfoList == null)
                {
                    return new List<string>();
                }
                // Only non-distillation cuts are left out, so the order of the remaining codes is
                // the order of the cut info list.
                return CutCrudeObject.CutInfoList.Where(x => !x.IsNonDistillationCut).Select(x => x.PIMSCutCode).ToList();
            }
        }

        public IEnumerable<string> PureComponentTags
        {
            get { return RecutPropertyValueGetter.PureComponentTags; }
        }

        public IEnumerable<string> MappedPropertyTags
        {
            get { return RecutPropertyValueGetter.MappedPropertyTags; }
        }

        private IEnumerable<string> AllPropertyCodes
        {
            get
            {
                // Empty when there is no case or the case has no property list.
                if (PimsTable == null || PimsTable.PropInfoList == null)
                {
                    return new List<string>();
                }
                return PimsTable.PropInfoList.Select(x => x.PIMSPropertyCode).ToList();
            }
        }

        /// <summary>
        /// Products of the fractionation model that are not pure components.
        /// </summary>
        private IEnumerable<string> NormalFracCutTags
        {
            get
            {
                if (CutCrudeObject == null || CutCrudeObject.CrdFractionationList == null)
                {
                    return new List<string>();
                }
                // Read once into a list so the filter below does not build a new property value
                // getter for each fractionation row.
                List<string> pureTags = PureComponentTags.ToList();
                return CutCrudeObject.CrdFractionationList.Select(x => x.PIMSCutCode).Where(x => !pureTags.Contains(x)).ToList();
            }
        }

        public VALVARIADataCollection RawDataPreview
        {
            get { return _rawDataPreview; }
        }

        /// <summary>
        /// One fractionation model per tower: the tower's products with their cut point and
        /// sloppiness from the fractionation table. With no towers the whole table is one model.
        /// </summary>
        public Dictionary<int, List<fractionationData>> FractionationOverlapModel
        {
            get
            {
                // Built on first read and kept until "ClearDataTable", "SetPreviewTableAsNull" or
                // "RefreshSharpSloppyStatus" sets it to null. An empty dictionary is also cached
                // when there are no fractionation rows.
                if (_fractionationOverlapModel == null)
                {
                    _fractionationOverlapModel = new Dictionary<int, List<fractionationData>>();
                    IValvariaCutCrudes cutCrudes = CutCrudeObject;
                    if (cutCrudes != null && cutCrudes.CrdFractionationList != null && cutCrudes.CrdFractionationList.Count > 0)
                    {
                        List<List<string>> towerProducts = new List<List<string>>();
                        if (cutCrudes.TowerList != null)
                        {
                            foreach (IValvariaCutCrudesTower tower in cutCrudes.TowerList.Towers)
                            {
                                // Only cuts whose calculation type is SingularCut count as a
                                // tower's products; other cuts of the tower are ignored.
                                towerProducts.Add(tower.CutList.Cuts.Where(x => VALVARIAReCutFractionationViewModel.GetCalculationCutType(x.Type) == VALVARIACutCrudesTowerCutType.SingularCut).Select(x => x.Name).ToList());
                            }
                        }
                        // Falls back to one model of all fractionation codes only when no tower
                        // was added; a tower with no singular cuts still adds an empty list.
                        if (towerProducts.Count == 0)
                        {
                            towerProducts.Add(cutCrudes.CrdFractionationList.Select(x => x.PIMSCutCode).ToList());
                        }
                        for (int i = 0; i < towerProducts.Count; i++)
                        {
                            // Keys run 0..n-1 in tower order; CreateColumn reads only key 0.
                            _fractionationOverlapModel.Add(i, GetFractionationCuts(towerProducts[i]));
                        }
                    }
                }
                return _fractionationOverlapModel;
            }
        }

        public bool IsSharpSeparation()
        {
            // The parent's answer wins when it is a bool. Otherwise the cut crudes' IsSharpSep
            // flag is used, and the result is false when there are no cut crudes.
            if (Parent != null)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                Parent.RunCommand("GetIsSharpSeparationMethodResult", result);
                if (result.Result is bool)
                {
                    return (bool)result.Result;
                }
            }
            return CutCrudeObject != null && CutCrudeObject.IsSharpSep;
        }

        #endregion

        #region Lookups

        /// <summary>
        /// The crude tag of an assay: its code in the branch setup, else its own PIMS tag.
        /// </summary>
        public string FindAssayTagByAssayName(string assayName)
        {
            // The branch setup code takes priority over the assay's own tag. The result is null
            // when neither the setup row nor the case assay is found, or when the assay has no
            // description.
            IValvariaCutCrudes cutCrudes = CutCrudeObject;
            if (cutCrudes != null && cutCrudes.SetupList != null)
            {
                IValvariaCutCrudesSetUp setup = cutCrudes.SetupList.FirstOrDefault(x => x.PIMSCrudeName == assayName);
                if (setup != null)
                {
                    return setup.PIMSCrudeCode;
                }
            }
            IValvariaAssay assay = ValvariaCase == null ? null : ValvariaCase.FindAssay(assayName);
            return (assay == null || assay.Description == null) ? null : assay.Description.PIMSTag;
        }

        /// <summary>
        /// The engine component a pure component cut stands for (the cut description names it).
        /// </summary>
        public string FindComponentNameByCutTag(string cutTag)
        {
            // An unknown cut tag comes back unchanged. A cut whose description names no known
            // component returns the description itself.
            IValvariaCutCrudesCutInfo cutInfo = CutCrudeObject == null ? null : CutCrudeObject.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutTag);
            if (cutInfo == null)
            {
                return cutTag;
            }
            IValvariaComponent component = VALVARIAUtility.GetValvariaComponent(UnityContainer, cutInfo.PIMSCutDescription);
            return component == null ? cutInfo.PIMSCutDescription : component.Name;
        }

        public bool GetCutPropertyIsChecked(string cutTag, string propertyTag)
        {
            return RecutPropertyValueGetter.IsCutPropertyChecked(cutTag, propertyTag);
        }

        /// <summary>
        /// The engine property instance a PIMS property is mapped to, as plain information.
        /// </summary>
        public VALVARIAPropertyInstanceInformation GetPropertyInstanceInformation(string propertyTag)
        {
            // Null at any missing link: no case, no property list, no matching code, or no mapped
            // instance.
            if (PimsTable == null || PimsTable.PropInfoList == null)
            {
                return null;
            }
            IValvariaCutCrudesPropertyInfo propInfo = PimsTable.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == propertyTag);
            if (propInfo == null || propInfo.AssayManagerPropInstance == null)
            {
                return null;
            }
            return ReCutUtilities.GetPropertyInstanceInformation(propInfo.AssayManagerPropInstance);
        }

        /// <summary>
        /// Case assays of the setup rows whose action is Update or Add.
        /// </summary>
        public List<IValvariaAssay> GetUpdateAndAddAssays()
        {
            List<IValvariaAssay> assays = new List<IValvariaAssay>();
            IValvariaCutCrudes cutCrudes = CutCrudeObject;
            // An empty list rather than null when there is nothing to look in, unlike
            // GetInitializeCrudeCodes.
            if (cutCrudes == null || cutCrudes.SetupList == null || ValvariaCase == null)
            {
                return assays;
            }
            foreach (IValvariaCutCrudesSetUp setup in cutCrudes.SetupList.Where(IsUpdateOrAdd))
            {
                IValvariaAssay assay = ValvariaCase.FindAssay(setup.PIMSCrudeName);
                // Several setup rows can name the same crude, but each assay is added once; names
                // not found in the case are skipped.
                if (assay != null && !assays.Contains(assay))
                {
                    assays.Add(assay);
                }
            }
            return assays;
        }

        /// <summary>
        /// Crude codes of the setup rows whose action is Update or Add; null when there are none.
        /// </summary>
        public List<string> GetInitializeCrudeCodes()
        {
            IValvariaCutCrudes cutCrudes = CutCrudeObject;
            if (cutCrudes == null || cutCrudes.SetupList == null)
            {
                return null;
            }
            // Distinct removes codes repeated across setup rows. An empty result is turned into
            // null below, and callers in this file replace that null with an empty list.
            List<string> codes = cutCrudes.SetupList.Where(IsUpdateOrAdd).Select(x => x.PIMSCrudeCode).Distinct().ToList();
            return codes.Count == 0 ? null : codes;
        }

        /// <summary>
        /// Crude codes of the assays; null when there are no assays or none has a code.
        /// </summary>
        public List<string> GetCrudeCodes(IEnumerable<IValvariaAssay> assays)
        {
            if (assays == null)
            {
                return null;
            }
            List<string> codes = assays.Select(x => FindAssayTagByAssayName(x.Name)).Where(x => !string.IsNullOrEmpty(x)).ToList();
            return codes.Count == 0 ? null : codes;
        }

        private static bool IsUpdateOrAdd(IValvariaCutCrudesSetUp setup)
        {
            string action = setup.GetUiAction();
            // Update is compared against the support constant and Add against a literal string.
            return action == VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update || action == "Add";
        }

        #endregion

        #region Result list

        public void UpdateResultList()
        {
            // A null from GetInitializeCrudeCodes becomes an empty list before the overload runs.
            UpdateResultList(GetInitializeCrudeCodes() ?? new List<string>());
        }

        /// <summary>
        /// The position after which a new result goes so the list stays ordered by mapped
        /// property, then cut: the index of the last result that comes before it, -1 for none.
        /// </summary>
        private int FindCreateIndex(string propertyCode, string cutCode)
        {
            List<string> propertyOrder = MappedPropertyTags.ToList();
            List<string> cutOrder = CutTags.ToList();
            // Ranks a pair as property index times (cut count + 1) plus cut index. For example,
            // with cuts [A, B, C] the multiplier is 4, so property 1 with cut B gives 5 and
            // property 0 with cut C gives 2. The +1 keeps an unknown cut (index -1) inside its
            // property's band: property 1 with an unknown cut gives 3, which is still above 2.
            int key = propertyOrder.IndexOf(propertyCode) * (cutOrder.Count + 1) + cutOrder.IndexOf(cutCode);
            List<IValvariaCutCrudesResult> results = CutCrudeObject.ResultList.Results.ToList();
            int index = -1;
            // The loop does not stop at the first larger key. It keeps the last index whose key is
            // smaller, so the answer holds even where the list is out of order. An unknown
            // property ranks negative and goes first.
            for (int i = 0; i < results.Count; i++)
            {
                int resultKey = propertyOrder.IndexOf(results[i].PropertyCode) * (cutOrder.Count + 1) + cutOrder.IndexOf(results[i].CutCode);
                if (resultKey < key)
                {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Names each result row by its property and cut descriptions, e.g. "Specific gravity,
        /// Naphtha".
        /// </summary>
        public void SetDescription()
        {
            IValvariaCutCrudes cutCrudes = CutCrudeObject;
            if (cutCrudes == null || cutCrudes.ResultList == null || PimsTable == null)
            {
                return;
            }
            foreach (IValvariaCutCrudesResult result in cutCrudes.ResultList.Results)
            {
                IValvariaCutCrudesPropertyInfo propInfo = PimsTable.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == result.PropertyCode);
                IValvariaCutCrudesCutInfo cutInfo = cutCrudes.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == result.CutCode);
                // Missing or empty descriptions fall back to the codes; for example, a property
                // with no description gives "SPG, Naphtha".
                string propertyText = propInfo == null || string.IsNullOrEmpty(propInfo.PIMSPropertyDesc) ? result.PropertyCode : propInfo.PIMSPropertyDesc;
                string cutText = cutInfo == null || string.IsNullOrEmpty(cutInfo.PIMSCutDescription) ? result.CutCode : cutInfo.PIMSCutDescription;
                result.Description = propertyText + ", " + cutText;
            }
        }

        /// <summary>
        /// Writes the new values of the checked cells into the branch's PIMS assays (through the
        /// recut view model); a cell without a new value is reported as not evaluated.
        /// </summary>
        private void UpdatePropertyCutValues()
        {
            IValvariaCutCrudes cutCrudes = CutCrudeObject;
            if (Parent == null || cutCrudes == null || cutCrudes.ResultList == null)
            {
                return;
            }
            // Only values of crudes from setup rows marked Update or Add are written; values of
            // other crudes are left alone.
            List<string> crudeCodes = GetInitializeCrudeCodes() ?? new List<string>();
            // The loop runs over a copy of the results, so changes the parent makes to the list
            // while handling the commands cannot break enumeration.
            foreach (IValvariaCutCrudesResult result in cutCrudes.ResultList.Results.ToList())
            {
                // Cells that are not checked for this cut and property send nothing.
                if (!GetCutPropertyIsChecked(result.CutCode, result.PropertyCode))
                {
                    continue;
                }
                foreach (IValvariaCutCrudesResultValue value in result.ValueList.Values.Where(x => crudeCodes.Contains(x.CrudeCode)))
                {
                    VALVARIACommandComplexResult command = new VALVARIACommandComplexResult();
                    command.Parameters.Add(result.PropertyCode);
                    command.Parameters.Add(result.CutCode);
                    command.Parameters.Add(value.CrudeCode);
                    // Parameters go in the order property, cut, crude, value, with one parent
                    // command per crude value; a missing NewValue is sent as NaN.
                    command.Parameters.Add((double?)(value.NewValue ?? double.NaN));
                    Parent.RunCommand("UpdatePropertiesValue", command);
                }
            }
        }

        /// <summary>
        /// A crude whose PIMS code changed keeps its results under the new code.
        /// </summary>
        private void UpdatePIMSTag(string oldTag, string newTag)
        {
            IValvariaCutCrudes cutCrudes = CutCrudeObject;
            // Does nothing for empty or equal tags, so a rename to the same code does not touch
            // the results.
            if (cutCrudes == null || cutCrudes.ResultList == null || string.IsNullOrEmpty(oldTag) || string.IsNullOrEmpty(newTag) || oldTag == newTag)
            {
                return;
            }
            foreach (IValvariaCutCrudesResult result in cutCrudes.ResultList.Results)
            {
                IValvariaCutCrudesResultValue oldValue = result.ValueList.Find(oldTag);
                // Skips results without an entry for the old tag. It also skips results that
                // already have one for the new tag, and then both entries stay as they are.
                if (oldValue == null || result.ValueList.Find(newTag) != null)
                {
                    continue;
                }
                // The new entry is created with the old, new and diff values before the old entry
                // is removed, so the values are never lost in between.
                result.ValueList.Create(newTag, oldValue.OldValue, oldValue.NewValue, oldValue.Diff);
                result.ValueList.Remove(oldTag);
            }
        }

        #endregion

        #region Preview table

        /// <summary>
        /// Columns of the preview table: property, cut and text, then old, new and difference of
        /// every assay.
        /// </summary>
        public List<BindingDataColumn> CreateBindingFieldsForPreview(IEnumerable<IValvariaAssay> assays)
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            columns.Add(CreatePreviewColumn(VALVARIAPimsCrudesCuttingResultsColumnIndexes.Property, "Property", 80));
            columns.Add(CreatePreviewColumn(VALVARIAPimsCrudesCuttingResultsColumnIndexes.Cut, "Cut", 80));
            columns.Add(CreatePreviewColumn(VALVARIAPimsCrudesCuttingResultsColumnIndexes.Text, "Description", 200));
            // Assay columns start after Text, three per assay: with Text at index t, the first
            // assay takes t+1..t+3 and the second t+4..t+6, matching the order in which each row
            // holds its values.
            int index = VALVARIAPimsCrudesCuttingResultsColumnIndexes.Text + 1;
            foreach (IValvariaAssay assay in assays)
            {
                columns.Add(CreatePreviewColumn(index++, assay.Name + MinusOld, VALVARIAPreDefineValue.DataColumnWidth));
                columns.Add(CreatePreviewColumn(index++, assay.Name + MinusNew, VALVARIAPreDefineValue.DataColumnWidth));
                columns.Add(CreatePreviewColumn(index++, assay.Name + Diff, VALVARIAPreDefineValue.DataColumnWidth));
            }
            return columns;
        }

        private static BindingDataColumn CreatePreviewColumn(int index, string header, double width)
        {
            // The "[n]" path binds a cell to row index n; OneWay means grid edits are not pushed
            // back into the row.
            return new BindingDataColumn("[" + index + "]")
            {
                Header = header,
                Width = width,
                BindingMode = System.Windows.Data.BindingMode.OneWay,
            };
        }

        /// <summary>
        /// New values of properties whose PIMS formula is preserved are not written back; their
        /// cells are grayed.
        /// </summary>
        public void SetGrayBackgroundForFormulaCells(BindingDataTable tablePreview)
        {
            if (tablePreview == null || PimsTable == null || PimsTable.PropInfoList == null)
            {
                return;
            }
            int propertyIndex = VALVARIAPimsCrudesCuttingResultsColumnIndexes.Property;
            foreach (DataRow row in tablePreview.Rows)
            {
                // The property code is read from the Property column; rows whose property is
                // unknown or not formula-preserved keep their backgrounds.
                string propertyTag = row[propertyIndex].Value as string;
                IValvariaCutCrudesPropertyInfo propInfo = PimsTable.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == propertyTag);
                if (propInfo == null || !propInfo.IsFormulaPreserved)
                {
                    continue;
                }
                foreach (DataColumn column in tablePreview.Columns)
                {
                    // New-value columns are found by header suffix, not by index, so only headers
                    // built with MinusNew are grayed.
                    if (column.Header != null && column.Header.ToString().EndsWith(MinusNew))
                    {
                        row[column].Background = Brushes.LightGray;
                    }
                }
            }
        }

        /// <summary>
        /// Once the results are shown, the crudes of this branch no longer need a recut.
        /// </summary>
        public void PublishDeactiveRecutListEvent()
        {
            // Without an aggregator nothing is published; otherwise the branch is sent with the
            // ChangeUnneeded edit type.
            if (_eventAggregator == null)
            {
                return;
            }
            VALVARIAPimsHandleCurrentBranchRecutListEventArgs args = new VALVARIAPimsHandleCurrentBranchRecutListEventArgs();
            args.HandleType = VALVARIAPimsRecutListEditType.ChangeUnneeded;
            args.CurrentBranchName = AssayBranchName;
            _eventAggregator.GetEvent<VALVARIAPimsHandleCurrentBranchRecutListEvent>().Publish(args);
        }

        #endregion

        #region Calculation through the current service

        private void SetService(IValvariaRecutPreviewUpdatePIMSTableService service)
        {
            // The service gets a back reference to this view model along with the same aggregator
            // and container. Replacing the service drops the earlier one, together with any state
            // it held.
            _service = service;
            _service.ViewModel = this;
            _service.EventAggregator = _eventAggregator;
            _service.UnityContainer = UnityContainer;
        }

        public DataTable BuildBindingDataPreview()
        {
            // This and the calls below only forward, so what they do depends on which service the
            // last SetService or command installed.
            return _service.BuildBindingDataPreview();
        }

        public void Calculate()
        {
            _service.Calculate();
        }

        public void Calculate(List<IValvariaAssay> assays)
        {
            _service.Calculate(assays);
        }

        public void CalculateInWorkThread(object args)
        {
            _service.CalculateInWorkThread(args);
        }

        public void CalculateInWorkThread(List<IValvariaAssay> assays)
        {
            _service.CalculateInWorkThread(assays);
        }

        public void CalculateOneAssayInWorkThead(List<IValvariaAssay> assays)
        {
            _service.CalculateOneAssayInWorkThead(assays);
        }

        #endregion

        #region Stand-alone short-cut distillation set-up

        private void initializeSCD(string slateName)
        {
            // Creates a fresh wrapper on each call and replaces the previous one;
            // UpdateCrudeAssayProperty and CreateColumn use pWrapper, so this must run first.
            pWrapper = new CSCDWrapper();
        }

        /// <summary>
        /// Gives the crude its feed (mass yield per slate component) and the density based
        /// properties of the components.
        /// </summary>
        private void UpdateCrudeAssayProperty(string crudeName, double[] feedYield, double[] specificGravity, double[] viscosityKC, double[] viscosityK40)
        {
            // One call per property, under the wrapper's property names; each array holds one
            // value per slate component.
            pWrapper.SetCrudeProperty(crudeName, "Yield", feedYield);
            pWrapper.SetCrudeProperty(crudeName, "SpGr", specificGravity);
            pWrapper.SetCrudeProperty(crudeName, "ViscKC", viscosityKC);
            pWrapper.SetCrudeProperty(crudeName, "ViscK40", viscosityK40);
        }

        /// <summary>
        /// Defines the column of the first fractionation model: its products (names into colName,
        /// descriptions into colNameTag) with their cut points and sloppiness.
        /// </summary>
        private void CreateColumn(string crudeName, string colTag, string[] colName, string[] colNameTag, int numCol, string[] componentOrig, string[] compNameTags, int allCounts)
        {
            List<string> normalTags = NormalFracCutTags.ToList();
            // Only the first fractionation model is used, filtered to its products that are not
            // pure components; without a model the column gets no products.
            List<fractionationData> products = FractionationOverlapModel.Count > 0
                ? FractionationOverlapModel[0].Where(x => normalTags.Contains(x.sTag)).ToList()
                : new List<fractionationData>();
            // Clipped to numCol. With numCol 5 and 7 products only the first 5 are used; with
            // numCol 8 and 3 products only colName[0..2] and colNameTag[0..2] are written and the
            // rest are left as they were.
            int count = Math.Min(numCol, products.Count);
            string[] names = new string[count];
            string[] tags = new string[count];
            double[] cutPoints = new double[count];
            double[] offsets = new double[count];
            double[] siTops = new double[count];
            double[] siBottoms = new double[count];
            // The arrays are sized to count and handed to GetTuningParameters; their entries then
            // go into the caller's arrays and into the wrapper column.
            GetTuningParameters(products.Take(count).ToList(), names, tags, cutPoints, offsets, siTops, siBottoms);
            for (int i = 0; i < count; i++)
            {
                colName[i] = names[i];
                colNameTag[i] = tags[i];
            }
            pWrapper.AddColumn(crudeName, colTag, names, cutPoints, siTops, siBottoms);
        }

        #endregion

        public override void RunCommand(string commandname, object args)
        {
            // Null when args is not a general result; each command that uses it checks for null
            // before reading or writing.
            VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
            switch (commandname)
            {
                // The first three command names all install the same one-table update service; the
                // all-table request does not get a separate one.
                case "IntializePreview":
                    SetService(new VALVARIARecutPreviewUpdateOnePIMSTableService());
                    break;
                case "ChangeToUpdateOnePIMSTableService":
                case "ChangeToUpdateAllPIMSTableService":
                    SetService(new VALVARIARecutPreviewUpdateOnePIMSTableService());
                    break;
                case "ChangeToDelinkCrudesService":
                    // Switches calculation and table building to the delink service for the
                    // forwarders above.
                    SetService(new VALVARIAPreviewRecutDelinkCrudesViewModel());
                    break;
                case "BuildBindingDataPreview":
                    BuildDataPreview();
                    break;
                case "BuildBindingDataPreviewAndSetTable":
                    _service.BuildBindingDataPreviewAndSetTable();
                    break;
                case "BuildPreviewWithoutCalculating":
                case "BuildDataForDelilnk":
                    BuildPreviewWithoutCalculating();
                    break;
                case "ExecuteRecut":
                    ExecuteRecut(args as List<IValvariaAssay>);
                    break;
                case "SCDCalculationOneAssayInWorkThread":
                    // Ignored unless args is a sequence of assays.
                    IEnumerable<IValvariaAssay> scdAssays = args as IEnumerable<IValvariaAssay>;
                    if (scdAssays != null)
                    {
                        SCDCalculationOneAssayInWorkThread(scdAssays);
                    }
                    break;
                case "SetAssayValueList":
                    // The list arrives in result.Parameter, not in args itself.
                    if (result != null && result.Parameter is VALVARIAReCutAssayValueList)
                    {
                        _assayValueList = (VALVARIAReCutAssayValueList)result.Parameter;
                    }
                    break;
                case "GetPreviewTable":
                    if (result != null)
                    {
                        result.Result = Table;
                    }
                    break;
                case "IsPreviewTableNull":
                    if (result != null)
                    {
                        result.Result = Table == null;
                    }
                    break;
                case "SetPreviewTableAsNull":
                case "ClearDataTable":
                    // Clearing the table also drops the cached fractionation model, so it is
                    // rebuilt from the current cut crudes on its next read.
                    Table = null;
                    _fractionationOverlapModel = null;
                    break;
                case "GetCrudeCuttingResultsStatusNote":
                    if (result != null)
                    {
                        result.Result = CrudeCuttingResultsStatusNote;
                    }
                    break;
                case "SetCrudeCuttingResultsStatusNote":
                    // Accepts either a plain string or a general result whose Parameter is a
                    // string; anything else sets the note to null.
                    CrudeCuttingResultsStatusNote = args as string ?? (result == null ? null : result.Parameter as string);
                    break;
                case "SetCrudeCuttingResultsGridVisibility":
                    // Accepts only a boxed Visibility; other arguments leave the visibility
                    // unchanged.
                    if (args is Visibility)
                    {
                        CrudeCuttingResultsGridVisibility = (Visibility)args;
                    }
                    break;
                case "SetDistYield":
                    VALVARIACommandComplexResult distYield = args as VALVARIACommandComplexResult;
                    // Expects exactly four parameters: assay name, product name, yield array and
                    // point count. The yields are keyed by assay plus product and the count by
                    // product alone.
                    if (distYield != null && distYield.Parameters.Count == 4 && distYield.Parameters[2] is double[] && distYield.Parameters[3] is int)
                    {
                        string assayName = distYield.Parameters[0] as string;
                        string prodName = distYield.Parameters[1] as string;
                        ProdDistYield[assayName + prodName] = (double[])distYield.Parameters[2];
                        ProdDistNum[prodName] = (int)distYield.Parameters[3];
                    }
                    break;
                case "GetDistTempAndFlow":
                    VALVARIACommandComplexResult distTemp = args as VALVARIACommandComplexResult;
                    if (distTemp != null)
                    {
                        // Results are cleared and then filled in a fixed order, temperatures first
                        // and flow second. The dictionaries themselves are handed over, so a
                        // caller that changes them changes this view model's state.
                        distTemp.Results.Clear();
                        distTemp.Results.Add(ProdDistTemp);
                        distTemp.Results.Add(ProdFlow);
                    }
                    break;
                case "GetSPG_SPGA":
                    if (result != null)
                    {
                        // Holds SPG and RecutService.SPGA each mapped to itself, and only those
                        // that are among the mapped properties.
                        Dictionary<string, string> spgTags = new Dictionary<string, string>();
                        foreach (string tag in MappedPropertyTags.Where(x => x == "SPG" || x == RecutService.SPGA))
                        {
                            spgTags[tag] = tag;
                        }
                        result.Result = spgTags;
                    }
                    break;
                case "UpdatePropertyCutValues":
                    UpdatePropertyCutValues();
                    break;
                case "UpdatePIMSTag_Preview":
                    // Needs exactly two entries, the old tag first and the new tag second.
                    List<string> tags = result == null ? null : result.Parameter as List<string>;
                    if (tags != null && tags.Count == 2)
                    {
                        UpdatePIMSTag(tags[0], tags[1]);
                    }
                    break;
                case "RefreshSharpSloppyStatus":
                    // Only drops the cached model; FractionationOverlapModel rebuilds it from the
                    // current cut crudes and towers on its next read.
                    _fractionationOverlapModel = null;
                    break;
                default:
                    // Any other command goes to the base view model.
                    base.RunCommand(commandname, args);
                    break;
            }
        }
    }
}
