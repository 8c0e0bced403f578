/*
 * Keeps a two-way lookup between internal property keys and their localized display texts for the
 * UI. A single static dictionary holds the entries, keyed by property name with the resource text
 * as the value. InitializeMapDictionary fills it the first time either public lookup runs, and
 * both lookups call it before reading, so no separate setup call is needed.
 * GetDisplayNameFromPropName reads the dictionary directly by key, while
 * GetPropNameFromDisplayName walks the entries to find the key for a given text. Both return
 * string.Empty instead of throwing when nothing matches.
 */
using System;
using System.Collections.Generic;
using BelneLia.TorroRex;
using BelneLia.TorroRex.Localization;
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Holds only static members, so every caller in the process shares one map, and an instance of
    /// the class carries no state of its own.
    /// </summary>
    public class VALVARIAPropertyDisplayName
    {
        /// <summary>
        /// Map from property key to display text, shared by all callers. Keys use the default
        /// string comparer, so they are case-sensitive and must match exactly, spaces and symbols
        /// included. The field is public and writable. Any entry added from outside before the
        /// first lookup makes Count non-zero, and the guard in InitializeMapDictionary then never
        /// adds the built-in entries.
        /// </summary>
        public static Dictionary<string, string> _PropNameAndDisplayNameMapDic = new Dictionary<string, string>();
        /// <summary>
        /// Reverse lookup: returns the key whose stored text equals displayName, or string.Empty if
        /// none does. It scans every entry, because the dictionary is indexed by key and not by
        /// text.
        /// </summary>
        public static string GetPropNameFromDisplayName(string displayName)
        {
            // Fills the map on first use. Without this call the scan below would run over an empty
            // dictionary and always return string.Empty.
            InitializeMapDictionary();
            string propName = string.Empty;
            // The loop stops at the first match. If two keys hold the same text, the key returned
            // depends on the dictionary's enumeration order, which its contract leaves
            // unspecified. The reverse lookup is therefore unambiguous only while all display
            // texts are distinct.
            foreach (string iKey in _PropNameAndDisplayNameMapDic.Keys)
            {
                // string.Equals here is ordinal and case-sensitive, so the text must match exactly
                // as the resource returned it, and a null displayName matches nothing. Example:
                // passing the current value of TextRVP returns "RVP" if no other entry shares that
                // text, while the same text in different letter case returns string.Empty.
                if (_PropNameAndDisplayNameMapDic[iKey].Equals(displayName))
                {
                    propName = iKey;
                    break;
                }
            }
            // string.Empty signals that nothing matched, so callers should test for it before
            // using the result as a key in GetDisplayNameFromPropName.
            return propName;
        }
        /// <summary>
        /// Forward lookup from a property key to its localized text, the inverse of
        /// GetPropNameFromDisplayName. Any key that method returns maps back here to a text equal
        /// to the one it was found by, as long as the map is not changed in between.
        /// </summary>
        public static string GetDisplayNameFromPropName(string propName)
        {
            // Ensures the map is filled, so whichever lookup runs first pays the cost of building
            // every entry.
            InitializeMapDictionary();
            string displayName = string.Empty;
            // ContainsKey guards the indexer, which would throw KeyNotFoundException for an
            // unknown key. A null propName still throws ArgumentNullException from ContainsKey
            // itself. Example: "SulfurByWt" returns the value of TextSulfurByWt, while
            // "sulfurbywt" returns string.Empty because the comparer is case-sensitive.
            if (_PropNameAndDisplayNameMapDic.ContainsKey(propName))
            {
                displayName = _PropNameAndDisplayNameMapDic[propName];
            }
            // An unknown key yields string.Empty rather than the key itself, so a caller showing
            // the result gets a blank label for any property not listed in
            // InitializeMapDictionary.
            return displayName;
        }
        /// <summary>
        /// Builds the whole map in one pass. Each text is read from the resource class once, when
        /// its entry is added, and never re-read, so a culture change after the first lookup does
        /// not alter the stored texts.
        /// </summary>
        static private void InitializeMapDictionary()
        {
            // Count doubles as the done flag: any entry at all means the map counts as filled.
            // Dictionary.Add throws ArgumentException on a repeated key. If a line below ever
            // repeats a key, the fill stops there and the entries added before it remain. Later
            // calls then skip refilling, leaving the map partial.
            if (_PropNameAndDisplayNameMapDic.Count > 0)
                return;
            // ohters.
            _PropNameAndDisplayNameMapDic.Add("CutYieldByWt", VALVARIABasicScreensResource.TextCutYieldByWt);
            // Key names and resource property names mostly follow the same pattern, but each
            // pairing is written out on its own line. A new property therefore needs both a
            // resource text and its own Add line here, with a key not used anywhere else in this
            // method.
            _PropNameAndDisplayNameMapDic.Add("CutYieldByVol", VALVARIABasicScreensResource.TextCutYieldByVol);
            _PropNameAndDisplayNameMapDic.Add("CumulativeYieldByWt", VALVARIABasicScreensResource.TextCumulativeYieldByWt);
            _PropNameAndDisplayNameMapDic.Add("CumulativeYieldByVol", VALVARIABasicScreensResource.TextCumulativeYieldByVol);
            // density
            _PropNameAndDisplayNameMapDic.Add("LiquidDensity", VALVARIABasicScreensResource.TextLiquidDensity);
            _PropNameAndDisplayNameMapDic.Add("StdLiquidDensity", VALVARIABasicScreensResource.TextStdLiquidDensity);
            _PropNameAndDisplayNameMapDic.Add("StdGasDensity", VALVARIABasicScreensResource.TextStdGasDensity);
            _PropNameAndDisplayNameMapDic.Add("SpecificVolume", VALVARIABasicScreensResource.TextSpecificVolume);
            // viscosity.
            _PropNameAndDisplayNameMapDic.Add("DynamicViscosity", VALVARIABasicScreensResource.TextDynamicViscosity);
            _PropNameAndDisplayNameMapDic.Add("KinematicViscosity", VALVARIABasicScreensResource.TextKinematicViscosity);
            //  engineering
            _PropNameAndDisplayNameMapDic.Add("CentroidBoilTemp", VALVARIABasicScreensResource.TextCentroidBoilTemp);
            // distilation yield.
            _PropNameAndDisplayNameMapDic.Add("Distillation Mass @ X Pct", VALVARIABasicScreensResource.TextDistillationMassPct);
            // These keys contain spaces and an @ sign. They are plain dictionary keys, so lookups
            // must pass the exact string, spacing included.
            _PropNameAndDisplayNameMapDic.Add("Distillation Vol @ X Pct", VALVARIABasicScreensResource.TextDistillationVolPct);
            _PropNameAndDisplayNameMapDic.Add("Distillation Mass @ Temp", VALVARIABasicScreensResource.TextDistillationMassTemp);
            _PropNameAndDisplayNameMapDic.Add("Distillation Vol @ Temp", VALVARIABasicScreensResource.TextDistillationVolTemp);
            // distilation composition.
            _PropNameAndDisplayNameMapDic.Add("MassComposition", VALVARIABasicScreensResource.TextMassComposition);
            _PropNameAndDisplayNameMapDic.Add("VolumeComposition", VALVARIABasicScreensResource.TextVolumeComposition);
            _PropNameAndDisplayNameMapDic.Add("MoleComposition", VALVARIABasicScreensResource.TextMoleComposition);
            // Octane number.
            _PropNameAndDisplayNameMapDic.Add("MONClear", VALVARIABasicScreensResource.TextMONClear);
            _PropNameAndDisplayNameMapDic.Add("RONClear", VALVARIABasicScreensResource.TextRONClear);
            _PropNameAndDisplayNameMapDic.Add("DONClear", VALVARIABasicScreensResource.TextDONClear);
            _PropNameAndDisplayNameMapDic.Add("RONLeaded", VALVARIABasicScreensResource.TextRONLeaded);
            _PropNameAndDisplayNameMapDic.Add("MONLeaded", VALVARIABasicScreensResource.TextMONLeaded);
            _PropNameAndDisplayNameMapDic.Add("DONLeaded", VALVARIABasicScreensResource.TextDONLeaded);
            _PropNameAndDisplayNameMapDic.Add("CetaneNumber", VALVARIABasicScreensResource.TextCetaneNumber);
            // pollution
            _PropNameAndDisplayNameMapDic.Add("SmokePt", VALVARIABasicScreensResource.TextSmokePt);
            _PropNameAndDisplayNameMapDic.Add("LuminometerNumber", VALVARIABasicScreensResource.TextLuminometerNumber);
            // Key and resource names need not match: "TotalAcidNumber" takes TextAcidity, and a
            // reverse lookup of that text returns "TotalAcidNumber", not a name derived from the
            // resource.
            _PropNameAndDisplayNameMapDic.Add("TotalAcidNumber", VALVARIABasicScreensResource.TextAcidity);
            _PropNameAndDisplayNameMapDic.Add("BromineNumber", VALVARIABasicScreensResource.TextBromineNumber);
            _PropNameAndDisplayNameMapDic.Add("AnilinePoint", VALVARIABasicScreensResource.TextAnilinePoint);
            _PropNameAndDisplayNameMapDic.Add("WaxContent", VALVARIABasicScreensResource.TextWaxContent);
            _PropNameAndDisplayNameMapDic.Add("C5Mass", VALVARIABasicScreensResource.TextC5Mass);
            _PropNameAndDisplayNameMapDic.Add("C5Vol", VALVARIABasicScreensResource.TextC5Vol);
            // Another key with a space, paired with a resource of a different name. Both lookups
            // use the key exactly as written here.
            _PropNameAndDisplayNameMapDic.Add("Watson K", VALVARIABasicScreensResource.TextCharacterizationFactor);
            _PropNameAndDisplayNameMapDic.Add("CuStripCorrosion", VALVARIABasicScreensResource.TextCuStripCorrosion);
            _PropNameAndDisplayNameMapDic.Add("AnilineGravityProduct", VALVARIABasicScreensResource.TextAnilineGravityProduct);
            _PropNameAndDisplayNameMapDic.Add("Color", VALVARIABasicScreensResource.TextColor);
            _PropNameAndDisplayNameMapDic.Add("AromaticityFactor", VALVARIABasicScreensResource.TextAromaticityFactor);
            _PropNameAndDisplayNameMapDic.Add("PValue", VALVARIABasicScreensResource.TextPValue);
            // Keys with plus signs are ordinary strings and need no escaping for dictionary
            // lookups.
            _PropNameAndDisplayNameMapDic.Add("N+2A", VALVARIABasicScreensResource.TextNPlus2A);
            _PropNameAndDisplayNameMapDic.Add("N+A", VALVARIABasicScreensResource.TextNPlusA);
            _PropNameAndDisplayNameMapDic.Add("AsphalteneByWt", VALVARIABasicScreensResource.TextAsphalteneByWt);
            _PropNameAndDisplayNameMapDic.Add("BasicNitrogenByWt", VALVARIABasicScreensResource.TextBasicNitrogenByWt);
            _PropNameAndDisplayNameMapDic.Add("ConradsonCarbonByWt", VALVARIABasicScreensResource.TextConradsonCarbonByWt);
            _PropNameAndDisplayNameMapDic.Add("RamsCarbonResidueByWt", VALVARIABasicScreensResource.TextRamsCarbonResidueByWt);
            _PropNameAndDisplayNameMapDic.Add("ArsenicByWt", VALVARIABasicScreensResource.TextArsenicByWt);
            _PropNameAndDisplayNameMapDic.Add("CadmiumByWt", VALVARIABasicScreensResource.TextCadmiumByWt);
            _PropNameAndDisplayNameMapDic.Add("MercuryByWt", VALVARIABasicScreensResource.TextMercuryByWt);
            _PropNameAndDisplayNameMapDic.Add("GrossHeatingValue", VALVARIABasicScreensResource.TextGrossHeatingValue);
            _PropNameAndDisplayNameMapDic.Add("NetHeatingValue", VALVARIABasicScreensResource.TextNetHeatingValue);
            _PropNameAndDisplayNameMapDic.Add("CopperByWt", VALVARIABasicScreensResource.TextCopperByWt);
            _PropNameAndDisplayNameMapDic.Add("NickelByWt", VALVARIABasicScreensResource.TextNickelByWt);
            _PropNameAndDisplayNameMapDic.Add("NitrogenByWt", VALVARIABasicScreensResource.TextNitrogenByWt);
            _PropNameAndDisplayNameMapDic.Add("SulfurByWt", VALVARIABasicScreensResource.TextSulfurByWt);
            _PropNameAndDisplayNameMapDic.Add("MercaptanSulfurByWt", VALVARIABasicScreensResource.TextMercaptanSulfurByWt);
            _PropNameAndDisplayNameMapDic.Add("SodiumByWt", VALVARIABasicScreensResource.TextSodiumByWt);
            _PropNameAndDisplayNameMapDic.Add("SulfideByWt", VALVARIABasicScreensResource.TextSulfideByWt);
            _PropNameAndDisplayNameMapDic.Add("VanadiumByWt", VALVARIABasicScreensResource.TextVanadiumByWt);
            _PropNameAndDisplayNameMapDic.Add("IronByWt", VALVARIABasicScreensResource.TextIronByWt);
            _PropNameAndDisplayNameMapDic.Add("ZincByWt", VALVARIABasicScreensResource.TextZincByWt);
            _PropNameAndDisplayNameMapDic.Add("TinByWt", VALVARIABasicScreensResource.TextTinByWt);
            _PropNameAndDisplayNameMapDic.Add("ChromiumByWt", VALVARIABasicScreensResource.TextChromiumByWt);
            _PropNameAndDisplayNameMapDic.Add("LeadByWt", VALVARIABasicScreensResource.TextLeadByWt);
            _PropNameAndDisplayNameMapDic.Add("AluminiumByWt", VALVARIABasicScreensResource.TextAluminiumByWt);
            _PropNameAndDisplayNameMapDic.Add("MagnesiumByWt", VALVARIABasicScreensResource.TextMagnesiumByWt);
            _PropNameAndDisplayNameMapDic.Add("MetalByWt", VALVARIABasicScreensResource.TextMetalByWt);
            _PropNameAndDisplayNameMapDic.Add("NaClByWt", VALVARIABasicScreensResource.TextNaClByWt);
            _PropNameAndDisplayNameMapDic.Add("SaltByWt", VALVARIABasicScreensResource.TextSaltByWt);
            _PropNameAndDisplayNameMapDic.Add("MudByWt", VALVARIABasicScreensResource.TextMudByWt);
            _PropNameAndDisplayNameMapDic.Add("ChloridesByWt", VALVARIABasicScreensResource.TextChloridesByWt);
            _PropNameAndDisplayNameMapDic.Add("MolybdenumByWt", VALVARIABasicScreensResource.TextMolybdenumByWt);
            _PropNameAndDisplayNameMapDic.Add("AshByWt", VALVARIABasicScreensResource.TextAshByWt);
            _PropNameAndDisplayNameMapDic.Add("GumByWt", VALVARIABasicScreensResource.TextGumByWt);
            _PropNameAndDisplayNameMapDic.Add("nC7ByWt", VALVARIABasicScreensResource.TextnC7ByWt);
            _PropNameAndDisplayNameMapDic.Add("MicroCarbonResidueByWt", VALVARIABasicScreensResource.TextMicroCarbonResidueByWt);
            _PropNameAndDisplayNameMapDic.Add("nC5InsolublesByWt", VALVARIABasicScreensResource.TextnC5InsolublesByWt);
            _PropNameAndDisplayNameMapDic.Add("FreezePoint", VALVARIABasicScreensResource.TextFreezePoint);
            _PropNameAndDisplayNameMapDic.Add("PourPoint", VALVARIABasicScreensResource.TextPourPoint);
            _PropNameAndDisplayNameMapDic.Add("CloudPoint", VALVARIABasicScreensResource.TextCloudPoint);
            _PropNameAndDisplayNameMapDic.Add("ColdFilterPlugPoint", VALVARIABasicScreensResource.TextColdFilterPlugPoint);
            _PropNameAndDisplayNameMapDic.Add("Penetration", VALVARIABasicScreensResource.TextPenetration);
            _PropNameAndDisplayNameMapDic.Add("SofteningPoint", VALVARIABasicScreensResource.TextSofteningPoint);
            _PropNameAndDisplayNameMapDic.Add("FlashPoint", VALVARIABasicScreensResource.TextFlashPoint);
            _PropNameAndDisplayNameMapDic.Add("RVP", VALVARIABasicScreensResource.TextRVP);
            _PropNameAndDisplayNameMapDic.Add("TVP", VALVARIABasicScreensResource.TextTVP);
            //wildart.
            _PropNameAndDisplayNameMapDic.Add("AromByVol", VALVARIABasicScreensResource.TextAromByVol);
            // Entries in this group come in ByVol and ByWt pairs. Each pair is two separate keys
            // with two separate texts, and the order within a pair has no effect on forward
            // lookups.
            _PropNameAndDisplayNameMapDic.Add("AromByWt", VALVARIABasicScreensResource.TextAromByWt);
            _PropNameAndDisplayNameMapDic.Add("MonoAromByVol", VALVARIABasicScreensResource.TextMonoAromByVol);
            _PropNameAndDisplayNameMapDic.Add("MonoAromByWt", VALVARIABasicScreensResource.TextMonoAromByWt);
            _PropNameAndDisplayNameMapDic.Add("DiAromByVol", VALVARIABasicScreensResource.TextDiAromByVol);
            _PropNameAndDisplayNameMapDic.Add("DiAromByWt", VALVARIABasicScreensResource.TextDiAromByWt);
            _PropNameAndDisplayNameMapDic.Add("TriAromByVol", VALVARIABasicScreensResource.TextTriAromByVol);
            _PropNameAndDisplayNameMapDic.Add("TriAromByWt", VALVARIABasicScreensResource.TextTriAromByWt);
            _PropNameAndDisplayNameMapDic.Add("PolyAromByVol", VALVARIABasicScreensResource.TextPolyAromByVol);
            _PropNameAndDisplayNameMapDic.Add("PolyAromByWt", VALVARIABasicScreensResource.TextPolyAromByWt);
            _PropNameAndDisplayNameMapDic.Add("NaphthenesByVol", VALVARIABasicScreensResource.TextNaphthenesByVol);
            _PropNameAndDisplayNameMapDic.Add("NaphthenesByWt", VALVARIABasicScreensResource.TextNaphthenesByWt);
            _PropNameAndDisplayNameMapDic.Add("OlefinsByVol", VALVARIABasicScreensResource.TextOlefinsByVol);
            _PropNameAndDisplayNameMapDic.Add("OlefinsByWt", VALVARIABasicScreensResource.TextOlefinsByWt);
            _PropNameAndDisplayNameMapDic.Add("ParaffinsByVol", VALVARIABasicScreensResource.TextParaffinsByVol);
            _PropNameAndDisplayNameMapDic.Add("ParaffinsByWt", VALVARIABasicScreensResource.TextParaffinsByWt);
            _PropNameAndDisplayNameMapDic.Add("isoParaffinsByVol", VALVARIABasicScreensResource.TextisoParaffinsByVol);
            _PropNameAndDisplayNameMapDic.Add("isoParaffinsByWt", VALVARIABasicScreensResource.TextisoParaffinsByWt);
            _PropNameAndDisplayNameMapDic.Add("nParaffinsByVol", VALVARIABasicScreensResource.TextnParaffinsByVol);
            _PropNameAndDisplayNameMapDic.Add("nParaffinsByWt", VALVARIABasicScreensResource.TextnParaffinsByWt);
            _PropNameAndDisplayNameMapDic.Add("NaphthalenesByVol", VALVARIABasicScreensResource.TextNaphthalenesByVol);
            _PropNameAndDisplayNameMapDic.Add("NaphthalenesByWt", VALVARIABasicScreensResource.TextNaphthalenesByWt);
            _PropNameAndDisplayNameMapDic.Add("SaturatesByVol", VALVARIABasicScreensResource.TextSaturatesByVol);
            _PropNameAndDisplayNameMapDic.Add("SaturatesByWt", VALVARIABasicScreensResource.TextSaturatesByWt);
            _PropNameAndDisplayNameMapDic.Add("ResinsByVol", VALVARIABasicScreensResource.TextResinsByVol);
            _PropNameAndDisplayNameMapDic.Add("ResinsByWt", VALVARIABasicScreensResource.TextResinsByWt);
            _PropNameAndDisplayNameMapDic.Add("ResinsAbyVol", VALVARIABasicScreensResource.TextResinsAbyVol);
            _PropNameAndDisplayNameMapDic.Add("ResinsAbyWt", VALVARIABasicScreensResource.TextResinsAbyWt);
            _PropNameAndDisplayNameMapDic.Add("ResinsBbyVol", VALVARIABasicScreensResource.TextResinsBbyVol);
            _PropNameAndDisplayNameMapDic.Add("ResinsBbyWt", VALVARIABasicScreensResource.TextResinsBbyWt);
            _PropNameAndDisplayNameMapDic.Add("IndanesByVol", VALVARIABasicScreensResource.TextIndanesByVol);
            _PropNameAndDisplayNameMapDic.Add("IndanesByWt", VALVARIABasicScreensResource.TextIndanesByWt);
            _PropNameAndDisplayNameMapDic.Add("TetralinsByVol", VALVARIABasicScreensResource.TextTetralinsByVol);
            _PropNameAndDisplayNameMapDic.Add("TetralinsByWt", VALVARIABasicScreensResource.TextTetralinsByWt);
            _PropNameAndDisplayNameMapDic.Add("MonoCycloParafinsByVol", VALVARIABasicScreensResource.TextMonoCycloParafinsByVol);
            _PropNameAndDisplayNameMapDic.Add("MonoCycloParaffinsByWt", VALVARIABasicScreensResource.TextMonoCycloParaffinsByWt);
            _PropNameAndDisplayNameMapDic.Add("DiCycloParaffinsByVol", VALVARIABasicScreensResource.TextDiCycloParaffinsByVol);
            _PropNameAndDisplayNameMapDic.Add("DiCycloParaffinsByWt", VALVARIABasicScreensResource.TextDiCycloParaffinsByWt);
            _PropNameAndDisplayNameMapDic.Add("AlkylBenzeneByVol", VALVARIABasicScreensResource.TextAlkylBenzeneByVol);
            _PropNameAndDisplayNameMapDic.Add("AlkylBenzeneByWt", VALVARIABasicScreensResource.TextAlkylBenzeneByWt);
            _PropNameAndDisplayNameMapDic.Add("TriCycloParaffinsByVol", VALVARIABasicScreensResource.TextTriCycloParaffinsByVol);
            _PropNameAndDisplayNameMapDic.Add("TriCycloParaffinsByWt", VALVARIABasicScreensResource.TextTriCycloParaffinsByWt);
            _PropNameAndDisplayNameMapDic.Add("CarbonByWt", VALVARIABasicScreensResource.TextCarbonByWt);
            _PropNameAndDisplayNameMapDic.Add("HydrogenByWt", VALVARIABasicScreensResource.TextHydrogenByWt);
            _PropNameAndDisplayNameMapDic.Add("CtoHRatioByWt", VALVARIABasicScreensResource.TextCtoHRatioByWt);
            _PropNameAndDisplayNameMapDic.Add("DinaphthenesByVol", VALVARIABasicScreensResource.TextDinaphthenesByVol);
            _PropNameAndDisplayNameMapDic.Add("DinaphthenesByWt", VALVARIABasicScreensResource.TextDinaphthenesByWt);
            // In this pair and the next few, the ByWt entry is added before ByVol. The order of
            // Add lines has no bearing on forward lookups, which go straight to the key.
            _PropNameAndDisplayNameMapDic.Add("PolyNaphthenesByWt", VALVARIABasicScreensResource.TextPolyNaphthenesByWt);
            _PropNameAndDisplayNameMapDic.Add("PolyNaphthenesByVol", VALVARIABasicScreensResource.TextPolyNaphthenesByVol);
            _PropNameAndDisplayNameMapDic.Add("ThiophenesByVol", VALVARIABasicScreensResource.TextThiophenesByVol);
            _PropNameAndDisplayNameMapDic.Add("ThiophenesByWt", VALVARIABasicScreensResource.TextThiophenesByWt);
            _PropNameAndDisplayNameMapDic.Add("DiaromaticsByWt", VALVARIABasicScreensResource.TextDiaromaticsByWt);
            _PropNameAndDisplayNameMapDic.Add("DiaromaticsByVol", VALVARIABasicScreensResource.TextDiaromaticsByVol);
            _PropNameAndDisplayNameMapDic.Add("NaphthenicAcidByWt", VALVARIABasicScreensResource.TextNapththenicAcidByWt);
            _PropNameAndDisplayNameMapDic.Add("NaphthenicAcidByVol", VALVARIABasicScreensResource.TextNapththenicAcidByVol);
            _PropNameAndDisplayNameMapDic.Add("ThetaA", VALVARIABasicScreensResource.TextThetaA);
            _PropNameAndDisplayNameMapDic.Add("ThetaB", VALVARIABasicScreensResource.TextThetaB);
            _PropNameAndDisplayNameMapDic.Add("MolecularWeight", VALVARIABasicScreensResource.TextMolecularWeight);
            _PropNameAndDisplayNameMapDic.Add("CriticalTemperature", VALVARIABasicScreensResource.TextCriticalTemperature);
            _PropNameAndDisplayNameMapDic.Add("CriticalPressure", VALVARIABasicScreensResource.TextCriticalPressure);
            _PropNameAndDisplayNameMapDic.Add("CriticalVolume", VALVARIABasicScreensResource.TextCriticalVolume);
            _PropNameAndDisplayNameMapDic.Add("CharacteristicVolume", VALVARIABasicScreensResource.TextCharacteristicVolume);
            _PropNameAndDisplayNameMapDic.Add("OmegaSRK", VALVARIABasicScreensResource.TextOmegaSRK);
            _PropNameAndDisplayNameMapDic.Add("Accentricity", VALVARIABasicScreensResource.TextAccentricity);
            // Distillation
            _PropNameAndDisplayNameMapDic.Add("Temperature", VALVARIABasicScreensResource.TextTemperature);
            // These keys name generic quantities rather than measured properties, but they share
            // the same map, so their texts also take part in the reverse scan and must stay
            // distinct from the others for it to give one answer.
            _PropNameAndDisplayNameMapDic.Add("Mass Percentage", VALVARIABasicScreensResource.TextMassPercentage);
            _PropNameAndDisplayNameMapDic.Add("Volume Percentage", VALVARIABasicScreensResource.TextVolumePercentage);

            // Property Index
            _PropNameAndDisplayNameMapDic.Add("ViscosityIndex", VALVARIABasicScreensResource.TextViscosityIndex);
            // Each index key is distinct from its base property key, such as "CloudPointIndex"
            // beside "CloudPoint", so each has its own text and they are never merged.
            _PropNameAndDisplayNameMapDic.Add("RVPIndex", VALVARIABasicScreensResource.TextRVPIndex);
            _PropNameAndDisplayNameMapDic.Add("CloudPointIndex", VALVARIABasicScreensResource.TextCloudPointIndex);
            _PropNameAndDisplayNameMapDic.Add("PourPointIndex", VALVARIABasicScreensResource.TextPourPointIndex);
            _PropNameAndDisplayNameMapDic.Add("FlashPointIndex", VALVARIABasicScreensResource.TextFlashPointIndex);
            _PropNameAndDisplayNameMapDic.Add("DieselIndex", VALVARIABasicScreensResource.TextDieselIndex);
            _PropNameAndDisplayNameMapDic.Add("PenetrationIndex", VALVARIABasicScreensResource.TextPenetrationIndex);
            _PropNameAndDisplayNameMapDic.Add("RefractIdx", VALVARIABasicScreensResource.TextRefractIdx);
            _PropNameAndDisplayNameMapDic.Add("CetaneIndex", VALVARIABasicScreensResource.TextCetaneIndex);
            _PropNameAndDisplayNameMapDic.Add("FreezePointIndex", VALVARIABasicScreensResource.TextFreezePointIndex);
            // Last entry. When the fill completes without throwing, Count equals the number of Add
            // lines in this method, because each adds one distinct key.
            _PropNameAndDisplayNameMapDic.Add("SmokePointIndex", VALVARIABasicScreensResource.TextSmokePointIndex);
        }
    }
}
