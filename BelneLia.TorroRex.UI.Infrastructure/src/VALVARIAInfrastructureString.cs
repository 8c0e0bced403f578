/*
 * Defines the fixed strings and small data shapes that UI code shares: layout keys for view
 * models, node command names, built-in command keys, and property identifiers for assay data. It
 * also defines the attribute-driven shapes that XmlSerializer uses for a component file, and a
 * serializable clipboard object that carries grid records. Every constant is a C# const, so its
 * text is copied into each assembly that uses it when that assembly is compiled, and changing a
 * value only takes effect after those callers are rebuilt. VALVARIAPropertyName also exposes
 * PropertyNameList, which uses reflection to collect every public string field whose name starts
 * with "prop_". Adding a constant with that prefix therefore extends the list with no other
 * change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using System.Xml.Serialization;
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// VALVARIA ViewModel type names, which are used to store each ViewModel layout.
    /// Each constant corresponds with a given ViewModel template. Do not change these values.
    /// </summary>
    public class VALVARIAViewModelTypes
    {
        /// <summary>
        /// The value writes the prefix as "Valvaria" in mixed case, not in the all-capital form
        /// most other entries use. Any case-sensitive comparison against stored layout names only
        /// matches this exact spelling, and a search for "VALVARIACharacterization" will not find
        /// it.
        /// </summary>
        public const string CharacterizeModel = @"ValvariaCharacterizationViewModel";
      

        /// <summary>
        /// Code refers to this as InputModel, but the stored text is "VALVARIAInputViewModel". A
        /// text search for a layout key must use the value, not the constant name.
        /// </summary>
        public const string InputModel = @"VALVARIAInputViewModel";

        /// <summary>
        /// Here the value is the constant name with the VALVARIA prefix added. That pattern holds
        /// for many entries below, but not for all of them, so always check the literal.
        /// </summary>
        public const string ComponentManagerViewModel = @"VALVARIAComponentManagerViewModel";

        public const string PropertyManagerViewModel = @"VALVARIAPropertyManagerViewModel";

        /// <summary>
        /// This value is "VALVARIAAssaysViewModel", not the constant name. Anything that looks up
        /// layouts matches on this string.
        /// </summary>
        public const string AssaysSummaryViewModel = @"VALVARIAAssaysViewModel";

        /// <summary>
        /// This value differs from AssaysSummaryViewModel's value by a single letter, Assay versus
        /// Assays. Keep the two distinct when editing either one, or both constants would resolve
        /// to the same layout key.
        /// </summary>
        public const string AssayViewModel = @"VALVARIAAssayViewModel";

        /// <summary>
        /// From here on, several constants carry the VALVARIA prefix in the name itself, and for
        /// those the value is exactly the constant name.
        /// </summary>
        public const string VALVARIADistillationViewModel = @"VALVARIADistillationViewModel";

        public const string VALVARIAPureComponentViewModel = @"VALVARIAPureComponentViewModel";

        public const string VALVARIAPropertyMatchSettingViewModel = @"VALVARIAPropertyMatchSettingViewModel";

        /// <summary>
        /// The value uses the plural "Blends" although the constant is named BlendViewModel.
        /// Matching code must use the plural text.
        /// </summary>
        public const string BlendViewModel = @"VALVARIABlendsViewModel";
        
        /// <summary>
        /// Unlike BlendViewModel, this value keeps "Blend" singular, so the two entries do not
        /// share a common stem.
        /// </summary>
        public const string BlendAssayViewModel = @"VALVARIABlendAssayViewModel";

        /// <summary>
        /// This entry and the two that follow share a "VALVARIACharacterization" stem.
        /// CharacterizeModel at the top is spelled differently, with a mixed-case "Valvaria", so it
        /// does not start with that stem.
        /// </summary>
        public const string CharacterizationValidationViewModel = @"VALVARIACharacterizationValidationViewModel";

        public const string CharacterizationGCDataViewModel = @"VALVARIACharacterizationGCDataViewModel";

        public const string CharacterizationDistillationViewModel = @"VALVARIACharacterizationDistillationViewModel";

        /// <summary>
        /// The summary, built-in and user library entries share the "AssayLibrary" wording only in
        /// this first value. The other two use "BuiltInAssayLibrary" and "UserAssayLibrary".
        /// </summary>
        public const string AssayLibrarySummaryViewModel = @"VALVARIAAssayLibrarySummaryViewModel";

        public const string BuiltInAssayLibraryViewModel = @"VALVARIABuiltInAssayLibraryViewModel";

        public const string UserAssayLibraryViewModel = @"VALVARIAUserAssayLibraryViewModel";

        /// <summary>
        /// Unlike most entries, this value and the MC entries below use an VALVARIA prefix instead
        /// of VALVARIA. Keep them exact, since layouts are keyed by the literal text.
        /// </summary>
        public const string AFAMSCDcalibViewModel = @"AFAMSCDcalibViewModel";

        /// <summary>
        /// The value is identical to the constant name, prefix included.
        /// </summary>
        public const string VALVARIACaseViewModel = @"VALVARIACaseViewModel";

        public const string VALVARIAPropertyFilterViewModel = @"VALVARIAPropertyFilterViewModel";

        public const string VALVARIAFlashAssayViewModel = @"VALVARIAFlashAssayViewModel";

        /// <summary>
        /// The name and value both say MolecularCharacterization with the VALVARIA prefix. The MC
        /// entries that follow use an "AFAMMC" prefix in their values instead, so the family is not
        /// grouped by a single prefix.
        /// </summary>
        public const string MolecularCharacterizationViewModel = @"VALVARIAMolecularCharacterizationViewModel";

        /// <summary>
        /// The constant name starts with MC, but the value starts with "AFAMMC". Lookups compare
        /// against the value, so the extra leading letters are part of the key.
        /// </summary>
        public const string MCResidualAndSummaryViewModel = @"AFAMMCResidualAndSummaryViewModel";

        public const string MCRegressionViewModel = @"AFAMMCRegressionViewModel";

        public const string MCParameterResultsViewModel = @"AFAMMCParameterResultsViewModel";

        /// <summary>
        /// Same "AFAMMC" value prefix as the three entries above. ParametersViewModel and
        /// ParameterResultsViewModel differ only by the word Results.
        /// </summary>
        public const string MCParametersViewModel = @"AFAMMCParametersViewModel";

        public const string VALVARIAAdvancedAnalyticalDataViewModel = @"VALVARIAAdvancedAnalyticalDataViewModel";

        /// <summary>
        /// The constant is named SpotCrudeEvaluationViewModel, but its value is
        /// "VALVARIAEvaluationViewModel". Searching the code for one text will not find the other.
        /// </summary>
        public const string SpotCrudeEvaluationViewModel = @"VALVARIAEvaluationViewModel";

        /// <summary>
        /// FindCrude, SetupEvaluation and Results follow the usual pattern: the value is the
        /// constant name with the VALVARIA prefix.
        /// </summary>
        public const string FindCrudeViewModel = @"VALVARIAFindCrudeViewModel";

        public const string SetupEvaluationViewModel = @"VALVARIASetupEvaluationViewModel";

        /// <summary>
        /// The value is the generic "VALVARIAResultsViewModel". It is separate from the Light/Heavy
        /// and conventional result keys further down, which have no VALVARIA prefix.
        /// </summary>
        public const string ResultsViewModel = @"VALVARIAResultsViewModel";

        public const string VALVARIALibraryViewModel = @"VALVARIALibraryViewModel";

        /// <summary>
        /// This is the first of the Pims entries. Their names already include the prefix, so each
        /// value equals its constant name.
        /// </summary>
        public const string VALVARIAPimsTableViewModel = @"VALVARIAPimsTableViewModel";

        public const string VALVARIAPimsCrudeMapViewModel = @"VALVARIAPimsCrudeMapViewModel";

        public const string VALVARIAPimsPropertyMapViewModel = @"VALVARIAPimsPropertyMapViewModel";

        public const string VALVARIAPimsBuyTableViewModel = @"VALVARIAPimsBuyTableViewModel";

        public const string VALVARIAPimsCrdDistlTableViewModel = @"VALVARIAPimsCrdDistlTableViewModel";

        /// <summary>
        /// The Branches and Branch values differ only by the plural "es", so keep them distinct
        /// when editing.
        /// </summary>
        public const string VALVARIAPimsAssayBranchesViewModel = @"VALVARIAPimsAssayBranchesViewModel";

        public const string VALVARIAPimsAssayBranchViewModel = @"VALVARIAPimsAssayBranchViewModel";

        /// <summary>
        /// This is an Excel-named variant of the single-branch entry above, with its own key.
        /// </summary>
        public const string VALVARIAPimsAssayBranchExcelViewModel = @"VALVARIAPimsAssayBranchExcelViewModel";

        /// <summary>
        /// The constant name lacks the prefix that its value "VALVARIAReCutViewModel" carries.
        /// </summary>
        public const string ReCutViewModel = @"VALVARIAReCutViewModel";

        public const string VALVARIAReCutSetupViewModel = @"VALVARIAReCutSetupViewModel";

        public const string VALVARIAReCutCutInfoViewModel = @"VALVARIAReCutCutInfoViewModel";

        public const string VALVARIAReCutFractionationViewModel = @"VALVARIAReCutFractionationViewModel";

        public const string VALVARIATowerLossCutViewModel = @"VALVARIATowerLossCutViewModel";

        /// <summary>
        /// The value writes "Recut" with a lower-case c, while the neighbouring entries use
        /// "ReCut". A case-sensitive lookup needs the text exactly as written here.
        /// </summary>
        public const string VALVARIARecutPropertyCutMapViewModel = @"VALVARIARecutPropertyCutMapViewModel";

        public const string VALVARIAReCutPreviewViewModel = @"VALVARIAReCutPreviewViewModel";

        /// <summary>
        /// The value repeats the constant name exactly, including "MicroCut".
        /// </summary>
        public const string VALVARIACutInfoOfMicroCutViewModel = @"VALVARIACutInfoOfMicroCutViewModel";

        public const string VALVARIABatchTemperatureGeneratorViewModel = @"VALVARIABatchTemperatureGeneratorViewModel";

        /// <summary>
        /// Code uses DownloadAssayViewModel, but the stored key is
        /// "VALVARIADownloadAssayViewModel".
        /// </summary>
        public const string DownloadAssayViewModel = @"VALVARIADownloadAssayViewModel";

        /// <summary>
        /// Like the Pims and ReCut entries, the name already carries the prefix, so the value
        /// matches the name.
        /// </summary>
        public const string VALVARIAAssayFilterConditionViewModel =@"VALVARIAAssayFilterConditionViewModel";

        public const string VALVARIAAssayWatcherViewModel = @"VALVARIAAssayWatcherViewModel";

        /// <summary>
        /// The stream entries in this block have no VALVARIA prefix in either the name or the
        /// value. Each value is simply the constant name.
        /// </summary>
        public const string LightStreamsViewModel = @"LightStreamsViewModel";
        public const string HeavyStreamsViewModel = @"HeavyStreamsViewModel";
        public const string LightAndHeavyStreamViewModel = @"LightAndHeavyStreamViewModel";
        /// <summary>
        /// This is the result counterpart of LightAndHeavyStreamViewModel. The two keys differ only
        /// by "Result".
        /// </summary>
        public const string LightAndHeavyStreamResultViewModel = @"LightAndHeavyStreamResultViewModel";

        /// <summary>
        /// The back-blending option key also has no prefix. Its conventional-result variant follows
        /// in the next block.
        /// </summary>
        public const string BackBlendingOptionViewModel = @"BackBlendingOptionViewModel";

        // Conventional Calculation ViewModel types
        public const string LightStreamsConventionalResultViewModel = @"LightStreamsConventionalResultViewModel";
        /// <summary>
        /// As with the light-stream entry above it, the conventional-result keys insert
        /// "ConventionalResult" before "ViewModel" in the matching non-conventional name.
        /// </summary>
        public const string HeavyStreamsConventionalResultViewModel = @"HeavyStreamsConventionalResultViewModel";
        /// <summary>
        /// BackBlendingOptionViewModel plus "ConventionalResult" gives this key.
        /// </summary>
        public const string BackBlendingOptionConventionalResultViewModel = @"BackBlendingOptionConventionalResultViewModel";


        //Back-Blend for HYSYS
        public const string BackBlendingViewModel = @"BackBlendingViewModel";

        //Light/Heavy ViewModel for HYSYS
        public const string HysysBackBlendingAssayViewModel = @"HysysBackBlendingAssayViewModel";
       
        /// <summary>
        /// This is the conventional-result key for BackBlendingViewModel, formed by the same
        /// insertion as the option and stream entries.
        /// </summary>
        public const string BackBlendingConventionalResultViewModel = @"BackBlendingConventionalResultViewModel";

        /// <summary>
        /// This starts a group of six cut-crudes wizard keys, from this one through
        /// CharacterizeAssays. All six share the "VALVARIACutCrudesWizard" stem, and each value
        /// equals its name.
        /// </summary>
        public const string VALVARIACutCrudesWizardRetrievePimsDataViewModel = @"VALVARIACutCrudesWizardRetrievePimsDataViewModel";

        public const string VALVARIACutCrudesWizardMapCrudesViewModel = @"VALVARIACutCrudesWizardMapCrudesViewModel";

        public const string VALVARIACutCrudesWizardDefineCutPointsViewModel = @"VALVARIACutCrudesWizardDefineCutPointsViewModel";

        public const string VALVARIACutCrudesWizardMapPropertiesViewModel = @"VALVARIACutCrudesWizardMapPropertiesViewModel";

        public const string VALVARIACutCrudesWizardTransferDataViewModel = @"VALVARIACutCrudesWizardTransferDataViewModel";

        public const string VALVARIACutCrudesWizardCharacterizeAssaysViewModel = @"VALVARIACutCrudesWizardCharacterizeAssaysViewModel";

        /// <summary>
        /// The assay selection key stands apart from the VALVARIASelectAssayViewModel entry further
        /// down. Their word order differs, so they are different layout keys.
        /// </summary>
        public const string VALVARIAAssaySelectionViewModel = @"VALVARIAAssaySelectionViewModel";

        /// <summary>
        /// This starts four wizard keys with the shorter "VALVARIAWizard" stem: SelectFile,
        /// MapComp, MapProp and ConvertFile. Each value equals its name.
        /// </summary>
        public const string VALVARIAWizardSelectFileViewModel = @"VALVARIAWizardSelectFileViewModel";

        public const string VALVARIAWizardMapCompViewModel = @"VALVARIAWizardMapCompViewModel";

        public const string VALVARIAWizardMapPropViewModel = @"VALVARIAWizardMapPropViewModel";

        public const string VALVARIAWizardConvertFileViewModel = @"VALVARIAWizardConvertFileViewModel";

        /// <summary>
        /// GenerateAssayReport and the later GenerateReport entry are separate keys.
        /// </summary>
        public const string VALVARIAGenerateAssayReportViewModel = @"VALVARIAGenerateAssayReportViewModel";

        /// <summary>
        /// The value repeats the constant name exactly. Compare VALVARIAAssaySelectionViewModel
        /// above, which is a different key.
        /// </summary>
        public const string VALVARIASelectAssayViewModel = @"VALVARIASelectAssayViewModel";

        /// <summary>
        /// SetGeneralInfo, SetWholeCrude and SetCutProperty share the "VALVARIASet" stem.
        /// </summary>
        public const string VALVARIASetGeneralInfoViewModel = @"VALVARIASetGeneralInfoViewModel";

        public const string VALVARIASetWholeCrudeViewModel = @"VALVARIASetWholeCrudeViewModel";

        public const string VALVARIASetCutPropertyViewModel = @"VALVARIASetCutPropertyViewModel";

        /// <summary>
        /// CutDefine, PropertyDefine, PureComponentDefine, WholeCrudePropertyDefine and TypeDefine
        /// form the "Define" entries. Most of them use the name as the value.
        /// </summary>
        public const string VALVARIACutDefineViewModel = @"VALVARIACutDefineViewModel";

        public const string VALVARIAPropertyDefineViewModel = @"VALVARIAPropertyDefineViewModel";

        /// <summary>
        /// The constant says PureComponentDefine, but the stored key is
        /// "VALVARIAMoleculeDefineViewModel". Match on the value, and do not rename it to follow
        /// the constant.
        /// </summary>
        public const string VALVARIAPureComponentDefineViewModel = @"VALVARIAMoleculeDefineViewModel";

        public const string VALVARIAWholeCrudePropertyDefineViewModel = @"VALVARIAWholeCrudePropertyDefineViewModel";

        /// <summary>
        /// The value repeats the constant name, including the "DefineCutPropertyMap" word order.
        /// </summary>
        public const string VALVARIADefineCutPropertyMapViewModel = @"VALVARIADefineCutPropertyMapViewModel";

        public const string VALVARIAGenerateReportViewModel = @"VALVARIAGenerateReportViewModel";

        public const string VALVARIATypeDefineViewModel = @"VALVARIATypeDefineViewModel";

        /// <summary>
        /// The PIMS CSV entry and the four PIMS entries after it spell PIMS in capitals. The
        /// earlier Pims layout keys use mixed case, which matters to any case-sensitive match.
        /// </summary>
        public const string VALVARIAGeneratePIMSCSVFileViewModel = @"VALVARIAGeneratePIMSCSVFileViewModel";

        public const string VALVARIASelectAssaysForPIMSViewModel = @"VALVARIASelectAssaysForPIMSViewModel";

        public const string VALVARIAMapComponentsForPIMSViewModel = @"VALVARIAMapComponentsForPIMSViewModel";

        public const string VALVARIAExportFilesForPIMSViewModel = @"VALVARIAExportFilesForPIMSViewModel";

        /// <summary>
        /// This is the last layout key. Its value equals its name, like the other three PIMS export
        /// entries above it.
        /// </summary>
        public const string VALVARIAMapFixedPropertiesForPIMSViewModel = @"VALVARIAMapFixedPropertiesForPIMSViewModel";       

    }
    /// <summary>
    /// Node command name
    /// </summary>
    public class VALVARIANodeCommandTypes
    {
        /// <summary>
        /// The value is identical to the constant name.
        /// </summary>
        public const string NodeDoubleClickCommand = @"NodeDoubleClickCommand";

        /// <summary>
        /// The value matches the constant name, just as the double-click entry does.
        /// </summary>
        public const string NodeKeyDownCommand = @"NodeKeyDownCommand";
    }

    /// <summary>
    /// Class of the Clipboard data for VALVARIAGird.
    /// </summary>
    [Serializable()]
    public class ClipboardGridCellData : BelneLia.TorroRex.GridControls.EventArgs.GridClipboardObject
    {
        /// <summary>
        /// The collection is created when the object is built, so DataRecords is non-empty-safe to
        /// enumerate until a caller assigns null through the setter. The class is marked
        /// Serializable for clipboard transfer, so VALVARIADataRecord has to serialize too, or
        /// copying to the clipboard fails.
        /// </summary>
        private ObservableCollection<VALVARIADataRecord> _dataRecords = new ObservableCollection<VALVARIADataRecord>();
        /// <summary>
        /// The getter returns the stored collection itself, so callers that add or remove records
        /// change this object's contents directly.
        /// </summary>
        public ObservableCollection<VALVARIADataRecord> DataRecords
        {
            get
            {
                return _dataRecords;
            }
            // Assignment replaces the collection instance without raising any notification.
            // Anything already subscribed to the old ObservableCollection's change events keeps
            // watching the old instance, and a null value is stored as given.
            set
            {
                _dataRecords = value;
            }
        }
    }

    /// <summary>
    /// VALVARIA Build-in command name.
    /// </summary>
    public class VALVARIABuildInCommandName
    {
        /// <summary>
        /// Key 'NewAssay' is indicate the Ribbon for the New Assay
        /// </summary>
        public const string NewAssayCommand = "NewAssay";
        /// <summary>
        /// Key 'ImportLibraryAssay' is indicate the Ribbon for the Import library Assay
        /// </summary>
        public const string ImportLibraryAssayCommand = "ImportLibraryAssay";
        /// <summary>
        /// Key 'ImportAssayFromExcel' is indicate the Ribbon for the Import Assay from Excel
        /// </summary>
        public const string ImportAssayFromExcelCommand = "ImportAssayFromExcel";
        /// <summary>
        /// Key 'OptionsCommand' is indicate the Ribbon for the Options
        /// </summary>
        public const string OptionsCommand = "Options";
        /// <summary>
        /// Key 'GenerateNodeContextCommand' is indicate the context for generating node command
        /// </summary>
        public const string GenerateNodeContextCommand = @"GenerateNodeContextCommand";
        /// <summary>
        /// Key 'CharacterizeMatchCutsCommand' is indicate the context for matching cuts for current assay command
        /// </summary>
        public const string CharacterizeMatchCutsCommand = @"CharacterMatchCut";
        /// <summary>
        /// The value shortens Characterize to "Character", in the same way as the CharacterMatchCut
        /// key above. The text a caller looks up is "CharacterMatchWholeCrude", not the constant
        /// name.
        /// </summary>
        public const string CharacterizeMatchWholeCrudeCommand = @"CharacterMatchWholeCrude";
        /// <summary>
        /// Key 'DefaultCharacterizeCommand' is indicate the context for DefaultCharacterizeCommand command
        /// </summary>
        public const string DefaultCharacterizeCommand = "DefaultCharacterizeCommand";
        /// <summary>
        /// Key 'RenameCommand' is indicate the context for rename node command
        /// </summary>
        public const string RenameCommand = @"Rename";
        /// <summary>
        /// Key 'PlugInManageCommand' is indicate the context for PlugInManage command
        /// </summary>
        public const string PlugInManageCommand = @"PlugInManage";
        /// <summary>
        /// Save the VALVARIA file.
        /// </summary>
        public const string SaveCommand = @"Save";
        /// <summary>
        /// Save As the VALVARIA file.
        /// </summary>
        public const string SaveAsCommand = @"SaveAs";
    }

    /// <summary>
    /// Schema for the valvaria_component.xml
    /// </summary>
    [XmlRoot("Component")]
    public class VALVARIAComponentFormat
    {
        /// <summary>
        /// XmlAttribute fixes the XML name as "Label", so the property's spelling in C# does not
        /// affect the file format. Renaming the property is safe for the file, but breaks callers
        /// that use Lable.
        /// </summary>
        [XmlAttribute("Label")]
        public String Lable
        {
            get;
            set;
        }

        /// <summary>
        /// Like every attribute here, this is read as raw text. A component whose element has no
        /// CASN attribute leaves the property at its default null.
        /// </summary>
        [XmlAttribute("CASN")]
        public String CASN
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as a string even when the file holds a flag-like value. Any conversion to another
        /// type happens in the code that reads this object.
        /// </summary>
        [XmlAttribute("Hypo")]
        public String Hypo
        {
            get;
            set;
        }

        /// <summary>
        /// Start and End are kept as text. Parsing them into numbers, and deciding how an absent
        /// attribute is handled, is left to the consumer.
        /// </summary>
        [XmlAttribute("Start")]
        public String Start
        {
            get;
            set;
        }

        [XmlAttribute("End")]
        public String End
        {
            get;
            set;
        }

        /// <summary>
        /// XmlElement on an array makes each "Property" child element sit directly under
        /// "Component" with no wrapping element. Each child is read through
        /// VALVARIAComponentPropertyFormat.
        /// </summary>
        [XmlElement("Property")]
        public VALVARIAComponentPropertyFormat[] Properties
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Schema for the valvaria_component.xml
    /// </summary>
    [XmlRoot("Property")]
    public class VALVARIAComponentPropertyFormat
    {
        /// <summary>
        /// This attribute is also named "Label" in the file despite the C# spelling, the same
        /// mapping as on the component.
        /// </summary>
        [XmlAttribute("Label")]
        public String Lable
        {
            get;
            set;
        }

        /// <summary>
        /// The ID is kept as a string. Any comparison of IDs in calling code is therefore a text
        /// comparison unless it converts the value first.
        /// </summary>
        [XmlAttribute("ID")]
        public String ID
        {
            get;
            set;
        }

        /// <summary>
        /// The value arrives as unparsed text. When this type is nested under a component, the
        /// element name comes from the parent's XmlElement("Property") attribute, and XmlRoot only
        /// applies when a Property is serialized on its own.
        /// </summary>
        [XmlAttribute("Value")]
        public String Value
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Each public string constant here is a property identifier. Any of them whose field name
    /// begins with "prop_" is also returned by PropertyNameList, so the name prefix decides whether
    /// a constant is listed, not its position in the class.
    /// </summary>
    public class VALVARIAPropertyName
    {
        // "Cut Yield by Weight Percentage"
        public const string prop_CutYieldByWt = "CutYieldByWt";

        // "Cut Yield by Volume Percentage"
        public const string prop_CutYieldByVol = "CutYieldByVol";

        // "Cut Yield by Mole Percentage"
        public const string prop_CutYieldByMole = "CutYieldByMol";

        // "Cumulative Yield by Weight Percentage"
        public const string prop_CumulativeYieldByWt = "CumulativeYieldByWt";

        // "Cumulative Yield by Volume Percentage"
        public const string prop_CumulativeYieldByVol = "CumulativeYieldByVol";

        // "Liquid Density"
        public const string prop_LiquidDensity = "LiquidDensity";

        // "Standard Liquid Density"
        public const string prop_StdLiquidDensity = "StdLiquidDensity";

        // "Standard Gas Density"
        public const string prop_StdGasDensity = "StdGasDensity";

        // "Specific Volume"
        public const string prop_SpecificVolume = "SpecificVolume";

        // "Molecular Weight"
        public const string prop_MolecularWeight = "MolecularWeight";

        // "Dynamic Viscosity"
        public const string prop_DynamicViscosity = "DynamicViscosity";

        // "Kinematic Viscosity"
        public const string prop_KinematicViscosity = "KinematicViscosity";

        // "Centroid Boiling Point"
        public const string prop_CentroidBoilTemp = "CentroidBoilTemp";

        // "Distillation - Mass @ X Pct"
        public const string prop_DistillationMassPct = "Distillation Mass @ X Pct";

        // "Distillation - Vol @ X Pct"
        public const string prop_DistillationVolPct = "Distillation Vol @ X Pct";

        // "Distillation - Mole @ X Pct"
        public const string prop_DistillationMolePct = "Distillation Mole @ X Pct";

        // "Distillation - Mass @ Temperature"
        public const string prop_DistillationMassTemp = "Distillation Mass @ Temp";

        // "Distillation - Vol @ Temperature"
        public const string prop_DistillationVolTemp = "Distillation Vol @ Temp";

        // "Mass Flow"
        public const string prop_MassFlow = "MassFlow";

        // "Mass Composition"
        public const string prop_MassComposition = "MassComposition";

        // "Volume Composition"
        public const string prop_VolumeComposition = "VolumeComposition";

        // "Mole Composition"
        public const string prop_MoleComposition = "MoleComposition";

        // "MON Clear"
        public const string prop_MONClear = "MONClear";

        // "RON Clear"
        public const string prop_RONClear = "RONClear";

        // "DON Clear"
        public const string prop_DONClear = "DONClear";

        // "RON Leaded"
        public const string prop_RONLeaded = "RONLeaded";

        // "MON Leaded"
        public const string prop_MONLeaded = "MONLeaded";

        // "DON Leaded"
        public const string prop_DONLeaded = "DONLeaded";

        // "Cetane Number"
        public const string prop_CetaneNumber = "CetaneNumber";

        // "Smoke Point-Jet Fuel Only"
        public const string prop_SmokePt = "SmokePt";

        // "Luminometer Number"
        public const string prop_LuminometerNumber = "LuminometerNumber";

        // "Total Acidity"
        public const string prop_Acidity = "TotalAcidNumber";

        // "Bromine Number"
        public const string prop_BromineNumber = "BromineNumber";

        // "Aniline Point"
        public const string prop_AnilinePoint = "AnilinePoint";
        
        // "WaxContent"
        public const string prop_WaxContent = "WaxContent";

        // "C5 Loss - Weight %"
        public const string prop_C5Mass = "C5Mass";

        // "C5 Loss - Volume %"
        public const string prop_C5Vol = "C5Vol";

        // "Characterization Factor"
        public const string prop_CharacterizationFactor = "Watson K";

        // "Copper Strip Corrosion"
        public const string prop_CuStripCorrosion = "CuStripCorrosion";

        // "Aniline Gravity Product"
        public const string prop_AnilineGravityProduct = "AnilineGravityProduct";

        // "Color"
        public const string prop_Color = "Color";

        // "Aromaticity Factor"
        public const string prop_AromaticityFactor = "AromaticityFactor";

        // "P-Value"
        public const string prop_PValue = "PValue";

        // "N + 2A"
        public const string prop_NPlus2A = "N+2A";

        // "N + A"
        public const string prop_NPlusA = "N+A";

        // "ASPHALTENES, Wt%"
        public const string prop_AsphalteneByWt = "AsphalteneByWt";

        // "BASIC NITROGEN, Wt%"
        public const string prop_BasicNitrogenByWt = "BasicNitrogenByWt";

        // "Conradson Carbon, Wt%"
        public const string prop_ConradsonCarbonByWt = "ConradsonCarbonByWt";

        // "Ramsbottom Carbon Residue, Wt%"
        public const string prop_RamsCarbonResidueByWt = "RamsCarbonResidueByWt";

        // "Arsenic, Wt Ratio"
        public const string prop_ArsenicByWt = "ArsenicByWt";

        // "Cadmium, Wt Ratio"
        public const string prop_CadmiumByWt = "CadmiumByWt";

        // "Mercury, Wt Ratio"
        public const string prop_MercuryByWt = "MercuryByWt";

        // "Gross Heating Value"
        public const string prop_GrossHeatingValue = "GrossHeatingValue";

        // "Net Heating Value"
        public const string prop_NetHeatingValue = "NetHeatingValue";

        // "Copper, Wt Ratio"
        public const string prop_CopperByWt = "CopperByWt";

        // "NICKEL, Wt Ratio"
        public const string prop_NickelByWt = "NickelByWt";

        // "NITROGEN, Wt Ratio"
        public const string prop_NitrogenByWt = "NitrogenByWt";

        // "SULFUR, Wt Ratio"
        public const string prop_SulfurByWt = "SulfurByWt";

        // "MERCAPTAN SULFUR, Wt Ratio"
        public const string prop_MercaptanSulfurByWt = "MercaptanSulfurByWt";

        // "SODIUM, Wt Ratio"
        public const string prop_SodiumByWt = "SodiumByWt";

        // "SULFIDE, Wt Ratio"
        public const string prop_SulfideByWt = "SulfideByWt";

        // "VANADIUM, Wt Ratio"
        public const string prop_VanadiumByWt = "VanadiumByWt";

        // "IRON, Wt Ratio"
        public const string prop_IronByWt = "IronByWt";

        // "ZINC, Wt Ratio"
        public const string prop_ZincByWt = "ZincByWt";

        // "TIN, Wt Ratio"
        public const string prop_TinByWt = "TinByWt";

        // "CHROMIUM, Wt Ratio"
        public const string prop_ChromiumByWt = "ChromiumByWt";

        // "LEAD, Wt Ratio"
        public const string prop_LeadByWt = "LeadByWt";

        // "ALUMINIUM, Wt Ratio"
        public const string prop_AluminiumByWt = "AluminiumByWt";

        // "MAGNESIUM, Wt Ratio"
        public const string prop_MagnesiumByWt = "MagnesiumByWt";

        // "METAL, Wt Ratio"
        public const string prop_MetalByWt = "MetalByWt";

        // "NaCl, Wt Ratio"
        public const string prop_NaClByWt = "NaClByWt";

        // "SALT, Wt Ratio"
        public const string prop_SaltByWt = "SaltByWt";

        // "MUD, Wt Ratio"
        public const string prop_MudByWt = "MudByWt";

        // "CHLORIDES, Wt Ratio"
        public const string prop_ChloridesByWt = "ChloridesByWt";

        // "MOLYBDENUM, Wt Ratio"
        public const string prop_MolybdenumByWt = "MolybdenumByWt";

        // "ASH, Wt Ratio"
        public const string prop_AshByWt = "AshByWt";

        // "GUM, Wt Ratio"
        public const string prop_GumByWt = "GumByWt";

        // "n-C7 Insolubles"
        public const string prop_nC7ByWt = "nC7ByWt";

        // "MICRO CARBON RESIDUE, Wt%"
        public const string prop_MicroCarbonResidueByWt = "MicroCarbonResidueByWt";

        // "n-C5 INSOLUBLES, Wt Ratio"
        public const string prop_nC5InsolublesByWt = "nC5InsolublesByWt";

        // "n-C7 INSOLUBLES, Wt Ratio"
        public const string prop_nC7InsolublesByWt = "nC7InsolublesByWt";

        // "BARIUM, Wt ppm"
        public const string prop_BariumByWt = "BariumByWt";

        // "SELENIUM, Wt ppm"
        public const string prop_SeleniumByWt = "SeleniumByWt";

        // "SILICON, Wt ppm"
        public const string prop_SiliconByWt = "SiliconByWt";

        // "FreezePoint"
        public const string prop_FreezePoint = "FreezePoint";

        // "PourPoint"
        public const string prop_PourPoint = "PourPoint";

        // "CloudPoint"
        public const string prop_CloudPoint = "CloudPoint";

        // "ColdFilterPlugPoint"
        public const string prop_ColdFilterPlugPoint = "ColdFilterPlugPoint";

        // "Penetration"
        public const string prop_Penetration = "Penetration";

        // "Softening Point"
        public const string prop_SofteningPoint = "SofteningPoint";

        // "FLASH POINT, deg K"
        public const string prop_FlashPoint = "FlashPoint";

        // "RVP"
        public const string prop_RVP = "RVP";

        // "TVP"
        public const string prop_TVP = "TVP";

        // "AROMATICS, VOL-%"
        public const string prop_AromByVol = "AromByVol";

        // "AROMATICS, WT-%"
        public const string prop_AromByWt = "AromByWt";

        // "AROMONO, VOL-%"
        public const string prop_MonoAromByVol = "MonoAromByVol";

        // "AROMONO, WT-%"
        public const string prop_MonoAromByWt = "MonoAromByWt";

        // "AROMDI, VOL-%"
        public const string prop_DiAromByVol = "DiAromByVol";

        // "AROMDI, WT-%"
        public const string prop_DiAromByWt = "DiAromByWt";

        // "AROMTRI, VOL-%"
        public const string prop_TriAromByVol = "TriAromByVol";

        // "AROMTRI, WT-%"
        public const string prop_TriAromByWt = "TriAromByWt";

        // "AROMPOLY, VOL-%"
        public const string prop_PolyAromByVol = "PolyAromByVol";

        // "AROMPOLY, WT-%"
        public const string prop_PolyAromByWt = "PolyAromByWt";

        // "NAPHTHENES, VOL-%"
        public const string prop_NaphthenesByVol = "NaphthenesByVol";

        // "NAPHTHENES, WT-%"
        public const string prop_NaphthenesByWt = "NaphthenesByWt";

        // "OLEFINS, VOL-%"
        public const string prop_OlefinsByVol = "OlefinsByVol";

        // "OLEFINS, WT-%"
        public const string prop_OlefinsByWt = "OlefinsByWt";

        // "PARAFFINS, VOL-%"
        public const string prop_ParaffinsByVol = "ParaffinsByVol";

        // "PARAFFINS, WT-%"
        public const string prop_ParaffinsByWt = "ParaffinsByWt";

        // "ISOPARAFFIN, VOL-%"
        public const string prop_isoParaffinsByVol = "isoParaffinsByVol";

        // "ISOPARAFFIN, WT-%"
        public const string prop_isoParaffinsByWt = "isoParaffinsByWt";

        // "N-PARAFFIN, VOL-%"
        public const string prop_nParaffinsByVol = "nParaffinsByVol";

        // "N-PARAFFIN, WT-%"
        public const string prop_nParaffinsByWt = "nParaffinsByWt";

        // "NAPHTHALENES, VOL-%"
        public const string prop_NaphthalenesByVol = "NaphthalenesByVol";

        // "NAPHTHALENES, WT-%"
        public const string prop_NaphthalenesByWt = "NaphthalenesByWt";

        // "SATURATES, VOL-%"
        public const string prop_SaturatesByVol = "SaturatesByVol";

        // "SATURATES, WT-%"
        public const string prop_SaturatesByWt = "SaturatesByWt";

        // "RESINS, VOL-%"
        public const string prop_ResinsByVol = "ResinsByVol";

        // "RESINS, WT-%"
        public const string prop_ResinsByWt = "ResinsByWt";

        // "RESINSA, VOL-%"
        public const string prop_ResinsAbyVol = "ResinsAbyVol";

        // "RESINSA, WT-%"
        public const string prop_ResinsAbyWt = "ResinsAbyWt";
      
        // "RESINSB, VOL-%"
        public const string prop_ResinsBbyVol = "ResinsBbyVol";

        // "RESINSB, WT-%"
        public const string prop_ResinsBbyWt = "ResinsBbyWt";

        // "INDANES, VOL-%"
        public const string prop_IndanesByVol = "IndanesByVol";

        // "INDANES, WT-%"
        public const string prop_IndanesByWt = "IndanesByWt";

        // "TETRALINS, VOL-%"
        public const string prop_TetralinsByVol = "TetralinsByVol";

        // "TETRALINS, WT-%"
        public const string prop_TetralinsByWt = "TetralinsByWt";

        // "MONOCYCLO, VOL-%"
        public const string prop_MonoCycloParafinsByVol = "MonoCycloParafinsByVol";

        // "MONOCYCLO, WT-%"
        public const string prop_MonoCycloParaffinsByWt = "MonoCycloParaffinsByWt";

        // "DICYCLO, VOL-%"
        public const string prop_DiCycloParaffinsByVol = "DiCycloParaffinsByVol";

        // "DICYCLO, WT-%"
        public const string prop_DiCycloParaffinsByWt = "DiCycloParaffinsByWt";

        // "ALKYLBENZ, VOL-%"
        public const string prop_AlkylBenzeneByVol = "AlkylBenzeneByVol";

        // "ALKYLBENZ, WT-%"
        public const string prop_AlkylBenzeneByWt = "AlkylBenzeneByWt";

        // "TRICYCLO, VOL-%"
        public const string prop_TriCycloParaffinsByVol = "TriCycloParaffinsByVol";

        // "TRICYCLO, WT-%"
        public const string prop_TriCycloParaffinsByWt = "TriCycloParaffinsByWt";

        // "CARBON, WT-%"
        public const string prop_CarbonByWt = "CarbonByWt";

        // "HYDROGEN, WT-%"
        public const string prop_HydrogenByWt = "HydrogenByWt";

        // "CH-RATIO, WT"
        public const string prop_CtoHRatioByWt = "CtoHRatioByWt";

        // "DINAPHTHENES, VOL-%"
        public const string prop_DinaphthenesByVol = "DinaphthenesByVol";

        // "DINAPHTHENES, WT-%"
        public const string prop_DinaphthenesByWt = "DinaphthenesByWt";

        // "POLYNAPHTH, WT-%"
        public const string prop_PolyNaphthenesByWt = "PolyNaphthenesByWt";

        // "POLYNAPHTH, VOL-%"
        public const string prop_PolyNaphthenesByVol = "PolyNaphthenesByVol";

        // "THIOPHENES, VOL-%"
        public const string prop_ThiophenesByVol = "ThiophenesByVol";

        // "THIOPHENES, WT-%"
        public const string prop_ThiophenesByWt = "ThiophenesByWt";

        // "DIAROMATICS, WT-%"
        public const string prop_DiaromaticsByWt = "DiaromaticsByWt";

        // "DIAROMATICS, VOL-%"
        public const string prop_DiaromaticsByVol = "DiaromaticsByVol";

        // "NAPHTHENIC ACIDS, WT-%"
        public const string prop_NapththenicAcidByWt = "NaphthenicAcidByWt";

        // "NAPHTHENIC ACIDS, VOL-%"
        public const string prop_NapththenicAcidByVol = "NaphthenicAcidByVol";

        /// <summary>
        /// ThetaA and ThetaB are stored with the same text as their constant names, minus the prop_
        /// prefix.
        /// </summary>
        public const string prop_ThetaA = "ThetaA";

        public const string prop_ThetaB = "ThetaB";

        /// <summary>
        /// The critical-property keys below follow the same rule: the value is the constant name
        /// after "prop_".
        /// </summary>
        public const string prop_CriticalTemperature = "CriticalTemperature";

        public const string prop_CriticalPressure = "CriticalPressure";

        public const string prop_CriticalVolume = "CriticalVolume";

        public const string prop_CharacteristicVolume = "CharacteristicVolume";

        public const string prop_OmegaSRK = "OmegaSRK";

        /// <summary>
        /// The value is spelled "Accentricity". Matching code must use that spelling.
        /// </summary>
        public const string prop_Accentricity = "Accentricity";

        public const string prop_Temperature = "Temperature";

        /// <summary>
        /// Unlike its constant name, this value contains a space, as the distillation keys above
        /// do. Keep the space when comparing.
        /// </summary>
        public const string prop_MassPercentage = "Mass Percentage";

        /// <summary>
        /// This is the volume counterpart of the mass percentage key, and its value also contains a
        /// space.
        /// </summary>
        public const string prop_VolumePercentage = "Volume Percentage";

        /// <summary>
        /// The index entries through FreezePointIndex each use the constant name without "prop_" as
        /// their value.
        /// </summary>
        public const string prop_ViscosityIndex = "ViscosityIndex";

        public const string prop_RVPIndex = "RVPIndex";

        public const string prop_CloudPointIndex = "CloudPointIndex";

        public const string prop_PourPointIndex = "PourPointIndex";

        public const string prop_FlashPointIndex = "FlashPointIndex";

        public const string prop_DieselIndex = "DieselIndex";

        public const string prop_PenetrationIndex = "PenetrationIndex";

        public const string prop_RefractIdx = "RefractIdx";

        public const string prop_CetaneIndex = "CetaneIndex";

        public const string prop_SmokePointIndex = "SmokePointIndex";

        public const string prop_FreezePointIndex = "FreezePointIndex";

        /// <summary>
        /// VABP and WABP keep their capitalised abbreviations unchanged in the value.
        /// </summary>
        public const string prop_VABP = "VABP";

        public const string prop_WABP = "WABP";

        public const string prop_CurveFitData = "CurveFitData";

        public const string prop_OxygenContent = "OxygenContent";

        public const string prop_OxygenateContent = "OxygenateContent";

        public const string prop_TolueneInsolubles = "TolueneInsolubles";

        /// <summary>
        /// The ring-count keys add a hyphen after the family word ("Arom-1RingByWt") that the
        /// constant name does not have.
        /// </summary>
        public const string prop_Arom1RingByWt = "Arom-1RingByWt";

        public const string prop_Arom2RingByWt = "Arom-2RingByWt";

        public const string prop_Arom3RingByWt = "Arom-3RingByWt";

        public const string prop_Arom4RingByWt = "Arom-4RingByWt";

        /// <summary>
        /// "Over4" in the constant name is written "4+" in the value, so the stored text is
        /// "Arom-4+RingByWt".
        /// </summary>
        public const string prop_AromOver4RingByWt = "Arom-4+RingByWt";

        public const string prop_Naphthenes1RingByWt = "Naphthenes-1RingByWt";

        public const string prop_Naphthenes2RingByWt = "Naphthenes-2RingByWt";

        public const string prop_Naphthenes3RingByWt = "Naphthenes-3RingByWt";

        public const string prop_Naphthenes4RingByWt = "Naphthenes-4RingByWt";

        /// <summary>
        /// The same "Over" to "+" rule gives "Naphthenes-4+RingByWt" here.
        /// </summary>
        public const string prop_NaphthenesOver4RingByWt = "Naphthenes-4+RingByWt";

        /// <summary>
        /// HydroArom keys follow the hyphenated form "HydroArom-" plus a ring-count code plus
        /// "ByWt". Their "Over" names become "+" in the value.
        /// </summary>
        public const string prop_HydroArom1A1NByWt = "HydroArom-1A1NByWt";

        public const string prop_HydroArom1A2NByWt = "HydroArom-1A2NByWt";
        
        public const string prop_HydroArom1A3NByWt = "HydroArom-1A3NByWt";
        
        public const string prop_HydroAromNaphthalene1NByWt = "HydroArom-Naphthalene1NByWt";
        
        public const string prop_HydroAromFluoreneByWt = "HydroArom-FluoreneByWt";
        
        public const string prop_HydroArom2A2NByWt = "HydroArom-2A2NByWt";
        
        public const string prop_HydroArom3A1NByWt = "HydroArom-3A1NByWt";
        
        /// <summary>
        /// "1AOver3N" in the name becomes "1A3+N" in the value. The plus follows the count it
        /// qualifies.
        /// </summary>
        public const string prop_HydroArom1AOver3NByWt = "HydroArom-1A3+NByWt";

        public const string prop_HydroArom2AOver2NByWt = "HydroArom-2A2+NByWt";
        
        public const string prop_HydroArom3AOver1NByWt = "HydroArom-3A1+NByWt";

        public const string prop_HydroAromOver3AByWt = "HydroArom-3+AByWt";

        /// <summary>
        /// The constant name says "Only", but the value ends in "-0A0NByWt". The same mapping is
        /// used by the basic nitrogen and thiophene "Only" entries further down.
        /// </summary>
        public const string prop_NeutralNitrogenOnlyByWt = "NeutralNitrogen-0A0NByWt";

        public const string prop_NeutralNitrogen1AByWt = "NeutralNitrogen-1AByWt";
        
        public const string prop_NeutralNitrogen2AByWt = "NeutralNitrogen-2AByWt";
        
        public const string prop_NeutralNitrogen3AByWt = "NeutralNitrogen-3AByWt";
        
        public const string prop_NeutralNitrogen1NByWt = "NeutralNitrogen-1NByWt";
        
        public const string prop_NeutralNitrogen2NByWt = "NeutralNitrogen-2NByWt";
        
        public const string prop_NeutralNitrogen3NByWt = "NeutralNitrogen-3NByWt";

        public const string prop_NeutralNitrogen1A1NByWt = "NeutralNitrogen-1A1NByWt";
        
        public const string prop_NeutralNitrogen2A1NByWt = "NeutralNitrogen-2A1NByWt";
        
        public const string prop_NeutralNitrogen1A2NByWt = "NeutralNitrogen-1A2NByWt";
        
        public const string prop_NeutralNitrogen2AOver1NByWt = "NeutralNitrogen-2A1+NByWt";
        
        public const string prop_NeutralNitrogen1AOver2NByWt = "NeutralNitrogen-1A2+NByWt";
        
        /// <summary>
        /// "Over3A" becomes "3+A" in the value, in line with the rule above.
        /// </summary>
        public const string prop_NeutralNitrogenOver3AByWt = "NeutralNitrogen-3+AByWt";

        public const string prop_NeutralNitrogen0AOver3NByWt = "NeutralNitrogen-0A3+NByWt";

        /// <summary>
        /// Basic nitrogen keys use the stem "BasicNitrogenRing-". This keeps them apart from the
        /// "BasicNitrogenByWt" value of prop_BasicNitrogenByWt, which has no hyphen or ring code.
        /// </summary>
        public const string prop_BasicNitrogenRingOnlyByWt = "BasicNitrogenRing-0A0NByWt";

        public const string prop_BasicNitrogenRing1NByWt = "BasicNitrogenRing-1NByWt";
        
        public const string prop_BasicNitrogenRing1AByWt = "BasicNitrogenRing-1AByWt";
        
        public const string prop_BasicNitrogenRing1A1NByWt = "BasicNitrogenRing-1A1NByWt";
        
        public const string prop_BasicNitrogenRing2AByWt = "BasicNitrogenRing-2AByWt";
        
        public const string prop_BasicNitrogenRing2NByWt = "BasicNitrogenRing-2NByWt";
        
        public const string prop_BasicNitrogenRing2A1NByWt = "BasicNitrogenRing-2A1NByWt";
        
        public const string prop_BasicNitrogenRing1A2NByWt = "BasicNitrogenRing-1A2NByWt";
        
        public const string prop_BasicNitrogenRing3AByWt = "BasicNitrogenRing-3AByWt";
        
        public const string prop_BasicNitrogenRing3NByWt = "BasicNitrogenRing-3NByWt";
        
        public const string prop_BasicNitrogenRing2AOver1NByWt = "BasicNitrogenRing-2A1+NByWt";
        
        public const string prop_BasicNitrogenRing1AOver2NByWt = "BasicNitrogenRing-1A2+NByWt";
        
        public const string prop_BasicNitrogenRingOver3AByWt = "BasicNitrogenRing-3+AByWt";
        
        public const string prop_BasicNitrogenRing0AOver3NByWt = "BasicNitrogenRing-0A3+NByWt";

        /// <summary>
        /// Thiophene ring-code keys use the stem "Thiophenes-" with a hyphen. This separates them
        /// from prop_ThiophenesByWt, whose value is "ThiophenesByWt".
        /// </summary>
        public const string prop_ThiophenesOnlyByWt = "Thiophenes-0A0NByWt";

        public const string prop_Thiophenes1AByWt = "Thiophenes-1AByWt";

        public const string prop_Thiophenes1NByWt = "Thiophenes-1NByWt";
        
        public const string prop_Thiophenes1A1NByWt = "Thiophenes-1A1NByWt";
        
        public const string prop_Thiophenes2AByWt = "Thiophenes-2AByWt";
        
        public const string prop_Thiophenes2NByWt = "Thiophenes-2NByWt";
        
        public const string prop_Thiophenes2A1NByWt = "Thiophenes-2A1NByWt";
        
        public const string prop_Thiophenes1A2NByWt = "Thiophenes-1A2NByWt";
        
        public const string prop_Thiophenes3AByWt = "Thiophenes-3AByWt";
        
        public const string prop_Thiophenes3NByWt = "Thiophenes-3NByWt";
        
        public const string prop_Thiophenes1AOver2NByWt = "Thiophenes-1A2+NByWt";
        
        public const string prop_Thiophenes2AOver1NByWt = "Thiophenes-2A1+NByWt";
        
        public const string prop_ThiophenesOver3AByWt = "Thiophenes-3+AByWt";

        /// <summary>
        /// "0AOver3N" becomes "0A3+N", the same conversion as the neutral and basic nitrogen
        /// families use.
        /// </summary>
        public const string prop_Thiophenes0AOver3NByWt = "Thiophenes-0A3+NByWt";

        /// <summary>
        /// These carbon-type values keep the underscore and suffix from the constant name exactly.
        /// </summary>
        public const string prop_AromaticCarbon_Ca = "AromaticCarbon_Ca";

        public const string prop_NaphthenicCarbon_Cn = "NaphthenicCarbon_Cn";

        /// <summary>
        /// The C13 NMR entries replace the underscores between "C13", "NMR" and the rest of the
        /// name with hyphens, but keep the final underscore before the suffix.
        /// </summary>
        public const string prop_C13_NMR_AromaticCarbon_Ca = "C13-NMR-AromaticCarbon_Ca";

        public const string prop_C13_NMR_NaphthenicCarbon_Cn = "C13-NMR-NaphthenicCarbon_Cn";

        public const string prop_C13_NMR_ParaffinicCarbon_Ctp = "C13-NMR-ParaffinicCarbon_Ctp";

        public const string prop_C13_NMR_IsoparaffinicCarbon_Cip = "C13-NMR-IsoparaffinicCarbon_Cip";

        public const string prop_C13_NMR_NparaffinicCarbon_Cnp = "C13-NMR-NparaffinicCarbon_Cnp";

        /// <summary>
        /// The aromatic core keys have values equal to their constant names without "prop_".
        /// </summary>
        public const string prop_MonoAromCore = "MonoAromCore";

        public const string prop_DiAromCore = "DiAromCore";

        public const string prop_TriAromCore = "TriAromCore";

        public const string prop_PolyAromCore = "PolyAromCore";

        public const string prop_BureauMinesCorrelationIndex = "BureauMinesCorrelationIndex";

        /// <summary>
        /// This value is distinct from "TotalAcidNumber", which is the value of prop_Acidity.
        /// </summary>
        public const string prop_TotalAcidNumberByVol = "TotalAcidNumberByVol";

        /// <summary>
        /// The carbon average entries and the DBE and branch entries that follow each use the plain
        /// constant name, without "prop_", as their value.
        /// </summary>
        public const string prop_CarbonAverage = "CarbonAverage";

        public const string prop_CarbonParaffinAverage = "CarbonParaffinAverage";

        public const string prop_CarbonNaphtheneAverage = "CarbonNaphtheneAverage";

        public const string prop_CarbonAromaticAverage = "CarbonAromaticAverage";

        public const string prop_CarbonOlefinAverage = "CarbonOlefinAverage";

        public const string prop_BranchAverage = "BranchAverage";

        public const string prop_DBEAverage = "DBEAverage";
        
        public const string prop_DBEParaffinAverage = "DBEParaffinAverage";
        
        public const string prop_DBENaphtheneAverage = "DBENaphtheneAverage";

        public const string prop_DBEAromaticAverage = "DBEAromaticAverage";

        public const string prop_DBEOlefinAverage = "DBEOlefinAverage";

        /// <summary>
        /// The value keeps the lower-case leading k from the constant name.
        /// </summary>
        public const string prop_k1PNAViscosityParameter = "k1PNAViscosityParameter";

        /// <summary>
        /// Its name starts with "prop_" and its type is string, so PropertyNameList includes this
        /// value along with the others.
        /// </summary>
        public const string prop_EMPTY = "";

        /// <summary>
        /// get all PNA properties constants(values) in strings
        /// </summary>
        public static IEnumerable<string> PropertyNameList
        {
            // Each read rebuilds the result through reflection, so callers get a fresh list every
            // time rather than a cached one.
            get
            {
                // The second argument, true, lets Activator use a non-public parameterless
                // constructor as well as a public one. The object it creates is the target passed
                // to GetValue below.
                var instance = Activator.CreateInstance(typeof(VALVARIAPropertyName), true);
                var props = new List<string>();
                // With no binding flags, GetFields returns the public fields, and const fields
                // count as public static fields. Reflection does not promise that they come back
                // in declaration order, so the order of the list should not be relied on.
                foreach (var field in typeof(VALVARIAPropertyName).GetFields())
                {
                    // Both tests must pass. A string field named "propX" without the underscore is
                    // skipped, and so is a field with the prefix but a non-string type.
                    if (field.FieldType.Equals(typeof(String)) && field.Name.StartsWith("prop_"))
                    {
                        // For a const field, GetValue yields the literal text. For example,
                        // prop_CharacterizationFactor adds "Watson K", not the field name.
                        props.Add(field.GetValue(instance).ToString());
                    }
                }
                // The result is a new List exposed as IEnumerable, so changing it through a cast
                // affects only that caller's copy.
                return props;
            }
        }
    }
}
