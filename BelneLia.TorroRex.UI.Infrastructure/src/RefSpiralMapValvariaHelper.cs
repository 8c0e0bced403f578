/*
 * Translates component keys, property keys, bulk property names, blending methods, dimension types
 * and unit labels from SPIRAL XML into the strings VALVARIA expects. Every member is static, each
 * lookup stands alone and no method writes any field, so no call order is needed. The switch-based
 * and if-based methods return an empty string for any input they don't recognise, including null.
 * The two dictionary-based methods throw on an unknown key instead. Callers therefore test the
 * first kind for an empty result but must pass only known keys to the second.
 */
using System;
using System.Collections.Generic;
using StringResources = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource;

namespace BelneLia.TorroRex.UI.Infrastructure {
    /// <summary>
    /// helper class for mapping SPIRAL XML to VALVARIA values
    /// </summary>
    public class RefSpiralMapValvariaHelper {

        /// <summary>
        /// Names of three component groups; as a static array, the same instance is seen by all
        /// code that reads it.
        /// </summary>
        public static string[] Group2Table = { "Light Ends", "Distillates", "Naphtha Components" };
        /// <summary>
        /// "Crude Water Content" is the only name MapBulkPropertyName2ValvariaPureCom turns into a
        /// component ("WATER"). It has no case in MapBulkPropertyName2Valvaria, so that method
        /// gives an empty string for it.
        /// </summary>
        public static string[] BulkPropExecptions = { "Crude Water Content" };

        /// <summary>
        /// Keyed by SPIRAL blending method names, with values read from the localization resources
        /// once, when the type is first initialized. "Do not blend" is a real key mapped to an
        /// empty string, so MapBulkBlendingMethod2Valvaria returns empty for it rather than
        /// throwing.
        /// </summary>
        static Dictionary<string, string> BulkBlendingMethodMaps = new Dictionary<string, string>()
        {
            {"Mass", StringResources.TextMassBasis},
            {"Volume", StringResources.TextVolumeBasis},
            {"Pour Point Blending", StringResources.TextVolumeBlend},
            {"Do not blend", string.Empty}
        };

        /// <summary>
        /// Looked up by exact key; "Dimensionless" maps to null, not empty, so callers must handle
        /// both. Note that "ppmMass" maps to "Mass", like "MassConc".
        /// </summary>
        static Dictionary<string, string> BulkDimensionTypeMaps = new Dictionary<string, string>()
        {
            {"Temperature", "Temperature"},
            {"KinViscosity", "Kinematic Visc."},
            {"Acidity", "Acidity"},
            {"MassConc", "Mass"},
            {"ppmMass", "Mass"},
            {"VolConc", "Volume"},
            {"Dimensionless", null}
        };

