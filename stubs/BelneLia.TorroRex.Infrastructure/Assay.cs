// Stands in for the host's assay engine API (BelneLia.TorroRex.Infrastructure): assays, cases, libraries
// and the calculation engine, with only the members the plug-ins call.
// Classes in InMemory/ implement these interfaces: whoever adds a member here adds it there too
// (members no job goes through throw InMemoryEngine.NotHere).
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    public interface IValvariaObject
    {
        Guid uuid { get; }
    }

    public interface IValvariaAssay : IValvariaObject
    {
        string Name { get; }
        IValvariaAssayDescription Description { get; }
        ValvariaAssayType AssayType { get; }
        bool AdjustBulk { get; set; }
        IValvariaAssayAdvancedSetting AdvSetting { get; }
        int OverWriteType { get; set; }
        bool IsBackBlend { get; }
        IValvariaBackBlend BackBlend { get; }
        bool IsEditInput { get; }
        bool IsFromLibrary { get; }
        bool MCFineTune { get; }
        bool MolecularCharacterization { get; }
        IValvariaMolecularCharacterization MolChar { get; }
        IValvariaPropertyValue InitialBoilingPoint { get; }
        IValvariaPropertyValue FinalBoilingPoint { get; }
        IValvariaPropertiesForCutsTable Characterization { get; }
        IValvariaPropertiesForCutsTable ComponentData { get; }
        IValvariaPropertiesForCutsTable MergedRawData { get; }
        IValvariaPropertiesForCutsTable MicroCuts { get; }
        IValvariaPropertiesForCutsTable RefSYSPropertyTable { get; }
        IValvariaPropertiesForCutsTable RegressionExp { get; }
        IValvariaPropertiesForCutsTable RegressionErr { get; }
        Dictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts { get; }
        IValvariaAssayRefsys RefsysFluidPkg { get; set; }
        Dictionary<int, IValvariaPropertyInstance> RefsysPropIDs { get; }
        Dictionary<string, IValvariaPropertyInstance> RefsysPropNames { get; }
        Dictionary<string, double> PureRefsysCompProps { get; }
        Dictionary<string, Dictionary<string, double>> PureUserValues { get; }
        IValvariaPropertyValue BulkProperty(IValvariaPropertyInstance instance);
        IValvariaPropertyValue CutProperty(IValvariaPropertyInstance instance, IValvariaCutDescription cut);
        IValvariaCutDescription CreateCut();
        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);
        IValvariaPropertiesForCutsTable CreatePropertiesForCutsTable(string name);
        IValvariaPropertiesForCutsTable CreateRawDataTable(string name);
        void Characterize();
        void ReCut(IValvariaPropertiesForCutsTable table);
        void ReCutPropertyAdjustment(IValvariaPropertiesForCutsTable table, string branchName, Dictionary<string, double[]> adjustments);
        List<string> UserProperties();
    }

    public interface IValvariaAssayAdvancedSetting
    {
        bool IsColdPropertyConsistency { get; set; }
        bool IsPureCompConsistency { get; set; }
        int ShiftingMethod { get; set; }
    }

    public interface IValvariaBackBlend
    {
        IValvariaPropertiesForCutsTable HeavyStreamTable { get; }
    }

    public interface IValvariaMolecularCharacterization
    {
        int RegStatusFlag { get; }
        bool EnableRegression { get; }
        double[] MassFrac { get; }
        Dictionary<string, IValvariaMCRegData> ListRegData { get; }
    }

    /// <summary>The regression result of one property in the molecular characterization.</summary>
    public interface IValvariaMCRegData
    {
        double MCRegStdDev { get; }
    }

    public interface IValvariaAssayMCParamBase
    {
        double LowerBound { get; set; }
        double UpperBound { get; set; }
    }

    public interface IValvariaAssayRefsys
    {
        string FluidPackageName { get; }
        bool IsValid { get; }
        List<IRefsysComponent> Complist { get; }
        IRefsysComponent LastHypo();
    }

    public interface IRefsysComponent
    {
        string RefsysName { get; }
        string ValvariaName { get; }
        bool IsHypo { get; }
        double IBP { get; }
        double FBP { get; }
    }

    public interface IValvariaAssayDescription
    {
        string Name { get; }
        string Description { get; }
        string PIMSTag { get; set; }
        string FromSource { get; set; }
        ValvariaAssayStatus Status { get; set; }
        DateTime AssayDate { get; }
        string Country { get; }
        string Region { get; }
        string SampleId { get; }
        IValvariaPropertyInstanceList DetailProperties { get; }
        IValvariaPropertyValue DetailBulkValue(IValvariaPropertyInstance instance);
        DateTime SampleDate { get; }
        string SourceReference { get; }
    }

    public interface IValvariaAssayLibrary
    {
        int AssayCount { get; }
        IEnumerable<string> AssayNames { get; }
        IValvariaAssayDescription AssayDescription(string assayName);
        IValvariaAssay CopyAssayToCase(string assayName, IValvariaCase valvariaCase, string nameInCase);
        IValvariaAssay CopyToCase(string assayName, IValvariaCase valvariaCase, string nameInCase);
        IValvariaAssay CopyValidMicroCutTableToCase(string assayName, IValvariaCase valvariaCase, string nameInCase);
        void MakeReadOnly();
    }

    public interface IValvariaAssayLibraryManager
    {
        Dictionary<string, IValvariaAssayLibrary> UserLibraries { get; }
        IValvariaAssayLibrary GetBuiltInLibraryByName(string name);
        bool CreateUserLibrary(string filePath, string fileName);
        bool LoadUserLibrary(string filePath, string fileName);
        bool LoadUserLibraryReadOnly(string filePath, string fileName);
        bool RemoveUserLibrary(string filePath, string fileName);
        string GetUserLibraryPrivilege(string key);
        void SetUserLibraryPrivilege(string key, string privilege);
    }

    public interface IValvariaCase : IValvariaObject
    {
        List<IValvariaAssay> Assays { get; }
        IValvariaUnitSet CurrentUnits { get; }
        bool IsDirty { get; }
        IValvariaPIMSTables PIMSTables { get; }
        string DefaultRefsysFP { get; }
        List<IValvariaAssayRefsys> FluidPackages { get; }
        IValvariaAssayRefsys FindFluidPackage(string name);
        IValvariaAssay FindAssay(string name);
        IValvariaAssay CreateAssay(string name);
        IValvariaAssay CopyAssay(IValvariaAssay assay, string name, int index);
        void RemoveAssay(string name);
        void RemoveAssay(IValvariaAssay assay);
        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);
        void CheckOutTrackingKeyInCase();
    }

    public interface IValvariaCaseManager
    {
        void SaveCase(IValvariaCase valvariaCase);
        void SaveCaseAs(IValvariaCase valvariaCase, string fileName, string password);
        void ExportCase(IValvariaCase valvariaCase, string fileName, List<string> assayNames, bool overwrite, string password);
        IValvariaAssay ImportCaseGuid(IValvariaCase valvariaCase, string assayName, string fileName, int index, bool overwrite);
    }

    public interface IValvariaCalculateAssay
    {
        bool IsInputDataValid(IValvariaAssay assay);
        /// <summary>Sets value (VType avtCalculated) to the cut's value of the instance's property; bounds of
        /// the cut beyond the assay's boiling range leave that end open.</summary>
        void CalculateProperty(IValvariaAssay assay, IValvariaCutDescription cut, IValvariaPropertyInstance instance, IValvariaPropertyValue value);
        double GetCompViscIdx(IValvariaComponent component, double temperatureSI);
        double ConvertFromIndex(double index, string propertyName);
        int RunSCDCalibration(IValvariaCase valvariaCase, IValvariaCutCrudes cutCrudes, string modelPath, string modelName);
        /// <summary>Writes into output, per product of cutComponents (a double[] per product: its amount of
        /// each of the assay's micro-cuts), the named property (SI) of the product; instance, when given,
        /// names the property and its parameter.</summary>
        void SCDCalculateProperty(IValvariaAssay assay, ArrayList cutComponents, IValvariaPropertyInstance instance, string propertyName, double[] output);
        void SCDCalculateProperty(IValvariaAssay assay, ArrayList cutComponents, IValvariaPropertyInstance instance, string propertyName, double[] lowerBoilingPoints, double[] output);
        /// <summary>
        /// Distils a feed in one column: the assay's crude (feed null), or a feed of its micro-cuts (mass %
        /// of each). Products: numPure pure components first (their feed fractions in pureFractions), then
        /// the column's products, each with its cut point (degC, plus its offset) and reciprocal spreads
        /// (0 for sharp). Writes per product its flow (mass % of feed) into productFlows (and the column's
        /// into columnFlows), its amount of each pure component and micro-cut into compositions, and its
        /// distillation curve under feedTag (the assay's name when empty) + product tag.
        /// </summary>
        void RunOOMFWithSCD_Wrapper(IValvariaAssay assay, string feedTag, double[] feed, string modelPath, string modelName, IValvariaCutCrudes cutCrudes,
            int numPure, int numProducts, string[] pureNames, string[] pureTags, string[] productTags, string[] productNames,
            double[] cutPoints, double[] cutPointOffsets, double[] siTops, double[] siBottoms, double[] pureFractions, double[] columnFlows, double[] productFlows, double[] sharpYields,
            double[][] compositions, int basis, bool hasPure, bool[] isPure,
            ref Dictionary<string, double[]> prodDistTemp, ref Dictionary<string, double[]> prodDistYield, ref Dictionary<string, int> prodDistNum);
    }
}
