// Stands in for the planning host's assay-manager service that the plug-in's service proxy talks to:
// the service contract (IAssayManager), the endpoint the proxy connects through (AssayManagerEndpoint)
// and a plain in-process stand-in of the service (AssayManagerStandIn).
namespace BelneLia.TorroRex.PIMSHostWrapper.AssayManagerContract
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using PSCAssayContract;
    using PSCCase;
    using PSCMessageContract;

    /// <summary>
    /// Operations of the planning host's assay manager. UpdateAssays, RefreshData, SetAssayExcelFiles
    /// and EvaluateCrude report through ICallback.Send ("UpdateAssaysComplete", "RefreshDataComplete",
    /// "UpdateAssayExcelFilesComplete", "CrudeEvaluationComplete" or the matching error messages).
    /// </summary>
    public interface IAssayManager
    {
        void SetAssays(Assays assays);
        void SetSupplies(Supplies supplies);
        void SetDistUnits(DistillationUnits distUnits);
        void SetCases(Cases cases);
        void SetPeriods(Periods periods);
        void SetCurrentAssay(string modeName);
        void SetMessages(Messages messages);
        void SetAssayExcelFiles(AssayExcelFiles assayExcelFiles);
        Assays GetAssays();
        Supplies GetSupplies();
        DistillationUnits GetDistUnits();
        Cases GetCases();
        Periods GetPeriods();
        Units GetUnits();
        AssayExcelFiles GetAssayExcelFiles();
        IEnumerable<EntityBase> GetAssayLibrary();
        void UpdateAssays();
        void RefreshData();
        void EvaluateCrude();
        EvaluationResult GetEvaluationResult();
        /// <summary>0: no micro-cut data, 1: micro cuts made by hand, 2: micro-cut data created by the host.</summary>
        int GetCreateMicroCutData();
        /// <summary>The plug-in is done with the service (closing, or stopping on an error).</summary>
        void Exit(bool byError);
    }

    /// <summary>Result of the last spot-crude evaluation: reference case against evaluation case.</summary>
    [DataContract]
    public class EvaluationResult
    {
        [DataMember] public string CaseNumber { get; set; }
        [DataMember] public Case RefCase { get; set; }
        [DataMember] public string Period { get; set; }
        [DataMember] public double RefGrossMargin { get; set; }
        [DataMember] public double EvaGrossMargin { get; set; }
        [DataMember] public double BreakevenPrice { get; set; }
        [DataMember] public double TradePotential { get; set; }
        [DataMember] public Dictionary<string, double> RefCaseActiveBounds { get; set; } = new Dictionary<string, double>();
        [DataMember] public Dictionary<string, double> RefCaseMarginals { get; set; } = new Dictionary<string, double>();
        [DataMember] public Dictionary<string, double> EvaCaseActiveBounds { get; set; } = new Dictionary<string, double>();
        [DataMember] public Dictionary<string, double> EvaCaseMarginals { get; set; } = new Dictionary<string, double>();
        [DataMember] public Dictionary<string, string> ItemDescriptions { get; set; } = new Dictionary<string, string>();
        [DataMember] public Dictionary<string, double> RefCaseCrudeActivity { get; set; } = new Dictionary<string, double>();
        [DataMember] public Dictionary<string, double> EvaCaseCrudeActivity { get; set; } = new Dictionary<string, double>();
    }

    /// <summary>
    /// The planning model's own settings and cases, kept beside its data files (Model.json): its name,
    /// its micro-cut setting (see GetCreateMicroCutData), its cases, periods and units.
    /// </summary>
    [DataContract]
    public class ModelSettings
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public int CreateMicroCutData { get; set; }
        [DataMember] public Cases Cases { get; set; }
        [DataMember] public Periods Periods { get; set; }
        [DataMember] public Units Units { get; set; }
    }

    /// <summary>
    /// Where the proxy finds the service: the host opens a service under an address (the text it hands
    /// the plug-in's Initialize), and the proxy connects to that address with its callback.
    /// </summary>
    public static class AssayManagerEndpoint
    {
        private static readonly Dictionary<string, AssayManagerStandIn> Services = new Dictionary<string, AssayManagerStandIn>();

        public static void Open(string address, AssayManagerStandIn service)
        {
            lock (Services) { Services[address] = service; }
        }

        /// <summary>Returns null when no service is open under the address.</summary>
        public static IAssayManager Connect(string address, ICallback callback)
        {
            lock (Services)
            {
                if (address == null || !Services.TryGetValue(address, out AssayManagerStandIn service))
                    return null;
                service.Callback = callback;
                return service;
            }
        }
    }

    /// <summary>
    /// In-process stand-in of the service. It keeps what it is sent (as copies, like a service call)
    /// and answers with what it keeps. UpdateAssays takes the sent data into the planning model;
    /// RefreshData reads the model back. The host loads the model from its folder (Load), or seeds
    /// it with the Set methods, SetCurrentAssay and UpdateAssays. Callbacks are sent before the call returns.
    /// </summary>
    public class AssayManagerStandIn : IAssayManager
    {
        private Assays _assays;
        private Supplies _supplies;
        private DistillationUnits _distUnits;
        private Cases _cases;
        private Periods _periods;
        private AssayExcelFiles _assayExcelFiles;
        private List<EntityBase> _assayLibrary;
        private Units _units;
        private Messages _messages;
        private string _currentAssay;
        private AssayManagerStandIn _model;
        private EvaluationResult _evaluationResult;
        private int _evaluationCount;

        public ICallback Callback { get; set; }

        /// <summary>The model's name (Model.json); null for a model seeded with the Set methods.</summary>
        public string ModelName { get; private set; }

        /// <summary>
        /// Loads a planning model from its folder: the five data files in the JSON form the plug-in's
        /// servicer reads (AssayExcelFiles.json, AssayLibraryInfoList.json, PimsAssays.json,
        /// Supplies.json, DistillationUnits.json) and Model.json. The loaded data is the saved model.
        /// </summary>
        public static AssayManagerStandIn Load(string folder)
        {
            ModelSettings settings = Read<ModelSettings>(folder, "Model.json");
            var service = new AssayManagerStandIn
            {
                ModelName = settings.Name, CreateMicroCutData = settings.CreateMicroCutData,
                _cases = settings.Cases, _periods = settings.Periods, _units = settings.Units,
                _assayExcelFiles = Read<AssayExcelFiles>(folder, "AssayExcelFiles.json"),
                _assayLibrary = Read<List<EntityBase>>(folder, "AssayLibraryInfoList.json"),
                _assays = Read<Assays>(folder, "PimsAssays.json"),
                _supplies = Read<Supplies>(folder, "Supplies.json"),
                _distUnits = Read<DistillationUnits>(folder, "DistillationUnits.json")
            };
            service.SaveModel();
            return service;
        }

        private static T Read<T>(string folder, string fileName)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(folder, fileName)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }

        public string CurrentAssay { get { return _currentAssay; } }

        public Messages Messages { get { return Copy(_messages); } }

        public void SetAssays(Assays assays) { _assays = Copy(assays); }
        public void SetSupplies(Supplies supplies) { _supplies = Copy(supplies); }
        public void SetDistUnits(DistillationUnits distUnits) { _distUnits = Copy(distUnits); }
        public void SetCases(Cases cases) { _cases = Copy(cases); }
        public void SetPeriods(Periods periods) { _periods = Copy(periods); }
        public void SetCurrentAssay(string modeName) { _currentAssay = modeName; }
        public void SetMessages(Messages messages) { _messages = Copy(messages); }

        public void SetAssayExcelFiles(AssayExcelFiles assayExcelFiles)
        {
            _assayExcelFiles = Copy(assayExcelFiles);
            Send("UpdateAssayExcelFilesComplete");
        }

        public Assays GetAssays() { return Copy(_assays); }
        public Supplies GetSupplies() { return Copy(_supplies); }
        public DistillationUnits GetDistUnits() { return Copy(_distUnits); }
        public Cases GetCases() { return Copy(_cases); }
        public Periods GetPeriods() { return Copy(_periods); }
        public Units GetUnits() { return Copy(_units); }
        public AssayExcelFiles GetAssayExcelFiles() { return Copy(_assayExcelFiles); }
        public IEnumerable<EntityBase> GetAssayLibrary() { return Copy(_assayLibrary); }
        public EvaluationResult GetEvaluationResult() { return Copy(_evaluationResult); }

        /// <summary>The model's micro-cut setting: from Model.json, or seeded by the host.</summary>
        public int CreateMicroCutData { get; set; }
        public int GetCreateMicroCutData() { return CreateMicroCutData; }

        /// <summary>Null until the plug-in exits; then whether it ended by error.</summary>
        public bool? ExitedByError { get; private set; }
        public void Exit(bool byError) { ExitedByError = byError; Callback = null; }

        /// <summary>Takes the sent data into the model; the current branch must be one of the sent assays.</summary>
        public void UpdateAssays()
        {
            Mode current = _assays?.FirstOrDefault(m => m != null && m.Name == _currentAssay);
            if (current == null)
            {
                Send("UpdateAssaysError");
                return;
            }

            current.Updated = DateTime.Now;
            SaveModel();
            Send("UpdateAssaysComplete");
        }

        private void SaveModel()
        {
            _model = new AssayManagerStandIn
            {
                _assays = Copy(_assays), _supplies = Copy(_supplies), _distUnits = Copy(_distUnits),
                _cases = Copy(_cases), _periods = Copy(_periods)
            };
        }

        /// <summary>Reads the model back, dropping what was sent since the last UpdateAssays.</summary>
        public void RefreshData()
        {
            if (_model != null)
            {
                _assays = Copy(_model._assays);
                _supplies = Copy(_model._supplies);
                _distUnits = Copy(_model._distUnits);
                _cases = Copy(_model._cases);
                _periods = Copy(_model._periods);
            }

            Send("RefreshDataComplete");
        }

        /// <summary>
        /// Compares the model's crude slate (reference case) with the slate plus the sent supplies'
        /// crudes (evaluation case) at the same crude run. A crude's worth is its total cut yield (VBAL,
        /// else WBAL, in the current branch's assay) against the slate's average, times the products'
        /// unit value, which the slate's dearest crude per unit of yield sets. The spot crudes displace
        /// the slate crudes of least margin first.
        /// </summary>
        public void EvaluateCrude()
        {
            List<Crude> spot = CrudesOf(_supplies).ToList();
            if (spot.Count == 0)
            {
                Send("CrudeEvaluationError");
                return;
            }

            List<Crude> slate = CrudesOf(_model?._supplies).Where(c => spot.All(s => s.Name != c.Name)).ToList();
            double run = slate.Sum(c => c.Cost.Fix);
            if (run <= 0)
            {
                Send("CrudeEvaluationErrorSolve");
                return;
            }

            Mode mode = _assays?.FirstOrDefault(m => m != null && m.Name == _currentAssay);
            double averageYield = slate.Sum(c => c.Cost.Fix * YieldOf(mode, c.Name)) / run;
            Func<Crude, double> yieldFactor = c => YieldOf(mode, c.Name) > 0 && averageYield > 0 ? YieldOf(mode, c.Name) / averageYield : 1;
            double unitValue = slate.Max(c => PriceOf(c) / yieldFactor(c));
            Func<Crude, double> margin = c => unitValue * yieldFactor(c) - PriceOf(c);

            double spotRun = spot.Sum(c => c.Cost.Fix);
            double displaced = spotRun;
            var result = new EvaluationResult
            {
                CaseNumber = (++_evaluationCount).ToString(),
                RefCase = _cases?.FirstOrDefault(),
                Period = _periods?.FirstOrDefault()?.Name
            };

            foreach (Crude crude in slate.OrderBy(margin))
            {
                double quantity = crude.Cost.Fix;
                double kept = Math.Max(0, quantity - displaced);
                displaced -= quantity - kept;
                result.ItemDescriptions[crude.Name] = crude.Description ?? crude.Name;
                result.RefCaseActiveBounds[crude.Name] = quantity;
                result.RefCaseMarginals[crude.Name] = margin(crude);
                result.EvaCaseActiveBounds[crude.Name] = kept;
                result.EvaCaseMarginals[crude.Name] = margin(crude);
                result.RefCaseCrudeActivity[crude.Name] = quantity / run * 100;
                result.EvaCaseCrudeActivity[crude.Name] = kept / run * 100;
                result.RefGrossMargin += quantity * margin(crude);
                result.EvaGrossMargin += kept * margin(crude);
            }

            foreach (Crude crude in spot)
            {
                result.ItemDescriptions[crude.Name] = crude.Description ?? crude.Name;
                result.EvaCaseActiveBounds[crude.Name] = crude.Cost.Fix;
                result.EvaCaseMarginals[crude.Name] = margin(crude);
                result.EvaCaseCrudeActivity[crude.Name] = crude.Cost.Fix / run * 100;
                result.EvaGrossMargin += crude.Cost.Fix * margin(crude);
            }

            // The trade potential falls by the spot quantity for each unit of spot price, so it is
            // zero at the breakeven price.
            result.TradePotential = result.EvaGrossMargin - result.RefGrossMargin;
            result.BreakevenPrice = spot.Sum(c => c.Cost.Fix * PriceOf(c)) / spotRun + result.TradePotential / spotRun;
            _evaluationResult = result;
            Send("CrudeEvaluationComplete");
        }

        private static IEnumerable<Crude> CrudesOf(Supplies supplies)
        {
            return (supplies ?? new Supplies())
                .Where(s => s?.Crudes != null)
                .SelectMany(s => s.Crudes)
                .Where(c => c?.Cost != null && c.Cost.Fix > 0);
        }

        private static double PriceOf(Crude crude)
        {
            return crude.Cost.Value != 0 ? crude.Cost.Value : crude.Cost.IPrice;
        }

        private static double YieldOf(Mode mode, string crudeName)
        {
            Crude crude = mode?.Crudes?.FirstOrDefault(c => c != null && c.Name == crudeName);
            if (crude?.Cuts == null)
                return 0;

            IEnumerable<Property> yields = crude.Cuts.Where(c => c?.Properties != null).SelectMany(c => c.Properties);
            double volume = yields.Where(p => p != null && p.Name == "VBAL").Sum(p => p.Value);
            return volume > 0 ? volume : yields.Where(p => p != null && p.Name == "WBAL").Sum(p => p.Value);
        }

        private void Send(string message)
        {
            Callback?.Send(message);
        }

        private static T Copy<T>(T value) where T : class
        {
            if (value == null)
                return null;

            // A round-trip date format keeps dates that cannot be turned into UTC (e.g. an unset Updated).
            var serializer = new DataContractJsonSerializer(typeof(T),
                new DataContractJsonSerializerSettings { DateTimeFormat = new DateTimeFormat("o") });
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
