/*
 * Builds the data shown on an evaluation results screen by pulling results from a service proxy
 * and from the parent view model. UpdateResults runs three steps in a fixed order.
 * GetEconomicSummaryResults fills EconomicSummary and sets the unit strings. GetKPIResult builds
 * the constraint rows. GetPieChartDataSource builds four aligned pie-chart collections. The first
 * step must run first: the other two return early while EconomicSummary is null, and the pie
 * labels use the flow unit it sets. Most methods cast Parent to VALVARIAEvaluationViewModel or
 * IEvaluationViewModel and dereference the result. ReturnToCutCrudes adjusts the recut setup,
 * publishes events and navigates back to the cut crudes view.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;


using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAResultsViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IValvariaResultsExit
    {
        /// <summary>
        /// Backing field for IsMessageExpandedSetup; the setter raises PropertyChanged only when
        /// the value actually changes.
        /// </summary>
        private bool _isMessageExpandedSetup;

        public bool IsMessageExpandedSetup
        {
            get { return _isMessageExpandedSetup; }
            set
            {
                if (_isMessageExpandedSetup != value)
                {
                    _isMessageExpandedSetup = value;
                    this.OnPropertyChanged("IsMessageExpandedSetup");
                }
            }
        }

        public IValvariaAssayDescription AssayDescription { get; set; }

        /// <summary>
        /// The aggregator is assigned through the EventAggregator property rather than its field,
        /// so the register and unregister hooks run. The container is kept for Resolve in
        /// PublishUnitSetChangedEvent.
        /// </summary>
        public VALVARIAResultsViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            _container = container;
            Type = "VALVARIAResultsViewModel";
        }


        /// <summary>
        /// Left empty; the results data is built by UpdateResults instead.
        /// </summary>
        public override void BuildData()
        {
        }

        #region This for EconomicSummary tab
        /// <summary>
        /// Current grid table; the EconomicSummaryTable setter detaches and resets it before a new
        /// table replaces it.
        /// </summary>
        private BelneLia.TorroRex.GridControls.DataTable _EconomicSummaryTable = null;

        private bool _IsPositiveResult = false;

        /// <summary>
        /// Public backing fields for the chart labels; writing them directly skips the change
        /// notification that the matching properties raise.
        /// </summary>
        public string _referenceLableString = null;
        public string _EvaluationLableString = null;
        private string _DisplacedCrudesLableString;
        private string _AddedCrudesLableString;
        private bool _IsResultsComplete;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Rows for the key active constraints grid; GetKPIResult replaces the whole list instead
        /// of editing it.
        /// </summary>
        private List<KeyActiveContraintsItem> _KeyActiveContraintsSource = new List<KeyActiveContraintsItem>();
        //TEMP data
        private Dictionary<String, double> refCaseActiveBoundDic = new Dictionary<string, double>();
        /// <summary>
        /// These four dictionaries are keyed by KPI name and filled by reference from getKPIData.
        /// GetKPIResult clears them at its start, so they only hold the latest call's values.
        /// </summary>
        private Dictionary<String, double> refCaseMarginalDic = new Dictionary<string, double>();
        private Dictionary<String, double> EvaCaseActiveBoundDic = new Dictionary<string, double>();
        private Dictionary<String, double> EvaCaseMarginalDic = new Dictionary<string, double>();
        /// <summary>
        /// KPI name to description; GetKPIResult does not clear it, and a name missing from it
        /// makes that row's lookup throw, so the row is skipped.
        /// </summary>
        private Dictionary<String, string> KPIItemsDescriptionDic = new Dictionary<string, string>();
        private List<String> _KPIItemList = new List<string>() { "CCAPVT2", "CCAPDLC", "CCAPSFA", "GUMCON" };

        public List<KeyActiveContraintsItem> KeyActiveContraintsSource
        {
            get
            {
                return _KeyActiveContraintsSource;
            }
            set
            {
                _KeyActiveContraintsSource = value;
                OnPropertyChanged("KeyActiveContraintsSource");
            }
        }

        /// <summary>
        /// Rebuilds KeyActiveContraintsSource as one row per KPI name found in any of the four
        /// dictionaries. A missing value becomes NaN. A row that fails to build is dropped, and the
        /// other rows are still kept.
        /// </summary>
        private void GetKPIResult()
        {
            // Clearing happens before the null check, so a missing EconomicSummary leaves the
            // dictionaries empty but keeps the previous KeyActiveContraintsSource.
            this.refCaseActiveBoundDic.Clear();
            this.refCaseMarginalDic.Clear();
            this.EvaCaseActiveBoundDic.Clear();
            this.EvaCaseMarginalDic.Clear();
       

            if (EconomicSummary == null)
            { return; }

            // Parent must be a VALVARIAEvaluationViewModel, otherwise the as-cast yields null and
            // this line throws NullReferenceException.
            VALVARIASetupEvaluationViewModel setupEVVM = (this.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel;

            // Takes the reference case, the period and the evaluation case number; when the proxy
            // returns false, the existing rows stay unchanged.
            if (AFAMPIMSServiceProxy.getKPIData(setupEVVM.RefCaseForResult, setupEVVM.Period,
                EconomicSummary.CaseNumber,
                ref this.refCaseActiveBoundDic,
                ref this.refCaseMarginalDic,
                ref this.EvaCaseActiveBoundDic,
                ref this.EvaCaseMarginalDic,
                ref this.KPIItemsDescriptionDic))
            {
                // Union of names in first-seen order across the four dictionaries, with duplicates
                // removed. For example, reference bounds {A, B} and evaluation marginals {B, C}
                // give A, B, C.
                List<string> unionStringList = new List<string>();

                foreach (String name in refCaseActiveBoundDic.Keys)
                {
                    if (!unionStringList.Contains(name))
                    { unionStringList.Add(name); }
                }

                foreach (String name in refCaseMarginalDic.Keys)
                {
                    if (!unionStringList.Contains(name))
                    { unionStringList.Add(name); }
                }

                foreach (String name in EvaCaseActiveBoundDic.Keys)
                {
                    if (!unionStringList.Contains(name))
                    { unionStringList.Add(name); }
                }

                foreach (String name in EvaCaseMarginalDic.Keys)
                {
                    if (!unionStringList.Contains(name))
                    { unionStringList.Add(name); }
                }

                List<KeyActiveContraintsItem> tempResults = new List<KeyActiveContraintsItem>();

                foreach (String KPIName in unionStringList)
                {
                    KeyActiveContraintsItem tKeyActiveKonstraintsItem = null;

                    try
                    {
                        // NaN marks a value that a dictionary does not hold for this name;
                        // Math.Round keeps NaN as NaN.
                        double referenceCaseActiveBound = double.NaN;
                        double referenceCaseMarginal = double.NaN;
                        double evaCaseActiveBound = double.NaN;
                        double evaCaseMarginal = double.NaN;
                       

                        // Assign data
                        if (refCaseActiveBoundDic.ContainsKey(KPIName))
                        { referenceCaseActiveBound = refCaseActiveBoundDic[KPIName]; }

                        if (refCaseMarginalDic.ContainsKey(KPIName))
                        { referenceCaseMarginal = refCaseMarginalDic[KPIName]; }

                        if (EvaCaseActiveBoundDic.ContainsKey(KPIName))
                        { evaCaseActiveBound =  EvaCaseActiveBoundDic[KPIName]; }

                        if (EvaCaseMarginalDic.ContainsKey(KPIName))
                        { evaCaseMarginal = EvaCaseMarginalDic[KPIName]; }
                        // adj value

                        referenceCaseActiveBound = Math.Round(referenceCaseActiveBound, 2);
                        // Only the two active bounds are rounded to two decimals, e.g. 3.14159
                        // becomes 3.14; the marginal values pass through unrounded.
                        evaCaseActiveBound = Math.Round(evaCaseActiveBound, 2);

                        // The description indexer throws KeyNotFoundException when the name has no
                        // description, and the catch below handles it.
                        tKeyActiveKonstraintsItem = new KeyActiveContraintsItem(
                            KPIName,
                            KPIItemsDescriptionDic[KPIName],
                            referenceCaseActiveBound,
                            referenceCaseMarginal,
                            evaCaseActiveBound,
                            evaCaseMarginal);
                    }
                    catch (Exception)
                    {
                        // Skips this KPI so one bad row does not stop the others.
                        continue;
                    }

                    if (tKeyActiveKonstraintsItem != null)
                    { tempResults.Add(tKeyActiveKonstraintsItem); }

                }
                // Assigning a new list raises PropertyChanged so the grid rebinds to the new rows.
                this.KeyActiveContraintsSource = tempResults;
            }
        }

        /// <summary>
        /// Created by GetEconomicSummaryResults when the proxy succeeds. While it is null,
        /// GetKPIResult and GetPieChartDataSource return at once, and
        /// BuildBindingData_EconomicSummary shows null values.
        /// </summary>
        public EvaluationEconomicSummary EconomicSummary { get; set; }

        public BelneLia.TorroRex.GridControls.DataTable EconomicSummaryTable
        {
            get { return _EconomicSummaryTable; }
            private set
            {
                // PropertyChanged is raised even when the same table is assigned again, because
                // the notification sits outside this check.
                if (_EconomicSummaryTable != value)
                {
                    // The old table is detached and reset before being replaced. Its items source
                    // is cleared only when it is a VALVARIADataCollection.
                    BindingDataTable b = _EconomicSummaryTable as BindingDataTable;
                    if (b != null)
                    {
                        VALVARIADataCollection oldd = b.ItemsSource as VALVARIADataCollection;
                        b.ItemsSource = null;
                        if (oldd != null)
                        {
                            oldd.Clear();
                        }
                        b.Reset();
                    }
                    _EconomicSummaryTable = value;
                }
                this.OnPropertyChanged("EconomicSummaryTable");
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsPositiveResult
        {
            get { return _IsPositiveResult; }
            set
            {
                _IsPositiveResult = value;
                OnPropertyChanged("IsPositiveResult");
            }
        }

        /// <summary>
        /// A single instance that BuildBindingData_EconomicSummary clears and refills on each build
        /// instead of replacing.
        /// </summary>
        private VALVARIADataCollection _EconomicSummaryRawData = new VALVARIADataCollection();

        public VALVARIADataCollection EconomicSummaryRawData
        {
            get { return _EconomicSummaryRawData; }
            private set
            {
                _EconomicSummaryRawData = value;
                this.OnPropertyChanged("EconomicSummaryRawData");
            }
        }

        /// <summary>
        /// Creates list of BingindDataColumn.
        /// </summary>
        /// <returns>List of BingindDataColumn</returns>
        public IEnumerable<BindingDataColumn> CreateBindingFields_EconomicSummary()
        {
            // Produces two read-only, one-way columns bound by the paths "[0]" and "[1]", both
            // with the same header. Each column is twice the base width. For example, a stored
            // width of 100 gives 200 per column.
            List<BindingDataColumn> result = new List<BindingDataColumn>();
            var columnWise = VALVARIAPreDefineValue.DataColumnWidth;
            // Only key 0 of ColumnWidthSetting is read; without it, the predefined default width
            // is the base.
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(0))
            {
                columnWise = ColumnWidthSetting[0];
            }

            BindingDataColumn column = new BindingDataColumn("[0]")
            {
                Header = VALVARIABasicScreensResource.TextPropertyColumn,
                DefaultDataType = DataRow.StringType,
                Width = columnWise * 2,
                IsReadOnly = true,
                IsColumnSelected = true,
                BindingMode = BindingMode.OneWay,
                CanChangeVisibility = false
            };
            result.Add(column);

            column = new BindingDataColumn("[1]")
            {
                Header = VALVARIABasicScreensResource.TextPropertyColumn,
                DefaultDataType = DataRow.StringType,
                Width = columnWise * 2,
                IsReadOnly = true,
                IsColumnSelected = true,
                BindingMode = BindingMode.OneWay,
                CanChangeVisibility = false
            };
            result.Add(column);
            return result;
        }

        /// <summary>
        /// Builds a five-row, two-column table in this order: case number, reference gross margin,
        /// evaluation gross margin, trade potential and breakeven price. The first cell of each row
        /// is a label taken from the setup view model, and the second is the summary value. The
        /// local CaseNumber is reused to hold each row's value in turn.
        /// </summary>
        public virtual BelneLia.TorroRex.GridControls.DataTable BuildBindingData_EconomicSummary()
        {
            BindingDataTable result = new BindingDataTable(CreateBindingFields_EconomicSummary());
            EconomicSummaryRawData.Clear();

            // Parent must be a VALVARIAEvaluationViewModel, or this dereference throws
            // NullReferenceException.
            VALVARIASetupEvaluationViewModel setupEVVM = (this.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel;

            string CaseNumber = (EconomicSummary == null) ? null : EconomicSummary.CaseNumber;
            VALVARIADataRecord record = new VALVARIADataRecord();
            // The case number row has an empty label cell.
            record.DataColumns.Add(string.Empty);
            record.DataColumns.Add(CaseNumber);
            EconomicSummaryRawData.DataRecords.Add(record);

            CaseNumber = (EconomicSummary == null) ? null : EconomicSummary.RefGrossMargin;
            record = new VALVARIADataRecord();
            record.DataColumns.Add(setupEVVM.PIMSCode);
            record.DataColumns.Add(CaseNumber);
            EconomicSummaryRawData.DataRecords.Add(record);

            CaseNumber = (EconomicSummary == null) ? null : EconomicSummary.EvaGrossMargin;
            record = new VALVARIADataRecord();
            record.DataColumns.Add(setupEVVM.CrudeName);
            record.DataColumns.Add(CaseNumber);
            EconomicSummaryRawData.DataRecords.Add(record);

            CaseNumber = (EconomicSummary == null) ? null : EconomicSummary.TradePotential;
            record = new VALVARIADataRecord();
            record.DataColumns.Add(setupEVVM.CrudeQuantityString + " " + setupEVVM.CrudeQuantityUnit);
            record.DataColumns.Add(CaseNumber);
            EconomicSummaryRawData.DataRecords.Add(record);

            CaseNumber = (EconomicSummary == null) ? null : EconomicSummary.BreokevenPrice;
            record = new VALVARIADataRecord();
            // The breakeven row's label inserts the price before the first slash of the unit when
            // that slash is past index 0. For example, "$/bbl" with price "50" gives "$50/bbl".
            // Otherwise, including a unit that begins with a slash, the label is price, space,
            // unit, e.g. "50 USD".
            int lastIdxOfSlash = (setupEVVM.CrudePriceUnit).IndexOf("/");
            string CrudePriceUnit = string.Empty;
            if (lastIdxOfSlash > 0)
            {
                CrudePriceUnit = setupEVVM.CrudePriceUnit.Substring(0, lastIdxOfSlash) + setupEVVM.CrudePriceString + setupEVVM.CrudePriceUnit.Substring(lastIdxOfSlash);
            }
            else
            {
                CrudePriceUnit = setupEVVM.CrudePriceString + " " + setupEVVM.CrudePriceUnit;
            }
            record.DataColumns.Add(CrudePriceUnit);
            record.DataColumns.Add(CaseNumber);
            EconomicSummaryRawData.DataRecords.Add(record);

            // The table is bound to the record list of the shared raw data instance.
            result.ItemsSource = EconomicSummaryRawData.DataRecords;
            return result;
        }

        /// <summary>
        /// Five localized row headers in the same order as the rows built by
        /// BuildBindingData_EconomicSummary.
        /// </summary>
        public virtual List<string> GetEconomicSummaryRowHeader()
        {
            return new List<string>()
            {
                VALVARIABasicScreensResource.EvaluationTabResultResultsViewModelEvaluationCaseNumber,
                VALVARIABasicScreensResource.EvaluationTabResultResultsViewModelReferenceGrossMargin,
                VALVARIABasicScreensResource.EvaluationTabResultResultsViewModelEvaluationGrossMargin,
                VALVARIABasicScreensResource.EvaluationTabResultResultsViewModelTradePotential,
                VALVARIABasicScreensResource.EvaluationTabResultResultsViewModelBreokevenPrice
            };
        }

        /// <summary>
        /// Parses the text as a double, rounds it to two decimals and formats it with "{0:N}" in
        /// the current culture. For example, "1234.567" becomes "1,234.57" in an English culture.
        /// Text that does not parse, null included, is returned unchanged.
        /// </summary>
        private string FormatCommaDoubleNumber(string No)
        {
            string result = null;
            double dNo;
            if (double.TryParse(No, out dNo))
            {
                // add comma to the double number
                dNo = Math.Round(dNo, 2);
                result = string.Format("{0:N}", dNo);
            }
            else
            {
                // not number, do not format string
                result = No;
            }
            return result;
        }

        private void GetEconomicSummaryResults()
        {
            // The ref outputs start empty, so a value the proxy does not fill fails the
            // IsNullOrEmpty checks below and is left as it was.
            string caseNumber = string.Empty;
            string refGrossMargin = string.Empty;
            string evaGrossMargin = string.Empty;
            string breokevenPrice = string.Empty;
            string tradePotential = string.Empty;

            VALVARIASetupEvaluationViewModel setupEVVM = (this.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel;
            // _FlowUnit is set here and used later by the pie-chart labels, which is one reason
            // this step runs first in UpdateResults.
            _FlowUnit = setupEVVM.CrudeQuantityUnit;
            _CurrencyUnit = setupEVVM.CrudePriceUnit;
            // When the price unit is empty, _EconomicCurrencyUnit keeps whatever an earlier call
            // set, which starts as the empty string.
            if (!string.IsNullOrEmpty(_CurrencyUnit))
            {
                // This keeps the text before the first slash as the currency symbol, e.g. "$/bbl"
                // gives "$". A non-empty unit with no slash is used whole.
                int slashIdx = _CurrencyUnit.IndexOf("/");
                _EconomicCurrencyUnit = slashIdx >= 0 ? _CurrencyUnit.Substring(0, slashIdx) : _CurrencyUnit;
            }

            // When the proxy returns false, nothing below runs: the summary, the table and
            // IsPositiveResult all keep their previous values.
            if (AFAMPIMSServiceProxy.getEconomicSummaryData(setupEVVM.RefCaseForResult
                , setupEVVM.Period
                , ref caseNumber
                , ref refGrossMargin
                , ref evaGrossMargin
                , ref breokevenPrice, ref tradePotential))
            {
                // An existing summary is reused, so a field the proxy returns empty keeps its
                // earlier value.
                if (this.EconomicSummary == null)
                {
                    this.EconomicSummary = new EvaluationEconomicSummary();
                }

                if (!string.IsNullOrEmpty(caseNumber))
                {
                    this.EconomicSummary.CaseNumber = caseNumber;
                }

                if (!string.IsNullOrEmpty(refGrossMargin))
                {
                    refGrossMargin = FormatCommaDoubleNumber(refGrossMargin);
                    // The currency symbol is prefixed to the formatted number, e.g. "$" and
                    // "1,234.57" give "$1,234.57".
                    this.EconomicSummary.RefGrossMargin = _EconomicCurrencyUnit + refGrossMargin;
                }

                if (!string.IsNullOrEmpty(evaGrossMargin))
                {
                    evaGrossMargin = FormatCommaDoubleNumber(evaGrossMargin);
                    this.EconomicSummary.EvaGrossMargin = _EconomicCurrencyUnit + evaGrossMargin;
                }

                if (!string.IsNullOrEmpty(breokevenPrice))
                {
                    breokevenPrice = FormatCommaDoubleNumber(breokevenPrice);
                    // The text after the first slash of the unit is appended after a space. For
                    // example, "$/bbl" and "45.2" give "$45.20 /bbl". A unit with no slash leaves
                    // a trailing space.
                    this.EconomicSummary.BreokevenPrice = _EconomicCurrencyUnit + breokevenPrice + " " + (_CurrencyUnit.IndexOf("/") < 0 ? string.Empty : _CurrencyUnit.Substring(_CurrencyUnit.IndexOf("/")));
                }
                if (!string.IsNullOrEmpty(tradePotential))
                {
                    tradePotential = FormatCommaDoubleNumber(tradePotential);
                    this.EconomicSummary.TradePotential = _EconomicCurrencyUnit + tradePotential;
                }

                // Rebuilt only after the summary fields are set, so the table shows the new
                // values.
                this.EconomicSummaryTable = BuildBindingData_EconomicSummary();

                double dEvaluationCrudePrice = Convert.ToDouble((this.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel.CrudePriceString);
                double dBreokevenPrice;
                // breokevenPrice now holds the comma-formatted text, which TryParse reads because
                // its default style allows thousands separators. For example, a price of 40
                // against "1,045.50" sets the flag to true. An empty breakeven value fails to
                // parse and sets it to false.
                if (double.TryParse(breokevenPrice, out dBreokevenPrice) && dEvaluationCrudePrice <= dBreokevenPrice)
                {
                    this.IsPositiveResult = true;
                }
                else
                {
                    this.IsPositiveResult = false;
                }
            }
        }
        #endregion

        #region Chart
        public string referenceLableString
        {
            get
            {
                return _referenceLableString;
            }
            set
            {
                _referenceLableString= value;
                OnPropertyChanged("referenceLableString");
            }
        }
        /// <summary>
        /// The pie sources are assigned twice per update: first by GetPieChartDataSource, then
        /// again in aligned form by ConstructAndSortAllData.
        /// </summary>
        private ObservableCollection<CrudeComponent> _referencePieChartSource = new ObservableCollection<CrudeComponent>();
        public ObservableCollection<CrudeComponent> referencePieChartSource
        {
            get
            {
                return this._referencePieChartSource;
            }
            set
            {
                _referencePieChartSource = value;
                this.OnPropertyChanged("referencePieChartSource");
            }
        }

        public string EvaluationLableString
        {
            get
            {
                return _EvaluationLableString;
            }
            set
            {
                _EvaluationLableString = value;
                OnPropertyChanged("EvaluationLableString");
            }
        }
        private ObservableCollection<CrudeComponent> _EvaluationPieChartSource =new  ObservableCollection<CrudeComponent>();
        public ObservableCollection<CrudeComponent> EvaluationPieChartSource
        {
            get
            {
                return this._EvaluationPieChartSource;
            }
            set
            {
                this._EvaluationPieChartSource = value;
                this.OnPropertyChanged("EvaluationPieChartSource");
            }

        }


        public string DisplacedCrudesLableString
        {
            get
            {
                return _DisplacedCrudesLableString;
            }
            set
            {
                // Raises PropertyChanged only when the text differs; the reference and evaluation
                // labels above raise it on every assignment.
                if (value != this._DisplacedCrudesLableString)
                {
                    this._DisplacedCrudesLableString = value;
                    this.OnPropertyChanged("DisplacedCrudesLableString");
                }
            }
        }
        private ObservableCollection<CrudeComponent> _DisplacedCrudesPieChartSource = new ObservableCollection<CrudeComponent>();
        public ObservableCollection<CrudeComponent> DisplacedCrudesPieChartSource
        {
            get
            {
                return _DisplacedCrudesPieChartSource;
            }
            set
            {
                _DisplacedCrudesPieChartSource = value;
                this.OnPropertyChanged("DisplacedCrudesPieChartSource");
            }
        }
        public string AddedCrudesLableString
        {
            get
            {
                return this._AddedCrudesLableString;
            }
            set
            {
                if (value != this._AddedCrudesLableString)
                {
                    this._AddedCrudesLableString = value;
                    this.OnPropertyChanged("AddedCrudesLableString");
                }

            }
        }
        private ObservableCollection<CrudeComponent> _AddedCrudesPieChartSource = new ObservableCollection<CrudeComponent>();
        public ObservableCollection<CrudeComponent> AddedCrudesPieChartSource
        {
            get { return _AddedCrudesPieChartSource; }
            set
            {
                _AddedCrudesPieChartSource = value;
                this.OnPropertyChanged("AddedCrudesPieChartSource");
            }
        }
        /// <summary>
        /// Flow unit appended to every pie-chart label, set from the setup view model in
        /// GetEconomicSummaryResults.
        /// </summary>
        public string _FlowUnit = string.Empty;
        private string _CurrencyUnit = string.Empty;
        /// <summary>
        /// Currency symbol that prefixes the money values, derived from _CurrencyUnit.
        /// </summary>
        private string _EconomicCurrencyUnit = string.Empty;

        /// <summary>
        /// Gets the reference and evaluation flows per crude from the parent and builds labels and
        /// share collections for them. It then derives the displaced and added crudes and finally
        /// aligns all four collections. Parent must implement IEvaluationViewModel, or the call
        /// below throws NullReferenceException.
        /// </summary>
        private void GetPieChartDataSource()
        {
            if (EconomicSummary == null)
            { return; }
            Dictionary<String, double> referencePieChartData = new Dictionary<String, double>();
            Dictionary<String, double> EvaluationPieChartData = new Dictionary<String, double>();
            IEvaluationViewModel parent = this.Parent as IEvaluationViewModel;
            // The parent fills both dictionaries, name to flow, by reference; when it returns
            // false, all four sources and labels stay unchanged.
            if (parent.getPieChartDataSource(ref referencePieChartData, ref EvaluationPieChartData))
            {
                //LableString
                double dFlow = referencePieChartData.Values.Sum();
                // The label is the total flow, rounded and formatted, followed by the unit. For
                // example, flows 100.5 and 200.25 give "300.75" and then the unit.
                referenceLableString = FormatCommaDoubleNumber(Math.Round(dFlow, 2).ToString()) + " " + _FlowUnit;
                referencePieChartSource = ConvertDictToCollection(referencePieChartData);

                dFlow = EvaluationPieChartData.Values.Sum();
                EvaluationLableString = FormatCommaDoubleNumber(Math.Round(dFlow, 2).ToString()) + " " + _FlowUnit;
                EvaluationPieChartSource = ConvertDictToCollection(EvaluationPieChartData);

                // When either side is empty, the displaced and added collections are not
                // recomputed, so they keep what a previous run set; ConstructAndSortAllData still
                // reads them.
                if (referencePieChartData.Count > 0 && EvaluationPieChartData.Count > 0)
                {
                    Dictionary<String, double> displacedCrudeData = new Dictionary<String, double>();
                    foreach (String pimsCode in referencePieChartData.Keys)
                    {
                        if (EvaluationPieChartData.ContainsKey(pimsCode) && referencePieChartData.ContainsKey(pimsCode))
                        {
                            // A crude is displaced by the amount its flow falls from the reference
                            // to the evaluation case. For example, 120 to 80 gives 40. A drop of
                            // 0.0001 or less, or a crude missing from the evaluation case, is not
                            // counted.
                            double deltaFlow = referencePieChartData[pimsCode] - EvaluationPieChartData[pimsCode];
                            if (deltaFlow > 0.0001)
                            {
                                displacedCrudeData.Add(pimsCode, deltaFlow);
                            }
                        }
                    }

                    double displayedFlow = displacedCrudeData.Values.Sum();
                    this.DisplacedCrudesLableString = FormatCommaDoubleNumber(Math.Round(displayedFlow, 2).ToString()) + " " + _FlowUnit;
                    this.DisplacedCrudesPieChartSource = ConvertDictToCollection(displacedCrudeData);


                    Dictionary<String, double> AddedCrudeData = new Dictionary<String, double>();
                    // Added crudes come from the share collections, which have already dropped
                    // non-positive flows. A crude absent from the reference gets its full
                    // evaluation flow, and otherwise only an increase counts. For example,
                    // reference A=50 and evaluation A=70, B=30 give A=20, B=30.
                    foreach (CrudeComponent ecrCrude in EvaluationPieChartSource)
                    {
                        CrudeComponent tempRefCrude = referencePieChartSource.FirstOrDefault(rc => rc.Name == ecrCrude.Name);
                        if (tempRefCrude == null)
                        { AddedCrudeData.Add(ecrCrude.Name, ecrCrude.AbsoluteValue); }
                        else if (ecrCrude.AbsoluteValue > tempRefCrude.AbsoluteValue)
                        { AddedCrudeData.Add(ecrCrude.Name, ecrCrude.AbsoluteValue - tempRefCrude.AbsoluteValue); }
                    }
                    double AddedFlow = AddedCrudeData.Values.Sum();
                    this.AddedCrudesLableString = FormatCommaDoubleNumber(Math.Round(AddedFlow, 2).ToString()) + " " + _FlowUnit;
                    this.AddedCrudesPieChartSource = ConvertDictToCollection(AddedCrudeData);
                }
                // Runs whenever the parent returned data, even when the displaced and added
                // collections were not recomputed.
                ConstructAndSortAllData();
            }
        }

        /// <summary>
        /// Turns a name-to-flow map into components carrying a share of the total and the absolute
        /// flow. For example, {A:30, B:10} gives A with 0.75 and B with 0.25. Entries of zero or
        /// less are left out, but they still count in the sum used for the shares.
        /// </summary>
        private ObservableCollection<CrudeComponent> ConvertDictToCollection(Dictionary<String, double> dict)
        {
            ObservableCollection<CrudeComponent> result = new ObservableCollection<CrudeComponent>();
            if (dict == null || dict.Count == 0)
            { return result; }
            double sum = dict.Values.Sum();
            foreach (String key in dict.Keys)
            {
                if (dict[key] <= 0)
                { continue; }

                CrudeComponent crude = new CrudeComponent(key, (dict[key] / sum), dict[key]);

                result.Add(crude);
            }
            return result;
        }

        /// <summary>
        /// make sure ref case and Eva case have same numbers of items
        /// </summary>
        private void ConstructAndSortAllData()
        {
            // Gives the reference, evaluation, displaced and added collections the same names in
            // the same order, so the charts line up entry by entry. The name list comes only from
            // the reference and evaluation sources.
            List<string> fullList = new List<string>();

            if(this.referencePieChartSource != null && this.referencePieChartSource.Count > 0)
            { this.referencePieChartSource.ToList().ForEach(c => { if (!fullList.Contains(c.Name)) { fullList.Add(c.Name); } }); }

            if (this.EvaluationPieChartSource != null && this.EvaluationPieChartSource.Count > 0)
            { this.EvaluationPieChartSource.ToList().ForEach(c => { if (!fullList.Contains(c.Name)) { fullList.Add(c.Name); } }); }

            if (fullList == null && fullList.Count < 1)
            { return; }

            // Sorted with the default string comparer, so chart order is alphabetical and does not
            // follow flow size.
            fullList.Sort();

            ObservableCollection<CrudeComponent> refcase = new ObservableCollection<CrudeComponent>();
            ObservableCollection<CrudeComponent> evacase = new ObservableCollection<CrudeComponent>();
            ObservableCollection<CrudeComponent> displacedCrude = new ObservableCollection<CrudeComponent>();
            ObservableCollection<CrudeComponent> AddedCrude = new ObservableCollection<CrudeComponent>();
            // Each collection gets one entry per name, and a missing name gets a zero placeholder
            // with share 0 and value 0. For example, reference {B, A} and evaluation {A, C} give
            // reference A, B, C(0) and evaluation A, B(0), C.
            fullList.ForEach(n => 
            {
                if (referencePieChartSource != null && referencePieChartSource.Count(c => c.Name == n) > 0)
                { refcase.Add(referencePieChartSource.First(cru => cru.Name == n)); }
                else
                { refcase.Add(new CrudeComponent(n, 0, 0)); }

                if (EvaluationPieChartSource != null && EvaluationPieChartSource.Count(c => c.Name == n) > 0)
                { evacase.Add(EvaluationPieChartSource.First(cru => cru.Name == n)); }
                else
                { evacase.Add(new CrudeComponent(n, 0, 0)); }

                if (DisplacedCrudesPieChartSource != null && DisplacedCrudesPieChartSource.Count(c => c.Name == n) > 0)
                { displacedCrude.Add(DisplacedCrudesPieChartSource.First(cru => cru.Name == n)); }
                else
                { displacedCrude.Add(new CrudeComponent(n, 0, 0)); }

                if (AddedCrudesPieChartSource != null && AddedCrudesPieChartSource.Count(c => c.Name == n) > 0)
                { AddedCrude.Add(AddedCrudesPieChartSource.First(cru => cru.Name == n)); }
                else
                { AddedCrude.Add(new CrudeComponent(n, 0, 0)); }
            });

            // After sorting, the current assay is moved to the end of each collection.
            moveCurrentAssayToLast(ref refcase);
            moveCurrentAssayToLast(ref evacase);
            moveCurrentAssayToLast(ref displacedCrude);
            moveCurrentAssayToLast(ref AddedCrude);

            // The aligned collections replace the previous ones, each assignment raising
            // PropertyChanged.
            this.referencePieChartSource = refcase;
            this.EvaluationPieChartSource = evacase;
            this.DisplacedCrudesPieChartSource = displacedCrude;
            this.AddedCrudesPieChartSource = AddedCrude;
        }

        /// <summary>
        /// Moves the first entry named after the parent's current assay code to the last position,
        /// in place with Move. It does nothing when the collection has fewer than two entries or no
        /// entry matches. Parent must implement IEvaluationViewModel.
        /// </summary>
        private void moveCurrentAssayToLast(ref ObservableCollection<CrudeComponent> crudeCollection)
        {
            IEvaluationViewModel parent = this.Parent as IEvaluationViewModel;
            string currentPimsCode = parent.currentAssayPimsCode;

            if (crudeCollection != null && crudeCollection.Count > 1 && crudeCollection.Count(rc => rc.Name == currentPimsCode) > 0)
            {
                CrudeComponent currentCrude = crudeCollection.First(rc => rc.Name == currentPimsCode);
                int curentIdx = crudeCollection.IndexOf(currentCrude);
                crudeCollection.Move(curentIdx, crudeCollection.Count - 1);
            }
        }

        #endregion
        #region PropertyChanged events
        /// <summary>
        /// Update result pages.
        /// </summary>
        public void UpdateResults()
        {
            // Any exception from the three steps is swallowed and the later steps are skipped.
            // IsResultsComplete is only ever set to true here, so after a failure it keeps its
            // previous value.
            bool resultFlag = true;
            try
            {
                // The order matters: the first step creates EconomicSummary and sets the units
                // that the other two steps depend on.
                GetEconomicSummaryResults();
                GetKPIResult();
                GetPieChartDataSource();                
            }
            catch(Exception)
            {
                resultFlag = false;
            }
            finally
            {
                if (resultFlag)
                {
                    IsResultsComplete = true;
                }
            }            
            
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment.
        /// </summary>
        public bool IsResultsComplete
        {
            get { return _IsResultsComplete; }
            set
            {
                _IsResultsComplete = value;
                this.OnPropertyChanged("IsResultsComplete");
            }
        }
        protected void OnPropertyChanged(string property)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot leave a null delegate to invoke.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region Members
       
        #region Assets
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #endregion
        #region Events

        #region Event Aggregator
        /// <summary>
        /// Marked for Unity property injection, so the container can replace the value after the
        /// constructor set it. A change unregisters from the old aggregator and registers with the
        /// new one. Both hooks are empty here.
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
                if (this._eventAggregator != value)
                {
                    if (this._eventAggregator != null)
                    {
                        this.UnregisterEvents(this._eventAggregator);
                    }
                    this._eventAggregator = value;
                    if (this._eventAggregator != null)
                    {
                        this.RegisterEvents(this._eventAggregator);
                    }
                }
            }
        }

        private void UnregisterEvents(IEventAggregator aggregator)
        {
        }

        private void RegisterEvents(IEventAggregator aggregator)
        {
        }
        /// <summary>
        /// If the unit set change no any PIMS Switch file produced in the meantime, PIMS will not regenerate the data for the new unit set.
        /// So manually produce a NOT_DONE Event for PIMS.
        /// </summary>
        public void PublishUnitSetChangedEvent()
        {
            // Returns quietly when the container resolves no document.
            IValvariaDocument document = this._container.Resolve<IValvariaDocument>();
            if (document == null)
            {
                return;
            }
            IValvariaCase currentCase = document.GetCurrentCase();
            // Uses the current unit set name as both arguments, together with the flags false and
            // true, and tags the event with the current case's uuid.
            VALVARIAGlobalUnitSetChangedEventArgs args = new VALVARIAGlobalUnitSetChangedEventArgs(
                                                    currentCase.CurrentUnits.Name, currentCase.CurrentUnits.Name,
                                                    false, true);
            args.CaseId = currentCase.uuid;
            this.EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Publish(args);
        }

        /// <summary>
        /// Restores the assay manager information, then looks up the cut crudes view model for the
        /// current PIMS branch. If it has a cut crude object, the method adjusts its setup actions
        /// and publishes the SCE finished event. Whenever the view model is found, the method
        /// navigates to it. If it is not found, only the restore happens.
        /// </summary>
        public void ReturnToCutCrudes()
        {
            VALVARIASetupEvaluationViewModel setupEVVM = (this.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel;
            setupEVVM.RestoreAssayManagerInformation();

            IValvariaOptions options = this.UnityContainer.Resolve<IValvariaOptions>();

            // The as-cast yields null when the found view model is another type, and then the
            // method does nothing more.
            VALVARIAReCutViewModel cutcruden = VALVARIAUtility.FindCutCrudesViewModel(UnityContainer, options.CurrentPimsBranch) as VALVARIAReCutViewModel;

            if (cutcruden != null)
            {
                cutcruden.StartupType = VALVARIAReCutStartupType.BackToCutCrudes;
                if (cutcruden.CutCrudeObject != null)
                {
                    VALVARIASetupEvaluationViewModel s_tempSetupEVVM = (this.Parent as VALVARIAEvaluationViewModel).SetupEvaluationViewModel;

                    // The setup actions are adjusted before the finished event is published.
                    SetActionAfterSCE(cutcruden);

                    VALVARIAPimsSceFinishedEventArgs pimsScfin = new VALVARIAPimsSceFinishedEventArgs()
                    {
                        AssayBranchName = options.CurrentPimsBranch,
                        PimsAssayCode = s_tempSetupEVVM.PIMSCode,
                        AssayName = s_tempSetupEVVM.CurrentAssay.Name,
                        Quality = s_tempSetupEVVM.CrudeQuantityString.ParseDoubleByGalvara(),
                        Price = s_tempSetupEVVM.CrudePriceString.ParseDoubleByGalvara()
                    };

                    // The CDs come from SelectedCrudeUnits split on ';'.
                    string[] cds = this.GetCDs(s_tempSetupEVVM);
                    if (cds != null || cds.Count() != 0)
                    {
                        cds.ToList().ForEach(cd => { pimsScfin.CDs.Add(cd); });
                    }

                    EventAggregator.GetEvent<VALVARIAPimsSceFinishedEvent>().Publish(pimsScfin);
                }

                VALVARIANavigatorToEventArgs args = new VALVARIANavigatorToEventArgs();
                // The navigation path holds only the cut crudes view model's DataId.
                args.Path.Add(cutcruden.DataId.ToString());
                this.EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args);
            }
        }

        /// <summary>
        /// A trailing ';' produces a final empty entry, and an empty string produces a single empty
        /// entry.
        /// </summary>
        private string[] GetCDs(VALVARIASetupEvaluationViewModel setupEVVM)
        {
            return setupEVVM.SelectedCrudeUnits.Split(';');
        }

        /// <summary>
        /// Aligns the recut actions with the parent's update flag for each setup entry used in the
        /// PIMS table. When the flag is true, DoNotUpdate becomes Update. When it is false, Update
        /// becomes DoNotUpdate and the code is marked as not needing a recut. Entries are skipped
        /// entirely when recutVM.Parent is null.
        /// </summary>
        private void SetActionAfterSCE(VALVARIAReCutViewModel recutVM)
        {
            if (recutVM.CutCrudeObject != null && recutVM.CutCrudeObject.SetupList != null)
            {
                bool updateAssaysForSce = GetUpdateAssayForSce(recutVM);
                recutVM.CutCrudeObject.SetupList.ToList().ForEach(x =>
                {
                    if (x.IsUsedInPIMSTable && recutVM != null && recutVM.Parent != null)
                    {
                        // The UI action strings are converted with GetEngineActionFromUI so they
                        // can be compared with the engine-side action stored on each entry.
                        string updateString = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.Update;
                        string donotupdateString = VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.DoNotUpdate;

                        if (updateAssaysForSce)
                        {
                            if (x.Action == VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(donotupdateString))
                            {
                                x.Action = VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(updateString);
                            }
                        }
                        else
                        {
                            if (x.Action == VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(updateString))
                            {
                                x.Action = VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI(donotupdateString);
                                recutVM.SetAssayCodeIsRecutNeeded(x.PIMSCrudeCode, false);
                            }

                        }
                        // VALIDATE.
                        // The list that comes back from AP (GetPimsAssays) can contain codes that are NOT in PIMS, for whatever reason.  Thus,
                        // the name is empty.  These codes presumably have no distillation and so PIMS can't operate on them.
                        // We'll set the action to DoNotUpdate so that the name will not be put into Assay Manager.  Only codes that are in PIMS
                        // will have names.

                        if (string.IsNullOrEmpty(x.PIMSCrudeName))
                        {
                            // This runs after the flag-based change, so an entry with no crude
                            // name ends as DoNotUpdate even if it was just promoted to Update.
                            x.SetAction(VALVARIAPimsRecutSetupSupport.Action.PimsAssayAction.DoNotUpdate);
                            recutVM.SetAssayCodeIsRecutNeeded(x.PIMSCrudeCode, false);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Returns false when the recut parent does not implement IValvariaUpdateAssaysForSce.
        /// </summary>
        private static bool GetUpdateAssayForSce(VALVARIAReCutViewModel recutVM)
        {
            bool updateAssaysForSce = false;
            // The flag is read from the parent on every call and is never cached.
            IValvariaUpdateAssaysForSce tempAsse = recutVM.Parent as IValvariaUpdateAssaysForSce;
            if (tempAsse != null)
            {
                updateAssaysForSce = tempAsse.UpdateAssaysForSce;
            }

            return updateAssaysForSce;
        }

        public string getModelPath()
        {
            // The options are resolved from the container on each call, and only the model path is
            // returned.
            IValvariaOptions options = this.UnityContainer.Resolve<IValvariaOptions>();
            return options.PimsModelPath;
        }

        /// <summary>
        /// Called by Next/Finish interceptors.
        /// For events that indicate the user really wants to raise the close, not just the exit = false event.
        /// "Normal" exits can be by Next or Finish. Additionally, the parent Manager will call this directly.
        /// </summary>
        public void SetExitNormallyTrue()
        {
            // Does nothing unless the parent is an evaluation view model that also implements
            // IValvariaEvaluationExit.
            VALVARIAEvaluationViewModel parentEvaluation = this.Parent as VALVARIAEvaluationViewModel;
            if (parentEvaluation != null)
            {
                IValvariaEvaluationExit parentExit = parentEvaluation as IValvariaEvaluationExit;
                if (parentExit != null)
                {
                    // This method only ever sets the flag to true; nothing here clears it.
                    parentExit.IsNormallyExiting = true;
                }
            }
        }

        #endregion

        #endregion
    }
}
