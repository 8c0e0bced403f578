/*
 * Provides one static lookup that turns the property names used as keys, such as "Reid Vapour
 * Pressure", into AAM-side property names, such as "RVP". Most entries are one-to-one, and many
 * simply map a name to itself, but in places the map is many-to-one: all four viscosity
 * temperatures map to KinematicViscosity, and the Wt Pct and Vol Pct component rows collapse to
 * MassComposition and VolumeComposition. A value therefore does not identify its source key, so
 * inverting the dictionary loses information, and callers that need the temperature or component
 * must keep the original key alongside the value.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Its only member is the static dictionary below, reached through the type name.
    /// </summary>
    public class HysysPropAndAAMPropMap
    {

        /// <summary>
        /// The collection initializer calls Add for every pair when the type is first used; a
        /// repeated key would throw there and surface as a TypeInitializationException on first
        /// access, so new rows must use keys not already present. Lookups use the default ordinal,
        /// case-sensitive comparer, so "Flash Point" matches but "flash point" does not; the
        /// indexer throws KeyNotFoundException for an absent key, while TryGetValue returns false
        /// instead. For example, "Viscosity @ 50C" and "Viscosity @ 100C" both give
        /// "KinematicViscosity", and "A C7 Toluene Vol Pct" gives "VolumeComposition".
        /// </summary>
        public static Dictionary<string, string> HysysPropAndAAMPropMapDic = new Dictionary<string, string>
        {
            { "Yield By Mole", "CutYieldByMol" }
            , { "Molecular Weight", "MolecularWeight" }
            , { "Standard Liquid Density", "StdLiquidDensity" }
            , { "Acidity", "TotalAcidNumber" }
            , { "Aniline Point", "AnilinePoint" }
            , { "Assay - Aromatics Vol Pct", "AromByVol" }
            , { "Assay - Aromatics Wt Pct", "AromByWt" }
            , { "Asphaltene Content", "AsphalteneByWt" }
            , { "Basic Nitrogen Content", "BasicNitrogenByWt" }
            , { "C to H Ratio", "CtoHRatioByWt" }
            , { "Cloud Point", "CloudPoint" }
            , { "Conradson Carbon Content", "ConradsonCarbonByWt" }
            , { "Copper Content", "CopperByWt" }
            , { "Cetane Number", "CetaneNumber" }
            , { "Flash Point", "FlashPoint" }
            , { "Freeze Point", "FreezePoint" }
            , { "MON (Clear)", "MONClear" }
            , { "MON (Leaded)", "MONLeaded" }
            , { "Assay - Naphthenes Vol Pct", "NaphthenesByVol" }
            , { "Assay - Naphthenes Wt Pct", "NaphthenesByWt" }
            , { "Nickel Content", "NickelByWt" }
            , { "Nitrogen Content", "NitrogenByWt" }
            , { "Assay - Olefins Vol Pct", "OlefinsByVol" }
            , { "Assay - Olefins Wt Pct", "OlefinsByWt" }
            , { "Assay - Paraffins Vol Pct", "ParaffinsByVol" }
            , { "Assay - Paraffins Wt Pct", "ParaffinsByWt" }
            , { "Pour Point", "PourPoint" }
            , { "Refractive Index", "RefractIdx" }
            , { "Reid Vapour Pressure", "RVP" }
            , { "RON (Clear)", "RONClear" }
            , { "RON (Leaded)", "RONLeaded" }
            , { "Smoke Point", "SmokePt" }
            , { "Sulfur Content", "SulfurByWt" }
            , { "Mercaptan Sulfur Content", "MercaptanSulfurByWt" }
            , { "Sodium Content", "SodiumByWt" }
            , { "True Vapour Pressure", "TVP" }
            , { "Vanadium Content", "VanadiumByWt" }
            , { "Iron Content", "IronByWt" }
            , { "Luminometer Number", "LuminometerNumber" }
            , { "C5 Mass", "C5Mass" }
            , { "C5 Vol", "C5Vol" }
            , { "Viscosity @ 38C", "KinematicViscosity" }
            , { "Viscosity @ 50C", "KinematicViscosity" }
            , { "Viscosity @ 60C", "KinematicViscosity" }
            , { "Wax Content", "WaxContent" }
            , { "Pi C6 22DMB Wt Pct", "MassComposition" }
            , { "Pi C6 22DMB Vol Pct", "VolumeComposition" }
            , { "Pi C6 23DMB Wt Pct", "MassComposition" }
            , { "Pi C6 23DMB Vol Pct", "VolumeComposition" }
            , { "Pi C6 2MP Wt Pct", "MassComposition" }
            , { "Pi C6 2MP Vol Pct", "VolumeComposition" }
            , { "Pi C6 3MP Wt Pct", "MassComposition" }
            , { "Pi C6 3MP Vol Pct", "VolumeComposition" }
            , { "Pi C7 22-mPentane Wt Pct", "MassComposition" }
            , { "Pi C7 22-mPentane Vol Pct", "VolumeComposition" }
            , { "Pi C7 24-mPentane Wt Pct", "MassComposition" }
            , { "Pi C7 24-mPentane Vol Pct", "VolumeComposition" }
            , { "Pi C7 223-mButane Wt Pct", "MassComposition" }
            , { "Pi C7 223-mButane Vol Pct", "VolumeComposition" }
            , { "Pi C7 33-mPentane Wt Pct", "MassComposition" }
            , { "Pi C7 33-mPentane Vol Pct", "VolumeComposition" }
            , { "Pi C7 23-mPentane Wt Pct", "MassComposition" }
            , { "Pi C7 23-mPentane Vol Pct", "VolumeComposition" }
            , { "Pi C7 2-mHexane Wt Pct", "MassComposition" }
            , { "Pi C7 2-mHexane Vol Pct", "VolumeComposition" }
            , { "Pi C7 3-mHexane Wt Pct", "MassComposition" }
            , { "Pi C7 3-mHexane Vol Pct", "VolumeComposition" }
            , { "Pi C7 3-ePentane Wt Pct", "MassComposition" }
            , { "Pi C7 3-ePentane Vol Pct", "VolumeComposition" }
            , { "Pi C6 Wt Pct", "MassComposition" }
            , { "Pi C6 Vol Pct", "VolumeComposition" }
            , { "Pi C7 Wt Pct", "MassComposition" }
            , { "Pi C7 Vol Pct", "VolumeComposition" }
            , { "Pi C8 Wt Pct", "MassComposition" }
            , { "Pi C8 Vol Pct", "VolumeComposition" }
            , { "Pi C9 Wt Pct", "MassComposition" }
            , { "Pi C9 Vol Pct", "VolumeComposition" }
            , { "Pi C10 Wt Pct", "MassComposition" }
            , { "Pi C10 Vol Pct", "VolumeComposition" }
            , { "Pi C11 Wt Pct", "MassComposition" }
            , { "Pi C11 Vol Pct", "VolumeComposition" }
            , { "Pn C6 Hexane Wt Pct", "MassComposition" }
            , { "Pn C6 Hexane Vol Pct", "VolumeComposition" }
            , { "Pn C7 Heptane Wt Pct", "MassComposition" }
            , { "Pn C7 Heptane Vol Pct", "VolumeComposition" }
            , { "Pn C8 Octane Wt Pct", "MassComposition" }
            , { "Pn C8 Octane Vol Pct", "VolumeComposition" }
            , { "Pn C9 Nonane Wt Pct", "MassComposition" }
            , { "Pn C9 Nonane Vol Pct", "VolumeComposition" }
            , { "Pn C10 Decane Wt Pct", "MassComposition" }
            , { "Pn C10 Decane Vol Pct", "VolumeComposition" }
            , { "On C9 Wt Pct", "MassComposition" }
            , { "On C9 Vol Pct", "VolumeComposition" }
            , { "On C10 Wt Pct", "MassComposition" }
            , { "On C10 Vol Pct", "VolumeComposition" }
            , { "On C11 Wt Pct", "MassComposition" }
            , { "On C11 Vol Pct", "VolumeComposition" }
            , { "A C6 Benzene Wt Pct", "MassComposition" }
            , { "A C6 Benzene Vol Pct", "VolumeComposition" }
            , { "A C7 Toluene Wt Pct", "MassComposition" }
            , { "A C7 Toluene Vol Pct", "VolumeComposition" }
            , { "A C8 m-Xylene Wt Pct", "MassComposition" }
            , { "A C8 m-Xylene Vol Pct", "VolumeComposition" }
            , { "A C8 o-Xylene Wt Pct", "MassComposition" }
            , { "A C8 o-Xylene Vol Pct", "VolumeComposition" }
            , { "A C8 p-Xylene Wt Pct", "MassComposition" }
            , { "A C8 p-Xylene Vol Pct", "VolumeComposition" }
            , { "A C8 EthBenz Wt Pct", "MassComposition" }
            , { "A C8 EthBenz Vol Pct", "VolumeComposition" }
            , { "N C6 cyc-C5 Wt Pct", "MassComposition" }
            , { "N C6 cyc-C5 Vol Pct", "VolumeComposition" }
            , { "A C8 Wt Pct", "MassComposition" }
            , { "A C8 Vol Pct", "VolumeComposition" }
            , { "A C9 Wt Pct", "MassComposition" }
            , { "A C9 Vol Pct", "VolumeComposition" }
            , { "A C10 Wt Pct", "MassComposition" }
            , { "A C10 Vol Pct", "VolumeComposition" }
            , { "A C11 Wt Pct", "MassComposition" }
            , { "A C11 Vol Pct", "VolumeComposition" }
            , { "N C6 Wt Pct", "MassComposition" }
            , { "N C6 Vol Pct", "VolumeComposition" }
            , { "N C7 Wt Pct", "MassComposition" }
            , { "N C7 Vol Pct", "VolumeComposition" }
            , { "N C8 Wt Pct", "MassComposition" }
            , { "N C8 Vol Pct", "VolumeComposition" }
            , { "N C9 Wt Pct", "MassComposition" }
            , { "N C9 Vol Pct", "VolumeComposition" }
            , { "N C10 Wt Pct", "MassComposition" }
            , { "N C10 Vol Pct", "VolumeComposition" }
            , { "N C11 Wt Pct", "MassComposition" }
            , { "N C11 Vol Pct", "VolumeComposition" }
            , { "Oi C6 Wt Pct", "MassComposition" }
            , { "Oi C6 Vol Pct", "VolumeComposition" }
            , { "Oi C7 Wt Pct", "MassComposition" }
            , { "Oi C7 Vol Pct", "VolumeComposition" }
            , { "Oi C8 Wt Pct", "MassComposition" }
            , { "Oi C8 Vol Pct", "VolumeComposition" }
            , { "Oi C9 Wt Pct", "MassComposition" }
            , { "Oi C9 Vol Pct", "VolumeComposition" }
            , { "Oi C10 Wt Pct", "MassComposition" }
            , { "Oi C10 Vol Pct", "VolumeComposition" }
            , { "Oi C11 Wt Pct", "MassComposition" }
            , { "Oi C11 Vol Pct", "VolumeComposition" }
            , { "Centroid Boiling Temperature", "CentroidBoilTemp" }
            , { "Viscosity @ 100C", "KinematicViscosity" }
            , { "Hydrogen", "HydrogenByWt" }
            , { "Arom-1RingByWt", "Arom-1RingByWt" }
            , { "Arom-2RingByWt", "Arom-2RingByWt" }
            , { "Arom-3RingByWt", "Arom-3RingByWt" }
            , { "Arom-4RingByWt", "Arom-4RingByWt" }
            , { "Arom-4+RingByWt", "Arom-4+RingByWt" }
            , { "Naphthenes-1RingByWt", "Naphthenes-1RingByWt" }
            , { "Naphthenes-2RingByWt", "Naphthenes-2RingByWt" }
            , { "Naphthenes-3RingByWt", "Naphthenes-3RingByWt" }
            , { "Naphthenes-4RingByWt", "Naphthenes-4RingByWt" }
            , { "Naphthenes-4+RingByWt", "Naphthenes-4+RingByWt" }
            , { "HydroArom-1A1NByWt", "HydroArom-1A1NByWt" }
            , { "HydroArom-1A2NByWt", "HydroArom-1A2NByWt" }
            , { "HydroArom-1A3NByWt", "HydroArom-1A3NByWt" }
            , { "HydroArom-Naphthalene1NByWt", "HydroArom-Naphthalene1NByWt" }
            , { "HydroArom-FluoreneByWt", "HydroArom-FluoreneByWt" }
            , { "HydroArom-2A2NByWt", "HydroArom-2A2NByWt" }
            , { "HydroArom-3A1NByWt", "HydroArom-3A1NByWt" }
            , { "HydroArom-1A3+NByWt", "HydroArom-1A3+NByWt" }
            , { "HydroArom-2A2+NByWt", "HydroArom-2A2+NByWt" }
            , { "HydroArom-3A1+NByWt", "HydroArom-3A1+NByWt" }
            , { "HydroArom-3+AByWt", "HydroArom-3+AByWt" }
            , { "NeutralNitrogen-0A0NByWt", "NeutralNitrogen-0A0NByWt" }
            , { "NeutralNitrogen-1AByWt", "NeutralNitrogen-1AByWt" }
            , { "NeutralNitrogen-2AByWt", "NeutralNitrogen-2AByWt" }
            , { "NeutralNitrogen-3AByWt", "NeutralNitrogen-3AByWt" }
            , { "NeutralNitrogen-1NByWt", "NeutralNitrogen-1NByWt" }
            , { "NeutralNitrogen-2NByWt", "NeutralNitrogen-2NByWt" }
            , { "NeutralNitrogen-3NByWt", "NeutralNitrogen-3NByWt" }
            , { "NeutralNitrogen-1A1NByWt", "NeutralNitrogen-1A1NByWt" }
            , { "NeutralNitrogen-2A1NByWt", "NeutralNitrogen-2A1NByWt" }
            , { "NeutralNitrogen-1A2NByWt", "NeutralNitrogen-1A2NByWt" }
            , { "NeutralNitrogen-2A1+NByWt", "NeutralNitrogen-2A1+NByWt" }
            , { "NeutralNitrogen-1A2+NByWt", "NeutralNitrogen-1A2+NByWt" }
            , { "NeutralNitrogen-3+AByWt", "NeutralNitrogen-3+AByWt" }
            , { "NeutralNitrogen-0A3+NByWt", "NeutralNitrogen-0A3+NByWt" }
            , { "BasicNitrogenRing-0A0NByWt", "BasicNitrogenRing-0A0NByWt" }
            , { "BasicNitrogenRing-1NByWt", "BasicNitrogenRing-1NByWt" }
            , { "BasicNitrogenRing-1AByWt", "BasicNitrogenRing-1AByWt" }
            , { "BasicNitrogenRing-1A1NByWt", "BasicNitrogenRing-1A1NByWt" }
            , { "BasicNitrogenRing-2AByWt", "BasicNitrogenRing-2AByWt" }
            , { "BasicNitrogenRing-2NByWt", "BasicNitrogenRing-2NByWt" }
            , { "BasicNitrogenRing-2A1NByWt", "BasicNitrogenRing-2A1NByWt" }
            , { "BasicNitrogenRing-1A2NByWt", "BasicNitrogenRing-1A2NByWt" }
            , { "BasicNitrogenRing-3AByWt", "BasicNitrogenRing-3AByWt" }
            , { "BasicNitrogenRing-3NByWt", "BasicNitrogenRing-3NByWt" }
            , { "BasicNitrogenRing-2A1+NByWt", "BasicNitrogenRing-2A1+NByWt" }
            , { "BasicNitrogenRing-1A2+NByWt", "BasicNitrogenRing-1A2+NByWt" }
            , { "BasicNitrogenRing-3+AByWt", "BasicNitrogenRing-3+AByWt" }
            , { "BasicNitrogenRing-0A3+NByWt", "BasicNitrogenRing-0A3+NByWt" }
            , { "Thiophenes-0A0NByWt", "Thiophenes-0A0NByWt" }
            , { "Thiophenes-1AByWt", "Thiophenes-1AByWt" }
            , { "Thiophenes-1NByWt", "Thiophenes-1NByWt" }
            , { "Thiophenes-1A1NByWt", "Thiophenes-1A1NByWt" }
            , { "Thiophenes-2AByWt", "Thiophenes-2AByWt" }
            , { "Thiophenes-2NByWt", "Thiophenes-2NByWt" }
            , { "Thiophenes-2A1NByWt", "Thiophenes-2A1NByWt" }
            , { "Thiophenes-1A2NByWt", "Thiophenes-1A2NByWt" }
            , { "Thiophenes-3AByWt", "Thiophenes-3AByWt" }
            , { "Thiophenes-3NByWt", "Thiophenes-3NByWt" }
            , { "Thiophenes-1A2+NByWt", "Thiophenes-1A2+NByWt" }
            , { "Thiophenes-2A1+NByWt", "Thiophenes-2A1+NByWt" }
            , { "Thiophenes-3+AByWt", "Thiophenes-3+AByWt" }
            , { "Thiophenes-0A3+NByWt", "Thiophenes-0A3+NByWt" }
            , { "AromaticCarbon_Ca", "AromaticCarbon_Ca" }
            , { "NaphthenicCarbon_Cn", "NaphthenicCarbon_Cn" }
            , { "C13-NMR-AromaticCarbon_Ca", "C13-NMR-AromaticCarbon_Ca" }
            , { "C13-NMR-NaphthenicCarbon_Cn", "C13-NMR-NaphthenicCarbon_Cn" }
            , { "C13-NMR-ParaffinicCarbon_Ctp", "C13-NMR-ParaffinicCarbon_Ctp" }
            , { "C13-NMR-IsoparaffinicCarbon_Cip", "C13-NMR-IsoparaffinicCarbon_Cip" }
            , { "C13-NMR-NparaffinicCarbon_Cnp", "C13-NMR-NparaffinicCarbon_Cnp" }
            , { "CarbonByWt", "CarbonByWt" }
            , { "MonoAromByVol", "MonoAromByVol" }
            , { "MonoAromByWt", "MonoAromByWt" }
            , { "MonoAromCore", "MonoAromCore" }
            , { "DiAromByVol", "DiAromByVol" }
            , { "DiAromByWt", "DiAromByWt" }
            , { "DiAromCore", "DiAromCore" }
            , { "TriAromByVol", "TriAromByVol" }
            , { "TriAromByWt", "TriAromByWt" }
            , { "TriAromCore", "TriAromCore" }
            , { "PolyAromByVol", "PolyAromByVol" }
            , { "PolyAromByWt", "PolyAromByWt" }
            , { "PolyAromCore", "PolyAromCore" }
            , { "NaphthalenesByVol", "NaphthalenesByVol" }
            , { "NaphthalenesByWt", "NaphthalenesByWt" }
            , { "Bromine Number", "BromineNumber" }
            , { "CuStripCorrosion", "CuStripCorrosion" }
            , { "PValue", "PValue" }
            , { "RamsCarbonResidueByWt", "RamsCarbonResidueByWt" }
            , { "SulfideByWt", "SulfideByWt" }
            , { "ZincByWt", "ZincByWt" }
            , { "TinByWt", "TinByWt" }
            , { "ChromiumByWt", "ChromiumByWt" }
            , { "LeadByWt", "LeadByWt" }
            , { "AluminiumByWt", "AluminiumByWt" }
            , { "MagnesiumByWt", "MagnesiumByWt" }
            , { "MetalByWt", "MetalByWt" }
            , { "ArsenicByWt", "ArsenicByWt" }
            , { "CadmiumByWt", "CadmiumByWt" }
            , { "MercuryByWt", "MercuryByWt" }
            , { "NaClByWt", "NaClByWt" }
            , { "SaltByWt", "SaltByWt" }
            , { "MudByWt", "MudByWt" }
            , { "ChloridesByWt", "ChloridesByWt" }
            , { "MolybdenumByWt", "MolybdenumByWt" }
            , { "AshByWt", "AshByWt" }
            , { "GumByWt", "GumByWt" }
            , { "MicroCarbonResidueByWt", "MicroCarbonResidueByWt" }
            , { "nC5InsolublesByWt", "nC5InsolublesByWt" }
            , { "Toluene Insolubles", "TolueneInsolubles" }
            , { "NaphthenicAcidByWt", "NaphthenicAcidByWt" }
            , { "NaphthenicAcidByVol", "NaphthenicAcidByVol" }
            , { "SaturatesByVol", "SaturatesByVol" }
            , { "SaturatesByWt", "SaturatesByWt" }
            , { "ResinsByVol", "ResinsByVol" }
            , { "ResinsByWt", "ResinsByWt" }
            , { "Gross Heating Value", "GrossHeatingValue" }
            , { "Net Heating Value", "NetHeatingValue" }
            , { "Oxygen Content", "OxygenContent" }
            , { "Oxygenate Content", "OxygenateContent" }
            , { "nC7InsolublesByWt", "nC7InsolublesByWt" }
            , { "BariumByWt", "BariumByWt" }
            , { "SeleniumByWt", "SeleniumByWt" }
            , { "SiliconByWt", "SiliconByWt" }
        };
    }
}
