using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// HelpId Map class of Properties Name to HelpId
    /// </summary>
    public class VALVARIAPropertyHelpIdMap
    {
        /// <summary>
        /// The map below is static and built when the type is first used, so this constructor is
        /// never needed to read it. The map is built through Dictionary.Add, so a repeated key
        /// throws when the type is first used and leaves the map unusable. Keys are case-sensitive
        /// and some contain spaces or symbols ("Watson K", "N+2A"), so lookups must pass the exact
        /// text. Many keys share one help id, for example every "...ByWt" contaminant maps to
        /// "353". The field is public and mutable, so any caller can change the map for the whole
        /// process.
        /// </summary>
        public VALVARIAPropertyHelpIdMap() { }

        #region Properties name and HelpId Map

        /// <summary>
        /// Properties name and HelpID map
        /// </summary>
        public static Dictionary<string, string> PropNameAndHelpIdMapDic = new Dictionary<string, string>()
            {
               //  Yield
                {"CutYieldByWt", "537"},                // Yields -- Cut Yield
                {"CutYieldByVol", "537"},
                {"CutYieldByMol", "537"},

                // Cut Distillation
                {"CentroidBoilTemp", "224"},            // Physical & Transport -- Centroid Boiling Temperature

                // Cut Profile
                {"StdLiquidDensity", "226"},            // Physical & Transport -- Standard Liquid Density
                {"DynamicViscosity", "231"},            // Physical & Transport -- Dynamic Viscosity
                {"KinematicViscosity", "231"},          // Physical & Transport -- Kinetic Viscosity

                // Cut GC Profile
                {"MONClear", "239"},                    // GC Properties -- Motor Octane Number (Clear)
                {"DONClear", "240"},                    // GC Properties -- Motor Diesel Octane Number (Clear)       
                {"RONLeaded", "241"},                   // GC Properties -- Research Octane Number (Leaded)
                {"MONLeaded", "242"},                   // GC Properties -- Motor Octane Number (Leaded)
                {"DONLeaded", "243"},                   // GC Properties -- Motor Diesel Octane Number (Leaded)
                {"CetaneNumber", "244"},                // GC Properties -- Cetane Number
                {"SmokePt", "245"},                     // GC Properties -- Smoke Point
                {"LuminometerNumber", "246"},           // GC Properties -- Luminometer Number
                {"ViscosityIndex", "248"},              // GC Properties -- Viscosity Index
                {"RVPIndex", "249"},                    // GC Properties -- RVP Index
                {"AromByVol", "251"},                   // GC Properties -- Aromatics By Volume
                {"NaphthenesByVol", "253"},             // GC Properties -- Naphthenes By Volume
                {"AromByWt", "252"},                    // GC Properties -- Aromatics By Weight
                {"NaphthenesByWt", "254"},              // GC Properties -- Naphthenes By Weight
                {"ParaffinsByWt", "255"},               // GC Properties -- Paraffins By Weight
                {"ParaffinsByVol", "256"},              // GC Properties -- Paraffins By Volume
                {"SaturatesByVol", "257"},              // GC Properties -- Total Saturates By Volume
                {"SaturatesByWt", "258"},               // GC Properties -- Total Saturates By Weight
                {"ResinsByVol", "259"},                 // GC Properties -- Resins By Volume
                {"CarbonByWt", "260"},                  // GC Properties -- Carbon By Weight
                {"ResinsByWt", "261"},                  // GC Properties -- Resins By Weight

                // Cut Index
                {"CloudPointIndex", "262"},             // Index -- Cloud Point Index
                {"PourPointIndex", "263"},              // Index -- Pour Point Index
                {"FlashPointIndex", "264"},             // Index -- Flash Point Index
                {"DieselIndex", "265"},                 // Index -- Diesel Index
                {"PenetrationIndex", "266"},            // Index -- Penetration Index
                {"RefractIdx", "267"},                  // Index -- Refraction Index
                {"CetaneIndex", "268"},                 // Index -- Cetane Index
                {"SmokePointIndex", "269"},             // Index -- Smoke Point Index
                {"FreezePointIndex", "270"},            // Index -- Freeze Point Index

                // Cut Cold Property
                {"FreezePoint", "302"},                 // Cold Properties -- Freeze Point
                {"PourPoint", "272"},                   // Cold Properties -- Pour Point
                {"CloudPoint", "273"},                  // Cold Properties -- Cloud Point

                // Cut Blending Profile
                    // Other
                {"SofteningPoint", "275"},              // Other -- Softening Point
                {"Penetration", "276"},                 // Other -- Penetration
                {"FlashPoint", "278"},                  // Other -- Flash Point
                {"TVP", "279"},                         // Other -- True Vapor Pressure

                    // Physical & Transport
                {"LiquidDensity", "528"},               // -- Liquid Density

                    // GC properties
                {"RONClear", "309"},                    // -- Research Octane Number (Clear)

                    // Other
                {"StdGasDensity", "536"},               // -- Standard Gas Density 

                    // Physical & Transport
                {"AnilinePoint", "351"},                // -- Aniline Point
                {"RVP", "181"},                         // -- RVP

                    // Physical & Transport
                {"MolecularWeight", "227"},             // -- Molecular Weight
                {"SpecificVolume", "228"},               // -- Specific Volume

                // Molecular Type Profile
                {"isoParaffinsByWt", "531"},            // User Defined -- isoParaffinsByWt
                {"isoParaffinsByVol", "531"},           // User Defined -- isoParaffinsByVol
                {"NaphthalenesByVol", "531"},           // User Defined -- NaphthalenesByVol
                {"NaphthalenesByWt", "531"},            // User Defined -- NaphthalenesByWt
                {"nParaffinsByVol", "531"},             // User Defined -- nParaffinsByVol
                {"nParaffinsByWt", "531"},              // User Defined -- nParaffinsByWt
                {"OlefinsByVol", "531"},                // User Defined -- OlefinsByVol
                {"OlefinsByWt", "531"},                 // User Defined -- OlefinsByWt

                // Molecular Characterization Profile
                {"HydrogenByWt", "294"},                // Molecular Characterization -- Hydrogen By Weight
                {"CtoHRatioByWt", "295"},               // Molecular Characterization -- Carbon/Hydrogen Ratio By Weight
                {"ThiophenesByVol", "296"},             // Molecular Characterization -- Thiophenes By Volume
                {"ThiophenesByWt", "297"},              // Molecular Characterization -- Thiophenes By Weight

                // Cut Blending Profile
                {"BromineNumber", "350"},               // Required -- Bromine Number
                {"C5Mass", "350"},                      // Required -- C5 bwt debut
                {"C5Vol", "350"},                       // Required -- C5 Volume Fraction
                {"Color", "350"},                       // Required -- Saybolt Color Units and Saybolt Color Rating
                {"CuStripCorrosion", "350"},            // Required -- Copper strip Corrosion
                {"GrossHeatingValue", "350"},           // Required -- Gross Heating Value
                {"NetHeatingValue", "350"},             // Required -- Lower Heating Value
                {"TotalAcidNumber", "350"},             // Required -- Total Acid Number
                {"Watson K", "529"},                    // Required -- Watson K  
                {"WaxContent", "350"},                  // Required -- Wax Content

                {"AnilineGravityProduct", "352"},       // Contaminants -- Aniline gravity product
                {"RamsCarbonResidueByWt", "353"},       // Contaminants -- Ramsbottom carbon residue
                {"CopperByWt", "353"},                  // Contaminants -- copper by weight
                {"VanadiumByWt", "353"},                // Contaminants -- vanadium by weight
                {"NaClByWt", "353"},                    // Contaminants -- NaCl by weight
                {"NaphthenicAcidByVol", "353"},         // Contaminants -- Naphthenic acid by volume
                {"NaphthenicAcidByWt", "353"},          // Contaminants -- Naphthenic acid by weight
                {"nC5InsolublesByWt", "353"},           // Contaminants -- nC5 insolubles
                {"nC7ByWt", "353"},                     // Contaminants -- nC7 insolubles
                {"NickelByWt", "353"},                  // Contaminants -- nickel by weight
                {"NitrogenByWt", "353"},                // Contaminants -- nitrogen by weight
                {"SaltByWt", "353"},                    // Contaminants -- salt by weight
                {"SodiumByWt", "353"},                  // Contaminants -- sodium by weight
                {"SulfideByWt", "353"},                 // Contaminants -- sulfide by weight
                {"SulfurByWt", "353"},                  // Contaminants -- sulfur by weight
                {"TinByWt", "353"},                     // Contaminants -- tin by weight
                {"ZincByWt", "353"},                    // Contaminants -- zinc by weight

                {"AluminiumByWt", "353"},               // Required -- Aluminium by weight
                {"ArsenicByWt", "353"},                 // Required -- Arsenic by weight
                {"AshByWt", "353"},                     // Required -- Ash by weight
                {"AsphalteneByWt", "353"},              // Contaminants -- Asphalt by weight
                {"BasicNitrogenByWt", "353"},           // Contaminants -- Basic nitrogen by weight
                {"CadmiumByWt", "353"},                 // Contaminants -- Cadmium by weight
                {"ChloridesByWt", "353"},               // Contaminants -- Chlorides by weight
                {"ChromiumByWt", "353"},                // Required -- Chromium by weight
                {"ConradsonCarbonByWt", "353"},         // Required -- Conradson carbon by weight
                {"GumByWt", "353"},                     // Contaminants -- Gum by weight
                {"IronByWt", "353"},                    // Contaminants -- Iron by weight
                {"LeadByWt", "353"},                    // Required -- Lead by weight
                {"MagnesiumByWt", "353"},               // Required -- Magnesium by weight
                {"MercaptanSulfurByWt", "353"},         // Required -- Mercaptan Sulfur by weight
                {"MercuryByWt", "353"},                 // Contaminants -- Mercury by weight
                {"MetalByWt", "353"},                   // Contaminants -- Metal by weight
                {"MicroCarbonResidueByWt", "353"},      // Contaminants -- Microcarbon residue by weight
                {"MolybdenumByWt", "353"},              // Contaminants -- Molybdenum by weight
                {"MudByWt", "353"},                     // Contaminants -- Mud by weight

                {"ColdFilterPlugPoint", "353"},         // Cold Properties -- Cold filter plug point 

                // GC Properties
                {"AromaticityFactor", "354"},           // Volumetric aromaticity factor
                {"N+2A", "355"},                        // Volumetric naphtino-aromatic shift factor
                {"N+A", "356"},                         // Volumetric parafino-naphthenic shift factor
                {"VABP", "357"},                        // Volume average boiling point
                {"WABP", "358"},                        // Weight average boiling point

                // Molecular Type Profile
                    // User Defined
                {"DiAromByVol", "531"},                 // User Defined -- Diaromatics by volume fraction
                {"DiAromByWt", "531"},                  // User Defined -- Diaromatics by weight fraction
                {"MonoAromByVol", "353"},               // Contaminants -- Monoaromatics by volume fraction
                {"MonoAromByWt", "353"},                // Contaminants -- Monoaromatics by weight fraction
                {"PolyAromByVol", "531"},               // User Defined -- Polyaromatics by volume fraction
                {"PolyAromByWt", "531"},                // User Defined -- Polyaromatics by weight fraction
                {"PValue", "350"},                      // Required -- P value
                {"TriAromByVol", "531"},                // User Defined -- Triaromatics by volume fraction
                {"TriAromByWt", "531"},                 // User Defined -- Triaromatics by weight fraction

                // Molecular Characterization Profile
                {"Arom-1RingByWt", "461"},              // Molecular Characterization -- Aromatic by Ring Number by weight fraction
                {"Arom-2RingByWt", "462"},              // Molecular Characterization -- Aromatic by Ring Number by weight fraction
                {"Arom-3RingByWt", "463"},              // Molecular Characterization -- Aromatic by Ring Number by weight fraction
                {"Arom-4RingByWt", "464"},              // Molecular Characterization -- Aromatic by Ring Number by weight fraction
                {"Arom-4+RingByWt", "465"},             // Molecular Characterization -- Aromatic by Ring Number by weight fraction
                {"Naphthenes-1RingByWt", "466"},        // Molecular Characterization -- Naphthenes by Ring Number by weight fraction
                {"Naphthenes-2RingByWt", "467"},        // Molecular Characterization -- Naphthenes by Ring Number by weight fraction
                {"Naphthenes-3RingByWt", "468"},        // Molecular Characterization -- Naphthenes by Ring Number by weight fraction
                {"Naphthenes-4RingByWt", "469"},        // Molecular Characterization -- Naphthenes by Ring Number by weight fraction
                {"Naphthenes-4+RingByWt", "470"},       // Molecular Characterization -- Naphthenes by Ring Number by weight fraction

                {"HydroArom-1A1NByWt", "471"},          // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-1A2NByWt", "472"},          // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-1A3NByWt", "473"},          // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-Naphthalene1NByWt", "474"}, // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-FluoreneByWt", "475"},      // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-2A2NByWt", "476"},          // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-3A1NByWt", "477"},          // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-1A3+NByWt", "478"},         // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-2A2+NByWt", "479"},         // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-3A1+NByWt", "480"},         // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction
                {"HydroArom-3+AByWt", "481"},           // Molecular Characterization -- Hydroaromatics by Ring Type by weight fraction

                {"NeutralNitrogen-0A0NByWt", "482"},    // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-1AByWt", "483"},      // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-2AByWt", "484"},      // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-3AByWt", "485"},      // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-1NByWt", "486"},      // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-2NByWt", "487"},      // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-3NByWt", "488"},      // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-1A1NByWt", "489"},    // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-2A1NByWt", "490"},    // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-1A2NByWt", "491"},    // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-2A1+NByWt", "492"},    // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-1A2+NByWt", "493"},    // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-3+AByWt", "494"},      // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction
                {"NeutralNitrogen-0A3+NByWt", "495"},    // Molecular Characterization -- Neutral Nitrogen by Ring Type by weight fraction

                {"BasicNitrogenRing-0A0NByWt", "496"},  // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-1NByWt", "497"},    // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-1AByWt", "498"},    // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-1A1NByWt", "499"},  // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-2AByWt", "500"},    // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-2NByWt", "501"},    // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-2A1NByWt", "502"},  // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-1A2NByWt", "503"},  // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-3AByWt", "504"},    // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-3NByWt", "505"},    // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-2A1+NByWt", "506"}, // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-1A2+NByWt", "507"}, // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-3+AByWt", "508"},    // Molecular Characterization -- Basic N by Ring Type by weight fraction
                {"BasicNitrogenRing-0A3+NByWt", "509"}, // Molecular Characterization -- Basic N by Ring Type by weight fraction

                {"Thiophenes-0A0NByWt", "510"},         // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-1AByWt", "511"},           // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-1NByWt", "512"},           // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-1A1NByWt", "513"},         // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-2AByWt", "514"},           // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-2NByWt", "515"},           // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-2A1NByWt", "516"},         // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-1A2NByWt", "517"},         // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-3AByWt", "518"},           // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-3NByWt", "519"},           // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-1A2+NByWt", "520"},        // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-2A1+NByWt", "521"},        // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-3+AByWt", "522"},          // Molecular Characterization -- Thiophenes by Ring Type by weight fraction
                {"Thiophenes-0A3+NByWt", "523"},        // Molecular Characterization -- Thiophenes by Ring Type by weight fraction

                {"AromaticCarbon_Ca", "524"},           // Molecular Characterization -- Carbon Type
                {"NaphthenicCarbon_Cn", "525"},         // Molecular Characterization -- Carbon Type

                {"C13-NMR-AromaticCarbon_Ca", "561"},               // Molecular Characterization -- C13 NMR Carbon Type
                {"C13-NMR-IsoparaffinicCarbon_Cip", "562"},         // Molecular Characterization -- C13 NMR Carbon Type
                {"C13-NMR-NaphthenicCarbon_Cn", "563"},             // Molecular Characterization -- C13 NMR Carbon Type
                {"C13-NMR-NparaffinicCarbon_Cnp", "564"},           // Molecular Characterization -- C13 NMR Carbon Type
                {"C13-NMR-ParaffinicCarbon_Ctp", "565"},            // Molecular Characterization -- C13 NMR Carbon Type
            };

        #endregion
    }

    /// <summary>
    /// HelpId Map class of Plot Names to HelpId
    /// </summary>
    public class VALVARIAPlotHelpIdMap
    {
        /// <summary>
        /// The map below is static, so this constructor is never needed to read it. Keys are view
        /// model type names as plain strings, so renaming a view model class breaks its lookup
        /// without a compile error. A repeated key throws when the type is first used. Two plots
        /// share "387".
        /// </summary>
        public VALVARIAPlotHelpIdMap() { }

        #region Plots name and HelpId Map
        /// <summary>
        /// Plots name and HelpId Map
        /// </summary>
        public static Dictionary<string, string> PlotNameAndHelpIdMapDic = new Dictionary<string, string>()
            {
                //Help Of Cut Plots
                {"VALVARIACutYieldPlotViewModel", "551362"},        // Cut Yield HelpId
                {"VALVARIACutDistillationPlotViewModel", "551363"}, // Cut Distillation HelpId
                {"VALVARIAPropertyProfileViewModel", "551364"},     // Cut Profile HelpId
                {"VALVARIACutViscosityPlotViewModel", "551366"},    // Cut Viscosity HelpId
                {"VALVARIAViscosityTemperaturePlotViewModel","551365"},// Cut Tpro HelpId
                {"AFAMPNAPlotViewModel","551367"},          // Cut PNA HelpId
                {"AFAMMCSegmentProbabilityPlotViewModel","98"},          // Model Calibration
                {"AFAMMCMolDistPlotViewModel","332"},                   // Molecular Distribution
                {"AFAMMCMolDistResultPlotViewModel","333"},             // Molecular Distribution Result
                {"AFAMMCPNAPlotViewModel","387"},                       // Molecular Characterization PNA 
                {"AFAMMCPropertyProfilePlotViewModel","334"},           // Property Profile
                {"AFAMMCResidualPlotViewModel","387"},                  // Molecular Characterization PNA
            };
        #endregion
    }


}
