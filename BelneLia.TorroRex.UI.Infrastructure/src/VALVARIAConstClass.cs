/*
 * Holds the fixed text labels of the assay UI as string constants, grouped into classes: unit
 * dimension names, unit symbols, quantity type names, pure and lumped component names, assay
 * status captions and a title. Every member is a C# const, so its value is copied into the
 * compiled code that uses it, and changing a value here means rebuilding that code. The only code
 * that runs is GetBuildInDimensions, which gathers the dimension constants into a new list.
 * System.Collections.Generic is imported just for that List<string>.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Dimension names are plain text keys, so exact spelling, spaces, case and trailing periods
    /// all count when the strings are compared for equality. Every value in this class is distinct.
    /// </summary>
    public class VALVARIAUnitDimensionName
    {
        public const string udn_Temperature = "Temperature";
        public const string udn_Percent= "Percent";
        public const string udn_MassDensity= "Mass Density";
        public const string udn_StandardDensity= "Standard Density";
        public const string udn_Pressure= "Pressure";
        public const string udn_Unitless= "Unitless";
        /// <summary>
        /// SG and SG Air are two separate dimensions. A prefix test such as StartsWith("SG")
        /// matches both, so compare whole strings.
        /// </summary>
        public const string udn_SG= "SG";
        public const string udn_Energy= "Energy";
        public const string udn_MolarEnthalpy= "Molar Enthalpy";
        /// <summary>
        /// The period is part of the value, as it is in Mass Heat Of Vap. and Kinematic Visc.
        /// Trimming punctuation from input breaks equality with these constants.
        /// </summary>
        public const string udn_HeatOfVap= "Heat Of Vap.";
        public const string udn_MassEnthalpy= "Mass Enthalpy";
        public const string udn_MassHeatOfVap= "Mass Heat Of Vap.";
        public const string udn_MassCp= "Mass Cp";
        public const string udn_HeatCapacity= "Heat Capacity";
        /// <summary>
        /// Std Gas Den is abbreviated while Standard Density is spelled out. They are separate
        /// dimensions with distinct text.
        /// </summary>
        public const string udn_StdGasDen= "Std Gas Den";
        public const string udn_SGAir= "SG Air";
        public const string udn_Viscosity= "Viscosity";
        public const string udn_KinematicVisc= "Kinematic Visc.";
        public const string udn_SurfTension= "Surf Tension";
        public const string udn_Length= "Length";
        public const string udn_Volume= "Volume";
        public const string udn_SpecificVolume = "Specific Volume";
        public const string udn_Acidity = "Acidity";
        public const string udn_VolAcidity = "Volume Acidity";
        /// <summary>
        /// Builds a fresh List on each call, so a caller that adds or removes items changes only
        /// its own copy. The list holds all 24 constants declared above, each once and in
        /// declaration order: index 0 is Temperature and index 23 is Volume Acidity. A constant
        /// added to the class is not returned until it is also added here.
        /// </summary>
        public static List<string> GetBuildInDimensions()
        {
            // Looking a name up with List.Contains uses default string equality, which is
            // case-sensitive and ordinal, so "temperature" is not found.
            return new List<string>() {udn_Temperature,udn_Percent,udn_MassDensity,udn_StandardDensity,udn_Pressure,udn_Unitless,
                                        udn_SG,udn_Energy,udn_MolarEnthalpy,udn_HeatOfVap,udn_MassEnthalpy,udn_MassHeatOfVap,udn_MassCp,
                                        udn_HeatCapacity,udn_StdGasDen,udn_SGAir,udn_Viscosity,udn_KinematicVisc,udn_SurfTension,
                                        udn_Length,udn_Volume,udn_SpecificVolume,udn_Acidity,udn_VolAcidity};
        }

    }
    /// <summary>
    /// Unit symbols kept alongside the dimension names. Member names mix the uvn_ prefix with bare
    /// names (API, SPG, SG_Air1, Psi, Psia), so the identifier does not show the form of the text
    /// and the value has to be read directly.
    /// </summary>
    public class VALVARIAUnitValueName
    {
        public const string uvn_PercentSign = "%";
        /// <summary>
        /// The trailing period belongs to the text "fract.".
        /// </summary>
        public const string uvn_Fract = "fract.";
        public const string uvn_ppm = "ppm";
        /// <summary>
        /// These single-letter symbols are upper case, so a lower-case "c" does not equal uvn_C
        /// under case-sensitive comparison.
        /// </summary>
        public const string uvn_C = "C";
        public const string uvn_F = "F";
        public const string uvn_K = "K";
        public const string uvn_R = "R";
        public const string API = "API";
        /// <summary>
        /// SPG holds "SG_60/60" and SG_Air1 on the next line holds "SG_Air=1". The slash and the
        /// equals sign are part of each symbol, so splitting text on '/' or '=' cuts these values
        /// apart.
        /// </summary>
        public const string SPG = "SG_60/60";
        public const string SG_Air1 = "SG_Air=1";
        /// <summary>
        /// The value is plain ASCII. The 3 is an ordinary digit, not a superscript, so a symbol
        /// typed with a superscript cube does not match.
        /// </summary>
        public const string uvn_kgm3 = "kg/m3";
        /// <summary>
        /// Psi and Psia differ by one trailing letter, and StartsWith("psi") matches both. Both are
        /// lower case, unlike uvn_kPa below.
        /// </summary>
        public const string Psi = "psi";
        public const string Psia = "psia";
        public const string uvn_cSt= "cSt";
        /// <summary>
        /// Both acidity units contain spaces and a slash. They differ only in the text after the
        /// slash.
        /// </summary>
        public const string uvn_mgKOHPerG = "mg KOH/g";
        public const string uvn_mgKOHPer100mL = "mg KOH/100mL";

        public const string uvn_kPa = "kPa";
    }
    /// <summary>
    /// Several quantity type texts are the same strings as dimension names in
    /// VALVARIAUnitDimensionName: Temperature, Standard Density, Kinematic Visc., Percent, Acidity,
    /// Pressure, Length, Volume and Volume Acidity. Editing one side without the other makes the
    /// two texts differ.
    /// </summary>
    public class VALVARIAQuantityTypeName
    {
        public const string qt_Temperature = "Temperature";
        public const string qt_C5 = "C5";
        public const string qt_PC = "PC";
        public const string qt_IBP = "IBP";
        public const string qt_FBP = "FBP";
        public const string qt_IVT = "IVT";
        public const string qt_FVT = "FVT";
        /// <summary>
        /// These three entries are numeric-looking text, not numbers. "-12345" and "12345" differ
        /// only by the sign, and text written as "040" or "+12345" does not equal either of them.
        /// </summary>
        public const string qt_40 = "40";
        public const string qt_minus12345 = "-12345";
        public const string qt_12345 = "12345";
        public const string qt_stdDensity = "Standard Density";
        public const string qt_KinematicVisco = "Kinematic Visc.";

        public const string qt_Percent = "Percent";
        public const string qt_Acidity = "Acidity";
        public const string qt_Pressure = "Pressure";
        /// <summary>
        /// Mass and Small Length have no matching text in VALVARIAUnitDimensionName. That class has
        /// only compound names such as Mass Density, plus the plain Length.
        /// </summary>
        public const string qt_Mass = "Mass";
        public const string qt_SmallLength = "Small Length";
        public const string qt_Volume = "Volume";
        public const string qt_Length = "Length";
        public const string qt_VolAcidity = "Volume Acidity";
    }

    /// <summary>
    /// Component name texts are upper case and hyphenated. Identifiers cannot start with a digit or
    /// contain commas or hyphens, so a leading digit gets an underscore and commas and hyphens both
    /// become underscores: _1_2_4_TRIMETHYLBENZENE holds "1,2,4-TRIMETHYLBENZENE".
    /// </summary>
    public class VALVARIAPureComponentName
    {
        /// <summary>
        /// These short codes are separate texts from the spelled-out names below. Nothing in this
        /// class maps one to the other.
        /// </summary>
        public const string NC1 = "NC1";
        public const string NC2 = "NC2";
        public const string NC3 = "NC3";
        public const string IC4 = "IC4";
        public const string NC4 = "NC4";

        public const string METHANE = "METHANE";
        public const string ETHANE = "ETHANE";
        public const string PROPANE = "PROPANE";
        public const string ISOBUTANE = "ISOBUTANE";
        public const string N_BUTANE = "N-BUTANE";
        public const string ISOPENTANE = "ISOPENTANE";
        public const string N_PENTANE = "N-PENTANE";
        public const string N_HEXANE = "N-HEXANE";
        public const string N_HEPTANE = "N-HEPTANE";
        public const string N_OCTANE = "N-OCTANE";
        public const string N_NONANE = "N-NONANE";
        public const string N_DECANE = "N-DECANE";
        public const string NITROGEN = "NITROGEN";
        public const string CARBON_DIOXIDE = "CARBON-DIOXIDE";
        public const string HYDROGEN_SULFIDE = "HYDROGEN-SULFIDE";
        public const string TOLUENE = "TOLUENE";
        public const string BENZENE = "BENZENE";
        public const string CYCLOHEXANE = "CYCLOHEXANE";
        public const string WATER = "WATER";
        public const string HYDROGEN = "HYDROGEN";
        public const string CARBON_MONOXIDE = "CARBON-MONOXIDE";
        public const string ETHYLENE = "ETHYLENE";
        public const string ETHYLBENZENE = "ETHYLBENZENE";
        public const string _1_2_4_TRIMETHYLBENZENE = "1,2,4-TRIMETHYLBENZENE";
        public const string AMMONIA = "AMMONIA";
        public const string OXYGEN = "OXYGEN";
        public const string N_UNDECANE = "N-UNDECANE";
        public const string N_DODECANE = "N-DODECANE";
        public const string N_TRIDECANE = "N-TRIDECANE";
        public const string N_TETRADECANE = "N-TETRADECANE";
        public const string CYCLOPENTANE = "CYCLOPENTANE";
        public const string METHYLCYCLOPENTANE = "METHYLCYCLOPENTANE";
        public const string METHYLCYCLOHEXANE = "METHYLCYCLOHEXANE";
        public const string PROPYLENE = "PROPYLENE";
        public const string _1_BUTENE = "1-BUTENE";
        public const string _1_3_BUTADIENE = "1,3-BUTADIENE";
        public const string ISOBUTYLENE = "ISOBUTYLENE";
        public const string _1_PENTENE = "1-PENTENE";
        public const string _1_HEXENE = "1-HEXENE";
        public const string _1_HEPTENE = "1-HEPTENE";
        public const string _1_OCTENE = "1-OCTENE";
        public const string _2_2_DIMETHYL_PROPANE = "2,2-DIMETHYL-PROPANE";
        public const string _2_METHYL_PENTANE = "2-METHYL-PENTANE";
        public const string _3_METHYL_PENTANE = "3-METHYL-PENTANE";
        public const string _2_2_DIMETHYL_BUTANE = "2,2-DIMETHYL-BUTANE";
        public const string _2_3_DIMETHYL_BUTANE = "2,3-DIMETHYL-BUTANE";
        public const string _2_METHYLHEXANE = "2-METHYLHEXANE";
        public const string _3_METHYLHEXANE = "3-METHYLHEXANE";
        public const string _3_ETHYLPENTANE = "3-ETHYLPENTANE";
        public const string _2_2_DIMETHYLPENTANE = "2,2-DIMETHYLPENTANE";
        public const string _2_3_DIMETHYLPENTANE = "2,3-DIMETHYLPENTANE";
        public const string _2_4_DIMETHYLPENTANE = "2,4-DIMETHYLPENTANE";
        public const string _3_3_DIMETHYLPENTANE = "3,3-DIMETHYLPENTANE";
        public const string _2_2_3_TRIMETHYLBUTANE = "2,2,3-TRIMETHYLBUTANE";
        public const string _2_METHYLHEPTANE = "2-METHYLHEPTANE";
        public const string _2_3_DIMETHYLHEXANE = "2,3-DIMETHYLHEXANE";
        public const string _2_4_DIMETHYLHEXANE = "2,4-DIMETHYLHEXANE";
        public const string _3_3_DIMETHYLHEXANE = "3,3-DIMETHYLHEXANE";
        public const string _3_4_DIMETHYLHEXANE = "3,4-DIMETHYLHEXANE";
        public const string METHANOL = "METHANOL";
        public const string _2_2_4_TRIMETHYLPENTANE = "2,2,4-TRIMETHYLPENTANE";
        public const string _2_3_3_TRIMETHYLPENTANE = "2,3,3-TRIMETHYLPENTANE";
        public const string _2_3_4_TRIMETHYLPENTANE = "2,3,4-TRIMETHYLPENTANE";
        public const string _2_2_3_3_TETRAMETHYLBUTANE = "2,2,3,3-TETRAMETHYLBUTANE";
        public const string _2_2_5_TRIMETHYLHEXANE = "2,2,5-TRIMETHYLHEXANE";
        public const string _2_2_4_4_TETRAMETHYLPENTANE = "2,2,4,4-TETRAMETHYLPENTANE";
        public const string _4_METHYLNONANE = "4-METHYLNONANE";
        public const string _2_2_5_TRIMETHYLHEPTANE = "2,2,5-TRIMETHYLHEPTANE";
        public const string _3_3_5_TRIMETHYLHEPTANE = "3,3,5-TRIMETHYLHEPTANE";
        public const string ETHYLCYCLOPENTANE = "ETHYLCYCLOPENTANE";
        public const string _1_1_DIMETHYLCYCLOPENTANE = "1,1-DIMETHYLCYCLOPENTANE";
        /// <summary>
        /// Cis and trans isomers are distinct texts that share everything after the prefix. A
        /// comparison that drops the CIS- or TRANS- part would merge them.
        /// </summary>
        public const string CIS_1_2_DIMETHYLCYCLOPENTANE = "CIS-1,2-DIMETHYLCYCLOPENTANE";
        public const string TRANS_1_2_DIMETHYLCYCLOPENTANE = "TRANS-1,2-DIMETHYLCYCLOPENTANE";
        public const string CIS_1_3_DIMETHYLCYCLOPENTANE = "CIS-1,3-DIMETHYLCYCLOPENTANE";
        public const string TRANS_1_3_DIMETHYLCYCLOPENTANE = "TRANS-1,3-DIMETHYLCYCLOPENTANE";
        public const string N_PROPYLCYCLOPENTANE = "N-PROPYLCYCLOPENTANE";
        public const string ISOPROPYLCYCLOPENTANE = "ISOPROPYLCYCLOPENTANE";
        public const string _1_1_3_TRIMETHYLCYCLOPENTANE = "1,1,3-TRIMETHYLCYCLOPENTANE";
        public const string CIS_1_METHYL_2_PROPYLCYCLOPENTANE = "CIS-1-METHYL-2-PROPYLCYCLOPENTANE";
        public const string _1_2_3_TRIMETHYLINDENE = "1,2,3-TRIMETHYLINDENE";
        public const string ETHYLCYCLOHEXANE = "ETHYLCYCLOHEXANE";
        public const string N_PROPYLCYCLOHEXANE = "N-PROPYLCYCLOHEXANE";
        public const string ISOPROPYLCYCLOHEXANE = "ISOPROPYLCYCLOHEXANE";
        public const string SEC_BUTYLCYCLOHEXANE = "SEC-BUTYLCYCLOHEXANE";
        public const string CYCLOHEPTANE = "CYCLOHEPTANE";
        public const string CIS_2_BUTENE = "CIS-2-BUTENE";
        public const string TRANS_2_BUTENE = "TRANS-2-BUTENE";
        public const string N_PENTYLBENZENE = "N-PENTYLBENZENE";
        public const string CIS_2_PENTENE = "CIS-2-PENTENE";
        public const string TRANS_2_PENTENE = "TRANS-2-PENTENE";
        public const string _2_METHYL_1_BUTENE = "2-METHYL-1-BUTENE";
        public const string _3_METHYL_1_BUTENE = "3-METHYL-1-BUTENE";
        public const string _2_METHYL_2_BUTENE = "2-METHYL-2-BUTENE";
        public const string _1_NONENE = "1-NONENE";
        public const string _1_DECENE = "1-DECENE";
        public const string _2_METHYL_1_3_BUTADIENE = "2-METHYL-1,3-BUTADIENE";
        public const string O_XYLENE = "O-XYLENE";
        public const string M_XYLENE = "M-XYLENE";
        public const string P_XYLENE = "P-XYLENE";
        public const string N_PROPYLBENZENE = "N-PROPYLBENZENE";
        public const string ISOPROPYLBENZENE = "ISOPROPYLBENZENE";
        public const string _1_METHYL_2_ETHYLBENZENE = "1-METHYL-2-ETHYLBENZENE";
        public const string _1_METHYL_3_ETHYLBENZENE = "1-METHYL-3-ETHYLBENZENE";
        public const string _1_METHYL_4_ETHYLBENZENE = "1-METHYL-4-ETHYLBENZENE";
        public const string _1_2_3_TRIMETHYLBENZENE = "1,2,3-TRIMETHYLBENZENE";
        public const string _1_3_5_TRIMETHYLBENZENE = "1,3,5-TRIMETHYLBENZENE";
        public const string SEC_BUTYLBENZENE = "SEC-BUTYLBENZENE";
        public const string _1_METHYL_2_ISOPROPYLBENZENE = "1-METHYL-2-ISOPROPYLBENZENE";
        public const string _1_4_DIETHYLBENZENE = "1,4-DIETHYLBENZENE";
        public const string _1_2_4_5_TETRAMETHYLBENZENE = "1,2,4,5-TETRAMETHYLBENZENE";
        public const string NAPHTHALENE = "NAPHTHALENE";
        public const string DIPHENYL = "DIPHENYL";
        public const string HYDROGEN_CHLORIDE = "HYDROGEN-CHLORIDE";
        public const string HYDROGEN_FLUORIDE = "HYDROGEN-FLUORIDE";
        public const string ETHANOL = "ETHANOL";
        public const string _1_METHYLNAPHTHALENE = "1-METHYLNAPHTHALENE";
        public const string TERT_BUTYL_ETHYL_ETHER = "TERT-BUTYL-ETHYL-ETHER";
        public const string N_HEXYLCYCLOPENTANE = "N-HEXYLCYCLOPENTANE";
        public const string SULFURIC_ACID = "SULFURIC-ACID";
        public const string _1_METHYLCYCLOPENTENE = "1-METHYLCYCLOPENTENE";
        public const string METHYL_TERT_BUTYL_ETHER = "METHYL-TERT-BUTYL-ETHER";
        public const string _1_UNDECENE = "1-UNDECENE";
        public const string INDANE = "INDANE";
        public const string _2_PHENYLBUTENE_1 = "2-PHENYLBUTENE-1";
        public const string M_DIETHYLBENZENE = "M-DIETHYLBENZENE";
        public const string _2_6_DIMETHYLNAPHTHALENE = "2,6-DIMETHYLNAPHTHALENE";
        /// <summary>
        /// From here on the texts name groups of compounds rather than single ones. They stay in
        /// the same class and use the same upper-case hyphenated style.
        /// </summary>
        public const string TOTAL_BUTANES = "TOTAL-BUTANES";
        public const string TOTAL_PENTANES = "TOTAL-PENTANES";
        public const string PENTYLENES = "PENTYLENES";
        public const string MULTI_BRANCH_BUTANES = "MULTI-BRANCH-BUTANES";
        public const string SINGLE_BRANCH_PENTANES = "SINGLE-BRANCH-PENTANES";
        public const string HEXENES = "HEXENES";
        public const string MULTI_BRANCH_7_CARBON_PARAFFINS = "MULTI-BRANCH-7-CARBON-PARAFFINS";
        public const string SINGLE_BRANCH_7_CARBON_PARAFFINS = "SINGLE-BRANCH-7-CARBON-PARAFFINS";
        public const string HEPTENE = "HEPTENE";
        public const string BRANCHED_7_CARBON_CYCLOPENTANES = "BRANCHED-7-CARBON-CYCLOPENTANES";
        public const string MULTI_BRANCH_8_CARBON_PARAFFINS = "MULTI-BRANCH-8-CARBON-PARAFFINS";
        public const string SINGLE_BRANCH_8_CARBON_PARAFFINS = "SINGLE-BRANCH-8-CARBON-PARAFFINS";
        public const string OCTENES = "OCTENES";
        public const string BRANCHED_8_CARBON_CYCLOPENTANES = "BRANCHED-8-CARBON-CYCLOPENTANES";
        /// <summary>
        /// Identifiers of the form _N_CARBON_ hold texts that begin with "N-CARBON-", for example
        /// "8-CARBON-AROMATICS".
        /// </summary>
        public const string _8_CARBON_AROMATICS = "8-CARBON-AROMATICS";
        public const string _8_CARBON_CYCLOHEXANES = "8-CARBON-CYCLOHEXANES";
        public const string _9_CARBON_ISOPARAFFINS = "9-CARBON-ISOPARAFFINS";
        public const string _9_CARBON_CYCLOPENTANES = "9-CARBON-CYCLOPENTANES";
        public const string _9_CARBON_AROMATICS = "9-CARBON-AROMATICS";
        public const string _9_CARBON_CYCLOHEXANES = "9-CARBON-CYCLOHEXANES";
        public const string _10_CARBON_ISOPARAFFINS = "10-CARBON-ISOPARAFFINS";
        public const string _10_CARBON_CYCLOPENTANES = "10-CARBON-CYCLOPENTANES";
        public const string _10_CARBON_AROMATICS = "10-CARBON-AROMATICS";
        public const string _10_CARBON_CYCLOHEXANES = "10-CARBON-CYCLOHEXANES";
        public const string _11_CARBON_ISOPARAFFINS = "11-CARBON-ISOPARAFFINS";
        public const string _11_CARBON_CYCLOPENTANES = "11-CARBON-CYCLOPENTANES";
        public const string _11_CARBON_AROMATICS = "11-CARBON-AROMATICS";
        public const string _11_CARBON_CYCLOHEXANES = "11-CARBON-CYCLOHEXANES";
        public const string _12_CARBON_PARAFFINS = "12-CARBON-PARAFFINS";
        public const string _12_CARBON_NAPHTHENES = "12-CARBON-NAPHTHENES";
        public const string _12_CARBON_AROMATICS = "12-CARBON-AROMATICS";
        public const string _13_CARBON_PARAFFINS = "13-CARBON-PARAFFINS";
        public const string _13_CARBON_NAPHTHENES = "13-CARBON-NAPHTHENES";
        public const string _13_CARBON_AROMATICS = "13-CARBON-AROMATICS";
        public const string _14_CARBON_PARAFFINS = "14-CARBON-PARAFFINS";
        public const string _14_CARBON_NAPHTHENES = "14-CARBON-NAPHTHENES";
        public const string _14_CARBON_AROMATICS = "14-CARBON-AROMATICS";
        public const string COKE="COKE";
        /// <summary>
        /// Unlike the entries above, these identifiers keep the _N_CARBON_ form while the text uses
        /// a C prefix. _7_CARBON_ISOPARAFFINS holds "C7-ISOPARAFFINS", and _8_CARBON_ISOPARAFFINS
        /// holds "C8-ISOPARAFFINS", yet _8_CARBON_AROMATICS holds "8-CARBON-AROMATICS". Building a
        /// name from the identifier pattern therefore gives the wrong text.
        /// </summary>
        public const string _7_CARBON_ISOPARAFFINS = "C7-ISOPARAFFINS";
        public const string _7_CARBON_NPARAFFINS = "C7-NPARAFFINS";
        public const string _7_CARBON_NAPHTHENES = "C7-NAPHTHENES";
        public const string _8_CARBON_ISOPARAFFINS = "C8-ISOPARAFFINS";
        public const string _8_CARBON_NPARAFFINS = "C8-NPARAFFINS";
        public const string _8_CARBON_NAPHTHENES = "C8-NAPHTHENES";
        public const string _9_CARBON_NPARAFFINS = "C9-NPARAFFINS";
        public const string _9_CARBON_NAPHTHENES = "C9-NAPHTHENES";
        public const string _10_CARBON_NPARAFFINS = "C10-NPARAFFINS";
        public const string _10_CARBON_NAPHTHENES = "C10-NAPHTHENES";
        public const string EMPTY = "";
    }
    /// <summary>
    /// Status captions for an assay. Several identifiers differ from their text: Issues holds
    /// "Recharacterization recommended" and NotCharacterized holds "Input Only". To match a
    /// displayed caption, search by the value, not the name.
    /// </summary>
    public class ValvariaAssayStatusString
    {
        public const string Successful = "Characterized Successfully";
        public const string CutProperties = "Cut Properties";
        public const string WholeCrudeProperties = "Whole Crude Properties";
        public const string MolecularMethods = "Molecular Methods";
        /// <summary>
        /// Successful and Failed both contain "Characteriz", and Issues contains it after "Re", so
        /// a substring test on that word cannot tell the three apart.
        /// </summary>
        public const string Failed = "Characterization Failed";
        public const string Issues = "Recharacterization recommended";
        public const string NotCharacterized = "Input Only";
        public const string InputChanged = "Input Changed";
        /// <summary>
        /// The text writes FluidPackage as one word with no space, while the identifier and caption
        /// word order differ.
        /// </summary>
        public const string FluidPackageIsInvalid = "Invalid FluidPackage";
    }
    public class VALVARIAConstString
    {
        public const string VALVARIATitle = "Assay Management";
    }
}
