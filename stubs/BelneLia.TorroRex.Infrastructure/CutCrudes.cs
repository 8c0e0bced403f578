// Stands in for the host's assay engine API (BelneLia.TorroRex.Infrastructure): the PIMS tables of a
// case and the cut-crudes model of each assay branch, with only the members the plug-ins call.
// Classes in InMemory/ implement these interfaces: whoever adds a member here adds it there too
// (members no job goes through throw InMemoryEngine.NotHere).
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    public interface IValvariaPIMSTables
    {
        List<IValvariaPIMSTableAssays> PIMSTableAssays { get; }
        List<IValvariaCutCrudesSetUp> SetupList { get; }
        List<IValvariaCutCrudesPropertyInfo> PropInfoList { get; }
        List<IValvariaCutCrudesBuyTable> BuyTable { get; }
        List<IValvariaCutCrudesCrdDistTable> CrdDistTable { get; }
        IValvariaPIMSTableAssays CreatePIMSTableAssay(string name);
        void RemovePIMSTableAssay(string name);
        IValvariaCutCrudesSetUp CreateSetup(string crudeCode);
        void RemoveSetup(string crudeCode);
        IValvariaCutCrudesPropertyInfo CreatePropertyInfo(string propertyCode, IValvariaCase valvariaCase);
        IValvariaCutCrudesBuyTable CreateBuyTable(string crudeCode);
        void RemoveBuyTable(string crudeCode);
        IValvariaCutCrudesCrdDistTable CreateCrdDistTable(string crudeCode, bool isFromPIMS);
        Dictionary<string, int> GetDefaultSwingCutOption();
        string GetPIMSDataJson(string key);
        void SetPIMSDataJson(string key, string json);
    }

    public interface IValvariaPIMSTableAssays
    {
        string PIMSTableAssayName { get; set; }
        IValvariaCutCrudes CutCrudes { get; }
        Dictionary<string, int> PIMSTableExcelSheets { get; set; }
        Dictionary<string, DateTime> PIMSTableExcelTime { get; set; }
    }

    public interface IValvariaCutCrudes : IValvariaObject
    {
        List<IValvariaCutCrudesSetUp> SetupList { get; }
        List<IValvariaCutCrudesCutInfo> CutInfoList { get; }
        List<IValvariaCutCrudesFracModelInfo> CrdFractionationList { get; }
        List<IValvariaCutCrudesPropertyInfo> PropInfoList { get; }
        List<IValvariaCutCrudesPureComp> PureCompList { get; }
        List<IValvariaCutCrudesBuyTable> BuyTable { get; }
        List<IValvariaCutCrudesCrdDistTable> CrdDistTable { get; }
        Dictionary<string, Dictionary<string, bool>> PropertyCutTableDic { get; }
        Dictionary<string, Dictionary<string, IValvariaPropertyCutTableInfo>> PropertyCutTableInfoDic { get; set; }
        VALVARIACutCrudesPropertyCutMapMode PropertyCutMapMode { get; set; }
        Dictionary<string, int> UserPropertySwingCutOption { get; }
        bool IsSharpSep { get; set; }
        IValvariaCutCrudesResultList ResultList { get; }
        IValvariaCutCrudesTowerList TowerList { get; }
        IValvariaCutCrudesSCDCalib SCDCalib { get; }
        IValvariaCutCrudesSetUp CreateSetup(string crudeCode);
        IValvariaCutCrudesCutInfo CreateCutInfo(string cutCode);
        IValvariaCutCrudesCutInfo CreateCutInfoAt(string cutCode, int index);
        void RemoveCutInfo(string cutCode);
        void RemoveSetup(string crudeCode);
        void RemoveFracModel(string cutCode);
        IValvariaCutCrudesFracModelInfo CreateFracModel(string cutCode);
        IValvariaCutCrudesFracModelInfo CreateFracModelAt(string cutCode, int index);
        IValvariaPropertyCutTableInfo CreatePropertyCutTableInfo(string cutCode, string propertyCode);
        Dictionary<string, Dictionary<string, IValvariaPropertyCutTableInfo>> CreatePropertyCutTableInfoDic(List<string> cutCodes, List<string> propertyCodes);
        void InitializeSCDCalib();
    }

    public interface IValvariaCutCrudesSetUp
    {
        string PIMSCrudeCode { get; set; }
        string PIMSCrudeName { get; set; }
        List<string> AssayName { get; set; }
        int Action { get; set; }
        int AssayStatus { get; set; }
        int Source { get; set; }
        List<int> Sources { get; set; }
        string SelectedBranchLibName { get; set; }
        List<string> BranchLibNames { get; set; }
        bool IsUsedInPIMSTable { get; set; }
    }

    public interface IValvariaCutCrudesCutInfo
    {
        string PIMSCutCode { get; set; }
        string PIMSCutDescription { get; set; }
        string TemperatureUnit { get; set; }
        double OldIBP { get; set; }
        double OldFBP { get; set; }
        double NewIBP { get; set; }
        double NewFBP { get; set; }
        double LossFraction { get; set; }
        double OldLossFraction { get; set; }
        bool IsPureComponent { get; set; }
        bool IsNonDistillationCut { get; set; }
        bool IsLossStream { get; set; }
        bool IsStarIFVT { get; set; }
        bool IsFromPIMS { get; set; }
        IValvariaCutCrudesCutInfo ParentCut { get; }
    }

    public interface IValvariaCutCrudesFracModelInfo
    {
        string PIMSCutCode { get; }
        string PIMSCutDescription { get; set; }
        double EffectiveCutPoint { get; set; }
        double SITop { get; set; }
        double SIBottom { get; set; }
        bool IsFromPIMS { get; set; }
    }

    public interface IValvariaCutCrudesPropertyInfo
    {
        string PIMSPropertyCode { get; }
        string PIMSPropertyDesc { get; set; }
        string AssayManagerPropName { get; set; }
        IValvariaPropertyInstance AssayManagerPropInstance { get; set; }
        VALVARIACutCrudesPropertyExcelFormulaUseType ExcelFormulaUseType { get; set; }
        string FirstCutData { get; set; }
        bool IsFormulaPreserved { get; set; }
        bool IsFormulaUsedInPIMS { get; set; }
        bool IsFromPIMS { get; set; }
    }

    public interface IValvariaCutCrudesPureComp
    {
        string PIMSGCCode { get; }
        string ComponentName { get; }
        bool IsFromPIMS { get; }
    }

    public interface IValvariaCutCrudesBuyTable
    {
        string PIMSAssayCode { get; set; }
        string BuyTableText { get; set; }
        Dictionary<string, double> BuySpecify { get; set; }
        bool IsFromPIMS { get; set; }
        void SetBuyTableDirty();
    }

    public interface IValvariaCutCrudesCrdDistTable
    {
        string CrdDistName { get; }
        string CrdDistText { get; set; }
        Dictionary<string, double> CrdDistConfig { get; set; }
        bool IsFromPIMS { get; set; }
    }

    public interface IValvariaPropertyCutTableInfo
    {
        bool IsChecked { get; set; }
        double? AdjustmentValue { get; set; }
        string AdjustmentFormula { get; set; }
        Dictionary<string, string> IndependentPropertyInstanceDic { get; set; }
    }

    public interface IValvariaCutCrudesResultList
    {
        IEnumerable<IValvariaCutCrudesResult> Results { get; }
        IValvariaCutCrudesResult Find(string propertyCode, string cutCode);
        void Intialize(IEnumerable<string> propertyCodes, IEnumerable<string> cutCodes, IEnumerable<string> crudeCodes);
        void Remove(string propertyCode, string cutCode);
        void Clear();
        IValvariaCutCrudesResult Create(string propertyCode, string cutCode);
        IValvariaCutCrudesResult CreateAt(string propertyCode, string cutCode, int index);
    }

    public interface IValvariaCutCrudesResult
    {
        string PropertyCode { get; }
        string CutCode { get; }
        string Description { get; set; }
        IValvariaCutCrudesResultValueList ValueList { get; }
    }

    public interface IValvariaCutCrudesResultValueList
    {
        IEnumerable<IValvariaCutCrudesResultValue> Values { get; }
        IValvariaCutCrudesResultValue Find(string crudeCode);
        IValvariaCutCrudesResultValue Create(string crudeCode, double? oldValue, double? newValue, double? diff);
        void Remove(string crudeCode);
    }

    public interface IValvariaCutCrudesResultValue
    {
        string CrudeCode { get; }
        double? OldValue { get; set; }
        double? NewValue { get; set; }
        double? Diff { get; set; }
    }

    public interface IValvariaCutCrudesTowerList
    {
        IEnumerable<IValvariaCutCrudesTower> Towers { get; }
        IValvariaCutCrudesTower Find(string name);
        IValvariaCutCrudesTower Create(string name);
        void Remove(IValvariaCutCrudesTower tower);
    }

    public interface IValvariaCutCrudesTower
    {
        string Name { get; }
        IValvariaCutCrudesTowerCutList CutList { get; }
    }

    public interface IValvariaCutCrudesTowerCutList
    {
        IEnumerable<IValvariaCutCrudesTowerCut> Cuts { get; }
        IValvariaCutCrudesTowerCut Find(string name);
        IValvariaCutCrudesTowerCut Create(string name);
        void Remove(IValvariaCutCrudesTowerCut cut);
    }

    public interface IValvariaCutCrudesTowerCut
    {
        string Name { get; }
        VALVARIACutCrudesTowerCutType Type { get; set; }
    }

    public interface IValvariaCutCrudesSCDCalib
    {
        Dictionary<string, IValvariaCutCrudesSCDCalibTower> Towers { get; }
        IValvariaCutCrudesSCDCalibTower CreateTower(IValvariaCutCrudesTower tower);
    }

    public interface IValvariaCutCrudesSCDCalibTower
    {
        string Name { get; }
        IValvariaCutCrudesSCDCalibInput TowerInput { get; }
        IValvariaCutCrudesSCDCalibConfg TowerConfiguration { get; }
        IValvariaCutCrudesSCDCalibConfg TowerCalibConfiguration { get; }
        IValvariaCutCrudesSCDCalibResults TowerCalibResults { get; }
        void GenerateCalibInitialGuess(int mode);
        void TransferTuningParams();
    }

    public interface IValvariaCutCrudesSCDCalibInput
    {
        IValvariaPropertiesForCutsTable LightStreamInput { get; }
        IValvariaPropertiesForCutsTable HeavyStreamInput { get; }
    }

    public interface IValvariaCutCrudesSCDCalibConfg
    {
        IEnumerable<string> PIMSCutCodes { get; }
        Dictionary<string, string> CutTypes { get; }
        Dictionary<string, string> PIMSCutdes { get; }
        /// <summary>The weight of each product in the calibration; a product not listed weighs 1.</summary>
        Dictionary<string, double> Weights { get; }
    }

    public interface IValvariaCutCrudesSCDCalibResults
    {
        IEnumerable<string> PIMSCutCodes { get; }
        /// <summary>The tuned cut point and spreads of each product, which TransferTuningParams writes into the fractionation model.</summary>
        Dictionary<string, IValvariaCutCrudesFracModelInfo> TuningParameters { get; }
    }
}
