// Plain stand-in for the host engine: the PIMS tables of an in-memory case. The tables keep the rows
// they are given (crude setups, property infos, buy and crude-distillation rows, assay branches with
// their cut-crudes lists, the branch's towers with the type of each cut, the branch's recut results)
// and the PIMS data as JSON strings per key. A new buy row is a PIMS row (IsFromPIMS) until told otherwise.
// The SCD calibration of a branch is in Calibration.cs, with the property catalogue the case hands down.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    public class InMemoryPIMSTables : IValvariaPIMSTables
    {
        private readonly Dictionary<string, string> _json = new Dictionary<string, string>();
        private readonly InMemoryPropertyList _catalogue;

        public InMemoryPIMSTables(InMemoryPropertyList catalogue = null) { _catalogue = catalogue; }

        public List<IValvariaPIMSTableAssays> PIMSTableAssays { get; } = new List<IValvariaPIMSTableAssays>();
        public List<IValvariaCutCrudesSetUp> SetupList { get; } = new List<IValvariaCutCrudesSetUp>();
        public List<IValvariaCutCrudesPropertyInfo> PropInfoList { get; } = new List<IValvariaCutCrudesPropertyInfo>();
        public List<IValvariaCutCrudesBuyTable> BuyTable { get; } = new List<IValvariaCutCrudesBuyTable>();
        public List<IValvariaCutCrudesCrdDistTable> CrdDistTable { get; } = new List<IValvariaCutCrudesCrdDistTable>();
        public Dictionary<string, int> DefaultSwingCutOption { get; } = new Dictionary<string, int>();

        public IValvariaPIMSTableAssays CreatePIMSTableAssay(string name) => Add(PIMSTableAssays, new InMemoryPIMSTableAssays(_catalogue) { PIMSTableAssayName = name });
        public void RemovePIMSTableAssay(string name) => PIMSTableAssays.RemoveAll(a => a.PIMSTableAssayName == name);
        public IValvariaCutCrudesSetUp CreateSetup(string crudeCode) => Add(SetupList, new InMemoryCutCrudesSetUp { PIMSCrudeCode = crudeCode });
        public void RemoveSetup(string crudeCode) => SetupList.RemoveAll(s => s.PIMSCrudeCode == crudeCode);
        public IValvariaCutCrudesPropertyInfo CreatePropertyInfo(string propertyCode, IValvariaCase valvariaCase) =>
            Add(PropInfoList, new InMemoryCutCrudesPropertyInfo { PIMSPropertyCode = propertyCode });
        public IValvariaCutCrudesBuyTable CreateBuyTable(string crudeCode) => Add(BuyTable, new InMemoryCutCrudesBuyTable { PIMSAssayCode = crudeCode, IsFromPIMS = true });
        public void RemoveBuyTable(string crudeCode) => BuyTable.RemoveAll(b => b.PIMSAssayCode == crudeCode);
        public IValvariaCutCrudesCrdDistTable CreateCrdDistTable(string crudeCode, bool isFromPIMS) =>
            Add(CrdDistTable, new InMemoryCutCrudesCrdDistTable { CrdDistName = crudeCode, IsFromPIMS = isFromPIMS });
        public Dictionary<string, int> GetDefaultSwingCutOption() => new Dictionary<string, int>(DefaultSwingCutOption);
        public string GetPIMSDataJson(string key) => _json.TryGetValue(key, out var json) ? json : null;
        public void SetPIMSDataJson(string key, string json) => _json[key] = json;

        internal static T Add<T, TList>(List<TList> list, T item) where T : TList
        {
            list.Add(item);
            return item;
        }
    }

    public class InMemoryPIMSTableAssays : IValvariaPIMSTableAssays
    {
        public InMemoryPIMSTableAssays(InMemoryPropertyList catalogue = null) { CutCrudes = new InMemoryCutCrudes(catalogue); }

        public string PIMSTableAssayName { get; set; }
        public IValvariaCutCrudes CutCrudes { get; }
        public Dictionary<string, int> PIMSTableExcelSheets { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, DateTime> PIMSTableExcelTime { get; set; } = new Dictionary<string, DateTime>();
    }

    public class InMemoryCutCrudes : IValvariaCutCrudes
    {
        public InMemoryCutCrudes(InMemoryPropertyList catalogue = null) { SCDCalib = new InMemorySCDCalib(this, catalogue); }

        public Guid uuid { get; } = Guid.NewGuid();
        public List<IValvariaCutCrudesSetUp> SetupList { get; } = new List<IValvariaCutCrudesSetUp>();
        public List<IValvariaCutCrudesCutInfo> CutInfoList { get; } = new List<IValvariaCutCrudesCutInfo>();
        public List<IValvariaCutCrudesFracModelInfo> CrdFractionationList { get; } = new List<IValvariaCutCrudesFracModelInfo>();
        public List<IValvariaCutCrudesPropertyInfo> PropInfoList { get; } = new List<IValvariaCutCrudesPropertyInfo>();
        public List<IValvariaCutCrudesPureComp> PureCompList { get; } = new List<IValvariaCutCrudesPureComp>();
        public List<IValvariaCutCrudesBuyTable> BuyTable { get; } = new List<IValvariaCutCrudesBuyTable>();
        public List<IValvariaCutCrudesCrdDistTable> CrdDistTable { get; } = new List<IValvariaCutCrudesCrdDistTable>();
        public Dictionary<string, Dictionary<string, bool>> PropertyCutTableDic { get; } = new Dictionary<string, Dictionary<string, bool>>();
        public Dictionary<string, Dictionary<string, IValvariaPropertyCutTableInfo>> PropertyCutTableInfoDic { get; set; } = new Dictionary<string, Dictionary<string, IValvariaPropertyCutTableInfo>>();
        public VALVARIACutCrudesPropertyCutMapMode PropertyCutMapMode { get; set; }
        public Dictionary<string, int> UserPropertySwingCutOption { get; } = new Dictionary<string, int>();
        public bool IsSharpSep { get; set; }

        public IValvariaCutCrudesSetUp CreateSetup(string crudeCode) => InMemoryPIMSTables.Add(SetupList, new InMemoryCutCrudesSetUp { PIMSCrudeCode = crudeCode });
        public IValvariaCutCrudesCutInfo CreateCutInfo(string cutCode) => CreateCutInfoAt(cutCode, CutInfoList.Count);

        public IValvariaCutCrudesCutInfo CreateCutInfoAt(string cutCode, int index)
        {
            var info = new InMemoryCutCrudesCutInfo { PIMSCutCode = cutCode };
            CutInfoList.Insert(Math.Min(Math.Max(index, 0), CutInfoList.Count), info);
            return info;
        }

        public void RemoveCutInfo(string cutCode) => CutInfoList.RemoveAll(c => c.PIMSCutCode == cutCode);
        public void RemoveSetup(string crudeCode) => SetupList.RemoveAll(s => s.PIMSCrudeCode == crudeCode);
        public void RemoveFracModel(string cutCode) => CrdFractionationList.RemoveAll(f => f.PIMSCutCode == cutCode);
        public IValvariaCutCrudesFracModelInfo CreateFracModel(string cutCode) => CreateFracModelAt(cutCode, CrdFractionationList.Count);

        public IValvariaCutCrudesFracModelInfo CreateFracModelAt(string cutCode, int index)
        {
            var info = new InMemoryCutCrudesFracModelInfo(cutCode);
            CrdFractionationList.Insert(Math.Min(Math.Max(index, 0), CrdFractionationList.Count), info);
            return info;
        }

        /// <summary>Adds a cell under PropertyCutTableInfoDic[cutCode][propertyCode].</summary>
        public IValvariaPropertyCutTableInfo CreatePropertyCutTableInfo(string cutCode, string propertyCode)
        {
            if (!PropertyCutTableInfoDic.TryGetValue(cutCode, out var cells))
            {
                PropertyCutTableInfoDic[cutCode] = cells = new Dictionary<string, IValvariaPropertyCutTableInfo>();
            }
            return cells[propertyCode] = new InMemoryPropertyCutTableInfo();
        }

        /// <summary>A new table with one empty cell for each pair of outer and inner keys.</summary>
        public Dictionary<string, Dictionary<string, IValvariaPropertyCutTableInfo>> CreatePropertyCutTableInfoDic(List<string> cutCodes, List<string> propertyCodes) =>
            cutCodes.Distinct().ToDictionary(c => c, c => propertyCodes.Distinct().ToDictionary(p => p, p => (IValvariaPropertyCutTableInfo)new InMemoryPropertyCutTableInfo()));

        public IValvariaCutCrudesResultList ResultList { get; } = new InMemoryCutCrudesResultList();
        public IValvariaCutCrudesTowerList TowerList { get; } = new InMemoryCutCrudesTowerList();
        public IValvariaCutCrudesSCDCalib SCDCalib { get; }
        public void InitializeSCDCalib() => SCDCalib.Towers.Clear();
    }

    public class InMemoryCutCrudesSetUp : IValvariaCutCrudesSetUp
    {
        public string PIMSCrudeCode { get; set; }
        public string PIMSCrudeName { get; set; }
        public List<string> AssayName { get; set; } = new List<string>();
        public int Action { get; set; }
        public int AssayStatus { get; set; }
        public int Source { get; set; }
        public List<int> Sources { get; set; } = new List<int>();
        public string SelectedBranchLibName { get; set; }
        public List<string> BranchLibNames { get; set; } = new List<string>();
        public bool IsUsedInPIMSTable { get; set; }
    }

    public class InMemoryCutCrudesPropertyInfo : IValvariaCutCrudesPropertyInfo
    {
        public string PIMSPropertyCode { get; set; }
        public string PIMSPropertyDesc { get; set; }
        public string AssayManagerPropName { get; set; }
        public IValvariaPropertyInstance AssayManagerPropInstance { get; set; }
        public VALVARIACutCrudesPropertyExcelFormulaUseType ExcelFormulaUseType { get; set; }
        public string FirstCutData { get; set; }
        public bool IsFormulaPreserved { get; set; }
        public bool IsFormulaUsedInPIMS { get; set; }
        public bool IsFromPIMS { get; set; }
    }

    public class InMemoryCutCrudesBuyTable : IValvariaCutCrudesBuyTable
    {
        public string PIMSAssayCode { get; set; }
        public string BuyTableText { get; set; }
        public Dictionary<string, double> BuySpecify { get; set; } = new Dictionary<string, double>();
        public bool IsFromPIMS { get; set; }
        public bool IsDirty { get; private set; }
        public void SetBuyTableDirty() => IsDirty = true;
    }

    public class InMemoryCutCrudesCrdDistTable : IValvariaCutCrudesCrdDistTable
    {
        public string CrdDistName { get; set; }
        public string CrdDistText { get; set; }
        public Dictionary<string, double> CrdDistConfig { get; set; } = new Dictionary<string, double>();
        public bool IsFromPIMS { get; set; }
    }

    public class InMemoryCutCrudesCutInfo : IValvariaCutCrudesCutInfo
    {
        public string PIMSCutCode { get; set; }
        public string PIMSCutDescription { get; set; }
        public string TemperatureUnit { get; set; }
        public double OldIBP { get; set; }
        public double OldFBP { get; set; }
        public double NewIBP { get; set; }
        public double NewFBP { get; set; }
        public double LossFraction { get; set; }
        public double OldLossFraction { get; set; }
        public bool IsPureComponent { get; set; }
        public bool IsNonDistillationCut { get; set; }
        public bool IsLossStream { get; set; }
        public bool IsStarIFVT { get; set; }
        public bool IsFromPIMS { get; set; }
        public IValvariaCutCrudesCutInfo ParentCut { get; set; }
    }

    public class InMemoryCutCrudesFracModelInfo : IValvariaCutCrudesFracModelInfo
    {
        public InMemoryCutCrudesFracModelInfo(string cutCode) { PIMSCutCode = cutCode; }

        public string PIMSCutCode { get; }
        public string PIMSCutDescription { get; set; }
        public double EffectiveCutPoint { get; set; }
        public double SITop { get; set; } = double.NaN;
        public double SIBottom { get; set; } = double.NaN;
        public bool IsFromPIMS { get; set; }
    }

    public class InMemoryPropertyCutTableInfo : IValvariaPropertyCutTableInfo
    {
        public bool IsChecked { get; set; }
        public double? AdjustmentValue { get; set; }
        public string AdjustmentFormula { get; set; }
        public Dictionary<string, string> IndependentPropertyInstanceDic { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>The towers of a branch, by name, each with its cuts and what they are in the tower.</summary>
    public class InMemoryCutCrudesTowerList : IValvariaCutCrudesTowerList
    {
        private readonly List<IValvariaCutCrudesTower> _towers = new List<IValvariaCutCrudesTower>();

        public IEnumerable<IValvariaCutCrudesTower> Towers => _towers;
        public IValvariaCutCrudesTower Find(string name) => _towers.FirstOrDefault(t => t.Name == name);
        public IValvariaCutCrudesTower Create(string name) => InMemoryPIMSTables.Add(_towers, new InMemoryCutCrudesTower(name));
        public void Remove(IValvariaCutCrudesTower tower) => _towers.Remove(tower);
    }

    public class InMemoryCutCrudesTower : IValvariaCutCrudesTower, IValvariaCutCrudesTowerCutList
    {
        private readonly List<IValvariaCutCrudesTowerCut> _cuts = new List<IValvariaCutCrudesTowerCut>();

        public InMemoryCutCrudesTower(string name) { Name = name; }

        public string Name { get; }
        public IValvariaCutCrudesTowerCutList CutList => this;
        public IEnumerable<IValvariaCutCrudesTowerCut> Cuts => _cuts;
        public IValvariaCutCrudesTowerCut Find(string name) => _cuts.FirstOrDefault(c => c.Name == name);
        public IValvariaCutCrudesTowerCut Create(string name) => InMemoryPIMSTables.Add(_cuts, new InMemoryCutCrudesTowerCut { Name = name });
        public void Remove(IValvariaCutCrudesTowerCut cut) => _cuts.Remove(cut);
    }

    /// <summary>A cut of a tower; a cut put in a tower without a type (a loss cut the loss-cut step assigns) is Empty.</summary>
    public class InMemoryCutCrudesTowerCut : IValvariaCutCrudesTowerCut
    {
        public string Name { get; set; }
        public VALVARIACutCrudesTowerCutType Type { get; set; } = VALVARIACutCrudesTowerCutType.Empty;
    }

    /// <summary>The recut results of a branch: one result per property and cut, with a value per crude.</summary>
    public class InMemoryCutCrudesResultList : IValvariaCutCrudesResultList
    {
        private readonly List<IValvariaCutCrudesResult> _results = new List<IValvariaCutCrudesResult>();

        public IEnumerable<IValvariaCutCrudesResult> Results => _results;
        public IValvariaCutCrudesResult Find(string propertyCode, string cutCode) => _results.FirstOrDefault(r => r.PropertyCode == propertyCode && r.CutCode == cutCode);

        /// <summary>Starts over with one result per property and cut, each with an empty value per crude.</summary>
        public void Intialize(IEnumerable<string> propertyCodes, IEnumerable<string> cutCodes, IEnumerable<string> crudeCodes)
        {
            Clear();
            foreach (string propertyCode in propertyCodes)
            {
                foreach (string cutCode in cutCodes)
                {
                    IValvariaCutCrudesResult result = Create(propertyCode, cutCode);
                    foreach (string crudeCode in crudeCodes)
                    {
                        result.ValueList.Create(crudeCode, null, null, null);
                    }
                }
            }
        }

        public void Remove(string propertyCode, string cutCode) => _results.RemoveAll(r => r.PropertyCode == propertyCode && r.CutCode == cutCode);
        public void Clear() => _results.Clear();
        public IValvariaCutCrudesResult Create(string propertyCode, string cutCode) => CreateAt(propertyCode, cutCode, _results.Count);

        public IValvariaCutCrudesResult CreateAt(string propertyCode, string cutCode, int index)
        {
            var result = new InMemoryCutCrudesResult(propertyCode, cutCode);
            _results.Insert(Math.Min(Math.Max(index, 0), _results.Count), result);
            return result;
        }
    }

    public class InMemoryCutCrudesResult : IValvariaCutCrudesResult, IValvariaCutCrudesResultValueList
    {
        private readonly List<IValvariaCutCrudesResultValue> _values = new List<IValvariaCutCrudesResultValue>();

        public InMemoryCutCrudesResult(string propertyCode, string cutCode)
        {
            PropertyCode = propertyCode;
            CutCode = cutCode;
        }

        public string PropertyCode { get; }
        public string CutCode { get; }
        public string Description { get; set; }
        public IValvariaCutCrudesResultValueList ValueList => this;
        public IEnumerable<IValvariaCutCrudesResultValue> Values => _values;
        public IValvariaCutCrudesResultValue Find(string crudeCode) => _values.FirstOrDefault(v => v.CrudeCode == crudeCode);

        /// <summary>Adds the crude's value, or sets it when the crude has one.</summary>
        public IValvariaCutCrudesResultValue Create(string crudeCode, double? oldValue, double? newValue, double? diff)
        {
            IValvariaCutCrudesResultValue value = Find(crudeCode) ?? InMemoryPIMSTables.Add(_values, new InMemoryCutCrudesResultValue { CrudeCode = crudeCode });
            value.OldValue = oldValue;
            value.NewValue = newValue;
            value.Diff = diff;
            return value;
        }

        public void Remove(string crudeCode) => _values.RemoveAll(v => v.CrudeCode == crudeCode);
    }

    public class InMemoryCutCrudesResultValue : IValvariaCutCrudesResultValue
    {
        public string CrudeCode { get; set; }
        public double? OldValue { get; set; }
        public double? NewValue { get; set; }
        public double? Diff { get; set; }
    }
}
