/*
 * Groups three sets of public string constants with no behavior: property group captions,
 * attribute key names, and short tag codes. Group values are readable text with spaces and an
 * ampersand, while attribute and tag values are compact keys. Because these are C# const fields,
 * each value is copied at compile time into every assembly that reads it, so a changed string here
 * reaches other assemblies only after they are rebuilt.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Each value is the caption itself, including the ampersand in "Physical &amp; Transport" and
    /// mixed casing such as "PONA and composition Property", so an exact comparison must reproduce
    /// the text character for character. All fifteen values are distinct.
    /// </summary>
    public class VALVARIAPropertyGroupName
    {
        public const string group_Yields = "Yields";
        public const string group_PhysicalAndTransport = "Physical & Transport";
        public const string group_Distillation = "Distillation";
        public const string group_GCProperties = "GC Properties";
        public const string group_BurningCharacteristic = "Burning Characteristic";
        public const string group_Other = "Other";
        public const string group_Contaminants = "Contaminants";
        public const string group_ColdProperty = "Cold Property";
        public const string group_FlammibilityProperty = "Flammability Property";
        public const string group_PONAAndCompositionProperty = "PONA and composition Property";
        public const string group_Physical = "Physical";
        public const string group_Required = "Required";
        public const string group_Index = "Index";
        public const string group_UserDefined = "User Defined";
        public const string group_MolecularCharacterization = "Molecular Characterization";
    }

    /// <summary>
    /// The value, not the identifier, fixes each key's casing: att_Interpexterp holds
    /// "InterpExterp" and att_PIMStag holds "PIMSTag", so a key built from the identifier name
    /// would not match. Every other value equals its identifier with the att_ prefix removed.
    /// </summary>
    public class VALVARIAPropertyAttributeName
    {
        public const string att_BlendingMethod = "BlendingMethod";
        public const string att_RangeType = "RangeType";
        public const string att_RangeMin = "RangeMin";
        public const string att_RangeMax = "RangeMax";
        public const string att_LowerLimit = "LowerLimit";
        public const string att_UpperLimit = "UpperLimit";
        public const string att_Gradient = "Gradient";
        public const string att_Interpexterp = "InterpExterp";
        public const string att_FixAboveRange = "FixAboveRange";
        public const string att_FixBelowRange = "FixBelowRange";
        public const string att_EstimationMethod = "EstimationMethod";
        public const string att_Alpha = "Alpha";
        public const string att_Beta = "Beta";
        public const string att_PIMStag = "PIMSTag";
        public const string att_Adjustable = "Adjustable";
    }

    /// <summary>
    /// Every value equals its identifier after the ppt_ prefix, for example ppt_N2A holds "N2A".
    /// Most codes are three characters; DBAL, WBAL and VBAL have four. The codes are stored as
    /// given and none is expanded here.
    /// </summary>
    public class VALVARIAPropertyPIMSTag
    {
        public const string ppt_DBAL = "DBAL";
        public const string ppt_BNZ = "BNZ";
        public const string ppt_WBAL = "WBAL";
        public const string ppt_VBAL = "VBAL";
        public const string ppt_SPG = "SPG";
        public const string ppt_API = "API";
        public const string ppt_SPV = "SPV";
        public const string ppt_MWT = "MWT";
        public const string ppt_VIS = "VIS";
        public const string ppt_MON = "MON";
        public const string ppt_RON = "RON";
        public const string ppt_DON = "DON";
        public const string ppt_R11 = "R11";
        public const string ppt_M11 = "M11";
        public const string ppt_D11 = "D11";
        public const string ppt_CEN = "CEN";
        public const string ppt_SMK = "SMK";
        public const string ppt_LUM = "LUM";
        public const string ppt_ACD = "ACD";
        public const string ppt_BMN = "BMN";
        public const string ppt_ANP = "ANP";
        public const string ppt_WAX = "WAX";
        public const string ppt_C5M = "C5M";
        public const string ppt_C5V = "C5V";
        public const string ppt_WAT = "WAT";
        public const string ppt_ANG = "ANG";
        public const string ppt_COL = "COL";
        public const string ppt_ARM = "ARM";
        public const string ppt_N2A = "N2A";
        public const string ppt_N1A = "N1A";
        public const string ppt_ASW = "ASW";
        public const string ppt_BNT = "BNT";
        public const string ppt_CCC = "CCC";
        public const string ppt_CUW = "CUW";
        public const string ppt_NIK = "NIK";
        public const string ppt_NIT = "NIT";
        public const string ppt_SUL = "SUL";
        public const string ppt_MCS = "MCS";
        public const string ppt_NAC = "NAC";
        public const string ppt_SUF = "SUF";
        public const string ppt_VAN = "VAN";
        public const string ppt_IRN = "IRN";
        public const string ppt_ZNC = "ZNC";
        public const string ppt_TIN = "TIN";
        public const string ppt_CRM = "CRM";
        public const string ppt_LED = "LED";
        public const string ppt_ALU = "ALU";
        public const string ppt_MGN = "MGN";
        public const string ppt_MTL = "MTL";
        public const string ppt_ASH = "ASH";
        public const string ppt_FRZ = "FRZ";
        public const string ppt_POR = "POR";
        public const string ppt_CLD = "CLD";
        public const string ppt_FLS = "FLS";
        public const string ppt_RVP = "RVP";
        public const string ppt_TVP = "TVP";
        public const string ppt_ARO = "ARO";
        public const string ppt_NAP = "NAP";
        public const string ppt_PAR = "PAR";
        public const string ppt_RVI = "RVI";
        public const string ppt_CLI = "CLI";
        public const string ppt_PPI = "PPI";
        public const string ppt_FLI = "FLI";
        public const string ppt_DSI = "DSI";
        public const string ppt_REF = "REF";
        public const string ppt_CTI = "CTI";
        /// <summary>
        /// Each constant is independent, so nothing here detects two tags given the same value when
        /// a new one is added.
        /// </summary>
        public const string ppt_SMI = "SMI";
    }
}