        /// <summary>
        /// Exact, case-sensitive match of a numeric key held as a string; for example "511" gives
        /// "PROPANE". Unlisted keys and null fall through every case and give an empty string.
        /// </summary>
        public static string MapQualifierKey2ValvariaPureCom(string compKey) {
            string pureComp = string.Empty;
            switch (compKey) {
                case "507":
                    pureComp = "ETHANE";
                    break;
                case "509":
                    pureComp = "HYDROGEN-SULFIDE";
                    break;
                case "511":
                    pureComp = "PROPANE";
                    break;
                case "512":
                    pureComp = "ISOBUTANE";
                    break;
                case "516":
                    pureComp = "N-BUTANE";
                    break;
                case "519":
                    pureComp = "ISOPENTANE";
                    break;
                case "522":
                    pureComp = "N-PENTANE";
                    break;
                case "523":
                    pureComp = "CYCLOPENTANE";
                    break;
                case "526":
                    pureComp = "BENZENE";
                    break;
                case "562":
                    pureComp = "C7-ISOPARAFFINS";
                    break;
                case "568":
                    pureComp = "C7-NPARAFFINS";
                    break;
                case "529":
                    pureComp = "C7-NAPHTHENES";
                    break;
                case "530":
                    pureComp = "TOLUENE";
                    break;
                case "563":
                    pureComp = "C8-ISOPARAFFINS";
                    break;
                case "569":
                    pureComp = "C8-NPARAFFINS";
                    break;
                case "533":
                    pureComp = "C8-NAPHTHENES";
                    break;
                // From here on the names mix two spellings, such as "8-CARBON-AROMATICS" beside
                // "C8-NAPHTHENES". Each is returned exactly as written, so callers comparing
                // results must use the same spelling.
                case "534":                  
                    pureComp = "8-CARBON-AROMATICS";
                    break;
                case "564":                       
                    pureComp = "9-CARBON-ISOPARAFFINS";
                    break;
                case "570":
                    pureComp = "C9-NPARAFFINS";
                    break;
                case "537":
                    pureComp = "C9-NAPHTHENES";
                    break;
                case "538":
                    pureComp = "9-CARBON-AROMATICS";
                    break;
                case "565":
                    pureComp = "10-CARBON-ISOPARAFFINS";
                    break;
                case "571":
                    pureComp = "C10-NPARAFFINS";
                    break;
                case "541":
                    pureComp = "C10-NAPHTHENES";
                    break;
                case "542":
                    pureComp = "10-CARBON-AROMATICS";
                    break;
                case "566":
                    pureComp = "11-CARBON-ISOPARAFFINS";
                    break;
                case "546":
                    pureComp = "11-CARBON-AROMATICS";
                    break;
                // "1056" leaves pureComp empty, giving the same result as an unlisted key, even
                // though MapPropertyKey2ValvariaPropName maps this key to "CutYieldByWt".
                case "1056":
                    break;

            }
            return pureComp;
        }

        /// <summary>
        /// Maps a SPIRAL property key to a VALVARIA property name by exact string match; for
        /// example "1512" gives "SulfurByWt". Unlisted keys and null give an empty string.
        /// </summary>
        public static string MapPropertyKey2ValvariaPropName(string propKey) {
            string propName = string.Empty;
            switch (propKey) {
                case "1064":
                    propName = "RONClear";
                    break;
                case "1065":
                    propName = "MONClear";
                    break;
                case "1051":
                    propName = "KinematicViscosity";
                    break;
                case "6538":
                    propName = "RefractIdx";
                    break;
                case "1056":
                    propName = "CutYieldByWt";
                    break;
                case "1503":
                    propName = "StdLiquidDensity";
                    break;
                case "1531":
                    propName = "isoParaffinsByVol";
                    break;
                case "6526":
                    propName = "ParaffinsByVol";
                    break;
                case "1504":
                    propName = "AromByVol";
                    break;
                case "1505":
                    propName = "NaphthenesByVol";
                    break;
                case "1518":
                    propName = "AnilinePoint";
                    break;
                case "1512":
                    propName = "SulfurByWt";
                    break;
                case "1530":
                    propName = "MercaptanSulfurByWt";
                    break;
                case "1538":
                    propName = "TotalAcidNumber";
                    break;
                case "1515":
                    propName = "FreezePoint";
                    break;
                case "1006":
                    propName = "CetaneIndex";
                    break;
                case "1042":
                    propName = "SmokePt";
                    break;
                case "1513":
                    propName = "PourPoint";
                    break;
                case "1514":
                    propName = "CloudPoint";
                    break;
                case "1520":
                    propName = "NitrogenByWt";
                    break;
                case "1535":
                    propName = "BasicNitrogenByWt";
                    break;
                case "1540":
                    propName = "WaxContent";
                    break;
                case "1003":
                    propName = "AsphalteneByWt";
                    break;
                case "1521":
                    propName = "ConradsonCarbonByWt";
                    break;
                case "1522":
                    propName = "NickelByWt";
                    break;
                case "1523":
                    propName = "VanadiumByWt";
                    break;
                case "1541":
                    propName = "CopperByWt";
                    break;
                case "1542":
                    propName = "IronByWt";
                    break;
                case "1525":
                    propName = "SodiumByWt";
                    break;
                case "1526":
                    propName = "OlefinsByVol";
                    break;
            }
            return propName;
        }

