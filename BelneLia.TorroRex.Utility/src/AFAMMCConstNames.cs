/*
 * Holds the string constants used in molecular characterization: group labels, per-class names,
 * grouped class names, segment names and distribution function names. The members are const, so
 * their values are built into each calling assembly at compile time. The class names must keep
 * matching the keys added by the AFAMMCClassNameUtility constructor and the literals in its switch
 * statements.
 */
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The constants that used in molecular characterization.
    /// </summary>
    public class AFAMMCConstNames
    {
        #region Classes' name
        /// <summary>
        /// Group labels returned by AFAMMCClassNameUtility.GetGroupName.
        /// </summary>
        public const string HydrocarbonsGroup = "Hydrocarbons molecules";
        public const string SulfurGroup = "Sulfur molecules";
        public const string NeutralNitrogenGroup = "Neutral Nitrogen molecules";
        public const string BasicNitrogenGroup = "Basic Nitrogen molecules";
        public const string OxygenGroup = "Oxygen molecules";
        public const string PorphyrinGroup = "Porphyrin molecules";

        /// <summary>
        /// The per-class names. They are the dictionary keys in AFAMMCClassNameUtility and the case
        /// labels used for segment lookup.
        /// </summary>
        public const string ParaffinsClass = "Paraffins [HC]";
        public const string NaphthenesClass = "Naphthenes [HC]";
        public const string AromaticsClass = "Aromatics [HC]";
        public const string MercaptansClass = "Mercaptans [S1]";
        public const string ThiophenesClass = "Thiophene/Sulfide [S1]";
        public const string ThiophenesSulfideS2Class = "Thiophene/Sulfide [S2]";
        public const string SulfoxideClass = "Sulfoxide [SOx]";
        public const string SulfurOxygenSOxClass = "Sulfur/Oxygen [SOx]";
        public const string NeutralNitrogenClass = "Neutral Nitrogen [N1]";
        public const string NeutralNitrogenN2Class = "Neutral Nitrogen [N2]";
        public const string NeutralNitrogenSulfurN1S1Class = "Neutral Nitrogen/Sulfur [N1S1]";
        public const string NeutralNitrogenOxygenN1OxClass = "Neutral Nitrogen/Oxygen [N1Ox]";
        public const string BasicNitrogenClass = "Basic Nitrogen [N1]";
        public const string BasicNitrogenN2Class = "Basic Nitrogen [N2]";
        public const string BasicNitrogenSulfurN1S1Class = "Basic Nitrogen/Sulfur [N1S1]";
        public const string BasicNitrogenOxygenN1OxClass = "Basic Nitrogen/Oxygen [N1Ox]";
        public const string PhenolsClass = "Phenols [O1]";
        public const string ParaffinicAcidsClass = "Paraffinic Acids [O2]";
        public const string AromaticAcidsClass = "Aromatic Acids [O2]";
        public const string OlefinClass = "Olefins [HC]";
        public const string NickelPorphyrinClass = "Nickel Porphyrins [Ni]";
        public const string VanadiumOxidePorphyrinClass = "Vanadium Porphyrins [VO]";

        /// <summary>
        /// Grouped class names, used as inputs to the two MapV81 methods. They differ from every
        /// per-class name, so the pass-through default of the class mapping never confuses the two
        /// kinds.
        /// </summary>
        public const string ClassP_S_AND_M = "P, S and M";
        public const string ClassN_AND_SN = "N and SN";
        public const string ClassA = "A";
        public const string ClassT = "T";
        public const string ClassMetal = "VO and NI";
        #endregion

        #region Segments' name

        /// <summary>
        /// Methylene and Side_Chain hold the same text. Code that compares strings cannot tell them
        /// apart, and they cannot both be case labels in one switch.
        /// </summary>
        public const string Methylene = "Total carbon number";
        public const string One_branch_Methylene = "One-branch methylene";
        public const string Two_branch_Methylene = "Two-branch methylene";
        public const string Naphthenic_Side_Ring = "Naphthenic side ring";
        /// <summary>
        /// This segment name is only an input to the segment mapping, where it becomes Methylene.
        /// </summary>
        public const string Methylene_6CR = "Methylene (6CR)";
        public const string Methylene_5CR = "Methylene (5CR)";
        public const string Methyl = "Methyl";
        public const string Mole_Fraction_Of_6CR = "Mole fraction of 6CR";
        public const string Aromatic_Side_Ring = "Aromatic side ring";
        public const string Side_Chain = "Total carbon number";
        public const string Asphaltene_Aromatic_Side_Ring = "Asphaltene aromatic side ring";
        public const string Asphaltene = "Asphaltene factor";
        public const string Mole_Fraction_Of_1S = "Mole fraction of 1S";
        public const string Mole_Fractoion_Of_NS = "Mole fraction of NS";
        public const string Mole_Fractoion_Of_BNS = "Mole fraction of BNS";
        public const string FiveMembered_Naphthenic_Ring = "5-membered Naphthenic Ring";
        public const string Mole_Fraction_S2_PNS = "Mole fraction of Paraffin Sulfide";
        public const string Mole_Fraction_SO_SO2 = "Mole fraction of SO2";
        public const string Mole_Fraction_SA_PH = "Mole fraction of Phenol";
        public const string Mole_Fraction_SA_ST = "Mole fraction of Thiophene";
        public const string Mole_Fraction_NNS_ST = "Mole fraction of Paraffinic Sulfide";
        /// <summary>
        /// Mole_Fraction_NO_NO2 holds this same text, so the two segments are equal as strings.
        /// </summary>
        public const string Mole_Fraction_NNO_NO2 = "Mole fraction of NO2";
        public const string Mole_Fraction_N2_BNN = "Mole fraction of Neutral Nitrogen";
        public const string Mole_Fraction_BNS_ST = "Mole fraction of Basic Nitrogen Paraffinic Sulfide";
        public const string Mole_Fraction_NO_NO2 = "Mole fraction of NO2";
        public const string Mole_Fraction_AA_NA = "Mole fraction of Aromatic Acid";

        #endregion

        #region Discrete Functions' Name
        
        /// <summary>
        /// Names of distribution function types, kept as string constants like the rest.
        /// </summary>
        public class FunctionType
        {
            public const string NotAvailable = "Not Available";
            public const string Gamma = "Gamma";
            public const string Uniform = "Uniform";
            public const string Constant = "Constant";
            /// <summary>
            /// The stored text of Discrete differs from the member name. Stored or compared values
            /// must use the constant rather than the word "Discrete".
            /// </summary>
            public const string Discrete = "Aspen";
        }

        #endregion
    }

}
