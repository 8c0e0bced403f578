/*
 * Backs the setup page of a spot crude evaluation. It shows the descriptive fields of the chosen
 * assay and collects the reference case, crude code, description, quantity, price, crude units and
 * period, turning each into a ControlEffectStatus that UpdateStatus folds into IsSetupComplete.
 * UpdateAfterUseSelectAssay loads the assay, fills the pick lists once from the service contract
 * and builds a five-row property grid by recutting the assay. RunEvaluation runs
 * RunEvaluationInWorkThread under a progress window; the worker merges the selected crude into the
 * branch's assay and distillation data, narrows supplies, cases and periods to the user's choices,
 * sends them to the service and polls its callback. Most paths expect Parent to be a
 * VALVARIAEvaluationViewModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using VALVARIAPreDefineValue = BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using System.Threading;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;
using FlexCel.Core;
using PSCAssayContract;
using PSCCase;
using UnitValue = PSCAssayContract.UnitValue;
using Period = PSCAssayContract.Period;
using Periods = PSCAssayContract.Periods;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// View model for the setup tab page in spot crude evaluation.
    /// </summary>
    public class VALVARIASetupEvaluationViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region const and variables

        /// <summary>
        /// GetIFVTName chooses between these two names. The plain one is for top-level normal cuts,
        /// and the asterisk form is for pure components and for cuts that have a parent cut.
        /// IFVT_DESCRIPTION is the description that AddIFVTNodeToCut writes on that property.
        /// </summary>
        private const string IFVT = "IFVT";
        private const string ASTERISK_IFVT = "*IFVT";
        private const string IFVT_DESCRIPTION = "Final(TBP) Cut, degF";
        private const string WHOLE_CRUDE = "Whole Crude";
        /// <summary>
        /// SetBALPropertyDescription looks for these property names in the merged structure. A
        /// matching property gets the corresponding balance text below as its description, and
        /// other properties are left alone.
        /// </summary>
        private const string VBAL = "VBAL";
        private const string WBAL = "WBAL";
        private const string DBAL = "DBAL";
        private const string VOLUME_BALANCE = "Volume Balance";
        private const string WEIGHT_BALANCE = "Weight Balance";
        private const string DEFFERED_CUT_BALANCE = "Deferred Cut Balance";
        /// <summary>
        /// RunEvaluationInWorkThread writes this on its worker thread before each close of the
        /// progress window, and RunEvaluation reads it after ShowProgressWindow returns. It is not
        /// reset when a run starts, so the value read is the last one the worker stored.
        /// </summary>
        private bool _isEvaluationSuccessful = false;
        /// <summary>
        /// Backing field for IsSetupComplete. UpdateStatus recomputes it from the field statuses,
        /// and the Save branch of OnHandleAssayChangedEvent clears it before calling UpdateStatus
        /// again.
        /// </summary>
        private bool _IsSetupComplete = false;
        /// <summary>
        /// Name, description and value of the single property on the crude that AssignPscDistUnits
        /// adds to the chosen distillation units.
        /// </summary>
        private const string DISTIL_UNIT_PROPERTY_NAME = "EST";
        private const string DISTIL_UNIT_PROPERTY_DESCRIPTION = "Estimated Crude Change";
        private const double DISTIL_UNIT_PROPERTY_VALUE = 1.0;

        private Dictionary<string, IValvariaPropertyInstance> _cutTagPropertyInstance = new Dictionary<string, IValvariaPropertyInstance>();
        /// <summary>
        /// Numeric Value written for the text-valued whole-crude properties (assay ID, country,
        /// assay date, sample ID, source reference) when their text is empty. A nonempty text gets
        /// 0 instead, and the crude-name property gets 0 in both cases.
        /// </summary>
        private const double EMPTY_VALUE = 1.0E+30;
        public const string EVALUATION_CASE = "Evaluation Case";

        private IValvariaAssayDescription _AssayDescription;
        private IValvariaAssay _CurrentAssay;
        /// <summary>
        /// The unit table, case, cut-crudes object, recut getter and component list fields are
        /// caches that their properties fill on first read. A null result is not kept as found, so
        /// the next read tries again.
        /// </summary>
        private IValvariaUnitTable _valvariaUnitTable;
        private IValvariaCase _valvariaCase;
        private IValvariaCutCrudes _cutCrudesObject;
        /// <summary>
        /// RunEvaluation replaces this with a fresh instance at the start of each run, so recut
        /// values use the case and cut-crudes object current at that moment.
        /// </summary>
        private VALVARIAReCutPropertyValueGetter _recutPropertyValueGetter;
        private IValvariaComponentList _valvariaComponentList;
        private bool _isMessageExpandedSetup;
        /// <summary>
        /// Set by IsValidPimsCode. It is cleared at the start of each check that gets past the
        /// OriginalPimsCode shortcut, and set when a well-formed code is already in
        /// ExistingPimsCodes.
        /// </summary>
        private bool _IsCrudeCodeDuplicated;
        private string _RefCase;
        private string _PIMSCode;
        private bool _PeriodEnabled;
        private string _SelectedCrudeUnits;
        private DataTable _LibraryAssayPropertyTable;
        private IEventAggregator _eventAggregator;
        private string _CrudeID = string.Empty;
        private string _CrudeName = string.Empty;
        private string _AssayDate = string.Empty;
        private string _Region = string.Empty;
        private string _Country = string.Empty;
        /// <summary>
        /// The five input statuses start as Required because their fields start empty. Period
        /// starts as None and is switched to Required only by initialDataFromService, when the
        /// contract lists periods.
        /// </summary>
        private ControlEffectStatus _RefCaseEffectStatus = ControlEffectStatus.Required;
        private ControlEffectStatus _CrudeCodeEffectStatus = ControlEffectStatus.Required;
        private ControlEffectStatus _CrudeQuantityEffectStatus = ControlEffectStatus.Required;
        private ControlEffectStatus _CrudePriceEffectStatus = ControlEffectStatus.Required;
        private ControlEffectStatus _CrudeUnitEffectStatus = ControlEffectStatus.Required;
        private ControlEffectStatus _PeriodEffectStatus = ControlEffectStatus.None;
        /// <summary>
        /// Holds the last value derived from RefCase. RefCaseForResult recomputes it only while
        /// RefCase has text, so clearing RefCase leaves the previous result in place.
        /// </summary>
        private string _refCaseForResult = string.Empty;
        /// <summary>
        /// Once this list holds entries, initialDataFromService returns at once. The service lists
        /// are therefore read a single time per view model, unless the contract returns no
        /// reference cases.
        /// </summary>
        private List<ObjectWrapper> _RefCaseList = new List<ObjectWrapper>();
        /// <summary>
        /// ExistingPimsCodes fills this lazily from the options. While the list is empty, each read
        /// asks the options again.
        /// </summary>
        private List<string> _ExistingPimsCodeList = new List<string>();
        private string _CrudeDescription = string.Empty;
        private string _CrudeQuantityString = string.Empty;
        private string _CrudeQuantityUnit = string.Empty;
        private string _CrudePriceString = string.Empty;
        private string _CrudePriceUnit = string.Empty;
        private string _Period = string.Empty;
        private List<ObjectWrapper> _PeriodList = new List<ObjectWrapper>();
        private Visibility _SingleCrudeUnitVisibility = Visibility.Collapsed;
        private Visibility _MultipleCrudeUnitsVisibility = Visibility.Collapsed;
        private List<ObjectWrapper> _AvailableCrudeUnitList = new List<ObjectWrapper>();
        private VALVARIADataCollection _CrudePropertyRawData = new VALVARIADataCollection();
        /// <summary>
        /// Positions of the min, max and unit columns in the library property grid.
        /// CreateBindingFields_LibraryAssayProperty uses them for binding paths and width lookups.
        /// BuildBindingData_LibraryAssayProperty fills positions 2, 3 and 4 from columns 1, 2 and 3
        /// of the matching FilterTable record.
        /// </summary>
        private int _minvalueindex = 2;
        private int _maxvalueindex = 3;
        private int _unitindex = 4;
        private VALVARIADataCollection _LibraryAssayPropertyRawData = new VALVARIADataCollection();
        private VALVARIADataCollection _EvaluationDataRawData = new VALVARIADataCollection();
        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the <see cref="VALVARIASetupEvaluationViewModel"/>.
        /// </summary>
        /// <param name="container">The IoC service container.</param>
        /// <param name="eventAggregator">The event aggregator for the application.</param>
        public VALVARIASetupEvaluationViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            // Assigned through the EventAggregator property instead of the field, so its setter
            // subscribes this view model to the assay change and assay summary change events.
            EventAggregator = eventAggregator;
            // UpdateAfterUseSelectAssay and GetWholeCutPropertyValueByRecut resolve through
            // _container directly; the other members use UnityContainer.
            this._container = container;

            this.Type = "VALVARIASetupEvaluationViewModel";
        }
        /// <summary>
        /// Gets or sets IsEvaluationSuccessful.
        /// </summary>
        public bool IsEvaluationSuccessful
        {
            get
            {
                // No change notification is raised here. RunEvaluation reads the value directly
                // after the worker has stored it.
                return _isEvaluationSuccessful;
            }
            set
            {
                this._isEvaluationSuccessful = value;
            }
        }

        private void FillDebugingData()
        {
            var wrapper0 = new ObjectWrapper("Base");
            var wrapper1 = new ObjectWrapper("Test");
            RefCaseList = new List<ObjectWrapper>() { wrapper0, wrapper1 };
            var crudeUnits = new List<ObjectWrapper>();
            var unitone = new ObjectWrapper("CD1");
            var unittwo = new ObjectWrapper("CD2");
            var unitthree = new ObjectWrapper("CD3");
            crudeUnits.Add(unitone);
            crudeUnits.Add(unittwo);
            crudeUnits.Add(unitthree);
            AvailableCrudeUnitList = crudeUnits;

            ExistingPimsCodes.Clear();
            ExistingPimsCodes.Add("ABC");
        }

        #endregion
        /// <summary>
        /// Determine whether the calculation for this page is complete
        /// </summary>
        public bool IsSetupComplete
        {
            get
            {
                return _IsSetupComplete;
            }
            // There is no equality check, so each UpdateStatus call raises a change notification
            // for IsSetupComplete even when the value stays the same.
            set
            {
                this._IsSetupComplete = value;
                this.OnPropertyChanged("IsSetupComplete");
            }
        }

        /// <summary>
        /// Gets or sets the AssayDescription
        /// </summary>
        public IValvariaAssayDescription AssayDescription
        {
            get
            {
                return _AssayDescription;
            }
            // An identical reference is skipped, and unlike most setters here this one raises no
            // notification. UpdateAfterUseSelectAssay copies the displayed fields out of the
            // description separately.
            set
            {
                if (value == _AssayDescription)
                {
                    return;
                }

                _AssayDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets CurrentAssay.
        /// </summary>
        public IValvariaAssay CurrentAssay
        {
            get
            {
                return this._CurrentAssay;
            }

            set
            {
                this._CurrentAssay = value;
            }
        }

        /// <summary>
        /// Gets unit manager object.
        /// </summary>
        public IValvariaUnitTable ValvariaUnitTable
        {
            get
            {
                // Resolved from the container on the first read and reused after that.
                if (this._valvariaUnitTable == null)
                {
                    this._valvariaUnitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                }

                return this._valvariaUnitTable;
            }
        }

        /// <summary>
        /// Gets ValvariaCase from parent tab content
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                // Taken from the parent evaluation view model on the first read and then cached.
                // If Parent is not yet set or is another type, this returns null and tries again
                // on the next read.
                if (this._valvariaCase == null)
                {
                    VALVARIAEvaluationViewModel view = this.Parent as VALVARIAEvaluationViewModel;
                    if (view != null)
                    {
                        this._valvariaCase = view.ValvariaCase;
                    }
                }
                return this._valvariaCase;
            }
        }
        /// <summary>
        /// Gets the valvaria options object.
        /// </summary>
        private IValvariaOptions ValvariaOptions
        {
            get
            {
                // Resolved from the container on each access and not cached, so CurrentPimsBranch
                // and RunMode come from whatever instance is registered at that moment.
                return UnityContainer.Resolve<IValvariaOptions>();
            }
        }

        /// <summary>
        /// Gets CutCrudesObject from ValvariaCase
        /// </summary>
        private IValvariaCutCrudes CutCrudesObject
        {
            get
            {
                // Picks the PIMS table assay whose name equals the current PIMS branch and caches
                // its cut crudes. The cached value is kept afterward, so a later change of
                // CurrentPimsBranch is not seen here. RunEvaluation builds its recut getter from
                // this cached object.
                if (this._cutCrudesObject == null && this.ValvariaCase != null && this.ValvariaCase.PIMSTables != null && this.ValvariaCase.PIMSTables.PIMSTableAssays != null)
                {
                    string currentPimsBranch = ValvariaOptions.CurrentPimsBranch;
                    var current = ValvariaCase.PIMSTables.PIMSTableAssays.Find(h => h.PIMSTableAssayName == currentPimsBranch);
                    if (current != null)
                    {
                        this._cutCrudesObject = current.CutCrudes;
                    }
                }
                return this._cutCrudesObject;
            }
        }

        private IEnumerable<string> PureComponentTags
        {
            get
            {
                return RecutPropertyValueGetter.PureComponentTags;
            }
        }

        private IEnumerable<string> CutTags
        {
            get
            {
                return RecutPropertyValueGetter.NormalCutTags;
            }
        }

        private IEnumerable<string> PureComponentCutTags
        {
            get
            {
                // Builds a new list on each read: pure component tags first, then normal cut tags.
                // AddCutsToCrude walks the list in this order, so pure component cuts come before
                // normal cuts in the crude sent to the service.
                List<string> tags = new List<string>();
                PureComponentTags.ToList().ForEach(x => tags.Add(x));
                CutTags.ToList().ForEach(x => tags.Add(x));
                return tags;
            }
        }


        private IEnumerable<string> MappedPropertyTags
        {
            get
            {
                return RecutPropertyValueGetter.MappedPropertyTags;
            }
        }

        private VALVARIAReCutPropertyValueGetter RecutPropertyValueGetter
        {
            get
            {
                // Created on first use from the current case and cut crudes. RunEvaluation assigns
                // a new instance through the setter before each evaluation.
                if (_recutPropertyValueGetter == null)
                {
                    _recutPropertyValueGetter = new VALVARIAReCutPropertyValueGetter(UnityContainer, ValvariaCase, CutCrudesObject);
                }

                return _recutPropertyValueGetter;
            }

            set
            {
                this._recutPropertyValueGetter = value;
            }
        }

        /// <summary>
        /// Gets the valvaria component list object.
        /// </summary>
        private IValvariaComponentList ValvariaComponentList
        {
            get
            {
                if (this._valvariaComponentList == null)
                {
                    _valvariaComponentList = UnityContainer.Resolve<IValvariaComponentList>();
                }

                return this._valvariaComponentList;
            }
        }

        private IValvariaUnitValue CutUnitValue
        {
            get
            {
                // Starts from the temperature unit F. It switches to the temperature unit of the
                // first CutInfoList entry when that entry names one. CutCrudesObject is read
                // without a null check, so GetIfvtValueForNormalCut calls this only after
                // confirming that object exists.
                IValvariaUnitValue temperatureCutValue =
                    VALVARIAUtility.GetUnitValueFromDimensionAndUnit(this.ValvariaUnitTable, "Temperature", "F");
                if (this.CutCrudesObject.CutInfoList != null && this.CutCrudesObject.CutInfoList.Count > 0)
                {
                    if (!string.IsNullOrEmpty(this.CutCrudesObject.CutInfoList[0].TemperatureUnit))
                        temperatureCutValue = ValvariaUnitTable.FindDimension("Temperature").FindValue(this.CutCrudesObject.CutInfoList[0].TemperatureUnit);
                }
                return temperatureCutValue;
            }
        }

        private Dictionary<string, IValvariaPropertyInstance> CutTagPropertyInstance
        {
            get
            {
                return _cutTagPropertyInstance;
            }

            set
            {
                _cutTagPropertyInstance = value;
            }
        }

        #region properties could be moved to VALVARIAEvaluationViewModel eventually

        /// <summary>
        /// Gets or sets a value indicating whether the message area in setup tab is expanded
        /// </summary>
        public bool IsMessageExpandedSetup
        {
            get
            {
                return this._isMessageExpandedSetup;
            }

            set
            {
                if (this._isMessageExpandedSetup != value)
                {
                    this._isMessageExpandedSetup = value;
                    this.OnPropertyChanged("IsMessageExpandedSetup");
                }
            }
        }

        /// <summary>
        /// Gets or sets crude id.
        /// </summary>
        public string CrudeID
        {
            get
            {
                return this._CrudeID;
            }

            set
            {
                // The text fields copied from the assay description raise a notification only when
                // the value differs. CrudeName, AssayDate, Region and Country follow the same
                // pattern.
                if (value != this._CrudeID)
                {
                    this._CrudeID = value;
                    this.OnPropertyChanged("CrudeID");
                }
            }
        }

        /// <summary>
        /// Gets or sets crude name.
        /// </summary>
        public string CrudeName
        {
            get
            {
                return this._CrudeName;
            }

            set
            {
                if (value != this._CrudeName)
                {
                    this._CrudeName = value;
                    this.OnPropertyChanged("CrudeName");
                }
            }
        }

        /// <summary>
        /// Gets or sets assaydate.
        /// </summary>
        public string AssayDate
        {
            get
            {
                return this._AssayDate;
            }

            set
            {
                if (value != this._AssayDate)
                {
                    this._AssayDate = value;
                    this.OnPropertyChanged("AssayDate");
                }
            }
        }

        /// <summary>
        /// Gets or sets region.
        /// </summary>
        public string Region
        {
            get
            {
                return this._Region;
            }

            set
            {
                if (value != this._Region)
                {
                    this._Region = value;
                    this.OnPropertyChanged("Region");
                }
            }
        }

        /// <summary>
        /// Gets or sets country.
        /// </summary>
        public string Country
        {
            get
            {
                return this._Country;
            }

            set
            {
                if (value != this._Country)
                {
                    this._Country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }


        /// <summary>
        /// Gets or sets RefCaseEffectStatus.
        /// </summary>
        public ControlEffectStatus RefCaseEffectStatus
        {
            get
            {
                return this._RefCaseEffectStatus;
            }

            // The status setters for reference case, crude code, quantity, price and unit notify
            // on each set, even with an unchanged value. A bound control therefore restyles after
            // each validation pass.
            set
            {
                this._RefCaseEffectStatus = value;
                this.OnPropertyChanged("RefCaseEffectStatus");
            }
        }

        /// <summary>
        /// Gets or sets CrudeCodeEffectStatus.
        /// </summary>
        public ControlEffectStatus CrudeCodeEffectStatus
        {
            get
            {
                return this._CrudeCodeEffectStatus;
            }

            set
            {
                this._CrudeCodeEffectStatus = value;
                this.OnPropertyChanged("CrudeCodeEffectStatus");
            }
        }

        /// <summary>
        /// Gets or sets IsCrudeCodeDuplicated.
        /// </summary>
        public bool IsCrudeCodeDuplicated
        {
            get
            {
                return this._IsCrudeCodeDuplicated;
            }

            set
            {
                this._IsCrudeCodeDuplicated = value;
                this.OnPropertyChanged("IsCrudeCodeDuplicated");
            }
        }

        /// <summary>
        /// Gets or sets CrudeQuantityEffectStatus.
        /// </summary>
        public ControlEffectStatus CrudeQuantityEffectStatus
        {
            get
            {
                return this._CrudeQuantityEffectStatus;
            }

            set
            {
                this._CrudeQuantityEffectStatus = value;
                this.OnPropertyChanged("CrudeQuantityEffectStatus");
            }
        }

        /// <summary>
        /// Gets or sets CrudePriceEffectStatus.
        /// </summary>
        public ControlEffectStatus CrudePriceEffectStatus
        {
            get
            {
                return this._CrudePriceEffectStatus;
            }

            set
            {
                this._CrudePriceEffectStatus = value;
                this.OnPropertyChanged("CrudePriceEffectStatus");
            }
        }

        /// <summary>
        /// Gets or sets CrudeUnitEffectStatus.
        /// </summary>
        public ControlEffectStatus CrudeUnitEffectStatus
        {
            get
            {
                return this._CrudeUnitEffectStatus;
            }

            set
            {
                this._CrudeUnitEffectStatus = value;
                this.OnPropertyChanged("CrudeUnitEffectStatus");
            }
        }

        /// <summary>
        /// Gets or sets PeriodEffectStatus.
        /// </summary>
        public ControlEffectStatus PeriodEffectStatus
        {
            get
            {
                return this._PeriodEffectStatus;
            }

            set
            {
                // Unlike the other status setters, this one notifies only on a real change.
                if (value != this._PeriodEffectStatus)
                {
                    this._PeriodEffectStatus = value;
                    this.OnPropertyChanged("PeriodEffectStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets RefCase.
        /// </summary>
        public string RefCase
        {
            get
            {
                return this._RefCase;
            }

            set
            {
                // The status follows the text: a new nonempty case clears the requirement, and a
                // new empty one restores it. Setting an empty value equal to the current one, such
                // as null onto null, still marks the field Required and notifies. UpdateStatus
                // runs on each path, including an unchanged nonempty value.
                if (value != this._RefCase)
                {
                    this._RefCase = value;
                    if (!string.IsNullOrEmpty(this._RefCase))
                    {
                        this.RefCaseEffectStatus = ControlEffectStatus.None;
                    }
                    else
                    {
                        this.RefCaseEffectStatus = ControlEffectStatus.Required;
                    }
                    this.OnPropertyChanged("RefCase");
                }
                else
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this.RefCaseEffectStatus = ControlEffectStatus.Required;
                        this.OnPropertyChanged("RefCase");
                    }
                }
                UpdateStatus();
            }
        }

        /// <summary>
        /// Gets RefCaseForResult.
        /// </summary>
        public string RefCaseForResult
        {
            get
            {
                // Refreshes the cached result name while RefCase has text. For example, a RefCase
                // of "BASE - Base plan" yields "BASE".
                if (!string.IsNullOrEmpty(RefCase))
                {
                    _refCaseForResult = GetRefCaseNameForResult(RefCase);
                }
                return _refCaseForResult;
            }
        }

        /// <summary>
        /// Returns the trimmed text before the first hyphen. "A1 - Winter" gives "A1", while a name
        /// without a hyphen, such as "A1", gives an empty string.
        /// </summary>
        private static string GetRefCaseNameForResult(string refCaseName)
        {
            string refCaseForResult = string.Empty;

            int index = refCaseName.IndexOf("-");
            if (index != -1)
            {
                refCaseForResult = refCaseName.Substring(0, index).Trim();
            }

            return refCaseForResult;
        }

        /// <summary>
        /// Gets or sets RefCaseList.
        /// </summary>
        public List<ObjectWrapper> RefCaseList
        {
            get
            {
                return this._RefCaseList;
            }

            // Lists are compared by reference, so assigning the same list object again raises no
            // notification.
            set
            {
                if (this._RefCaseList != value)
                {
                    this._RefCaseList = value;
                    this.OnPropertyChanged("RefCaseList");
                }
            }
        }

        public List<string> ExistingPimsCodes
        {
            get
            {
                // The first read while the list is empty fills it from the options. If the options
                // return an empty list, the next read fetches it again.
                if (this._ExistingPimsCodeList.Count == 0)
                {
                    this._ExistingPimsCodeList = ValvariaOptions.GetAllExistingPIMSCrudeCodes();
                }
                return this._ExistingPimsCodeList;
            }
        }

        /// <summary>
        /// Gets or sets PIMSCode.
        /// </summary>
        public string PIMSCode
        {
            get
            {
                return this._PIMSCode;
            }

            set
            {
                // A value that differs from the stored one takes one of three routes. Null or
                // empty marks the code Required, writes it to AssayDescription.PIMSTag, stores
                // null and returns. A code accepted by IsValidPimsCode is written to the
                // description when different, clears the status, notifies and publishes the assay
                // summary change. Any other code is stored as typed and given Error status (except
                // null), so the box keeps the text, but it is not written to the description.
                if (value != this._PIMSCode)
                {
                    // AssayDescription is dereferenced without a check here, so clearing the code
                    // requires an assay to have been loaded first.
                    if (string.IsNullOrEmpty(value))
                    {
                        this.CrudeCodeEffectStatus = ControlEffectStatus.Required;
                        AssayDescription.PIMSTag = value;
                        // Empty input is stored as null. A later null assignment therefore
                        // compares equal and takes the unchanged branch, while a second empty
                        // string differs from null and comes through this branch again.
                        this._PIMSCode = null;
                        this.OnPropertyChanged("PIMSCode");
                        UpdateStatus();
                        return;
                    }
                    if (_PIMSCode != value && IsValidPimsCode(value))
                    {
                        //for manually enter the pims code, need to update the assay description.
                        if (AssayDescription != null && AssayDescription.PIMSTag != value)
                        {
                            AssayDescription.PIMSTag = value;
                        }
                        this._PIMSCode = value;
                        this.CrudeCodeEffectStatus = ControlEffectStatus.None;
                        this.OnPropertyChanged("PIMSCode");
                        this.RaiseAssaySummaryChangeEvent("PIMSCode");
                        UpdateStatus();
                        return;
                    }
                    else
                    {
                        if (value != null)
                            this.CrudeCodeEffectStatus = ControlEffectStatus.Error;
                        this._PIMSCode = value;
                        this.OnPropertyChanged("PIMSCode");
                    }
                }
                else
                {
                    // An unchanged value is not revalidated. Only an empty value resets the status
                    // to Required before the notification and UpdateStatus.
                    if (string.IsNullOrEmpty(value))
                    {
                        this.CrudeCodeEffectStatus = ControlEffectStatus.Required;
                    }
                    this.OnPropertyChanged("PIMSCode");
                }
                UpdateStatus();
            }
        }

        /// <summary>
        /// Gets or sets CrudeDescription.
        /// </summary>
        public string CrudeDescription
        {
            get
            {
                return this._CrudeDescription;
            }

            set
            {
                if (value != this._CrudeDescription)
                {
                    this._CrudeDescription = value;
                    this.OnPropertyChanged("CrudeDescription");
                }
            }
        }


        /// <summary>
        /// Gets or sets CrudeQuantityString.
        /// </summary>
        public string CrudeQuantityString
        {
            get
            {
                return this._CrudeQuantityString;
            }

            set
            {
                if (value != this._CrudeQuantityString)
                {
                    // The quantity must parse as a number greater than zero. Traced: "12.5" gives
                    // None, "0" and "abc" give Error, and an empty string gives Required. The text
                    // is stored in each case so the box keeps what was typed, and UpdateStatus
                    // then decides completeness.
                    if (IsValidDoubleValue(value, false))
                    {
                        this._CrudeQuantityString = value;
                        this.CrudeQuantityEffectStatus = ControlEffectStatus.None;
                        this.OnPropertyChanged("CrudeQuantityString");
                    }
                    else
                    {
                        _CrudeQuantityString = value;
                        if (string.IsNullOrEmpty(value))
                        {
                            this.CrudeQuantityEffectStatus = ControlEffectStatus.Required;
                        }
                        else
                        {
                            this.CrudeQuantityEffectStatus = ControlEffectStatus.Error;
                        }
                        this.OnPropertyChanged("CrudeQuantityString");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this.CrudeQuantityEffectStatus = ControlEffectStatus.Required;
                    }
                    this.OnPropertyChanged("CrudeQuantityString");
                }
                UpdateStatus();
            }
        }

        /// <summary>
        /// Gets or sets CrudeQuantityUnit.
        /// </summary>
        public string CrudeQuantityUnit
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != this._CrudeQuantityUnit)
                {
                    this._CrudeQuantityUnit = value;
                    this.OnPropertyChanged("CrudeQuantityUnit");
                }
            }
        }

        /// <summary>
        /// Gets or sets CrudePriceString.
        /// </summary>
        public string CrudePriceString
        {
            get
            {
                return this._CrudePriceString;
            }

            set
            {
                if (value != this._CrudePriceString)
                {
                    // The price follows the quantity rules, except that zero is accepted. "0"
                    // gives None here but Error for the quantity, and a negative value such as
                    // "-3" gives Error.
                    if (IsValidDoubleValue(value, true))
                    {
                        this._CrudePriceString = value;
                        this.CrudePriceEffectStatus = ControlEffectStatus.None;
                        this.OnPropertyChanged("CrudePriceString");
                    }
                    else
                    {
                        _CrudePriceString = value;
                        if (string.IsNullOrEmpty(value))
                        {
                            this.CrudePriceEffectStatus = ControlEffectStatus.Required;
                        }
                        else
                        {
                            this.CrudePriceEffectStatus = ControlEffectStatus.Error;
                        }
                        this.OnPropertyChanged("CrudePriceString");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this.CrudePriceEffectStatus = ControlEffectStatus.Required;
                    }
                    this.OnPropertyChanged("CrudePriceString");
                }
                UpdateStatus();
            }
        }

        /// <summary>
        /// Gets or sets CrudePriceUnit.
        /// </summary>
        public string CrudePriceUnit
        {
            get
            {
                return this._CrudePriceUnit;
            }

            set
            {
                if (value != this._CrudePriceUnit)
                {
                    this._CrudePriceUnit = value;
                    this.OnPropertyChanged("CrudePriceUnit");
                }
            }
        }

        /// <summary>
        /// Gets or sets Period.
        /// </summary>
        public string Period
        {
            get
            {
                return this._Period;
            }

            set
            {
                // The status and UpdateStatus react only to a real change. UpdateStatus tests the
                // Period text together with PeriodEnabled, not PeriodEffectStatus.
                if (value != this._Period)
                {
                    this._Period = value;

                    if (string.IsNullOrEmpty(value))
                    {
                        this.PeriodEffectStatus = ControlEffectStatus.Required;
                    }
                    else
                    {
                        this.PeriodEffectStatus = ControlEffectStatus.None;
                    }

                    this.OnPropertyChanged("Period");
                    UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Gets or sets PeriodList.
        /// </summary>
        public List<ObjectWrapper> PeriodList
        {
            get
            {
                return this._PeriodList;
            }

            set
            {
                if (value != this._PeriodList)
                {
                    this._PeriodList = value;
                    this.OnPropertyChanged("PeriodList");
                }
            }
        }

        /// <summary>
        /// Gets or sets PeriodEnabled.
        /// </summary>
        public bool PeriodEnabled
        {
            get
            {
                return this._PeriodEnabled;
            }

            set
            {
                if (value != this._PeriodEnabled)
                {
                    this._PeriodEnabled = value;
                    this.OnPropertyChanged("PeriodEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets SelectedCrudeUnits.
        /// </summary>
        public string SelectedCrudeUnits
        {
            get
            {
                return _SelectedCrudeUnits;
            }

            set
            {
                // Holds one unit name or several joined by semicolons, which GetMixedPscDistlUnits
                // splits on ';'. Status handling matches RefCase: a new nonempty value clears the
                // requirement, and an empty value marks Required even when unchanged. UpdateStatus
                // runs on each path.
                if (value != _SelectedCrudeUnits)
                {
                    this._SelectedCrudeUnits = value;
                    if (!string.IsNullOrEmpty(this._SelectedCrudeUnits))
                    {
                        this.CrudeUnitEffectStatus = ControlEffectStatus.None;
                    }
                    else
                    {
                        this.CrudeUnitEffectStatus = ControlEffectStatus.Required;
                    }
                    this.OnPropertyChanged("SelectedCrudeUnits");
                }
                else
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this.CrudeUnitEffectStatus = ControlEffectStatus.Required;
                    }
                    this.OnPropertyChanged("SelectedCrudeUnits");
                }
                UpdateStatus();
            }
        }

        /// <summary>
        /// Gets or sets single crude unit visibility.
        /// </summary>
        public Visibility SingleCrudeUnitVisibility
        {
            get
            {
                return this._SingleCrudeUnitVisibility;
            }

            set
            {
                if (value != this._SingleCrudeUnitVisibility)
                {
                    this._SingleCrudeUnitVisibility = value;
                    this.OnPropertyChanged("SingleCrudeUnitVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets multiple crude units visibility.
        /// </summary>
        public Visibility MultipleCrudeUnitsVisibility
        {
            get
            {
                return this._MultipleCrudeUnitsVisibility;
            }

            set
            {
                if (value != this._MultipleCrudeUnitsVisibility)
                {
                    this._MultipleCrudeUnitsVisibility = value;
                    this.OnPropertyChanged("MultipleCrudeUnitsVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets AvailableCrudeUnitList.
        /// </summary>
        public List<ObjectWrapper> AvailableCrudeUnitList
        {
            get
            {
                return this._AvailableCrudeUnitList;
            }

            set
            {
                if (value != this._AvailableCrudeUnitList)
                {
                    this._AvailableCrudeUnitList = value;
                    this.OnPropertyChanged("AvailableCrudeUnitList");
                }
            }
        }

        //Publish this message to let those views know that the source view ( assay description)
        //has been changed and will cause the external dependent views' status changed, for example, needs update or needs run.
        private void RaiseAssaySummaryChangeEvent(string PropertyName)
        {
            // Publishes only in the SCEAFAM run mode, with an empty GUID list. Setting
            // OriginalSource to this view model lets VALVARIAAssaySummaryChangeEventHandler ignore
            // the event when it returns to the instance that raised it.
            if (UnityContainer.Resolve<IValvariaOptions>().RunMode == VALVARIARunMode.VALVARIA_RUNMODE_SCEAFAM)
            {
                VALVARIAAssaySummaryChangeEventArgs arg = new VALVARIAAssaySummaryChangeEventArgs(PropertyName, new List<Guid>());
                arg.OriginalSource = this;
                this.EventAggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Publish(arg);
            }
        }

        /// <summary>
        /// Parses with double.TryParse under the current culture. Positive numbers pass, and zero
        /// passes only when bAllowZero is true. Negative, unparsable, null or empty text fails, as
        /// does text that parses to NaN. For example, ("0", false) is false, ("0", true) is true
        /// and ("-1", true) is false.
        /// </summary>
        public bool IsValidDoubleValue(string sVal, bool bAllowZero)
        {
            double value = 0.0;
            if (double.TryParse(sVal, out value))
            {
                if (value > 0.0)//the value isn't 0
                {
                    return true;
                }
                else
                {
                    if (bAllowZero && value == 0.0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Update the status
        /// </summary>
        public void UpdateStatus()
        {
            // The checks run in a set order, and the first failure marks the setup incomplete. The
            // assay test applies only when the case holds assays and the current assay has a
            // description whose status is not OK. Period is tested by its text and only while
            // PeriodEnabled is set. Each branch, including the complete one, calls
            // DisableResultTab, so any field change also invalidates earlier results.
            if (ValvariaCase != null && ValvariaCase.Assays != null
                && ValvariaCase.Assays.Count() > 0 && _CurrentAssay != null && null != _CurrentAssay.Description && _CurrentAssay.Description.Status != ValvariaAssayStatus.OK)
            {
                this.IsSetupComplete = false;
                DisableResultTab();
            }
            else if (this.RefCaseEffectStatus != ControlEffectStatus.None)
            {
                this.IsSetupComplete = false;
                DisableResultTab();
            }
            else if (this.CrudeCodeEffectStatus != ControlEffectStatus.None)
            {
                this.IsSetupComplete = false;
                DisableResultTab();
            }
            else if (this.CrudeQuantityEffectStatus != ControlEffectStatus.None)
            {
                this.IsSetupComplete = false;
                DisableResultTab();
            }
            else if (this.CrudePriceEffectStatus != ControlEffectStatus.None)
            {
                this.IsSetupComplete = false;
                DisableResultTab();
            }
            else if (string.IsNullOrEmpty(this.Period) && this.PeriodEnabled)
            {
                this.IsSetupComplete = false;
                DisableResultTab();
            }
            else if (this.CrudeUnitEffectStatus != ControlEffectStatus.None)
            {
                this.IsSetupComplete = false;
                DisableResultTab();
            }
            else
            {
                this.IsSetupComplete = true;
                DisableResultTab();
            }
        }

        /// <summary>
        /// Hides the results image, marks the results view model incomplete and disables the
        /// results tab. Parent must be a VALVARIAEvaluationViewModel whose ResultsViewModel is a
        /// VALVARIAResultsViewModel, because the casts are dereferenced without checks.
        /// </summary>
        private void DisableResultTab()
        {
            (Parent as VALVARIAEvaluationViewModel).ResultsImageVisbility = Visibility.Hidden;
            ((Parent as VALVARIAEvaluationViewModel).ResultsViewModel as VALVARIAResultsViewModel).IsResultsComplete = false;
            (Parent as VALVARIAEvaluationViewModel).ResultstabEnabled = false;
        }

        /// <summary>
        /// update assay after use select an assay
        /// </summary>
        public void UpdateAfterUseSelectAssay()
        {
            // Resolves the document and its current case. If either is missing, the method returns
            // before touching any field, the service lists or the grid.
            IValvariaDocument document = this._container.Resolve<IValvariaDocument>();
            if (document == null)
            {
                return;
            }

            IValvariaCase current = document.GetCurrentCase();
            if (current == null)
            {
                return;
            }

            // Parent must be a VALVARIAEvaluationViewModel, because its FindCrudeViewModel is read
            // without a check inside the search.
            IValvariaAssay selectedAssay = current.Assays == null ? null : current.Assays.FirstOrDefault(u => u.uuid.Equals((Parent as VALVARIAEvaluationViewModel).FindCrudeViewModel.PreviousUseAssayID));
            if (selectedAssay != null)
            {
                // The current assay is the one whose uuid equals the parent's
                // FindCrudeViewModel.PreviousUseAssayID. If none matches, the assay fields are
                // left as they were.
                this._CurrentAssay = selectedAssay;
                // Assigned to the field directly, so no setter logic runs for the assay itself.
                // Its description then feeds the text fields below.
                this.AssayDescription = this.CurrentAssay.Description;

                // Each text field falls back to null when the description is missing.
                this.CrudeID = this.AssayDescription == null ? null : this.AssayDescription.Description;
                this.CrudeName = this.AssayDescription == null ? null : this.AssayDescription.Name;
                if (this.AssayDescription != null && this.AssayDescription.AssayDate != null)
                {
                    // A date left at the DateTime default has year 1, which the long date shows as
                    // 0001. Such a date is cleared instead of shown.
                    if (this.AssayDescription.AssayDate.ToLongDateString().Contains("0001"))
                    {
                        this.AssayDate = null;
                    }
                    else
                    {
                        this.AssayDate = this.AssayDescription.AssayDate.ToLongDateString();
                    }
                }
                else
                {
                    this.AssayDate = null;
                }
                this.Region = this.AssayDescription == null ? null : this.AssayDescription.Region;
                this.Country = this.AssayDescription == null ? null : this.AssayDescription.Country;

                // A PIMS tag already used by another crude is reported and cleared on the
                // description. The PIMSCode assignment below then sees an empty code and marks it
                // Required.
                if (this.AssayDescription != null && ExistingPimsCodes.Contains(this.AssayDescription.PIMSTag))
                {
                    MessageBox.Show(string.Format(VALVARIABasicScreensResource.Msg_SCEPIMSCodeExists, AssayDescription.PIMSTag),
                    VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    AssayDescription.PIMSTag = string.Empty;
                }
                this.PIMSCode = this.AssayDescription != null ? this.AssayDescription.PIMSTag : null;
                // Recorded after the PIMSCode assignment, so validation during that assignment
                // still uses the previous value. From here on, IsValidPimsCode accepts this code
                // again without format or duplicate checks when it has three characters.
                OriginalPimsCode = this.PIMSCode;
                this.CrudeDescription = this.AssayDescription == null ? null : this.AssayDescription.Name;
            }

            // These run even when no assay matched. initialDataFromService reads the service lists
            // only while RefCaseList is empty, whereas BuildData rebuilds the property grid on
            // each call.
            initialDataFromService();
            this.BuildData();
            // Raised explicitly so bindings reread IsSetupComplete after the load, whether or not
            // an assignment above changed it.
            this.OnPropertyChanged("IsSetupComplete");
        }

        /// <summary>
        /// Holds the crude code as loaded from the selected assay. IsValidPimsCode accepts a
        /// three-character match without further checks.
        /// </summary>
        private string OriginalPimsCode;
        /// <summary>
        /// Build all view data
        /// </summary>
        public override void BuildData()
        {
            // Replaces the grid table through its setter, which detaches the previous table, and
            // then clears IsDirty because the grid now matches the assay.
            this.LibraryAssayPropertyTable = this.BuildBindingData_LibraryAssayProperty();

            this.IsDirty = false;
        }

        #region Crude Property
        /// <summary>
        /// Gets or sets Crude Property Raw Data.
        /// </summary>
        public VALVARIADataCollection CrudePropertyRawData
        {
            get
            {
                return this._CrudePropertyRawData;
            }

            private set
            {
                this._CrudePropertyRawData = value;
                this.OnPropertyChanged("CrudePropertyRawData");
            }
        }


        /// <summary>
        /// Gets crude property row header
        /// </summary>
        /// <returns>Row header.</returns>
        public List<string> GetCrudePropertyRowHeader()
        {
            // The order must match rec0 to rec4 written by UpdateDataSourceForExportToExcel: ID,
            // name, assay date, region, country.
            return new List<string>()
            {
                VALVARIABasicScreensResource.CaptionCrudeID,
                VALVARIABasicScreensResource.CaptionCrudeName,
                VALVARIABasicScreensResource.CaptionAssayDate,
                VALVARIABasicScreensResource.CaptionRegion,
                VALVARIABasicScreensResource.CaptionCountry
            };
        }
        #endregion

        #region setup Library assay property table
        /// <summary>
        /// Gets or sets FilterTable.
        /// </summary>
        public DataTable FilterTable { get; set; }

        /// <summary>
        /// Gets or sets assay property table.
        /// </summary>
        public DataTable LibraryAssayPropertyTable
        {
            get
            {
                return this._LibraryAssayPropertyTable;
            }

            private set
            {
                // Before the swap, the old binding table is unhooked: its ItemsSource is set to
                // null, the collection it showed is cleared and the table is reset. The change
                // notification is raised even when the same table is assigned again.
                if (this._LibraryAssayPropertyTable != value)
                {
                    // make sure the hosting control's ItemsSource will not become null
                    BindingDataTable bindingTable = _LibraryAssayPropertyTable as BindingDataTable;
                    if (bindingTable != null)
                    {
                        VALVARIADataCollection dataCollection = bindingTable.ItemsSource as VALVARIADataCollection;
                        bindingTable.ItemsSource = null;
                        if (dataCollection != null)
                        {
                            dataCollection.Clear();
                        }
                        bindingTable.Reset();
                    }

                    this._LibraryAssayPropertyTable = value;
                }
                this.OnPropertyChanged("LibraryAssayPropertyTable");
            }
        }

        /// <summary>
        /// Gets or sets Library Assay Property Raw Data.
        /// </summary>
        public VALVARIADataCollection LibraryAssayPropertyRawData
        {
            get
            {
                return this._LibraryAssayPropertyRawData;
            }

            private set
            {
                this._LibraryAssayPropertyRawData = value;
                this.OnPropertyChanged("LibraryAssayPropertyRawData");
            }
        }

        /// <summary>
        /// create bind filed 
        /// </summary>
        /// <returns>bind filed</returns>
        public IEnumerable<BindingDataColumn> CreateBindingFields_LibraryAssayProperty()
        {
            // Builds five read-only columns bound by index into each record's DataColumns: "[0]"
            // is the name, "[1]" the predicted value, then min, max and unit at their configured
            // indexes. The first two columns use widths of 130 and 120. The last three take a
            // width from ColumnWidthSetting when it has an entry for their index.
            List<BindingDataColumn> ret = new List<BindingDataColumn>();

            #region 0 column
            double DataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(0))
            {
                DataColumnWidth = ColumnWidthSetting[0];
            }
            BindingDataColumn propertyColumn = new BindingDataColumn("[0]")
            {
                Header = VALVARIABasicScreensResource.TextPropertyColumn,
                DefaultDataType = DataRow.StringType,
                Width = 130,
                IsReadOnly = true,
                IsColumnSelected = true,
                BindingMode = BindingMode.TwoWay,
                CanChangeVisibility = false
            };

            ret.Add(propertyColumn);
            #endregion

            #region 1 column
            DataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(1))
            {
                DataColumnWidth = ColumnWidthSetting[1];
            }
            BindingDataColumn predictedValueColumn = new BindingDataColumn("[1]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderPredictedvalue,
                DefaultDataType = DataRow.DoubleType,
                Width = 120,
                IsReadOnly = true,
                BindingMode = BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right
            };

            ret.Add(predictedValueColumn);
            #endregion

            #region min column
            DataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(_minvalueindex))
            {
                DataColumnWidth = ColumnWidthSetting[_minvalueindex];
            }
            BindingDataColumn minColumn = new BindingDataColumn("[" + _minvalueindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderMin,
                DefaultDataType = DataRow.DoubleType,
                Width = DataColumnWidth,
                IsReadOnly = true,
                BindingMode = BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right
            };

            ret.Add(minColumn);
            #endregion

            #region max column
            DataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(_maxvalueindex))
            {
                DataColumnWidth = ColumnWidthSetting[_maxvalueindex];
            }
            BindingDataColumn maxColumn = new BindingDataColumn("[" + _maxvalueindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderMax,
                DefaultDataType = DataRow.DoubleType,
                Width = DataColumnWidth,
                IsReadOnly = true,
                BindingMode = BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right
            };

            ret.Add(maxColumn);
            #endregion

            #region unitindex column
            DataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(_unitindex))
            {
                DataColumnWidth = ColumnWidthSetting[_unitindex];
            }
            BindingDataColumn unitColumn = new BindingDataColumn("[" + _unitindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderUnit,
                DefaultDataType = DataRow.StringType,
                Width = DataColumnWidth,
                IsReadOnly = true,
                BindingMode = BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right
            };

            ret.Add(unitColumn);
            #endregion

            return ret;
        }

        /// <summary>
        /// build data
        /// </summary>
        /// <returns>data table</returns>
        public DataTable BuildBindingData_LibraryAssayProperty()
        {
            // Builds one row per property, in a set order, each tagged with its property. When
            // FilterTable has a row at the same position, the record holds five entries: the
            // filter name, the recut whole-crude value in the filter's unit, and the filter's min,
            // max and unit. Otherwise it holds the display name and three nulls. With two filter
            // rows, for example, density and sulfur get values and the other three rows stay
            // blank.
            BindingDataTable ret = new BindingDataTable(this.CreateBindingFields_LibraryAssayProperty());
            IValvariaPropertyList proplist = UnityContainer.Resolve<IValvariaPropertyList>();
            // Cleared first so rows from an earlier build are not repeated.
            LibraryAssayPropertyRawData.Clear();

            VALVARIADataRecord apiRecord = new VALVARIADataRecord();
            VALVARIADataTag TagAPI = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.Property,
                Property = proplist.Find("StdLiquidDensity")
            };
            // Row i of FilterTable supplies the name, min, max and unit for the i-th property
            // here: density, sulfur, viscosity, acid number, pour point. Its records are read from
            // columns 0 to 3.
            if (FilterTable == null || FilterTable.Rows.Count < 1)
            {
                apiRecord.DataColumns.Add(VALVARIAPropertyDisplayName.GetDisplayNameFromPropName(TagAPI.Property.Name));
                // A placeholder row holds four entries: the property's display name and three
                // nulls.
                apiRecord.DataColumns.Add(null);
                apiRecord.DataColumns.Add(null);
                apiRecord.DataColumns.Add(null);
            }
            else
            {
                // FilterTable rows are cast to BindingDataRow wrapping a VALVARIADataRecord, and
                // the casts are used without checks.
                VALVARIADataRecord filterRec = (FilterTable.Rows[0] as BindingDataRow).DataItem as VALVARIADataRecord;
                apiRecord.DataColumns.Add(filterRec.DataColumns[0]);
                // Column 3 of the filter record is the unit text for converting the recut value.
                // CurrentAssay must be set on this path.
                double? apivalue = GetWholeCutPropertyValueByRecut(CurrentAssay, TagAPI.Property.Name, filterRec.DataColumns[3].ToString());
                apiRecord.DataColumns.Add(apivalue);
                apiRecord.DataColumns.Add(filterRec.DataColumns[1]);
                apiRecord.DataColumns.Add(filterRec.DataColumns[2]);
                apiRecord.DataColumns.Add(filterRec.DataColumns[3]);
            }
            apiRecord.Tag = TagAPI;

            LibraryAssayPropertyRawData.DataRecords.Add(apiRecord);

            VALVARIADataRecord sulRecord = new VALVARIADataRecord();
            VALVARIADataTag TagSUL = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.Property,
                Property = proplist.Find("SulfurByWt")
            };
            if (FilterTable == null || FilterTable.Rows.Count < 2)
            {
                sulRecord.DataColumns.Add(VALVARIAPropertyDisplayName.GetDisplayNameFromPropName(TagSUL.Property.Name));
                sulRecord.DataColumns.Add(null);
                sulRecord.DataColumns.Add(null);
                sulRecord.DataColumns.Add(null);
            }
            else
            {
                VALVARIADataRecord filterRec = (FilterTable.Rows[1] as BindingDataRow).DataItem as VALVARIADataRecord;
                sulRecord.DataColumns.Add(filterRec.DataColumns[0]);
                double? sulvalue = GetWholeCutPropertyValueByRecut(CurrentAssay, TagSUL.Property.Name, filterRec.DataColumns[3].ToString());
                sulRecord.DataColumns.Add(sulvalue);
                sulRecord.DataColumns.Add(filterRec.DataColumns[1]);
                sulRecord.DataColumns.Add(filterRec.DataColumns[2]);
                sulRecord.DataColumns.Add(filterRec.DataColumns[3]);
            }
            sulRecord.Tag = TagSUL;

            LibraryAssayPropertyRawData.DataRecords.Add(sulRecord);

            VALVARIADataRecord viscRecord = new VALVARIADataRecord();
            VALVARIADataTag TagVISC = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.Property,
                Property = proplist.Find("KinematicViscosity")
            };
            if (FilterTable == null || FilterTable.Rows.Count < 3)
            {
                viscRecord.DataColumns.Add(VALVARIAPropertyDisplayName.GetDisplayNameFromPropName(TagVISC.Property.Name));
                viscRecord.DataColumns.Add(null);
                viscRecord.DataColumns.Add(null);
                viscRecord.DataColumns.Add(null);
            }
            else
            {
                VALVARIADataRecord filterRec = (FilterTable.Rows[2] as BindingDataRow).DataItem as VALVARIADataRecord;
                viscRecord.DataColumns.Add(filterRec.DataColumns[0]);
                double? viscvalue = GetWholeCutPropertyValueByRecut(CurrentAssay, TagVISC.Property.Name, filterRec.DataColumns[3].ToString());
                viscRecord.DataColumns.Add(viscvalue);
                viscRecord.DataColumns.Add(filterRec.DataColumns[1]);
                viscRecord.DataColumns.Add(filterRec.DataColumns[2]);
                viscRecord.DataColumns.Add(filterRec.DataColumns[3]);
            }
            viscRecord.Tag = TagVISC;

            LibraryAssayPropertyRawData.DataRecords.Add(viscRecord);

            VALVARIADataRecord tanRecord = new VALVARIADataRecord();
            VALVARIADataTag TagTAN = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.Property,
                Property = proplist.Find("TotalAcidNumber")
            };
            if (FilterTable == null || FilterTable.Rows.Count < 4)
            {
                tanRecord.DataColumns.Add(VALVARIAPropertyDisplayName.GetDisplayNameFromPropName(TagTAN.Property.Name));
                tanRecord.DataColumns.Add(null);
                tanRecord.DataColumns.Add(null);
                tanRecord.DataColumns.Add(null);
            }
            else
            {
                VALVARIADataRecord filterRec = (FilterTable.Rows[3] as BindingDataRow).DataItem as VALVARIADataRecord;
                tanRecord.DataColumns.Add(filterRec.DataColumns[0]);
                double? tanvalue = GetWholeCutPropertyValueByRecut(CurrentAssay, TagTAN.Property.Name, filterRec.DataColumns[3].ToString());
                tanRecord.DataColumns.Add(tanvalue);
                tanRecord.DataColumns.Add(filterRec.DataColumns[1]);
                tanRecord.DataColumns.Add(filterRec.DataColumns[2]);
                tanRecord.DataColumns.Add(filterRec.DataColumns[3]);
            }
            tanRecord.Tag = TagTAN;

            LibraryAssayPropertyRawData.DataRecords.Add(tanRecord);

            VALVARIADataRecord ppRecord = new VALVARIADataRecord();
            VALVARIADataTag TagPP = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.Property,
                Property = proplist.Find("PourPoint")
            };

            if (FilterTable == null || FilterTable.Rows.Count < 5)
            {
                ppRecord.DataColumns.Add(VALVARIAPropertyDisplayName.GetDisplayNameFromPropName(TagPP.Property.Name));
                ppRecord.DataColumns.Add(null);
                ppRecord.DataColumns.Add(null);
                ppRecord.DataColumns.Add(null);
            }
            else
            {
                VALVARIADataRecord filterRec = (FilterTable.Rows[4] as BindingDataRow).DataItem as VALVARIADataRecord;
                ppRecord.DataColumns.Add(filterRec.DataColumns[0]);
                double? ppvalue = GetWholeCutPropertyValueByRecut(CurrentAssay, TagPP.Property.Name, filterRec.DataColumns[3].ToString());
                ppRecord.DataColumns.Add(ppvalue);
                ppRecord.DataColumns.Add(filterRec.DataColumns[1]);
                ppRecord.DataColumns.Add(filterRec.DataColumns[2]);
                ppRecord.DataColumns.Add(filterRec.DataColumns[3]);
            }
            ppRecord.Tag = TagPP;

            LibraryAssayPropertyRawData.DataRecords.Add(ppRecord);

            ret.ItemsSource = LibraryAssayPropertyRawData.DataRecords;
            return ret;
        }

        /// <summary>
        /// Builds a table named ReCutTable with one cut spanning the predefined IBP to FBP. It adds
        /// the property, recuts the assay and reads that cell. A unitless property returns its SI
        /// value; otherwise the value is converted to UnitStr. The result is null for an empty
        /// name, an assay status other than OK, a missing property instance or an undefined cell.
        /// </summary>
        private double? GetWholeCutPropertyValueByRecut(IValvariaAssay assay, string propName, string UnitStr)//All the properties value should be computed in the cut, not the property matrix, the wholecut cut also need to be redefined first before computing the value.
        {
            if (string.IsNullOrEmpty(propName) || assay.Description.Status != ValvariaAssayStatus.OK)
            {
                return null;
            }

            double? Value = null;
            IValvariaPropertiesForCutsTable propertiesForCutsTable = assay.CreatePropertiesForCutsTable("ReCutTable");

            IValvariaCutDescription WholeCut = propertiesForCutsTable.Cuts.CreateCut();
            // The cut name is the localized whole-crude text in upper case. The cell is later read
            // through this cut object, not by name.
            WholeCut.Name = VALVARIABasicScreensResource.TextCutNameWholeCrude.ToUpperInvariant();

            // The cut bounds use the temperature unit of the document's current case, resolved
            // through _container, not ValvariaCase.
            IValvariaUnitValue temperatureUnitValue = this._container.Resolve<IValvariaDocument>().GetCurrentCase().CurrentUnits.GetUnitValueForDimension("Temperature");
            WholeCut.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, temperatureUnitValue);
            WholeCut.UpperTemperature.SetValueInUnits(VALVARIAPreDefineValue.FBP, temperatureUnitValue);

            IValvariaPropertyInstance apipropinstance = null;
            if (propName.Equals("KinematicViscosity"))
            {
                apipropinstance = propertiesForCutsTable.Properties.CreatePropertyInstance(propName);
                if (apipropinstance == null || apipropinstance.Parameter == null)
                {
                    return null;
                }

                IValvariaUnitValue visunitvalue = this._container.Resolve<IValvariaUnitTable>().FindDimension("Temperature").FindValue("F");
                // Viscosity needs a temperature parameter; without one, the method returns null
                // before recutting. Here the parameter is set to 100 in unit F.
                apipropinstance.Parameter.SetValueInUnits(100.0, visunitvalue);
            }
            else
            {
                apipropinstance = propertiesForCutsTable.Properties.CreatePropertyInstance(propName);
            }

            if (apipropinstance == null)
            {
                return null;
            }

            #region Recut
            // ReCut fills the table for the cut and property defined above, and the cell is read
            // only after it.
            assay.ReCut(propertiesForCutsTable);

            #endregion
            // An undefined cell type counts as no value and leaves the result null.
            IValvariaPropertyValue propValue = propertiesForCutsTable[WholeCut, apipropinstance];
            if (propValue != null && propValue.VType != ValvariaValueType.UndefinedValue)
            {
                if (string.IsNullOrEmpty(apipropinstance.Property.UnitDimensionName))
                {
                    Value = propValue.ValueSI;
                }
                else
                {
                    IValvariaUnitValue unitvalue = ValvariaUnitTable.FindDimension(apipropinstance.Property.UnitDimensionName).FindValue(UnitStr);
                    Value = propValue.GetValueInUnits(unitvalue);
                }
            }

            return Value;
        }
        #endregion

        #region Service connection
        /// <summary>
        /// Loads the pick lists from the service contract for the current PIMS branch. It returns
        /// at once when RefCaseList already has entries or no service proxy is available, leaving
        /// the lists as they are.
        /// </summary>
        private void initialDataFromService()
        {
            if (RefCaseList.Count > 0) { return; }

            if (AFAMPIMSServiceProxy.GetServiceProxy() != null)
            {
                #region Read data from contract

                // Reading the Source data from contract configuration 
                List<string> RefiningCases = new List<string>();
                List<string> Periods = new List<string>();
                List<string> CrudeUnits = new List<string>();
                string QuantityUnit = string.Empty;
                string CurrencyUnit = string.Empty;
                AFAMPIMSServiceProxy.getSetupSourceDataFromContract(ref RefiningCases, ref Periods, ref CrudeUnits, ref QuantityUnit, ref CurrencyUnit, ValvariaOptions.CurrentPimsBranch);

                // Reference Case
                RefCaseList = new List<ObjectWrapper>();
                // Items are added to the new list after its setter has raised the notification.
                RefiningCases.ForEach(s => RefCaseList.Add(new ObjectWrapper(s)));

                // Period                
                if (Periods.Count > 0)
                {
                    // When the contract lists periods, the period input is enabled and marked
                    // Required until one is chosen. With no periods, PeriodEnabled is false and
                    // UpdateStatus skips the period test.
                    PeriodEnabled = true;
                    Periods.ForEach(s => PeriodList.Add(new ObjectWrapper(s)));
                    this.PeriodEffectStatus = ControlEffectStatus.Required;
                }
                else
                {
                    PeriodEnabled = false;
                }

                //Units
                if (CrudeUnits.Count == 1)
                {
                    // With exactly one unit, that unit is chosen for the user and shown as a
                    // single value. Zero or several units show the multiple-unit list instead.
                    // With zero units the list is empty, and SelectedCrudeUnits stays Required
                    // until set.
                    MultipleCrudeUnitsVisibility = Visibility.Collapsed;
                    SingleCrudeUnitVisibility = Visibility.Visible;
                    SelectedCrudeUnits = CrudeUnits[0];
                }
                else
                {
                    MultipleCrudeUnitsVisibility = Visibility.Visible;
                    SingleCrudeUnitVisibility = Visibility.Collapsed;

                    //Config available crude unit list
                    List<ObjectWrapper> tempCrdUnits = new List<ObjectWrapper>();
                    foreach (var strUnitName in CrudeUnits)
                    {
                        ObjectWrapper tmeUnit = new ObjectWrapper(strUnitName);
                        tempCrdUnits.Add(tmeUnit);
                    }
                    // The list property is replaced as a whole so its setter notifies.
                    AvailableCrudeUnitList = tempCrdUnits;
                }

                // Quantity Unit
                CrudeQuantityUnit = QuantityUnit;

                // Price Unit
                CrudePriceUnit = CurrencyUnit + "/" + QuantityUnit;
                //trim the 'S' at the end
                if (CrudePriceUnit.EndsWith("S"))
                {
                    // The price unit joins the currency and quantity unit with a slash and drops
                    // one trailing S. For example, "CUR" and "UNITS" give "CUR/UNITS" and then
                    // "CUR/UNIT". A unit without a trailing S is kept as it is.
                    CrudePriceUnit = CrudePriceUnit.Substring(0, CrudePriceUnit.Length - 1);
                }

                #endregion
            }
        }
        #endregion service
        #region Pims Code must be valid
        /// <summary>
        /// Check whether the pims code is valid one
        /// </summary>
        /// <param name="code">pims code</param>
        public bool IsValidPimsCode(string code)
        {
            // A three-character code equal to OriginalPimsCode is accepted at once, skipping the
            // format and duplicate checks and leaving IsCrudeCodeDuplicated untouched. Otherwise
            // spaces are removed, so "A B1" becomes "AB1", and the result must pass
            // VALVARIAUtility.isValidPropertyPIMSCode. It is then compared in upper case with
            // ExistingPimsCodes: if absent, the code is valid; if present, IsCrudeCodeDuplicated
            // is set and the result is false. Blank input returns false.
            if (OriginalPimsCode != null && OriginalPimsCode.Length == 3 && string.Equals(OriginalPimsCode, code))
            {
                return true;
            }
            bool retVal = false;
            this.IsCrudeCodeDuplicated = false;
            if (string.IsNullOrEmpty(code) || string.IsNullOrWhiteSpace(code))
            {
                return retVal;
            }

            string strcode = code.Replace(" ", "");//don't consider the blank space for the latter two characters of PIMS Code.

            if (string.IsNullOrEmpty(strcode))
            {
                return retVal;
            }

            if (VALVARIAUtility.isValidPropertyPIMSCode(strcode, false))//user could input other characters if input "!" as the first charcter
            {
                if (ExistingPimsCodes == null || !ExistingPimsCodes.Contains(strcode.ToUpperInvariant()))
                {
                    retVal = true;
                }
                else if (ExistingPimsCodes != null && ExistingPimsCodes.Contains(strcode.ToUpperInvariant()))
                {
                    this.IsCrudeCodeDuplicated = true;
                }
            }
            return retVal;
        }
        #endregion

        #region Evaluation Raw Data
        /// <summary>
        /// Gets or sets Evaluation Raw Data.
        /// </summary>
        public VALVARIADataCollection EvaluationDataRawData
        {
            get
            {
                return this._EvaluationDataRawData;
            }

            private set
            {
                this._EvaluationDataRawData = value;
                this.OnPropertyChanged("EvaluationDataRawData");
            }
        }

        /// <summary>
        /// Gets evaluation tab row header info
        /// </summary>
        /// <returns>string list</returns>
        public List<string> GetEvaluationRowHeader()
        {
            // Row labels for the evaluation export. The period row is included only when
            // PeriodEnabled, matching rec5 to rec11 in UpdateDataSourceForExportToExcel.
            if (this.PeriodEnabled)
            {
                return new List<string>()
                {
                    VALVARIABasicScreensResource.CaptionReferenceCase,
                    VALVARIABasicScreensResource.CaptionNewCrudeCode,
                    VALVARIABasicScreensResource.CaptionNewCrudeDescription,
                    VALVARIABasicScreensResource.CaptionCrudeQuantity,
                    VALVARIABasicScreensResource.CaptionCrudePrice,
                    VALVARIABasicScreensResource.CaptionCrudeUnit,
                    VALVARIABasicScreensResource.CaptionPeriod
                };
            }
            else
            {
                return new List<string>()
                {
                    VALVARIABasicScreensResource.CaptionReferenceCase,
                    VALVARIABasicScreensResource.CaptionNewCrudeCode,
                    VALVARIABasicScreensResource.CaptionNewCrudeDescription,
                    VALVARIABasicScreensResource.CaptionCrudeQuantity,
                    VALVARIABasicScreensResource.CaptionCrudePrice,
                    VALVARIABasicScreensResource.CaptionCrudeUnit,
                };
            }
        }
        #endregion

        #region SCE Related

        private string SceId
        {
            get
            {
                return "SCE";
            }
        }

        /// <summary>
        /// run spot crude evaluation
        /// </summary>
        /// <returns>is evaluation successful?</returns>
        public bool RunEvaluation()
        {
            // Each run gets a fresh getter. When a cut-crudes object exists and its IsSharpSep is
            // false, the branch name is fetched through the parent's GetCurrentAssayBranchName
            // command. It is stored on the evaluation entrance and passed with the current assay
            // to ExecuteScd before the worker starts.
            RecutPropertyValueGetter = new VALVARIAReCutPropertyValueGetter(UnityContainer, ValvariaCase, CutCrudesObject);
            if (CutCrudesObject != null && !CutCrudesObject.IsSharpSep)
            {
                IValvariaEvaluationEntrance entrance = UnityContainer.Resolve<IValvariaEvaluationEntrance>();
                VALVARIACommandGeneralResult commandGeneralResult = new VALVARIACommandGeneralResult();
                Parent.RunCommand("GetCurrentAssayBranchName", commandGeneralResult);
                entrance.CurrentAssayBranch = commandGeneralResult.Result.ToString();
                RecutPropertyValueGetter.ExecuteScd(entrance.CurrentAssayBranch, new List<IValvariaAssay>() { _CurrentAssay });
            }

            // The work runs in RunEvaluationInWorkThread under the progress window.
            // The value returned is whatever IsEvaluationSuccessful holds when ShowProgressWindow
            // returns.
            VALVARIAProgressWindowHelp.Initialize();
            // The steps run in order: initialize, prepare the window with its message, start the
            // worker, then show the window. The worker closes the window on each of its return
            // paths.
            VALVARIAProgressWindowHelp.InitializeProgressWindow(VALVARIABasicScreensResource.Msg_SCERunEvaluation);
            VALVARIAProgressWindowHelp.StartWorkThread(RunEvaluationInWorkThread);
            VALVARIAProgressWindowHelp.ShowProgressWindow();

            return IsEvaluationSuccessful;
        }

        /// <summary>
        /// Run evaluation in work thread
        /// Spot crude evaluation process: 
        /// 1.Initial contract, and get the data from PIMS project
        /// 2.Mix the assays data from assay manager with PIMS project
        /// 3.Combine the selected crude assay and period information to contract
        /// 4.Call back service to do Spot Evaluation
        /// </summary>
        private void RunEvaluationInWorkThread()
        {
            // Without a service proxy the run fails at once, before any contract data is touched.
            if (AFAMPIMSServiceProxy.Proxy == null)
            {
                IsEvaluationSuccessful = false;
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                return;
            }

            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIAPimsWrapperResource.TextInitalizingSpotCrudeEvaluation);
            Assays _assaysData = new Assays();
            DistillationUnits _distilUnitData = new DistillationUnits();
            Supplies _suppliesData = new Supplies();
            Cases _caseInfoData = new Cases();
            // These containers are passed by reference to GetContractData and filled from the
            // service. They are then narrowed or replaced below before SetContractData sends them
            // back.
            Periods _PeriodData = new Periods();

            Units _unitsData = new Units();

            try
            {
                #region Prepare PIMS Scenario date
                // init pims spot crude contract  
                VALVARIAEvaluationViewModel view = Parent as VALVARIAEvaluationViewModel;
                if (view != null)
                {
                    // If the parent reports the service data not ready, it is refreshed. The
                    // parent then backs it up, and RestorePIMSServiceData asks the parent to
                    // restore it before the contract is read.
                    if (!view.IsServiceDataReady())
                    {
                        VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.MsgWaitForRetrieveData);
                        AFAMPIMSServiceProxy.Proxy.RefreshData();
                    }
                    view.BackupPimsServiceData();
                }
                RestorePIMSServiceData();
                // GetContractData fills six containers. Only the first five go back through
                // SetContractData.
                AFAMPIMSServiceProxy.GetContractData(ref _assaysData, ref _distilUnitData, ref _suppliesData, ref _caseInfoData, ref _PeriodData, ref _unitsData);

                // The service's assays are replaced by the branch's assay manager assays merged
                // with the selected crude. The distillation units are replaced by the assay
                // manager units, with that crude added to the chosen crude units.
                _assaysData.Clear();
                _assaysData = AssignPscAssays();

                _distilUnitData.Clear();
                _distilUnitData = AssignPscDistUnits();

                // Assign the assay manager assays and periods to the PIMS 
                // Get selected crude information
                List<global::PSCAssayContract.Crude> selectedCrude = new List<global::PSCAssayContract.Crude>();
                Supply supply = new Supply();
                global::PSCAssayContract.Crude crude = new global::PSCAssayContract.Crude();
                PSCAssayContract.DataValue cost = new PSCAssayContract.DataValue();
                // The crude sent as the supply takes the PIMS code and description typed on this
                // page.
                crude.Name = this.PIMSCode;
                crude.Description = this.CrudeDescription;
                // double.Parse uses the current culture and throws on unreadable text. Such an
                // exception lands in the catch below and is shown as a message. The quantity goes
                // into Fix and the price into Value.
                cost.Fix = double.Parse(this.CrudeQuantityString);
                cost.Value = double.Parse(this.CrudePriceString);
                crude.Cost = cost;
                selectedCrude.Add(crude);
                supply.Crudes = selectedCrude;

                _suppliesData.Clear();
                // Supplies are reduced to this single supply holding the new crude.
                _suppliesData.Add(supply);

                // Get ref case information.  
                Case refCase = new Case();
                foreach (var tempRefCase in _caseInfoData)
                {
                    // The reference case is matched by its id and name joined with " - ". For
                    // example, id "7" and name "Base" give "7 - Base". If nothing matches, an
                    // empty Case is still sent as the only case.
                    if ((tempRefCase.Id + " - " + tempRefCase.Name).Equals(RefCase))
                    {
                        refCase.Id = tempRefCase.Id;
                        refCase.Name = tempRefCase.Name;
                        break;
                    }
                }
                _caseInfoData.Clear();
                // The case list is reduced to this one reference case.
                _caseInfoData.Add(refCase);

                // Get period information
                Period pscselectedPeirod = null;
                // Periods are narrowed to the chosen one only when PeriodEnabled; otherwise
                // _PeriodData keeps what GetContractData returned. A period name with no match
                // sends an empty Period.
                if (PeriodEnabled)
                {
                    pscselectedPeirod = new Period();
                    foreach (var tmepPeriod in _PeriodData)
                    {
                        if (tmepPeriod.Name.Equals(this.Period))
                        {
                            pscselectedPeirod.Name = tmepPeriod.Name;
                            pscselectedPeirod.Description = tmepPeriod.Description;
                            break;
                        }
                    }
                    _PeriodData.Clear();
                    _PeriodData.Add(pscselectedPeirod);
                }
                #endregion

                VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressTextContentEvaSetData);
                AFAMPIMSServiceProxy.SetContractData(_assaysData, _distilUnitData, _suppliesData, _caseInfoData, _PeriodData);

                VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.ProgressTextContentEvaRun);
                // SetCurrentAssay receives the current PIMS branch before EvaluateCrude starts the
                // evaluation.
                AFAMPIMSServiceProxy.Proxy.SetCurrentAssay(ValvariaOptions.CurrentPimsBranch);
                AFAMPIMSServiceProxy.Proxy.EvaluateCrude();

                // Waits for the service callback by pumping Windows Forms messages and sleeping
                // 100 ms per pass. The loop ends only when isReadySpotCrude is set, and the flag
                // is then reset so the next run waits again.
                while (!AFAMPIMSServiceProxy.CallBack.isReadySpotCrude)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }

                AFAMPIMSServiceProxy.CallBack.isReadySpotCrude = false;

                // The three callback error flags are checked in this order, and the first one set
                // decides the message. Each sets failure and closes the progress window.
                if (AFAMPIMSServiceProxy.CallBack.isError)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MsgSCEInputError, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                    IsEvaluationSuccessful = false;
                    VALVARIAProgressWindowHelp.CloseProgressWindow();
                    return;
                }
                if (AFAMPIMSServiceProxy.CallBack.isErrorDB)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MsgSCEOutputError, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                    IsEvaluationSuccessful = false;
                    VALVARIAProgressWindowHelp.CloseProgressWindow();
                    return;
                }
                if (AFAMPIMSServiceProxy.CallBack.isErrorSolve)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MsgSCESolveFailure, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                    IsEvaluationSuccessful = false;
                    VALVARIAProgressWindowHelp.CloseProgressWindow();
                    return;
                }

                // Initial the data for results
                AFAMPIMSServiceProxy.InitializeResults();

                // This point is reached, and results initialised, only after a run with no
                // callback error flag set.
                VALVARIAProgressWindowHelp.RefreshProgress("Spot crude evaluation completed.");
            }
            catch (Exception e)
            {
                // Any exception from the contract steps is shown with its message text and ends
                // the run as failed.
                MessageBox.Show(e.Message, VALVARIAShellResource.Shell_ProductName);

                IsEvaluationSuccessful = false;
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                return;
            }

            // Runs after the try block, so the export data is refreshed only for a run that
            // reached the end of it, just before success is stored.
            UpdateDataSourceForExportToExcel();

            IsEvaluationSuccessful = true;
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        /// <summary>
        /// Retore the service data
        /// </summary>
        private void RestorePIMSServiceData()
        {
            VALVARIAEvaluationViewModel view = Parent as VALVARIAEvaluationViewModel;
            if (view != null)
            {
                view.RestorePimsServiceData();
            }
        }

        /// <summary>
        /// restore assay manage information
        /// </summary>
        public void RestoreAssayManagerInformation()
        {
            // Pushes the parent's assay manager assays, supplies and distillation units back to
            // the service proxy. Parent must be a VALVARIAEvaluationViewModel and the proxy must
            // exist.
            AFAMPIMSServiceProxy.Proxy.SetAssays((Parent as VALVARIAEvaluationViewModel).AssayManagerAssays);
            AFAMPIMSServiceProxy.Proxy.SetSupplies((Parent as VALVARIAEvaluationViewModel).AssayManagerSupplies);
            AFAMPIMSServiceProxy.Proxy.SetDistUnits((Parent as VALVARIAEvaluationViewModel).AssayManagerDistUnits);
        }

        /// <summary>
        /// Update data source for export to excel file.
        /// </summary>
        private void UpdateDataSourceForExportToExcel()
        {
            // Writes the export rows: five one-cell crude records in the order of
            // GetCrudePropertyRowHeader, then the evaluation records in the order of
            // GetEvaluationRowHeader. The period row is added only when PeriodEnabled.
            this.CrudePropertyRawData.Clear();
            VALVARIADataRecord rec0 = new VALVARIADataRecord();
            rec0.DataColumns.Add(this.CrudeID);
            this.CrudePropertyRawData.DataRecords.Add(rec0);

            VALVARIADataRecord rec1 = new VALVARIADataRecord();
            rec1.DataColumns.Add(this.CrudeName);
            this.CrudePropertyRawData.DataRecords.Add(rec1);

            VALVARIADataRecord rec2 = new VALVARIADataRecord();
            rec2.DataColumns.Add(this.AssayDate);
            this.CrudePropertyRawData.DataRecords.Add(rec2);

            VALVARIADataRecord rec3 = new VALVARIADataRecord();
            rec3.DataColumns.Add(this.Region);
            this.CrudePropertyRawData.DataRecords.Add(rec3);

            VALVARIADataRecord rec4 = new VALVARIADataRecord();
            rec4.DataColumns.Add(this.Country);
            this.CrudePropertyRawData.DataRecords.Add(rec4);

            this.EvaluationDataRawData.Clear();
            VALVARIADataRecord rec5 = new VALVARIADataRecord();
            rec5.DataColumns.Add(this.RefCase);
            this.EvaluationDataRawData.DataRecords.Add(rec5);

            VALVARIADataRecord rec6 = new VALVARIADataRecord();
            rec6.DataColumns.Add(this.PIMSCode);
            this.EvaluationDataRawData.DataRecords.Add(rec6);

            VALVARIADataRecord rec7 = new VALVARIADataRecord();
            rec7.DataColumns.Add(this.CrudeDescription);
            this.EvaluationDataRawData.DataRecords.Add(rec7);

            VALVARIADataRecord rec8 = new VALVARIADataRecord();
            // The value and unit are joined with a space and trimmed, so an empty unit leaves just
            // the value, for example "100".
            rec8.DataColumns.Add((this.CrudeQuantityString + " " + this.CrudeQuantityUnit).Trim());
            this.EvaluationDataRawData.DataRecords.Add(rec8);

            VALVARIADataRecord rec9 = new VALVARIADataRecord();
            rec9.DataColumns.Add((this.CrudePriceString + " " + this.CrudePriceUnit).Trim());
            this.EvaluationDataRawData.DataRecords.Add(rec9);

            VALVARIADataRecord rec10 = new VALVARIADataRecord();
            rec10.DataColumns.Add(this.SelectedCrudeUnits);
            this.EvaluationDataRawData.DataRecords.Add(rec10);

            if (this.PeriodEnabled)
            {
                VALVARIADataRecord rec11 = new VALVARIADataRecord();
                rec11.DataColumns.Add(this.Period);
                this.EvaluationDataRawData.DataRecords.Add(rec11);
            }
        }
        #endregion

        #region Contract Assignment functions

        /// <summary>
        /// Builds the selected crude from the assay, takes the branch structure from the assay
        /// manager and merges the two. It then sets the balance property descriptions and converts
        /// the result into contract assays.
        /// </summary>
        private PSCAssayContract.Assays AssignPscAssays()
        {
            VALVARIACrude crudeFromAssay = GetPimsStructrureCrudeFromSelectedAssay();

            AFAMPIMSXmlStructure structureFromAssayManager = GetPimsStructureFromAssayManagerAssays();

            AFAMPIMSXmlStructure mixedStructure = GetMixedStructure(crudeFromAssay, structureFromAssayManager);
            SetBALPropertyDescription(mixedStructure);
            return GetMixedPscAssays(mixedStructure);
        }

        /// <summary>
        /// 解决在BAL-LV模式下获取到的BAL-LV和BAL-WT问题
        /// </summary>
        /// <param name="mixedStructure"></param>        
        private void SetBALPropertyDescription(AFAMPIMSXmlStructure mixedStructure)
        {
            // Works on the last crude of the mode named after the current PIMS branch;
            // GetMixedStructure puts the selected crude into that mode with Add when its name is
            // new. Missing modes, crudes or cuts end the method without changes.
            if (mixedStructure == null || mixedStructure.Modes == null || mixedStructure.Modes.Count == 0)
            {
                return;
            }

            VALVARIAMode mode = mixedStructure.Modes.FirstOrDefault(m => m.Name == ValvariaOptions.CurrentPimsBranch);
            if (mode == null)
            {
                return;
            }

            if (mode.Crudes == null || mode.Crudes.Count == 0)
            {
                return;
            }

            VALVARIACrude crude = mode.Crudes.Last();
            if (crude.Cuts == null)
            {
                return;
            }
            foreach (VALVARIACut cut in crude.Cuts)
            {
                if (cut.Properties == null)
                {
                    continue;
                }
                foreach (VALVARIAProperty pro in cut.Properties)
                {
                    // Each property matches at most one of the three names, so continue skips the
                    // remaining comparisons.
                    if (pro.Name.Equals(VBAL))
                    {
                        pro.Description = VOLUME_BALANCE;
                        continue;
                    }
                    if (pro.Name.Equals(WBAL))
                    {
                        pro.Description = WEIGHT_BALANCE;
                        continue;
                    }
                    if (pro.Name.Equals(DBAL))
                    {
                        pro.Description = DEFFERED_CUT_BALANCE;
                        continue;
                    }
                }
            }

        }

        /// <summary>
        /// get crude in Pims structure from selected assay
        /// </summary>
        /// <returns>pims structure</returns>
        private VALVARIACrude GetPimsStructrureCrudeFromSelectedAssay()
        {
            // Returns null when the case has no assays or no assay is selected. Otherwise it
            // returns a crude named by the PIMS code, with whole-crude properties followed by
            // cuts. ValvariaCase and its Assays are read without checks.
            VALVARIACrude crude = null;
            if (ValvariaCase.Assays.Count() > 0)
            {
                IValvariaAssay assay = _CurrentAssay;
                if (assay != null)
                {

                    TestRecutPropertyValues(assay);

                    crude = new VALVARIACrude();
                    // The name and description come from the page fields, not from the assay
                    // description.
                    crude.Name = this.PIMSCode;
                    crude.Description = this.CrudeDescription;

                    AddWholeCrudePropertiesToCrude(assay, crude);
                    AddCutsToCrude(crude, assay);
                }
            }

            return crude;
        }

        private void TestRecutPropertyValues(IValvariaAssay valvariaAssay)
        {
            string colName = "Property";
            string colCut = "Cut";
            string colValue = "Value";

            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add(colName, typeof(string));
            dt.Columns.Add(colCut, typeof(string));
            dt.Columns.Add(colValue, typeof(double));
            dt.Columns[colName].Caption = colName;
            dt.Columns[colCut].Caption = colCut;
            dt.Columns[colValue].Caption = colValue;

            foreach (string propertyTag in MappedPropertyTags)
            {
                foreach (string pureCutTag in PureComponentCutTags)
                {
                    System.Data.DataRow row = dt.NewRow();
                    row[colName] = propertyTag;
                    row[colCut] = pureCutTag;
                    double? value = RecutPropertyValueGetter.GetCutPropertyValue(valvariaAssay, pureCutTag, propertyTag);
                    if (value != null)
                    {
                        row[colValue] = value;
                    }
                    dt.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Add properties of whole crude to Pims's crude.
        /// </summary>
        /// <param name="assay">Assay object of assay manager.</param>
        /// <param name="crude">Crude object of Pims.</param>
        private void AddWholeCrudePropertiesToCrude(IValvariaAssay assay, VALVARIACrude crude)
        {

            // Each property is found by name or created, so a second call on the same crude
            // updates entries instead of duplicating them. Text properties carry their text in
            // StringValue and use Value 0 or EMPTY_VALUE. Numeric properties are written only when
            // GetWholeCrudeProperty returns a number rather than NaN.
            if (crude.Properties == null)
            {
                crude.Properties = new VALVARIAProperties<VALVARIAProperty>();
            }

            // Looks up an existing *NAMCRD entry by exact name; each tag below repeats the same
            // find-or-create step.
            VALVARIAProperty crudename = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*NAMCRD"); });
            if (crudename == null)
            {
                crudename = new VALVARIAProperty();
                crude.Properties.Add(crudename);
            }
            crudename.Name = "*NAMCRD";
            crudename.Description = "Crude Name";
            string crudenamestring = string.Empty;
            // A missing crude name becomes an empty string, but its Value is 0 in both cases.
            if (assay.Description.Name != null)
            {
                crudenamestring = assay.Description.Name;
            }
            crudename.StringValue = crudenamestring;
            crudename.Value = 0;

            VALVARIAProperty assayid = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*AIDCRD"); });
            if (assayid == null)
            {
                assayid = new VALVARIAProperty();
                crude.Properties.Add(assayid);
            }
            assayid.Name = "*AIDCRD";
            assayid.Description = "Assay I.D.";
            assayid.StringValue = assay.Description.Description != null ? assay.Description.Description : string.Empty;
            // Traced: an assay ID of "" gives StringValue "" and Value EMPTY_VALUE, while "A-12"
            // gives Value 0.
            assayid.Value = string.IsNullOrEmpty(assayid.StringValue) ? EMPTY_VALUE : 0;

            VALVARIAProperty country = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*CTYCRD"); });
            if (country == null)
            {
                country = new VALVARIAProperty();
                crude.Properties.Add(country);
            }
            country.Name = "*CTYCRD";
            country.Description = "Country";
            country.StringValue = assay.Description.Country != null ? assay.Description.Country : string.Empty;
            country.Value = string.IsNullOrEmpty(country.StringValue) ? EMPTY_VALUE : 0;

            VALVARIAProperty sampleYear = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*SYRCRD"); });
            if (sampleYear == null)
            {
                sampleYear = new VALVARIAProperty();
                crude.Properties.Add(sampleYear);
            }
            sampleYear.Name = "*SYRCRD";
            sampleYear.Description = "Sample Year";
            sampleYear.StringValue = assay.Description.SampleDate.Year.ToString();
            // The sample year is written both as text and as the numeric year.
            sampleYear.Value = assay.Description.SampleDate.Year;

            VALVARIAProperty assayDate = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*ADTCRD"); });
            if (assayDate == null)
            {
                assayDate = new VALVARIAProperty();
                crude.Properties.Add(assayDate);
            }
            assayDate.Name = "*ADTCRD";
            assayDate.Description = "Assay Date";
            assayDate.StringValue = assay.Description.AssayDate.ToShortDateString();
            assayDate.Value = string.IsNullOrEmpty(assayDate.StringValue) ? EMPTY_VALUE : 0;

            VALVARIAProperty sampleId = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*SIDCRD"); });
            if (sampleId == null)
            {
                sampleId = new VALVARIAProperty();
                crude.Properties.Add(sampleId);
            }
            sampleId.Name = "*SIDCRD";
            sampleId.Description = "Sample I.D.";
            sampleId.StringValue = assay.Description.SampleId != null ? assay.Description.SampleId : string.Empty;
            sampleId.Value = string.IsNullOrEmpty(sampleId.StringValue) ? EMPTY_VALUE : 0;

            VALVARIAProperty sourceRef = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*SRFCRD"); });
            if (sourceRef == null)
            {
                sourceRef = new VALVARIAProperty();
                crude.Properties.Add(sourceRef);
            }
            sourceRef.Name = "*SRFCRD";
            sourceRef.Description = "Source Reference";
            sourceRef.StringValue = assay.Description.SourceReference != null ? assay.Description.SourceReference : string.Empty;
            sourceRef.Value = string.IsNullOrEmpty(sourceRef.StringValue) ? EMPTY_VALUE : 0;

            // API
            // API = StdLiquidDensity / API
            double api = GetWholeCrudeProperty(assay, "StdLiquidDensity", null, "API");
            // API gravity and specific gravity both come from StdLiquidDensity, read in two
            // different units.
            if (!double.IsNaN(api))
            {
                VALVARIAProperty apiprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*APICRD"); });
                if (apiprop == null)
                {
                    apiprop = new VALVARIAProperty();
                    crude.Properties.Add(apiprop);
                }
                apiprop.Name = "*APICRD";
                apiprop.Description = "API Gravity";
                apiprop.StringValue = string.Empty;
                apiprop.Value = api;
            }
            // SPG 60/60 = StdLiquidDensity / SG_60/60
            double specwt = GetWholeCrudeProperty(assay, "StdLiquidDensity", null, "SG_60/60");
            if (!double.IsNaN(specwt))
            {
                VALVARIAProperty specprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*SPGCRD"); });
                if (specprop == null)
                {
                    specprop = new VALVARIAProperty();
                    crude.Properties.Add(specprop);
                }
                specprop.Name = "*SPGCRD";
                specprop.Description = "Specific Gravity";
                specprop.StringValue = string.Empty;
                specprop.Value = specwt;
            }

            // Sulfur WT% = SulfurByWt
            double sulfurwt = GetWholeCrudeProperty(assay, "SulfurByWt", null, "%");
            if (!double.IsNaN(sulfurwt))
            {
                VALVARIAProperty sulfurwtprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*SULCRD"); });
                if (sulfurwtprop == null)
                {
                    sulfurwtprop = new VALVARIAProperty();
                    crude.Properties.Add(sulfurwtprop);
                }
                sulfurwtprop.Name = "*SULCRD";
                sulfurwtprop.Description = "Sulfur wt%";
                sulfurwtprop.StringValue = string.Empty;
                sulfurwtprop.Value = sulfurwt;
            }

            #region MassComposition for props
            // Ethane WT % = MassComposition for ETHANE
            double ethanewt = GetWholeCrudeProperty(assay, "MassComposition", "ETHANE", "%");
            // The light-end compositions pass the component name as the property parameter.
            // MassComposition gives the wt% entries here, and VolumeComposition gives the LV%
            // entries further on under separate tags.
            if (!double.IsNaN(ethanewt))
            {
                VALVARIAProperty ethanewtprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*N2WCRD"); });
                if (ethanewtprop == null)
                {
                    ethanewtprop = new VALVARIAProperty();
                    crude.Properties.Add(ethanewtprop);
                }
                ethanewtprop.Name = "*N2WCRD";
                ethanewtprop.Description = "Ethane wt%";
                ethanewtprop.StringValue = string.Empty;
                ethanewtprop.Value = ethanewt;
            }
            // Propane WT % = MassComposition for PROPANE
            double propanewt = GetWholeCrudeProperty(assay, "MassComposition", "PROPANE", "%");
            if (!double.IsNaN(propanewt))
            {
                VALVARIAProperty propanewtprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*N3WCRD"); });
                if (propanewtprop == null)
                {
                    propanewtprop = new VALVARIAProperty();
                    crude.Properties.Add(propanewtprop);
                }
                propanewtprop.Name = "*N3WCRD";
                propanewtprop.Description = "Propane wt%";
                propanewtprop.StringValue = string.Empty;
                propanewtprop.Value = propanewt;
            }
            // Isobutane WT % = MassComposition for ISOBUTANE
            double isobutanewt = GetWholeCrudeProperty(assay, "MassComposition", "ISOBUTANE", "%");
            if (!double.IsNaN(isobutanewt))
            {
                VALVARIAProperty isobutanewtprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*I4WCRD"); });
                if (isobutanewtprop == null)
                {
                    isobutanewtprop = new VALVARIAProperty();
                    crude.Properties.Add(isobutanewtprop);
                }
                isobutanewtprop.Name = "*I4WCRD";
                isobutanewtprop.Description = "IsoButane wt%";
                isobutanewtprop.StringValue = string.Empty;
                isobutanewtprop.Value = isobutanewt;
            }
            // Normal Butane WT % = MassComposition for N-BUTANE
            double nbutanewt = GetWholeCrudeProperty(assay, "MassComposition", "N-BUTANE", "%");
            if (!double.IsNaN(nbutanewt))
            {
                VALVARIAProperty nbutanewtprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*N4WCRD"); });
                if (nbutanewtprop == null)
                {
                    nbutanewtprop = new VALVARIAProperty();
                    crude.Properties.Add(nbutanewtprop);
                }
                nbutanewtprop.Name = "*N4WCRD";
                nbutanewtprop.Description = "Normal Butane wt%";
                nbutanewtprop.StringValue = string.Empty;
                nbutanewtprop.Value = nbutanewt;
            }
            // Isopentane WT % = MassComposition for ISOPENTANE
            double isopentanewt = GetWholeCrudeProperty(assay, "MassComposition", "ISOPENTANE", "%");
            if (!double.IsNaN(isopentanewt))
            {
                VALVARIAProperty isopentanewtprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*I5WCRD"); });
                if (isopentanewtprop == null)
                {
                    isopentanewtprop = new VALVARIAProperty();
                    crude.Properties.Add(isopentanewtprop);
                }
                isopentanewtprop.Name = "*I5WCRD";
                isopentanewtprop.Description = "Isopentane wt%";
                isopentanewtprop.StringValue = string.Empty;
                isopentanewtprop.Value = isopentanewt;
            }
            // Normal Pentane WT % = MassComposition for N-PENTANE
            double npentanewt = GetWholeCrudeProperty(assay, "MassComposition", "N-PENTANE", "%");
            if (!double.IsNaN(npentanewt))
            {
                VALVARIAProperty npentanewtprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*N5WCRD"); });
                if (npentanewtprop == null)
                {
                    npentanewtprop = new VALVARIAProperty();
                    crude.Properties.Add(npentanewtprop);
                }
                npentanewtprop.Name = "*N5WCRD";
                npentanewtprop.Description = "Normal Pentane wt%";
                npentanewtprop.StringValue = string.Empty;
                npentanewtprop.Value = npentanewt;
            }
            // Cyclopentane WT % = MassComposition for CYCLOPENTANE
            double cyclowt = GetWholeCrudeProperty(assay, "MassComposition", "CYCLOPENTANE", "%");
            if (!double.IsNaN(cyclowt))
            {
                VALVARIAProperty cyclowtprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*C5WCRD"); });
                if (cyclowtprop == null)
                {
                    cyclowtprop = new VALVARIAProperty();
                    crude.Properties.Add(cyclowtprop);
                }
                cyclowtprop.Name = "*C5WCRD";
                cyclowtprop.Description = "Cyclopentane wt%";
                cyclowtprop.StringValue = string.Empty;
                cyclowtprop.Value = cyclowt;
            }
            #endregion

            #region VolumeComposition for props
            // Ethane LV % = VolumeComposition for ETHANE
            double ethanevol = GetWholeCrudeProperty(assay, "VolumeComposition", "ETHANE", "%");
            if (!double.IsNaN(ethanevol))
            {
                VALVARIAProperty ethanevolprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*N2VCRD"); });
                if (ethanevolprop == null)
                {
                    ethanevolprop = new VALVARIAProperty();
                    crude.Properties.Add(ethanevolprop);
                }
                ethanevolprop.Name = "*N2VCRD";
                ethanevolprop.Description = "Ethane LV%";
                ethanevolprop.StringValue = string.Empty;
                ethanevolprop.Value = ethanevol;
            }
            // Propane LV % = VolumeComposition for PROPANE
            double propanevol = GetWholeCrudeProperty(assay, "VolumeComposition", "PROPANE", "%");
            if (!double.IsNaN(propanevol))
            {
                VALVARIAProperty propanevolprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*N3VCRD"); });
                if (propanevolprop == null)
                {
                    propanevolprop = new VALVARIAProperty();
                    crude.Properties.Add(propanevolprop);
                }
                propanevolprop.Name = "*N3VCRD";
                propanevolprop.Description = "Propane LV%";
                propanevolprop.StringValue = string.Empty;
                propanevolprop.Value = propanevol;
            }
            // Isobutane LV % = VolumeComposition for ISOBUTANE
            double isobutanevol = GetWholeCrudeProperty(assay, "VolumeComposition", "ISOBUTANE", "%");
            if (!double.IsNaN(isobutanevol))
            {
                VALVARIAProperty isobutanevolprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*I4VCRD"); });
                if (isobutanevolprop == null)
                {
                    isobutanevolprop = new VALVARIAProperty();
                    crude.Properties.Add(isobutanevolprop);
                }
                isobutanevolprop.Name = "*I4VCRD";
                isobutanevolprop.Description = "IsoButane LV%";
                isobutanevolprop.StringValue = string.Empty;
                isobutanevolprop.Value = isobutanevol;
            }
            // Normal Butane LV % for N-BUTANE
            double nbutanevol = GetWholeCrudeProperty(assay, "VolumeComposition", "N-BUTANE", "%");
            if (!double.IsNaN(nbutanevol))
            {
                VALVARIAProperty nbutanevolprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*N4VCRD"); });
                if (nbutanevolprop == null)
                {
                    nbutanevolprop = new VALVARIAProperty();
                    crude.Properties.Add(nbutanevolprop);
                }
                nbutanevolprop.Name = "*N4VCRD";
                nbutanevolprop.Description = "nButane LV%";
                nbutanevolprop.StringValue = string.Empty;
                nbutanevolprop.Value = nbutanevol;
            }
            // Isopentane LV % = VolumeComposition for ISOPENTANE
            double isopentanevol = GetWholeCrudeProperty(assay, "VolumeComposition", "ISOPENTANE", "%");
            if (!double.IsNaN(isopentanevol))
            {
                VALVARIAProperty isopentanevolprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*I5VCRD"); });
                if (isopentanevolprop == null)
                {
                    isopentanevolprop = new VALVARIAProperty();
                    crude.Properties.Add(isopentanevolprop);
                }
                isopentanevolprop.Name = "*I5VCRD";
                isopentanevolprop.Description = "Isopentane LV%";
                isopentanevolprop.StringValue = string.Empty;
                isopentanevolprop.Value = isopentanevol;
            }
            // Normal Pentane LV % for N-PENTANE
            double npentanevol = GetWholeCrudeProperty(assay, "VolumeComposition", "N-PENTANE", "%");
            if (!double.IsNaN(npentanevol))
            {
                VALVARIAProperty npentanevolprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*N5VCRD"); });
                if (npentanevolprop == null)
                {
                    npentanevolprop = new VALVARIAProperty();
                    crude.Properties.Add(npentanevolprop);
                }
                npentanevolprop.Name = "*N5VCRD";
                npentanevolprop.Description = "Npentane LV%";
                npentanevolprop.StringValue = string.Empty;
                npentanevolprop.Value = npentanevol;
            }
            // Cyclopentane LV % for CYCLOPENTANE
            double cyclovol = GetWholeCrudeProperty(assay, "VolumeComposition", "CYCLOPENTANE", "%");
            if (!double.IsNaN(cyclovol))
            {
                VALVARIAProperty cyclovolprop = crude.Properties.Find(delegate(VALVARIAProperty x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals("*C5VCRD"); });
                if (cyclovolprop == null)
                {
                    cyclovolprop = new VALVARIAProperty();
                    crude.Properties.Add(cyclovolprop);
                }
                cyclovolprop.Name = "*C5VCRD";
                cyclovolprop.Description = "Cyclopentane LV%";
                cyclovolprop.StringValue = string.Empty;
                cyclovolprop.Value = cyclovol;
            }
            #endregion
        }

        /// <summary>
        /// get the property value of whole crude by property name
        /// </summary>
        /// <param name="assay">spot assay</param>
        /// <param name="propName">property name</param>
        /// <param name="paramName">parameter name</param>
        /// <param name="unitval">the unit value</param>
        /// <returns>calculated value</returns>
        private double GetWholeCrudeProperty(IValvariaAssay assay, string propName, string paramName, string unitval)
        {
            // Picks an instance of the property from the assay's micro cuts. A single instance is
            // used as it is. With several, it takes the one whose string parameter equals
            // paramName. With none, or no match, it creates a new instance. The bulk value comes
            // back in SI when the instance has no unit dimension; otherwise it is converted to
            // unitval. Either way it then passes through ConvertEmptyOrNAN. The value starts as
            // NaN, which the callers test for.
            double Value = double.NaN;

            IValvariaPropertyInstance pequil = null;
            IEnumerable<IValvariaPropertyInstance> prop = assay.MicroCuts.Properties.PropertyInstancesForProperty(propName);// query all properties with the same name
            if (prop != null && prop.Count() > 0)
            {
                if (prop.Count() == 1)
                {
                    pequil = prop.First();
                }
                else
                {
                    pequil = prop.FirstOrDefault(x => (x.Parameter != null && x.Parameter.StringValue.Equals(paramName)));
                }
            }
            if (pequil == null)
            {
                pequil = assay.MicroCuts.Properties.CreatePropertyInstance(propName);
                // The parameter is set only when the property takes a string parameter and
                // paramName is nonempty. Other new instances keep their default parameter.
                if (!string.IsNullOrEmpty(paramName) && pequil.Property.ParameterType == ValvariaValueType.StringValue)
                {
                    pequil.Parameter.StringValue = paramName;
                }
            }

            IValvariaPropertyValue propValue = assay.BulkProperty(pequil);
            if (propValue != null && propValue.VType != ValvariaValueType.UndefinedValue)
            {
                if (pequil.UnitDimension == null)
                {
                    Value = propValue.ValueSI;
                }
                else
                {
                    // The unit is looked up by the instance's dimension name and the unit name
                    // passed in, such as "%" or "API".
                    IValvariaUnitValue unitvalue = VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(ValvariaUnitTable, pequil.UnitDimensionName, unitval);
                    Value = propValue.GetValueInUnits(unitvalue);
                }
            }
            Value = VALVARIAUtility.ConvertEmptyOrNAN(Value);
            return Value;
        }

        private void AddCutsToCrude(VALVARIACrude crudeFromAssay, IValvariaAssay valvariaAssay)
        {
            // The cut list is replaced on each call. A cut is added for each pure component or cut
            // tag found in PropertyCutTableInfoDic, in the order of PureComponentCutTags. If the
            // dictionary is null, the crude ends with no cuts. CutCrudesObject must exist.
            crudeFromAssay.Cuts = new VALVARIACuts<VALVARIACut>();
            if (CutCrudesObject.PropertyCutTableInfoDic != null)
            {
                foreach (string pureCutTag in PureComponentCutTags)
                {
                    if (CutCrudesObject.PropertyCutTableInfoDic.ContainsKey(pureCutTag))
                    {
                        // The dictionary value records, for each mapped property tag, whether that
                        // property is checked for this cut.
                        var propIsChecked = CutCrudesObject.PropertyCutTableInfoDic[pureCutTag];
                        VALVARIACut cut = new VALVARIACut();
                        cut.Name = pureCutTag;
                        cut.Description = FindPureComponentOrCutDescription(pureCutTag);
                        AddPropertyNodeToCut(valvariaAssay, pureCutTag, propIsChecked, cut);
                        AddIFVTNodeToCut(valvariaAssay, pureCutTag, cut);
                        // Each cut gets its checked properties first and its IFVT property last.
                        crudeFromAssay.Cuts.Add(cut);
                    }
                }
            }
        }

        private void AddPropertyNodeToCut(IValvariaAssay valvariaAssay, string pureCutTag, Dictionary<string, IValvariaPropertyCutTableInfo> propIsChecked, VALVARIACut valvariaCut)
        {
            valvariaCut.Properties = new VALVARIAProperties<VALVARIAProperty>();
            foreach (string propertyTag in MappedPropertyTags)
            {
                // Only checked properties with a recut value are written. The PIMS tag comes from
                // the mapping utility and the description from the PIMS table, and StringValue
                // carries the formula marker when the formula is kept.
                if (propIsChecked != null && propIsChecked.ContainsKey(propertyTag) && propIsChecked[propertyTag].IsChecked)
                {
                    double? value = RecutPropertyValueGetter.GetCutPropertyValue(valvariaAssay, pureCutTag, propertyTag);
                    if (value != null)
                    {
                        VALVARIAProperty property = new VALVARIAProperty();
                        property.Name = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(propertyTag);
                        property.Description = this.FindPropertyDescription(propertyTag);
                        property.StringValue = this.GetFormula(propertyTag);
                        property.Value = value.Value;
                        valvariaCut.Properties.Add(property);
                    }
                }
            }
        }

        private string GetFormula(string mappedPropTag)
        {
            // Returns the formula marker when the PIMS table keeps the formula for this property;
            // otherwise it returns an empty string.
            bool isFormulaPreserved = this.IsFormulaPreserved(mappedPropTag);
            string formula = string.Empty;
            if (isFormulaPreserved)
            {
                formula = VALVARIAPimsPropertyMapSupport.ExcelFormulaSigh;
            }

            return formula;
        }

        private bool IsFormulaPreserved(string mappedPropTag)
        {
            // False when the PIMS table, its property list or the property entry is missing.
            bool isFormulaPreserved = false;
            if (this.PimsTable != null && this.PimsTable.PropInfoList != null)
            {
                IValvariaCutCrudesPropertyInfo propertyInfo = this.PimsTable.FindPropInfo(mappedPropTag);
                if (propertyInfo != null)
                {
                    isFormulaPreserved = propertyInfo.IsFormulaPreserved;
                }
            }
            return isFormulaPreserved;
        }

        private string FindPureComponentOrCutDescription(string pureComponentCutTag)
        {
            string pureComponentOrCutDescription = string.Empty;
            // Empty when CutCrudesObject has no cut info for the tag; CutCrudesObject itself must
            // exist.
            IValvariaCutCrudesCutInfo cutInfo = this.CutCrudesObject.FindCutInfo(pureComponentCutTag);
            if (cutInfo != null)
            {
                pureComponentOrCutDescription = cutInfo.PIMSCutDescription;
            }

            return pureComponentOrCutDescription;
        }

        /// <summary>
        /// Gets the pims table data.
        /// </summary>
        private IValvariaPIMSTables PimsTable
        {
            get
            {
                // Resolved on each read from the document's current case, not from the cached
                // ValvariaCase.
                return this.UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            }
        }

        private string FindPropertyDescription(string propertyTag)
        {
            string description = string.Empty;
            if (this.PimsTable != null && this.PimsTable.PropInfoList != null)
            {
                // Matches on PIMSPropertyCode; an unknown tag gives an empty description.
                IValvariaCutCrudesPropertyInfo propertyInfo = this.PimsTable.PropInfoList.Find(x => x.PIMSPropertyCode == propertyTag);
                if (propertyInfo != null)
                {
                    description = propertyInfo.PIMSPropertyDesc;
                }
            }

            return description;
        }

        private void AddIFVTNodeToCut(IValvariaAssay valvariaAssay, string pureComponentCutTag, VALVARIACut valvariaCut)
        {
            // Appended after the mapped properties. When GetIfvtValue returns NaN, Value is not
            // assigned and keeps the default of a new VALVARIAProperty.
            VALVARIAProperty ifvtProperty = new VALVARIAProperty();
            ifvtProperty.Name = this.GetIFVTName(pureComponentCutTag);
            ifvtProperty.Description = IFVT_DESCRIPTION;
            ifvtProperty.StringValue = string.Empty;
            double ifvtValue = this.GetIfvtValue(valvariaAssay, pureComponentCutTag);
            if (!double.IsNaN(ifvtValue))
            {
                ifvtProperty.Value = ifvtValue;
            }

            if (valvariaCut.Properties == null)
            {
                valvariaCut.Properties = new VALVARIAProperties<VALVARIAProperty>();
            }

            valvariaCut.Properties.Add(ifvtProperty);
        }

        private string GetIFVTName(string pureComponentCutTag)
        {
            // Traced: a pure component tag gives *IFVT, a cut whose cut info has a ParentCut also
            // gives *IFVT, and any other tag keeps IFVT.
            string name = IFVT;
            if (this.PureComponentTags.Contains(pureComponentCutTag))
            {
                name = ASTERISK_IFVT;
            }

            if (this.CutCrudesObject != null && this.CutCrudesObject.CutInfoList != null)
            {
                IValvariaCutCrudesCutInfo cutInfo = this.CutCrudesObject.CutInfoList.Find(x => x.PIMSCutCode == pureComponentCutTag);
                if (cutInfo != null && cutInfo.ParentCut != null)
                {
                    name = ASTERISK_IFVT;
                }
            }

            return name;
        }

        private double GetIfvtValue(IValvariaAssay valvariaAssay, string pureComponentCutTag)
        {
            double value = double.NaN; // Missing       
            // NaN when the tag has no cut info or is neither a pure component nor a normal cut.
            // Pure components use a boiling point and normal cuts an end point.
            IValvariaCutCrudesCutInfo cutInfo = this.CutCrudesObject.FindCutInfo(pureComponentCutTag);
            if (cutInfo == null)
            {
                return double.NaN;
            }

            if (cutInfo.IsPureComponent)
            {
                value = this.GetIfvtValueForPureComponent(pureComponentCutTag);
            }
            else if (cutInfo.IsNormalCut())
            {
                value = this.GetIfvtValueForNormalCut(valvariaAssay, pureComponentCutTag);
            }

            return value;
        }

        private double GetIfvtValueForPureComponent(string pureComponentCutTag)
        {
            string pureComponentName = string.Empty;
            IValvariaCutCrudesCutInfo cutInfo = this.CutCrudesObject.FindCutInfo(pureComponentCutTag);
            if (cutInfo != null && cutInfo.IsPureComponent)
            {
                pureComponentName = cutInfo.PIMSCutDescription;
            }

            // The boiling point is looked up by the cut's PIMS description, in the cut crudes'
            // temperature unit. A tag that is not a pure component passes an empty name.
            return VALVARIAPimsHostWrapperUtility.GetPureComponentBoilingPoint(this.UnityContainer, pureComponentName, this.CutCrudesObject.GetTemperatureUnit());
        }

        private double GetIfvtValueForNormalCut(IValvariaAssay valvariaAssay, string pureComponentCutTag)
        {
            double value = double.NaN;
            if (this.CutCrudesObject != null && this.CutCrudesObject.CutInfoList != null)
            {
                IValvariaCutCrudesCutInfo cutInfo = this.CutCrudesObject.CutInfoList.Find(x => x.PIMSCutCode == pureComponentCutTag);
                if (cutInfo != null)
                {
                    // A NewFBP that differs from the predefined FBP value is used as it stands.
                    // When it equals that value, the assay's final boiling point is used instead,
                    // converted to CutUnitValue. With no FinalBoilingPoint, the result stays NaN.
                    if (cutInfo.NewFBP != VALVARIAPreDefineValue.FBP)
                    {
                        value = cutInfo.NewFBP;
                    }
                    else if (valvariaAssay.FinalBoilingPoint != null)
                    {
                        value = valvariaAssay.FinalBoilingPoint.GetValueInUnits(this.CutUnitValue);
                    }
                }
            }

            return value;
        }

        private AFAMPIMSXmlStructure GetPimsStructureFromAssayManagerAssays()
        {
            // Starts with an empty mode list and adds only modes named after the current PIMS
            // branch. The parent and its AssayManagerAssays must be present, but the assays
            // themselves are read from the service proxy.
            var retVal = new AFAMPIMSXmlStructure();
            retVal.Modes = new VALVARIAModes<VALVARIAMode>();
            VALVARIAEvaluationViewModel vm = Parent as VALVARIAEvaluationViewModel;
            if (vm != null && vm.AssayManagerAssays != null)
            {
                AFAMPIMSXmlStructure temp = VALVARIAPimsHostWrapperUtility.GetValvariaStructureFromPscAssays(AFAMPIMSServiceProxy.GetPscAssays());
                if (temp != null && temp.Modes != null)
                {
                    foreach (var m in temp.Modes)
                    {
                        if (string.Equals(ValvariaOptions.CurrentPimsBranch, m.Name))
                        {
                            retVal.Modes.Add(m.Copy());
                        }
                    }
                }
            }
            return retVal;
        }

        private AFAMPIMSXmlStructure GetMixedStructure(VALVARIACrude crudeFromAssay, AFAMPIMSXmlStructure structureFromAssayManager)
        {
            // Adds the selected crude to the branch's mode when no crude there has the same name,
            // and returns the same structure object it was given. With no such mode, or a null
            // crude, the structure comes back unchanged and the selected crude is not sent.
            if (structureFromAssayManager.Modes.Count != 0)
            {
                VALVARIAMode mode = structureFromAssayManager.Modes.FirstOrDefault(m => m.Name == ValvariaOptions.CurrentPimsBranch);
                if (mode != null)
                {
                    if (mode.Crudes != null)
                    {
                        if (crudeFromAssay != null && mode.Crudes.Find(delegate(VALVARIACrude x) { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals(crudeFromAssay.Name); }) == null)
                        {
                            // The crude is added through Copy(), not as the object built from the
                            // assay.
                            mode.Crudes.Add(crudeFromAssay.Copy());
                        }

                    }
                }
            }

            return structureFromAssayManager;
        }

        private static PSCAssayContract.Assays GetMixedPscAssays(AFAMPIMSXmlStructure mixedStructure)
        {
            return VALVARIAPimsHostWrapperUtility.GetPscAssaysFromValvariaStructure(mixedStructure);
        }

        private System.Data.DataTable ViewCutInTable(IValvariaPropertiesForCutsTable target)
        {
            string ColCutName = "CutName";
            string ColIBP = "IBP";
            string ColFBP = "FBP";
            string ColUnit = "Unit";

            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add(ColCutName, typeof(string));
            dt.Columns.Add(ColIBP, typeof(string));
            dt.Columns.Add(ColFBP, typeof(string));
            dt.Columns.Add(ColUnit, typeof(string));

            foreach (IValvariaCutDescription cutdes in target.Cuts.Cuts)
            {
                System.Data.DataRow row = dt.NewRow();
                row[ColCutName] = cutdes.Name;
                string strUnitName = string.Empty;
                if (cutdes.TemperatureUnit != null)
                {
                    strUnitName = cutdes.TemperatureUnit.Name;
                }
                else
                {
                    strUnitName = "C";
                }

                IValvariaUnitValue unit = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(ValvariaUnitTable, "Temperature", strUnitName);

                if (cutdes.LowerTemperature != null && cutdes.LowerTemperature.VType != ValvariaValueType.UndefinedValue)
                {
                    row[ColIBP] = cutdes.LowerTemperature.GetValueInUnits(unit);
                }
                if (cutdes.UpperTemperature != null && cutdes.UpperTemperature.VType != ValvariaValueType.UndefinedValue)
                {
                    row[ColFBP] = cutdes.UpperTemperature.GetValueInUnits(unit);
                }
                row[ColUnit] = unit.Name;

                dt.Rows.Add(row);
            }

            return dt;
        }

        private System.Data.DataTable ViewPropertyInTable(IValvariaPropertiesForCutsTable target)
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            string ColPropTag = "Property Tag";
            string ColPropName = "Property Name";
            string ColPropUnit = "Property Unit";
            string ColPamaValue = "Parameter Value";
            string ColPamaUnit = "Parameter Unit";

            dt.Columns.Add(ColPropTag, typeof(string));
            dt.Columns.Add(ColPropName, typeof(string));
            dt.Columns.Add(ColPropUnit, typeof(string));
            dt.Columns.Add(ColPamaValue, typeof(string));
            dt.Columns.Add(ColPamaUnit, typeof(string));

            foreach (IValvariaPropertyInstance ins in target.Properties.PropertyInstances)
            {
                System.Data.DataRow row = dt.NewRow();
                row[ColPropTag] = ins.Property.PIMSTag;
                row[ColPropName] = ins.Property.Name;
                if (ins.UnitDimension != null)
                {
                    row[ColPropUnit] = ins.UnitValue.Name;
                }
                if (ins.Parameter != null)
                {
                    switch (ins.Parameter.VType)
                    {
                        case ValvariaValueType.UndefinedValue:
                        case ValvariaValueType.LineupQuery:
                        case ValvariaValueType.ListOfValues:
                        case ValvariaValueType.MapOfValues:
                            break;
                        case ValvariaValueType.DoubleValue:
                            row[ColPamaValue] = ins.Parameter.GetValueInUnits(ins.ParameterUnitValue);
                            break;
                        case ValvariaValueType.StringValue:
                            row[ColPamaValue] = ins.Parameter.StringValue;
                            break;
                        default:
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
                {
                    row[ColPamaUnit] = ins.ParameterUnitValue.Name;
                }

                dt.Rows.Add(row);
            }

            return dt;
        }
        #endregion

        #region Supplies Tab Page
        private PSCAssayContract.Supplies AssignPscSupplies()
        {
            VALVARIABuyXmlStructure<VALVARIABuySupply> buyStructure = new VALVARIABuyXmlStructure<VALVARIABuySupply>();
            VALVARIABuySupply supply = new VALVARIABuySupply();
            VALVARIACrudes<VALVARIACrude> crudes = new VALVARIACrudes<VALVARIACrude>();
            VALVARIACrude crude = new VALVARIACrude
            {
                Cost =
                    new DataValue
                    {
                        Fix = double.Parse(this.CrudeQuantityString),
                        IPrice = double.Parse(this.CrudePriceString)
                    },
                Cuts = null,
                Description = this.CrudeDescription,
                Name = this.PIMSCode,
                Properties = null,
            };
            crudes.Add(crude);
            supply.Crudes = crudes;
            buyStructure.Add(supply);

            return VALVARIAPimsHostWrapperUtility.GetPscSuppliesFromValvariaBuyStructure(buyStructure);
        }
        #endregion

        #region Crude Distillation Rows
        private PSCAssayContract.DistillationUnits AssignPscDistUnits()
        {
            // Adds a small crude, carrying only the property defined by the DISTIL_UNIT_PROPERTY
            // constants, to the chosen crude units of the assay manager's distillation structure.
            // It then converts the result for the contract.
            VALVARIACrude crudeFromAssay = GetCrdDistlStructrureCrudeFromSelectedAssay();

            VALVARIACrdDistlXmlStructure distStructureFromAssayManager =
                GetCrdDistlStructureFromAssayManager();

            return GetMixedPscDistlUnits(crudeFromAssay, distStructureFromAssayManager);
        }

        /// <summary>
        /// get crude distillation structure crude from selected assay
        /// </summary>
        /// <returns>crude</returns>
        private VALVARIACrude GetCrdDistlStructrureCrudeFromSelectedAssay()
        {
            // Named by the PIMS code so that GetMixedPscDistlUnits can tell whether a unit already
            // lists it. A null or empty description becomes an empty string.
            VALVARIACrude crude = new VALVARIACrude
            {
                Name = this.PIMSCode
            };
            crude.Description = !string.IsNullOrEmpty(this.CrudeDescription) ? this.CrudeDescription : string.Empty;
            crude.Properties = new VALVARIAProperties<VALVARIAProperty>();
            VALVARIAProperty prop = new VALVARIAProperty
            {
                Name = DISTIL_UNIT_PROPERTY_NAME,
                Description = DISTIL_UNIT_PROPERTY_DESCRIPTION,
                Value = DISTIL_UNIT_PROPERTY_VALUE
            };
            crude.Properties.Add(prop);

            return crude;
        }

        /// <summary>
        /// get crude distillation structure from assay manger
        /// </summary>
        /// <returns>structure</returns>
        private VALVARIACrdDistlXmlStructure GetCrdDistlStructureFromAssayManager()
        {
            // Null when Parent is not an evaluation view model, which makes GetMixedPscDistlUnits
            // return null as well.
            VALVARIACrdDistlXmlStructure structure = null;
            VALVARIAEvaluationViewModel vm = Parent as VALVARIAEvaluationViewModel;
            if (vm != null)
            {
                structure = VALVARIAPimsHostWrapperUtility.GetCrdDistlStructureFromPscDistillation(vm.AssayManagerDistUnits);
            }

            return structure;
        }

        /// <summary>
        /// get mixed pims crude distillation units
        /// </summary>
        /// <param name="crude">crude</param>
        /// <param name="distStructure">dist structure</param>
        /// <returns>pims contract </returns>
        private PSCAssayContract.DistillationUnits GetMixedPscDistlUnits(VALVARIACrude crude,
                    VALVARIACrdDistlXmlStructure distStructure)
        {
            PSCAssayContract.DistillationUnits pscDistlUnitsData = null;
            if (distStructure != null && distStructure.Modes != null)
            {
                // SelectedCrudeUnits must not be null here. For "CD1;CD2", the crude is added to
                // the modes named CD1 and CD2 if they exist and do not already list a crude of
                // that name. The same crude object goes into both.
                foreach (string selectedCrudeUnit in this.SelectedCrudeUnits.Split(';').ToList())
                {
                    VALVARIAMode mode = distStructure.Modes.Find(
                        delegate(VALVARIAMode x)
                        { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals(selectedCrudeUnit); });
                    if (mode != null)
                    {
                        if (mode.Crudes == null)
                        {
                            mode.Crudes = new VALVARIACrudes<VALVARIACrude>();
                        }
                        if (!mode.Crudes.Exists(
                                delegate(VALVARIACrude x)
                                { return !string.IsNullOrEmpty(x.Name) && x.Name.Equals(crude.Name); }))
                        {
                            mode.Crudes.Add(crude);
                        }
                    }
                }

                // Null when there is no structure or it has no modes. Otherwise the whole
                // structure is converted, including units that were not selected.
                pscDistlUnitsData = VALVARIAPimsHostWrapperUtility.GetPscDistillationsFromValvariaCrdDistlStructure(distStructure);
            }

            return pscDistlUnitsData;
        }

        #endregion

        #region Pims Case Contract
        private PSCCase.Cases AssignPscCases()
        {
            PSCCase.Cases pscCases = AFAMPIMSServiceProxy.Proxy.GetCases();
            if (pscCases != null)
            {
                // Get ref case information.  
                PSCCase.Case refCase = pscCases.Find(x => !string.IsNullOrEmpty(x.Name) && x.Name.Equals(this.RefCase));
                if (refCase != null)
                {
                    pscCases.Clear();
                    pscCases.Add(refCase);
                    return pscCases;
                }
            }

            return null;
        }
        #endregion

        #region Pims Period Contract
        private global::PSCAssayContract.Periods AssignPscPeriods()
        {
            if (!PeriodEnabled)
            {
                return null;
            }

            global::PSCAssayContract.Periods periods = AFAMPIMSServiceProxy.Proxy.GetPeriods();
            if (periods != null && !string.IsNullOrEmpty(Period))
            {
                Period pscPeirod = periods.Find(x => !string.IsNullOrEmpty(x.Name) && x.Name.Equals(this.Period));
                PSCAssayContract.Periods retPeriod = new PSCAssayContract.Periods();
                retPeriod.Add(pscPeirod);
                return retPeriod;

            }

            return null;
        }

        #region Event Handling
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            // Raised synchronously on the calling thread; with no subscribers nothing happens.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Gets or sets the event aggregator object.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return this._eventAggregator;
            }
            set
            {
                // Swapping aggregators moves the subscriptions: the old aggregator is unsubscribed
                // before the new one is stored and subscribed. A null value clears the field
                // without subscribing.
                if (this._eventAggregator != value)
                {
                    // unsubscribe from previous value events
                    if (this._eventAggregator != null)
                    {
                        UnregisterEvents(this._eventAggregator);
                    }
                    // set and subscribe to new value (if not null)
                    this._eventAggregator = value;
                    if (this._eventAggregator != null)
                    {
                        RegisterEvents(this._eventAggregator);
                    }
                }
            }
        }

        /// <summary>
        /// Unregister sub/pub events from aggregator.
        /// </summary>
        /// <param name="aggregator">The event aggregator object.</param>
        private void UnregisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnHandleAssayChangedEvent);
        }

        /// <summary>
        /// Register sub/pub events to aggregator.
        /// </summary>
        /// <param name="aggregator">The event aggregator object.</param>
        private void RegisterEvents(IEventAggregator aggregator)
        {
            // Subscribes to assay changes, which rebuild the grid, and to assay summary changes,
            // which copy code, region and country from the current assay.
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);
            aggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Subscribe(VALVARIAAssaySummaryChangeEventHandler);
        }

        protected void VALVARIAAssaySummaryChangeEventHandler(VALVARIAAssaySummaryChangeEventArgs args)
        {
            // Events published by this instance are ignored, which stops a PIMSCode change from
            // echoing back into its own setter.
            if (args.OriginalSource == this)
            {
                return;
            }
            if (AssayDescription != null)
            {
                // Reads from _CurrentAssay rather than AssayDescription, so a current assay must
                // be set. The code goes through the validating PIMSCode setter.
                this.PIMSCode = this._CurrentAssay.Description.PIMSTag;
                this.Region = this._CurrentAssay.Description.Region;
                this.Country = this._CurrentAssay.Description.Country;
            }
        }

        private void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {
            // Ignores the event until an assay is loaded and the case has assays. After that, it
            // acts only when the event's IDs include the current assay.
            if (AssayDescription == null || ValvariaCase == null ||
                ValvariaCase.Assays == null || ValvariaCase.Assays.Count() == 0)
            { return; }
            //whether it is changes on its own assay
            if (args.AssaysID != null && args.AssaysID.Count > 0 && args.AssaysID.Contains(_CurrentAssay.uuid))
            {
                BuildData();
                // A modification rechecks the status. A save first clears IsSetupComplete when it
                // was set; UpdateStatus then recomputes it and may set it true again if each field
                // still passes.
                if (args.ChangedType == VALVARIAAssayChangedType.Modify)
                {
                    this.UpdateStatus();
                }
                else if (args.ChangedType == VALVARIAAssayChangedType.Save)
                {
                    //if assay is saved as
                    //the state of setup tab need to set to false
                    if (this.IsSetupComplete)
                    {
                        this.IsSetupComplete = false;
                        this.UpdateStatus();
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
