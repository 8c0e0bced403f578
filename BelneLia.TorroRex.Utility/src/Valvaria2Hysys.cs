/*
 * Holds the names and helpers used to write assay data as the simulator's crude XML. It has the
 * element and declaration strings, a table from internal property names to the simulator's
 * property names, and functions that turn a property instance's unit, value and parameter into
 * text. Some static state is shared by every caller: UnityContainer must be assigned before
 * temperature units can be resolved, LibraryAssays is a settable list, and PropertyMap is built on
 * first read and then reused. In the formatting helpers, the instance's UnitDimension, UnitValue
 * and ParameterUnitValue choose the unit each number is converted into, and doubles are printed
 * with the invariant culture.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.GridControls;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// String keys and mapping helpers for writing assays in the simulator's crude format.
    /// </summary>
    public class Valvaria2Hysys
    {
        #region XML string const
        /// <summary>
        /// These are values for the XML declaration. A standalone value of "yes" tells an XML
        /// reader that the document does not depend on external markup declarations.
        /// </summary>
        public const string XmlVersion = "1.0";
        /// <summary>
        /// The encoding must match whatever writer emits the declaration, or the non-ASCII text
        /// will be misread.
        /// </summary>
        public const string XmlEncoding = "Windows-1252";
        public const string XmlStandAlone = "yes";
        /// <summary>
        /// These are element and attribute names for the crude document. XML names are
        /// case-sensitive, so changing any spelling here changes what a reader of the written file
        /// must match.
        /// </summary>
        public const string Crudes = "Crudes";
        public const string Crude = "Crude";
        public const string Name = "Name";
        public const string AssayID = "AssayID";
        public const string Country = "Country";
        public const string Region = "Region";
        public const string Unit = "Unit";
        public const string Value = "Value";
        public const string ParameterUnit = "ParameterUnit";
        public const string ParameterValue = "ParameterValue";
        public const string Ltend = "Ltend";
        public const string Cut = "Cut";
        public const string P = "P";
        public const string IBP = "IBP";
        public const string EBP = "EBP";
        public const string Yield = "Yield";
        #endregion
        #region Property Name const
        /// <summary>
        /// These are the keys of PropertyMap. The dictionary uses the default ordinal string
        /// comparison, so a property name that differs from the key only in case is not found.
        /// GetHysysPropertyUnit also reads the "Wt" or "Vol" ending of a property name, so these
        /// endings affect the unit labels too.
        /// </summary>
        public const string valvariaStdLiquidDensity = "StdLiquidDensity";
        public const string valvariaSulfurByWt = "SulfurByWt";
        public const string valvariaNitrogenByWt = "NitrogenByWt";
        public const string valvariaBasicNitrogenByWt = "BasicNitrogenByWt";
        public const string valvariaConradsonCarbonByWt = "ConradsonCarbonByWt";
        public const string valvariaRamsCarbonResidueByWt = "RamsCarbonResidueByWt";
        public const string valvariaArsenicByWt = "ArsenicByWt";
        public const string valvariaCadmiumByWt = "CadmiumByWt";
        public const string valvariaMercuryByWt = "MercuryByWt";
        public const string valvariaGrossHeatingValue = "GrossHeatingValue";
        public const string valvariaNetHeatingValue = "NetHeatingValue";

        /// <summary>
        /// The key is the string value and not the constant's identifier, so this entry matches a
        /// property named AsphalteneByWt.
        /// </summary>
        public const string valvariaAsphalten = "AsphalteneByWt";
        public const string valvariaNickelByWt = "NickelByWt";
        public const string valvariaVanadiumByWt = "VanadiumByWt";
        public const string valvariaIronByWt = "IronByWt";
        public const string valvariaSodiumByWt = "SodiumByWt";
        public const string valvariaCopperByWt = "CopperByWt";
        public const string valvariaRONClear = "RONClear";
        public const string valvariaRONLeaded = "RONLeaded";
        public const string valvariaMONClear = "MONClear";
        public const string valvariaMONLeaded = "MONLeaded";
        public const string valvariaCetaneNumber = "CetaneNumber";
        public const string valvariaParaffinsByVol = "ParaffinsByVol";
        public const string valvariaOlefinsByVol = "OlefinsByVol";
        public const string valvariaNaphthenesByVol = "NaphthenesByVol";
        public const string valvariaAromByVol = "AromByVol";
        public const string valvariaParaffinsByWt = "ParaffinsByWt";
        public const string valvariaOlefinsByWt = "OlefinsByWt";
        public const string valvariaNaphthenesByWt = "NaphthenesByWt";
        public const string valvariaAromByWt = "AromByWt";
        public const string valvariaFlashPoint = "FlashPoint";
        public const string valvariaRVP = "RVP";
        public const string valvariaCloudPoint = "CloudPoint";
        public const string valvariaPourPoint = "PourPoint";
        public const string valvariaFreezePoint = "FreezePoint";
        public const string valvariaSmokePt = "SmokePt";
        public const string valvariaKinematicViscosity = "KinematicViscosity";
        /// <summary>
        /// The key text is TotalAcidNumber even though the constant is named for acidity.
        /// PropertyMap maps that text to the simulator's Acidity.
        /// </summary>
        public const string valvariaAcidity = "TotalAcidNumber";
        public const string valvariaAnilinePoint = "AnilinePoint";
        public const string valvariaCtoHRatioByWt = "CtoHRatioByWt";
        public const string valvariaHydrogenByWt = "HydrogenByWt";
        public const string valvariaLuminometerNumber = "LuminometerNumber";
        public const string valvariaMercaptanSulfurByWt = "MercaptanSulfurByWt";
        public const string valvariaMolecularWeight = "MolecularWeight";
        public const string valvariaRefractIdx = "RefractIdx";
        public const string valvariaWaxContent = "WaxContent";
        /// <summary>
        /// For C5Mass and C5Vol, the text is the same on both sides of the mapping.
        /// </summary>
        public const string valvariaC5Mass = "C5Mass";
        public const string valvariaC5Vol = "C5Vol";
        #endregion

        #region Hysys Property Name const
        /// <summary>
        /// These are the values of PropertyMap. Some are identical to their key text, such as
        /// CetaneNumber, LuminometerNumber, MolecularWeight, WaxContent, RONLeaded, MONLeaded,
        /// C5Mass and C5Vol. The rest rename the property, for example SulfurByWt becomes Sulfur.
        /// </summary>
        public const string hysysGravity = "Gravity";
        public const string hysysSulfur = "Sulfur";
        public const string hysysNitrogen = "Nitrogen";
        public const string hysysBasicNitrogenContent = "BasicNitrogenContent";
        public const string hysysCon_C = "Con_C";
        public const string hysysAspha = "Aspha";
        public const string hysysNi = "Ni";
        public const string hysysV = "V";
        public const string hysysFe = "Fe";
        public const string hysysSodiumContent = "SodiumContent";
        public const string hysysCopperContent = "CopperContent";
        public const string hysysRON = "RON";
        public const string hysysRONLeaded = "RONLeaded";
        public const string hysysMON = "MON";
        public const string hysysMONLeaded = "MONLeaded";
        public const string hysysCetaneNumber = "CetaneNumber";
        public const string hysysParaffUnitVol = "ParaffUnitVol";
        public const string hysysAssayOlefinsVolPct = "AssayOlefinsVolPct";
        public const string hysysNaphthUnitVol = "NaphthUnitVol";
        public const string hysysAromatUnitVol = "AromatUnitVol";
        public const string hysysParaffUnitWt = "ParaffUnitWt";
        public const string hysysAssayOlefinsWtPct = "AssayOlefinsWtPct";
        public const string hysysNaphthUnitWt = "NaphthUnitWt";
        public const string hysysAromatUnitWt = "AromatUnitWt";
        public const string hysysFlashpt = "Flashpt";
        public const string hysysRvp = "Rvp";
        public const string hysysCloudpt = "Cloudpt";
        public const string hysysPourpt = "Pourpt";
        public const string hysysFreezept = "Freezept";
        public const string hysysSmokpt = "Smokpt";
        public const string hysysVis = "Vis";
        public const string hysysAcidity = "Acidity";
        public const string hysysAnilpt = "Anilpt";
        public const string hysysCtoHRatio = "CtoHRatio";
        public const string hysysHydrogen = "Hydrogen";
        public const string hysysLuminometerNumber = "LuminometerNumber";
        public const string hysysMerc_s = "Merc_s";
        public const string hysysMolecularWeight = "MolecularWeight";
        public const string hysysRef_Idx = "Ref_Idx";
        public const string hysysWaxContent = "WaxContent";
        public const string hysysC5Mass = "C5Mass";
        public const string hysysC5Vol = "C5Vol";
        #endregion
        /// <summary>
        /// This must be set before GetTemperatureUnitValue is called; while it is null, that method
        /// returns null.
        /// </summary>
        public static IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// This resolves the unit table from the container on every call instead of keeping it in a
        /// field, then looks up the "Temperature" dimension and the named unit inside it.
        /// </summary>
        public static IValvariaUnitValue GetTemperatureUnitValue(string unit)
        {
            IValvariaUnitValue uv = null;
            // With no container set, uv stays null and the method returns null without throwing.
            if (UnityContainer != null)
            {
                // Throws if no "Temperature" dimension is registered, and returns whatever
                // FindValue gives for an unknown unit.
                uv = UnityContainer.Resolve<IValvariaUnitTable>().FindDimension("Temperature").FindValue(unit);
            }
            return uv;
        }

        #region Mapping Property Names from VALVARIA to Hysys
        /// <summary>
        /// This stays null until PropertyMap is first read, and after that it holds the one shared
        /// table.
        /// </summary>
        private static Dictionary<string, string> _propertyMap;
        /// <summary>
        /// Built lazily on first access. There is no locking, so concurrent first reads could each
        /// build a map.
        /// </summary>
        public static Dictionary<string, string> PropertyMap
        {
            get
            {
                // The map is filled only on the first read. Later reads skip
                // InitializePropertyMapping and return the same instance.
                if (_propertyMap == null)
                {
                    _propertyMap = new Dictionary<string, string>();
                    // The field is assigned before it is filled. A reader that sees the field
                    // while filling is still under way could find a table that is only partly
                    // built.
                    InitializePropertyMapping(_propertyMap);
                }
                // The returned dictionary is the shared, mutable instance. If a caller adds or
                // removes an entry, every later reader of PropertyMap sees that change.
                return _propertyMap;
            }
        }

        /// <summary>
        /// Maps internal property names to the simulator's names. The ContainsKey guards allow the
        /// method to run on a map that already holds entries without throwing on a duplicate key.
        /// </summary>
        private static void InitializePropertyMapping(Dictionary<string, string> dic)
        {
            // Every block follows the same test-then-add pattern. A property name with no block
            // here is not a key, so the dictionary indexer throws KeyNotFoundException for it,
            // while TryGetValue returns false.
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaStdLiquidDensity))
            {
                // This maps the name only, turning the standard liquid density property into the
                // simulator's Gravity key. Any unit conversion of the value happens in the value
                // helpers below and not here.
                dic.Add(Valvaria2Hysys.valvariaStdLiquidDensity, Valvaria2Hysys.hysysGravity);
            }

            if (!dic.ContainsKey(Valvaria2Hysys.valvariaSulfurByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaSulfurByWt, Valvaria2Hysys.hysysSulfur);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaNitrogenByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaNitrogenByWt, Valvaria2Hysys.hysysNitrogen);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaBasicNitrogenByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaBasicNitrogenByWt, Valvaria2Hysys.hysysBasicNitrogenContent);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaConradsonCarbonByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaConradsonCarbonByWt, Valvaria2Hysys.hysysCon_C);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaAsphalten))
            {
                dic.Add(Valvaria2Hysys.valvariaAsphalten, Valvaria2Hysys.hysysAspha);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaNickelByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaNickelByWt, Valvaria2Hysys.hysysNi);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaVanadiumByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaVanadiumByWt, Valvaria2Hysys.hysysV);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaIronByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaIronByWt, Valvaria2Hysys.hysysFe);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaSodiumByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaSodiumByWt, Valvaria2Hysys.hysysSodiumContent);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaCopperByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaCopperByWt, Valvaria2Hysys.hysysCopperContent);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaRONClear))
            {
                // The clear octane numbers map to the plain RON and MON keys, while the leaded
                // variants keep their suffix on the simulator side.
                dic.Add(Valvaria2Hysys.valvariaRONClear, Valvaria2Hysys.hysysRON);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaRONLeaded))
            {
                dic.Add(Valvaria2Hysys.valvariaRONLeaded, Valvaria2Hysys.hysysRONLeaded);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaMONClear))
            {
                dic.Add(Valvaria2Hysys.valvariaMONClear, Valvaria2Hysys.hysysMON);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaMONLeaded))
            {
                dic.Add(Valvaria2Hysys.valvariaMONLeaded, Valvaria2Hysys.hysysMONLeaded);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaCetaneNumber))
            {
                dic.Add(Valvaria2Hysys.valvariaCetaneNumber, Valvaria2Hysys.hysysCetaneNumber);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaParaffinsByVol))
            {
                // The paraffins, olefins, naphthenes and aromatics properties appear twice, once
                // by volume and once by weight, giving eight entries with distinct simulator keys.
                // The olefins entries use the AssayOlefins names, while the other three use the
                // UnitVol and UnitWt forms.
                dic.Add(Valvaria2Hysys.valvariaParaffinsByVol, Valvaria2Hysys.hysysParaffUnitVol);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaOlefinsByVol))
            {
                dic.Add(Valvaria2Hysys.valvariaOlefinsByVol, Valvaria2Hysys.hysysAssayOlefinsVolPct);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaNaphthenesByVol))
            {
                dic.Add(Valvaria2Hysys.valvariaNaphthenesByVol, Valvaria2Hysys.hysysNaphthUnitVol);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaAromByVol))
            {
                dic.Add(Valvaria2Hysys.valvariaAromByVol, Valvaria2Hysys.hysysAromatUnitVol);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaParaffinsByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaParaffinsByWt, Valvaria2Hysys.hysysParaffUnitWt);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaOlefinsByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaOlefinsByWt, Valvaria2Hysys.hysysAssayOlefinsWtPct);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaNaphthenesByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaNaphthenesByWt, Valvaria2Hysys.hysysNaphthUnitWt);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaAromByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaAromByWt, Valvaria2Hysys.hysysAromatUnitWt);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaFlashPoint))
            {
                dic.Add(Valvaria2Hysys.valvariaFlashPoint, Valvaria2Hysys.hysysFlashpt);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaRVP))
            {
                dic.Add(Valvaria2Hysys.valvariaRVP, Valvaria2Hysys.hysysRvp);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaCloudPoint))
            {
                dic.Add(Valvaria2Hysys.valvariaCloudPoint, Valvaria2Hysys.hysysCloudpt);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaPourPoint))
            {
                dic.Add(Valvaria2Hysys.valvariaPourPoint, Valvaria2Hysys.hysysPourpt);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaFreezePoint))
            {
                dic.Add(Valvaria2Hysys.valvariaFreezePoint, Valvaria2Hysys.hysysFreezept);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaSmokePt))
            {
                dic.Add(Valvaria2Hysys.valvariaSmokePt, Valvaria2Hysys.hysysSmokpt);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaKinematicViscosity))
            {
                dic.Add(Valvaria2Hysys.valvariaKinematicViscosity, Valvaria2Hysys.hysysVis);
            }
            // valvariaAcidity holds "TotalAcidNumber", so that text is the key stored here.
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaAcidity))
            {
                dic.Add(Valvaria2Hysys.valvariaAcidity, Valvaria2Hysys.hysysAcidity);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaAnilinePoint))
            {
                dic.Add(Valvaria2Hysys.valvariaAnilinePoint, Valvaria2Hysys.hysysAnilpt);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaCtoHRatioByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaCtoHRatioByWt, Valvaria2Hysys.hysysCtoHRatio);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaHydrogenByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaHydrogenByWt, Valvaria2Hysys.hysysHydrogen);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaLuminometerNumber))
            {
                dic.Add(Valvaria2Hysys.valvariaLuminometerNumber, Valvaria2Hysys.hysysLuminometerNumber);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaMercaptanSulfurByWt))
            {
                dic.Add(Valvaria2Hysys.valvariaMercaptanSulfurByWt, Valvaria2Hysys.hysysMerc_s);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaMolecularWeight))
            {
                dic.Add(Valvaria2Hysys.valvariaMolecularWeight, Valvaria2Hysys.hysysMolecularWeight);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaRefractIdx))
            {
                dic.Add(Valvaria2Hysys.valvariaRefractIdx, Valvaria2Hysys.hysysRef_Idx);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaWaxContent))
            {
                dic.Add(Valvaria2Hysys.valvariaWaxContent, Valvaria2Hysys.hysysWaxContent);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaC5Mass))
            {
                dic.Add(Valvaria2Hysys.valvariaC5Mass, Valvaria2Hysys.hysysC5Mass);
            }
            if (!dic.ContainsKey(Valvaria2Hysys.valvariaC5Vol))
            {
                dic.Add(Valvaria2Hysys.valvariaC5Vol, Valvaria2Hysys.hysysC5Vol);
            }
        }
        #endregion

        /// <summary>
        /// This is a static list shared by all callers and stays null until something assigns it.
        /// </summary>
        public static List<IValvariaAssay> LibraryAssays { get; set; }

        /// <summary>
        /// Returns the simulator's unit label. For Percent, it combines a "wt"/"vol" suffix taken
        /// from the property name with "%" or "ppm"; for example SulfurByWt in % gives "wt%", and
        /// NickelByWt in ppm gives "ppmwt".
        /// </summary>
        public static string GetHysysPropertyUnit(IValvariaPropertyInstance ins)
        {
            // The result starts empty, so an instance with no unit dimension gives "" rather than
            // null.
            string res = String.Empty;
            if (ins.UnitDimension == null)
            {
                return res;
            }

            // Here UnitDimensionName is assumed to be non-null whenever UnitDimension is set.
            if (ins.UnitDimensionName.Equals("Percent"))
            {
                string wtstr = "Wt";
                string wtstr1 = "wt";
                string volstr = "Vol";
                string volstr1 = "vol";
                string percent = "%";
                string ppm = "ppm";

                string type = String.Empty;
                // A property whose name ends in neither suffix gets an empty type, giving a bare
                // "%" or "ppm".
                if (ins.Property.Name.EndsWith(wtstr))
                {
                    type = wtstr1;
                }
                else if (ins.Property.Name.EndsWith(volstr))
                {
                    type = volstr1;
                }

                string unit = String.Empty;
                // If a Percent property has no UnitValue, res stays empty.
                if (ins.UnitValue != null)
                {

                    // Equals compares ordinally and is case-sensitive. A unit named "PPM"
                    // therefore matches neither label, unit stays "", and the result is the bare
                    // type.
                    if (ins.UnitValue.Name.Equals(percent))
                    {
                        unit = percent;
                    }
                    else if (ins.UnitValue.Name.Equals(ppm))
                    {
                        unit = ppm;
                    }
                    // Percent places the type first ("wt%"); every other unit places it after
                    // ("ppmwt"). An unrecognised unit gives just the type.
                    if (unit.Equals(percent))
                    {
                        // For example, AromByVol measured in % gives type "vol" plus "%", which is
                        // "vol%".
                        res = type + unit;
                    }
                    else
                    {
                        // This branch covers both ppm and unrecognised units. For example,
                        // ParaffinsByVol in ppm gives "ppmvol", and ParaffinsByVol in a unit that
                        // is neither % nor ppm gives just "vol".
                        res = unit + type;
                    }
                }
            }
            else
            {
                // For other dimensions UnitValue must be non-null.
                res = ins.UnitValue.Name;
            }
            // For non-Percent dimensions, the result is the unit's own name unchanged.
            return res;
        }

        /// <summary>
        /// Formats a value as text in the instance's display unit. Empty, NotApplicable and null
        /// values give an empty string.
        /// </summary>
        public static string GetHysysPropertyValue(IValvariaPropertyValue v, IValvariaPropertyInstance ins)
        {
            // The result starts empty and stays empty for every case the switch does not fill.
            string res = String.Empty;

            // The null test runs first so that VType is never read from a null value.
            if (v == null || v.VType == ValvariaValueType.Empty)
            {
                return res;
            }

            switch (v.VType)
            {
                case ValvariaValueType.Empty:
                    break;
                case ValvariaValueType.Double:
                    // With a unit dimension, the stored value is converted into the instance's
                    // chosen UnitValue before printing. Without one, the stored SI value is
                    // printed directly.
                    if (ins.UnitDimension != null)
                    {
                        // ToString uses the invariant culture, so the decimal separator does not
                        // depend on the machine's locale.
                        res = v.GetValueInUnits(ins.UnitValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // A dimensionless property prints ValueSI, with the same invariant-culture
                        // formatting as the converted branch.
                        res = v.ValueSI.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    break;
                // NotApplicable breaks without setting res, so it gives "" just like an empty
                // value.
                case ValvariaValueType.NotApplicable:
                    break;
                case ValvariaValueType.String:
                    // String values pass through as stored, with no unit handling applied.
                    res = v.StringValue;
                    break;
                // The Integer, Boolean and DateTime branches format with the current culture,
                // unlike the Double branch. Boolean.ToString gives "True" or "False".
                case ValvariaValueType.Integer:
                    res = v.IntegerValue.ToString();
                    break;
                case ValvariaValueType.Boolean:
                    res = v.BooleanValue.ToString();
                    break;
                // DateTime.ToString() uses the current culture's short date and long time pattern.
                // The same value can therefore print differently on machines with different
                // regional settings.
                case ValvariaValueType.DateTime:
                    res = v.DateTimeValue.ToString();
                    break;
                // Any value type not listed above gives an empty string.
                default:
                    break;
            }

            return res;
        }

        /// <summary>
        /// Numeric-only variant that returns NaN for null or non-double values so that callers can
        /// test for it.
        /// </summary>
        public static double GetHysysYieldPropertyValue(IValvariaPropertyValue v, IValvariaPropertyInstance ins)
        {
            // NaN is the "no number" result. Since NaN never equals itself, callers must test it
            // with double.IsNaN rather than ==.
            double res = Double.NaN;

            // Anything other than Double returns NaN, including Integer values, which are not
            // widened to double here.
            if (v == null || v.VType != ValvariaValueType.Double)
            {
                return res;
            }

            // This uses the same conversion rule as the Double branch of GetHysysPropertyValue,
            // but returns the number instead of text.
            if (ins.UnitDimension != null)
            {
                res = v.GetValueInUnits(ins.UnitValue);
            }
            else
            {
                res = v.ValueSI;
            }

            return res;
        }
        /// <summary>
        /// When a parameter unit dimension exists, ParameterUnitValue must be set.
        /// </summary>
        public static string GetHysysParameterUnit(IValvariaPropertyInstance ins)
        {
            // The result is "" when the property has no parameter unit dimension.
            string res = String.Empty;
            // Whether a parameter unit exists is decided by the property definition
            // (ins.Property), while the unit itself is read from the instance.
            if (ins.Property.ParameterUnitDimensionName != null)
            {
                res = ins.ParameterUnitValue.Name;
            }

            return res;
        }
        /// <summary>
        /// This applies the same ParameterUnitDimensionName test as GetHysysParameterUnit. A
        /// non-empty value is produced only in cases where that method also reads
        /// ParameterUnitValue, so the value and its unit label come from the same unit.
        /// </summary>
        public static string GetHysysParamterValue(IValvariaPropertyInstance ins)
        {
            string res = String.Empty;

            // An empty parameter, or a parameter without a unit dimension, yields an empty string.
            if (ins.Parameter != null && ins.Parameter.VType != ValvariaValueType.Empty && ins.Property.ParameterUnitDimensionName != null)
            {
                // The parameter is converted into the instance's ParameterUnitValue and printed
                // with the invariant culture, so the decimal separator is always a period.
                res = ins.Parameter.GetValueInUnits(ins.ParameterUnitValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            // An absent or empty parameter, or a property without a parameter unit dimension,
            // gives "" rather than null.
            return res;
        }
    }
}
