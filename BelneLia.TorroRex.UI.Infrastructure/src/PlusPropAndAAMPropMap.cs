/*
 * Provides a static lookup from short upper-case property codes, such as "KVISC" or "TOTAL-N2", to
 * property names of the kind also used as values in HysysPropAndAAMPropMap, such as
 * "KinematicViscosity" and "NitrogenByWt".
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    
    public class PlusPropAndAAMPropMap
    {
        
        /// <summary>
        /// Lookups are ordinal and case-sensitive, so "kvisc" is not found; the indexer throws
        /// KeyNotFoundException for an absent code, while TryGetValue returns false. Each value
        /// appears only once in this map.
        /// </summary>
        public static Dictionary<string, string> PlusPropAndAAMPropMapDic = new Dictionary<string, string>
        {
            {"ANILPT", "AnilinePoint"}
            ,{"AROMATIC", "AromByWt"}
            ,{"ASPHALTE", "AsphalteneByWt"}
            ,{"BASIC-N2", "BasicNitrogenByWt"}
            ,{"BROMINE", "BromineNumber"}
            ,{"CARBON", "CarbonByWt"}
            ,{"CETANE", "CetaneNumber"}
            ,{"CLOUDPT", "CloudPoint"}
            ,{"COCARBON", "ConradsonCarbonByWt"}
            ,{"FLASHPT", "FlashPoint"}
            ,{"FREEZEPT", "FreezePoint"}
            ,{"HYDROGEN", "HydrogenByWt"}
            ,{"IRON", "IronByWt"}
            ,{"KVISC", "KinematicViscosity"}
            ,{"LUMI-NO", "LuminometerNumber"}
            ,{"MERCAPTA", "MercaptanSulfurByWt"}
            ,{"METAL", "MetalByWt"}
            ,{"MOC-NO", "MONClear"}
            ,{"NAPHTHEN", "NaphthenesByWt"}
            ,{"NICKEL", "NickelByWt"}
            ,{"OLEFIN", "OlefinsByWt"}
            ,{"OXYGEN", "OxygenContent"}
            ,{"PARAFFIN", "ParaffinsByWt"}
            ,{"POURPT", "PourPoint"}
            ,{"REFINDEX", "RefractIdx"}
            ,{"ROC-NO", "RONClear"}
            ,{"RVP", "RVP"}
            ,{"SMOKEPT", "SmokePt"}
            ,{"SULFUR", "SulfurByWt"}
            ,{"TOTAL-N2", "NitrogenByWt"}
            ,{"VANADIUM", "VanadiumByWt"}
        };

    }

    
}