        /// <summary>
        /// Only the exact, case-sensitive name "Crude Water Content" yields a component, "WATER".
        /// Every other name, including null, gives an empty string.
        /// </summary>
        public static string MapBulkPropertyName2ValvariaPureCom(string bulkName) {
            string pureCom = string.Empty;
            if (bulkName == "Crude Water Content") {
                pureCom = "WATER";
            }
            return pureCom;
        }

        /// <summary>
        /// Several names collapse to one property. "Crude SG" and "Crude API" both give
        /// "StdLiquidDensity", and the three viscosity names all give "KinematicViscosity", so the
        /// result alone no longer says which measurement it came from. Unlisted names, such as
        /// "Crude Water Content", give an empty string.
        /// </summary>
        public static string MapBulkPropertyName2Valvaria(string bulkName) {
            string bulkprop = string.Empty;
            switch(bulkName)
            {
                case "Crude Sulfur":
                    bulkprop = "SulfurByWt";
                    break;
                case "Crude SG":
                    bulkprop = "StdLiquidDensity";
                    break;
                case "Crude API":
                    bulkprop = "StdLiquidDensity";
                    break;
                case "Crude Viscosity 20":
                    bulkprop = "KinematicViscosity";
                    break;
                case "Crude Viscosity 30":
                    bulkprop = "KinematicViscosity";
                    break;
                case "Crude Viscosity 40":
                    bulkprop = "KinematicViscosity";
                    break;
                case "Crude Pour Point":
                    bulkprop = "PourPoint";
                    break;
                case "Crude Acidity":
                    bulkprop = "TotalAcidNumber";
                    break;
                case "Crude Concarbon":
                    bulkprop = "ConradsonCarbonByWt";
                    break;
                case "Crude Asphaltenes":
                    bulkprop = "AsphalteneByWt";
                    break;
                case "Crude Vanadium":
                    bulkprop = "VanadiumByWt";
                    break;
                case "Crude Nickel":
                    bulkprop = "NickelByWt";
                    break;
                case "Crude Salt Content":
                    bulkprop = "SaltByWt";
                    break;
            }
            return bulkprop;
        }


        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a name outside the four keys and
        /// ArgumentNullException for null, unlike the switch-based mappers, which return empty.
        /// </summary>
        public static string MapBulkBlendingMethod2Valvaria(string blendmethod) {
            return BulkBlendingMethodMaps[blendmethod];
        }

        /// <summary>
        /// Throws for unknown or null keys just as MapBulkBlendingMethod2Valvaria does, so a null
        /// result here always means the key was found.
        /// </summary>
        public static string MapBulkDimensionType2Valvaria(string bulkDim) {
                return BulkDimensionTypeMaps[bulkDim];
        }

        /// <summary>
        /// Exact, case-sensitive match on the SPIRAL unit label. Most labels pass through
        /// unchanged, but the weight and volume forms merge: "wt %" and "vol %" both become "%",
        /// and "ppmwt" and "ppmvol" both become "ppm", so the returned unit does not carry the
        /// basis. Any other label, or null, gives an empty string.
        /// </summary>
        public static string GetMappedVALVARIAUnit(string spiralXmlUnit ) {
            switch (spiralXmlUnit) { 
                //Major units
                case "cSt": return "cSt";
                case "mg KOH/g": return "mg KOH/g";
                case "C": return "C";
                case "wt %": case "vol %": return "%";
                case "ppmwt": case "ppmvol": return "ppm";    
                case "mm": return "mm";            
                default: return String.Empty; 
            }
        }

        /// <summary>
        /// True only for key "1526", which MapPropertyKey2ValvariaPropName maps to "OlefinsByVol".
        /// Every other key, including null, gives false.
        /// </summary>
        public static bool IsSpecialProperty(string key) {
            if(key == "1526")
                return true;

            return false;
        }

    }

}
