/*
 * Serves as a lazily built, shared lookup table that decides which assay property names each
 * display source should show and under which group heading. Every public entry point first calls
 * InitializePropertyFilter, which loads the built-in rows into the static dictionary on the first
 * call only; after that, all reads and edits work on that one table. GetCorrectProperties walks
 * every entry and groups the names whose configuration accepts the given source.
 * excludePropertyFromSource answers the same question for a single name and treats unknown names
 * as hidden. AddProperty, RemoveProperty and GetConfigByPropName let callers extend, trim or
 * inspect the table at run time, and their changes show up in every later query.
 */
using BelneLia.TorroRex.Infrastructure;
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Keeps one process-wide catalogue that maps each assay property name to its display group and
    /// per-screen visibility. Instance members forward to static ones, so every instance reads and
    /// changes the same shared table.
    /// </summary>
    public class VALVARIAPropertyFilter : IValvariaPropertyFilter
    {
        /// <summary>
        /// Maps each property-name key to the configuration that carries its group name, its
        /// displayed name and twelve boolean arguments. The field starts empty when the type loads
        /// and receives its built-in rows only on the first call to InitializePropertyFilter, so
        /// code should not read it without going through that method first. The field is not
        /// readonly, but no code here replaces it; every change goes through Add or Remove on the
        /// one instance.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, VALVARIAPropertyFilterCongiruration> _PropFilterDic = new System.Collections.Generic.Dictionary<string, VALVARIAPropertyFilterCongiruration>();
        /// <summary>
        /// This is an instance wrapper over the static method, so callers that work through
        /// IValvariaPropertyFilter get the same result as direct static callers.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetCorrectPropertieString(VALVARIAPropertyDisplaySource CallSource) => GetCorrectProperties(CallSource);
        /// <summary>
        /// Returns the properties visible for CallSource, grouped by group name. A group appears in
        /// the result only if at least one of its properties passes the filter, so the result never
        /// holds an empty list. It builds a new dictionary and new lists on each call, so a caller
        /// may change the result without touching the catalogue. Dictionary does not promise an
        /// enumeration order, so neither the group order nor the order inside a group is a
        /// guaranteed contract.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetCorrectProperties(VALVARIAPropertyDisplaySource CallSource)
        {
            // The table must be filled before it is enumerated. Without this step, a first call
            // would see an empty table and return no groups.
            InitializePropertyFilter();
            // The result is a fresh dictionary on every call, keyed by group name. If no entry
            // accepts the source, the method returns an empty dictionary rather than null, so
            // callers can iterate it without a null check.
            var retStrings = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
            // The loop reads the shared table itself, not a copy. Adding an entry while the loop
            // runs makes Dictionary's enumerator throw InvalidOperationException, so AddProperty
            // must not run during this enumeration.
            foreach (System.Collections.Generic.KeyValuePair<string, VALVARIAPropertyFilterCongiruration> lPair in _PropFilterDic)
            {
                // The decision rests entirely on the entry's PropertyNeedInclude, and this method
                // adds no rules of its own. An entry that rejects the source is skipped outright,
                // which is why a group whose entries all reject it never gets a key. For example,
                // if a source rejects all three "Required" rows, the result has no "Required" key
                // at all, not an empty list under it.
                if (lPair.Value.PropertyNeedInclude(CallSource))
                {
                    // The first visible property of a group creates that group's list. Later
                    // properties with the same group name are appended to it. For example,
                    // "CutYieldByWt" and "CutYieldByVol" both end up under "Yields" in the order
                    // they are enumerated.
                    if (retStrings.ContainsKey(lPair.Value.GroupName))
                    {
                        // The list was created earlier in this same call, so appending to it never
                        // touches the catalogue. Rows of one group are spread across the table;
                        // the "Other" rows, for instance, are added in several separate runs.
                        // Their names therefore land in one list in the order the table yields
                        // them, mixing those runs.
                        retStrings[lPair.Value.GroupName].Add(lPair.Value.PropName);
                    }
                    else
                    {
                        // This branch runs once per group, on the first accepted entry that
                        // carries that group name, so every list starts with exactly one element
                        // and is never empty.
                        System.Collections.Generic.List<string> tList = new System.Collections.Generic.List<string>();
                        tList.Add(lPair.Value.PropName);
                        // Group names are keys under the default ordinal comparer, so two entries
                        // whose group strings differ only in case, such as "Index" and "index",
                        // would produce two separate groups in the result.
                        retStrings.Add(lPair.Value.GroupName, tList);
                    }
                }
            }
            // The caller owns the returned dictionary and its lists, and nothing here keeps a
            // reference to them. Later calls never see edits made to an earlier result, and each
            // call rebuilds its result from the current table.
            return retStrings;
        }
        // 这样实现比较好，没有购造函数而且，也不依赖于资源文件。
        private static void InitializePropertyFilter()
        {
            // The catalogue is built lazily on first use and is never rebuilt, so any entry count
            // above zero is taken to mean the table is already filled. The dictionary is static,
            // so the one table is shared by every instance of this class and by both static entry
            // points.
            if (_PropFilterDic.Count > 0)
            {
                // Returning here on later calls limits the fill to a single pass. Two consequences
                // follow from testing only the count. If RemoveProperty has removed every entry,
                // the next call to any entry point runs the full fill again and restores all the
                // built-in rows. If the fill throws partway through, the rows already added keep
                // the count above zero, so later calls skip the fill and work with that partial
                // table.
                return;
            }
            // Each entry is keyed by the same string it passes as the property name, so a lookup
            // by key and the name returned in a group list always agree for these built-in rows.
            // Dictionary.Add throws ArgumentException on a repeated key, so a name listed twice
            // here makes the first call that triggers this fill throw. Keys use the default string
            // comparer, which is ordinal and case-sensitive, so "isoParaffinsByVol" and
            // "IsoParaffinsByVol" would count as two separate properties.
            _PropFilterDic.Add("CutYieldByWt", new VALVARIAPropertyFilterCongiruration("Yields", "CutYieldByWt", true, true, true, true, true, false, false, false, false, false, false, true));
            // Each row passes the group name, the display name and then twelve booleans to the
            // configuration constructor; how those booleans relate to display sources is decided
            // inside that configuration type. The three cut-yield rows set the first five
            // positions and the last one. Apart from VABP and WABP, no other built-in row sets the
            // fifth position.
            _PropFilterDic.Add("CutYieldByVol", new VALVARIAPropertyFilterCongiruration("Yields", "CutYieldByVol", true, true, true, true, true, false, false, false, false, false, false, true));
            // CutYieldByMol completes the trio, and all three share one set of booleans. Nothing
            // ties them together, so a change meant for all three cut yields has to be made on
            // each row.
            _PropFilterDic.Add("CutYieldByMol", new VALVARIAPropertyFilterCongiruration("Yields", "CutYieldByMol", true, true, true, true, true, false, false, false, false, false, false, true));
            // The cumulative rows differ from the cut rows above. They clear the first, second,
            // fourth and fifth positions and set the third, sixth and last. Their group string
            // must stay exactly "Yields" to share a list with the cut rows, because
            // GetCorrectProperties matches group names exactly.
            _PropFilterDic.Add("CumulativeYieldByWt", new VALVARIAPropertyFilterCongiruration("Yields", "CumulativeYieldByWt", false, false, true, false, false, true, false, false, false, false, false, true));
            _PropFilterDic.Add("CumulativeYieldByVol", new VALVARIAPropertyFilterCongiruration("Yields", "CumulativeYieldByVol", false, false, true, false, false, true, false, false, false, false, false, true));
            // LiquidDensity clears the second and third positions, which StdLiquidDensity on the
            // next line sets, so rows of one group need not share the same booleans. An edit to
            // one row's booleans changes only that property; there is no group-level setting
            // anywhere in this class.
            _PropFilterDic.Add("LiquidDensity", new VALVARIAPropertyFilterCongiruration("Physical & Transport", "LiquidDensity", true, false, false, true, false, true, false, false, false, false, true, true));
            // This row shows the pattern most rows in the table repeat: positions one to four,
            // six, eleven and twelve set, and five, seven, eight, nine and ten clear. Comparing a
            // new row against this common pattern is the quickest way to see where it differs.
            _PropFilterDic.Add("StdLiquidDensity", new VALVARIAPropertyFilterCongiruration("Physical & Transport", "StdLiquidDensity", true, true, true, true, false, true, false, false, false, false, true, true));
            // StdGasDensity, and SpecificVolume on the next line, differ from the common pattern
            // only in clearing the second position.
            _PropFilterDic.Add("StdGasDensity", new VALVARIAPropertyFilterCongiruration("Physical & Transport", "StdGasDensity", true, false, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SpecificVolume", new VALVARIAPropertyFilterCongiruration("Physical & Transport", "SpecificVolume", true, false, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MolecularWeight", new VALVARIAPropertyFilterCongiruration("Physical & Transport", "MolecularWeight", true, true, true, true, false, true, false, false, false, false, true, true));
            // Apart from VABP and WABP, the two viscosity rows are the only built-in rows that set
            // the seventh and eighth positions. They also clear the sixth, which the common
            // pattern sets.
            _PropFilterDic.Add("DynamicViscosity", new VALVARIAPropertyFilterCongiruration("Physical & Transport", "DynamicViscosity", true, true, true, true, false, false, true, true, false, false, true, true));
            _PropFilterDic.Add("KinematicViscosity", new VALVARIAPropertyFilterCongiruration("Physical & Transport", "KinematicViscosity", true, true, true, true, false, false, true, true, false, false, true, true));
            // CentroidBoilTemp sets only positions one, two, three, eleven and twelve, so it
            // clears the fourth and sixth that its neighbours in "Physical & Transport" set.
            _PropFilterDic.Add("CentroidBoilTemp", new VALVARIAPropertyFilterCongiruration("Physical & Transport", "CentroidBoilTemp", true, true, true, false, false, false, false, false, false, false, true, true));
            // Property names may contain spaces and symbols such as '@' and '+'. They are used
            // verbatim as keys, so callers must pass exactly these strings.
            _PropFilterDic.Add("Distillation Mass @ X Pct", new VALVARIAPropertyFilterCongiruration("Distillation", "Distillation Mass @ X Pct", true, false, false, false, false, false, false, false, false, false, false, true));
            // These distillation rows, and the three composition rows after them, set only the
            // first and last positions.
            _PropFilterDic.Add("Distillation Vol @ X Pct", new VALVARIAPropertyFilterCongiruration("Distillation", "Distillation Vol @ X Pct", true, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("Distillation Mass @ Temp", new VALVARIAPropertyFilterCongiruration("Distillation", "Distillation Mass @ Temp", true, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("Distillation Vol @ Temp", new VALVARIAPropertyFilterCongiruration("Distillation", "Distillation Vol @ Temp", true, false, false, false, false, false, false, false, false, false, false, true));
            // These three rows are the only members of "GC Properties", so whether that group
            // appears in a GetCorrectProperties result depends on these entries alone.
            _PropFilterDic.Add("MassComposition", new VALVARIAPropertyFilterCongiruration("GC Properties", "MassComposition", true, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("VolumeComposition", new VALVARIAPropertyFilterCongiruration("GC Properties", "VolumeComposition", true, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("MoleComposition", new VALVARIAPropertyFilterCongiruration("GC Properties", "MoleComposition", true, false, false, false, false, false, false, false, false, false, false, true));
            // Every entry from here through TVP uses the common pattern described at
            // StdLiquidDensity. Within that run, only the group-name strings tell the rows apart.
            _PropFilterDic.Add("MONClear", new VALVARIAPropertyFilterCongiruration("Burning Characteristic", "MONClear", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("RONClear", new VALVARIAPropertyFilterCongiruration("Burning Characteristic", "RONClear", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("DONClear", new VALVARIAPropertyFilterCongiruration("Burning Characteristic", "DONClear", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("RONLeaded", new VALVARIAPropertyFilterCongiruration("Burning Characteristic", "RONLeaded", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MONLeaded", new VALVARIAPropertyFilterCongiruration("Burning Characteristic", "MONLeaded", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("DONLeaded", new VALVARIAPropertyFilterCongiruration("Burning Characteristic", "DONLeaded", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("CetaneNumber", new VALVARIAPropertyFilterCongiruration("Burning Characteristic", "CetaneNumber", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SmokePt", new VALVARIAPropertyFilterCongiruration("Burning Characteristic", "SmokePt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("LuminometerNumber", new VALVARIAPropertyFilterCongiruration("Burning Characteristic", "LuminometerNumber", true, true, true, true, false, true, false, false, false, false, true, true));
            // The "Other" group starts here, but more "Other" rows come later in the table: the
            // heating values, TotalAcidNumberByVol, VABP and WABP. The group's list in
            // GetCorrectProperties is therefore built from several separate runs.
            _PropFilterDic.Add("TotalAcidNumber", new VALVARIAPropertyFilterCongiruration("Other", "TotalAcidNumber", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BromineNumber", new VALVARIAPropertyFilterCongiruration("Other", "BromineNumber", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("AnilinePoint", new VALVARIAPropertyFilterCongiruration("Other", "AnilinePoint", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("WaxContent", new VALVARIAPropertyFilterCongiruration("Other", "WaxContent", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("C5Mass", new VALVARIAPropertyFilterCongiruration("Other", "C5Mass", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("C5Vol", new VALVARIAPropertyFilterCongiruration("Other", "C5Vol", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Watson K", new VALVARIAPropertyFilterCongiruration("Other", "Watson K", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("CuStripCorrosion", new VALVARIAPropertyFilterCongiruration("Other", "CuStripCorrosion", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("AnilineGravityProduct", new VALVARIAPropertyFilterCongiruration("Other", "AnilineGravityProduct", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Color", new VALVARIAPropertyFilterCongiruration("Other", "Color", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("AromaticityFactor", new VALVARIAPropertyFilterCongiruration("Other", "AromaticityFactor", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("PValue", new VALVARIAPropertyFilterCongiruration("Other", "PValue", true, true, true, true, false, true, false, false, false, false, true, true));
            // "N+2A" and "N+A" differ by one character and are distinct ordinal keys, so each gets
            // its own entry and neither shadows the other in a lookup.
            _PropFilterDic.Add("N+2A", new VALVARIAPropertyFilterCongiruration("Other", "N+2A", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("N+A", new VALVARIAPropertyFilterCongiruration("Other", "N+A", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("OxygenContent", new VALVARIAPropertyFilterCongiruration("Other", "OxygenContent", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("OxygenateContent", new VALVARIAPropertyFilterCongiruration("Other", "OxygenateContent", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("AsphalteneByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "AsphalteneByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "BasicNitrogenByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ConradsonCarbonByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "ConradsonCarbonByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("RamsCarbonResidueByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "RamsCarbonResidueByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ArsenicByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "ArsenicByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("CadmiumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "CadmiumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MercuryByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "MercuryByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            // The two heating-value rows sit among contaminant rows but carry the group name
            // "Other", so they are listed under "Other", not "Contaminants". A row's position in
            // this method has no effect on its group.
            _PropFilterDic.Add("GrossHeatingValue", new VALVARIAPropertyFilterCongiruration("Other", "GrossHeatingValue", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NetHeatingValue", new VALVARIAPropertyFilterCongiruration("Other", "NetHeatingValue", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("CopperByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "CopperByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NickelByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "NickelByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NitrogenByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "NitrogenByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SulfurByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "SulfurByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MercaptanSulfurByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "MercaptanSulfurByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SodiumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "SodiumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SulfideByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "SulfideByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("VanadiumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "VanadiumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("IronByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "IronByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ZincByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "ZincByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("TinByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "TinByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ChromiumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "ChromiumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("LeadByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "LeadByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("AluminiumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "AluminiumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MagnesiumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "MagnesiumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MetalByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "MetalByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NaClByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "NaClByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SaltByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "SaltByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MudByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "MudByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ChloridesByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "ChloridesByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MolybdenumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "MolybdenumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("AshByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "AshByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("GumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "GumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            // Keys such as "nC7ByWt" and "nC7InsolublesByWt" are unrelated strings to the
            // dictionary. No prefix or partial matching happens anywhere in this class, so each
            // name must be passed in full.
            _PropFilterDic.Add("nC7ByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "nC7ByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MicroCarbonResidueByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "MicroCarbonResidueByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("nC5InsolublesByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "nC5InsolublesByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("nC7InsolublesByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "nC7InsolublesByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BariumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "BariumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SeleniumByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "SeleniumByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SiliconByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "SiliconByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("TolueneInsolubles", new VALVARIAPropertyFilterCongiruration("Contaminants", "TolueneInsolubles", true, true, true, true, false, true, false, false, false, false, true, true));
            // The cold-property and flammability rows keep the common pattern. Only the group
            // names "Cold Property" and "Flammability Property" set them apart from the rows
            // above.
            _PropFilterDic.Add("FreezePoint", new VALVARIAPropertyFilterCongiruration("Cold Property", "FreezePoint", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("PourPoint", new VALVARIAPropertyFilterCongiruration("Cold Property", "PourPoint", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("CloudPoint", new VALVARIAPropertyFilterCongiruration("Cold Property", "CloudPoint", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ColdFilterPlugPoint", new VALVARIAPropertyFilterCongiruration("Cold Property", "ColdFilterPlugPoint", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Penetration", new VALVARIAPropertyFilterCongiruration("Cold Property", "Penetration", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SofteningPoint", new VALVARIAPropertyFilterCongiruration("Cold Property", "SofteningPoint", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("FlashPoint", new VALVARIAPropertyFilterCongiruration("Flammability Property", "FlashPoint", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("RVP", new VALVARIAPropertyFilterCongiruration("Flammability Property", "RVP", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("TVP", new VALVARIAPropertyFilterCongiruration("Flammability Property", "TVP", true, true, true, true, false, true, false, false, false, false, true, true));
            // Apart from VABP and WABP, only the AromBy, NaphthenesBy, ParaffinsBy,
            // isoParaffinsBy, nParaffinsBy and NaphthalenesBy pairs in this group set the ninth
            // position. The other rows in the group leave it clear.
            _PropFilterDic.Add("AromByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "AromByVol", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("AromByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "AromByWt", true, true, true, true, false, true, false, false, true, false, true, true));
            // MonoAromByVol starts a run of rows in the same group that use the common pattern and
            // so clear the ninth position, unlike the AromBy pair just above.
            _PropFilterDic.Add("MonoAromByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "MonoAromByVol", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("MonoAromByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "MonoAromByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("DiAromByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "DiAromByVol", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("DiAromByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "DiAromByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("TriAromByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "TriAromByVol", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("TriAromByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "TriAromByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("PolyAromByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "PolyAromByVol", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("PolyAromByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "PolyAromByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            // NaphthenesByVol and NaphthenesByWt set the ninth position again after the run of
            // cleared rows above. Each Vol and Wt pair is two separate keys, so an edit meant for
            // both members must be made on both rows.
            _PropFilterDic.Add("NaphthenesByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "NaphthenesByVol", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("NaphthenesByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "NaphthenesByWt", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("OlefinsByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "OlefinsByVol", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("OlefinsByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "OlefinsByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ParaffinsByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "ParaffinsByVol", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("ParaffinsByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "ParaffinsByWt", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("isoParaffinsByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "isoParaffinsByVol", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("isoParaffinsByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "isoParaffinsByWt", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("nParaffinsByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "nParaffinsByVol", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("nParaffinsByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "nParaffinsByWt", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("NaphthalenesByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "NaphthalenesByVol", true, true, true, true, false, true, false, false, true, false, true, true));
            _PropFilterDic.Add("NaphthalenesByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "NaphthalenesByWt", true, true, true, true, false, true, false, false, true, false, true, true));
            // The SaturatesBy and ResinsBy pairs close this first run of the PONA group with the
            // common pattern and the ninth position clear.
            _PropFilterDic.Add("SaturatesByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "SaturatesByVol", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SaturatesByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "SaturatesByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ResinsByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "ResinsByVol", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ResinsByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "ResinsByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            // From here through NaphthenicCarbon_Cn, every "Molecular Characterization" row uses
            // the common pattern.
            _PropFilterDic.Add("Arom-1RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Arom-1RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-1A1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-1A1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-1A2NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-1A2NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-1A3NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-1A3NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-1A3+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-1A3+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Arom-2RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Arom-2RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-Naphthalene1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-Naphthalene1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-FluoreneByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-FluoreneByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-2A2NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-2A2NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-3A1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-3A1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-2A2+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-2A2+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Arom-3RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Arom-3RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-3A1+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-3A1+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Arom-4RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Arom-4RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydroArom-3+AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "HydroArom-3+AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Arom-4+RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Arom-4+RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Naphthenes-1RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Naphthenes-1RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Naphthenes-2RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Naphthenes-2RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Naphthenes-3RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Naphthenes-3RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Naphthenes-4RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Naphthenes-4RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Naphthenes-4+RingByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Naphthenes-4+RingByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            // The neutral nitrogen, basic nitrogen ring and thiophene series each list the same
            // fourteen suffixes in slightly different orders. Lookups go by key value, so that
            // order only affects where names fall within the group's list.
            _PropFilterDic.Add("NeutralNitrogen-0A0NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-0A0NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-1AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-1AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-2AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-2AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-3AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-3AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-2NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-2NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-3NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-3NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-1A1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-1A1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-2A1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-2A1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-1A2NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-1A2NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-2A1+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-2A1+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-1A2+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-1A2+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-3+AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-3+AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NeutralNitrogen-0A3+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NeutralNitrogen-0A3+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            // Each series is written out by hand, and nothing derives one series from another, so
            // a suffix added to one series is not added to the other two.
            _PropFilterDic.Add("BasicNitrogenRing-0A0NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-0A0NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-1AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-1AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-1A1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-1A1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-2AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-2AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-2NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-2NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-2A1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-2A1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-1A2NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-1A2NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-3AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-3AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-3NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-3NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-2A1+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-2A1+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-1A2+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-1A2+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-3+AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-3+AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("BasicNitrogenRing-0A3+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BasicNitrogenRing-0A3+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            // The "Thiophenes-" keys are distinct from "ThiophenesByVol" and "ThiophenesByWt",
            // which come later in the PONA group as separate rows with their own group name.
            _PropFilterDic.Add("Thiophenes-0A0NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-0A0NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-1AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-1AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-1A1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-1A1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-2AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-2AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-2NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-2NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-2A1NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-2A1NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-1A2NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-1A2NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-3AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-3AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-3NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-3NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-1A2+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-1A2+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-2A1+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-2A1+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-3+AByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-3+AByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("Thiophenes-0A3+NByWt", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "Thiophenes-0A3+NByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            // AromaticCarbon_Ca and NaphthenicCarbon_Cn use the common pattern. The C13-NMR rows
            // that follow have similar names but different booleans, and their key strings are
            // distinct, so both families exist side by side.
            _PropFilterDic.Add("AromaticCarbon_Ca", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "AromaticCarbon_Ca", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NaphthenicCarbon_Cn", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "NaphthenicCarbon_Cn", true, true, true, true, false, true, false, false, false, false, true, true));
            // Every row from here through TotalAcidNumberByVol sets positions one to four and six
            // and clears all the rest, including the eleventh and twelfth that the common pattern
            // sets. The average rows added after WABP follow this same reduced pattern.
            _PropFilterDic.Add("C13-NMR-AromaticCarbon_Ca", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "C13-NMR-AromaticCarbon_Ca", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("C13-NMR-IsoparaffinicCarbon_Cip", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "C13-NMR-IsoparaffinicCarbon_Cip", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("C13-NMR-NaphthenicCarbon_Cn", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "C13-NMR-NaphthenicCarbon_Cn", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("C13-NMR-NparaffinicCarbon_Cnp", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "C13-NMR-NparaffinicCarbon_Cnp", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("C13-NMR-ParaffinicCarbon_Ctp", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "C13-NMR-ParaffinicCarbon_Ctp", true, true, true, true, false, true, false, false, false, false, false, false));
            // The core rows use the reduced pattern too. Their names resemble the MonoAromBy and
            // related rows in the PONA group, but they are separate keys in a different group.
            _PropFilterDic.Add("MonoAromCore", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "MonoAromCore", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("DiAromCore", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "DiAromCore", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("TriAromCore", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "TriAromCore", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("PolyAromCore", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "PolyAromCore", true, true, true, true, false, true, false, false, false, false, false, false));
            // This first "Index" row uses the reduced pattern, while the later Index rows set the
            // last two positions. Group membership goes by name only, so rows with different
            // booleans still share the one "Index" list.
            _PropFilterDic.Add("BureauMinesCorrelationIndex", new VALVARIAPropertyFilterCongiruration("Index", "BureauMinesCorrelationIndex", true, true, true, true, false, true, false, false, false, false, false, false));
            // TotalAcidNumberByVol joins the "Other" group but, unlike TotalAcidNumber added
            // earlier, clears the last two positions.
            _PropFilterDic.Add("TotalAcidNumberByVol", new VALVARIAPropertyFilterCongiruration("Other", "TotalAcidNumberByVol", true, true, true, true, false, true, false, false, false, false, false, false));
            // The carbon, hydrogen and thiophene composition rows return to "PONA and composition
            // Property" with the common pattern. That group's list is built from this run and the
            // earlier run together.
            _PropFilterDic.Add("CarbonByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "CarbonByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("HydrogenByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "HydrogenByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("CtoHRatioByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "CtoHRatioByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ThiophenesByVol", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "ThiophenesByVol", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("ThiophenesByWt", new VALVARIAPropertyFilterCongiruration("PONA and composition Property", "ThiophenesByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            // The naphthenic-acid rows join "Contaminants" with the common pattern, adding a third
            // separate run to that group.
            _PropFilterDic.Add("NaphthenicAcidByWt", new VALVARIAPropertyFilterCongiruration("Contaminants", "NaphthenicAcidByWt", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("NaphthenicAcidByVol", new VALVARIAPropertyFilterCongiruration("Contaminants", "NaphthenicAcidByVol", true, true, true, true, false, true, false, false, false, false, true, true));
            // These rows have only the last flag set, so only the source that maps to that flag
            // lists them.
            _PropFilterDic.Add("ThetaA", new VALVARIAPropertyFilterCongiruration("Physical", "ThetaA", false, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("ThetaB", new VALVARIAPropertyFilterCongiruration("Physical", "ThetaB", false, false, false, false, false, false, false, false, false, false, false, true));
            // CriticalTemperature and the rows around it belong to "Physical", a different group
            // string from "Physical & Transport" near the top, so results list them under a
            // separate heading.
            _PropFilterDic.Add("CriticalTemperature", new VALVARIAPropertyFilterCongiruration("Physical", "CriticalTemperature", false, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("CriticalPressure", new VALVARIAPropertyFilterCongiruration("Physical", "CriticalPressure", false, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("CriticalVolume", new VALVARIAPropertyFilterCongiruration("Physical", "CriticalVolume", false, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("CharacteristicVolume", new VALVARIAPropertyFilterCongiruration("Physical", "CharacteristicVolume", false, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("OmegaSRK", new VALVARIAPropertyFilterCongiruration("Physical", "OmegaSRK", false, false, false, false, false, false, false, false, false, false, false, true));
            _PropFilterDic.Add("Accentricity", new VALVARIAPropertyFilterCongiruration("Physical", "Accentricity", false, false, false, false, false, false, false, false, false, false, false, true));
            // These rows set the second-to-last flag and clear the last one, which is the reverse
            // of most other entries, so they appear for a different source than the "Physical"
            // rows above.
            _PropFilterDic.Add("Temperature", new VALVARIAPropertyFilterCongiruration("Required", "Temperature", false, false, false, false, false, false, false, false, false, false, true, false));
            // Only these three rows use the group name "Required". A GetCorrectProperties result
            // holds a "Required" key only when at least one of them is accepted for the source.
            _PropFilterDic.Add("Mass Percentage", new VALVARIAPropertyFilterCongiruration("Required", "Mass Percentage", false, false, false, false, false, false, false, false, false, false, true, false));
            _PropFilterDic.Add("Volume Percentage", new VALVARIAPropertyFilterCongiruration("Required", "Volume Percentage", false, false, false, false, false, false, false, false, false, false, true, false));
            // Most "Index" rows in this run clear the second position. RefractIdx and CetaneIndex
            // set it, and apart from that these rows match the common pattern.
            _PropFilterDic.Add("ViscosityIndex", new VALVARIAPropertyFilterCongiruration("Index", "ViscosityIndex", true, false, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("RVPIndex", new VALVARIAPropertyFilterCongiruration("Index", "RVPIndex", true, false, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("CloudPointIndex", new VALVARIAPropertyFilterCongiruration("Index", "CloudPointIndex", true, false, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("PourPointIndex", new VALVARIAPropertyFilterCongiruration("Index", "PourPointIndex", true, false, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("FlashPointIndex", new VALVARIAPropertyFilterCongiruration("Index", "FlashPointIndex", true, false, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("DieselIndex", new VALVARIAPropertyFilterCongiruration("Index", "DieselIndex", true, false, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("PenetrationIndex", new VALVARIAPropertyFilterCongiruration("Index", "PenetrationIndex", true, false, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("RefractIdx", new VALVARIAPropertyFilterCongiruration("Index", "RefractIdx", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("CetaneIndex", new VALVARIAPropertyFilterCongiruration("Index", "CetaneIndex", true, true, true, true, false, true, false, false, false, false, true, true));
            _PropFilterDic.Add("SmokePointIndex", new VALVARIAPropertyFilterCongiruration("Index", "SmokePointIndex", true, false, true, true, false, true, false, false, false, false, true, true));
            // FreezePointIndex sits in "Index", while FreezePoint is in "Cold Property", so the
            // two names never share a list even though both are shown.
            _PropFilterDic.Add("FreezePointIndex", new VALVARIAPropertyFilterCongiruration("Index", "FreezePointIndex", true, false, true, true, false, true, false, false, false, false, true, true));
            // These two rows set every flag, so no display source in the flag set excludes them.
            _PropFilterDic.Add("VABP", new VALVARIAPropertyFilterCongiruration("Other", "VABP", true, true, true, true, true, true, true, true, true, true, true, true));
            // VABP and WABP are the only built-in rows with the tenth position set.
            _PropFilterDic.Add("WABP", new VALVARIAPropertyFilterCongiruration("Other", "WABP", true, true, true, true, true, true, true, true, true, true, true, true));
            // The carbon and DBE average rows use the reduced pattern described at the C13-NMR
            // rows and belong to "Molecular Characterization".
            _PropFilterDic.Add("CarbonAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "CarbonAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("CarbonParaffinAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "CarbonParaffinAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("CarbonNaphtheneAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "CarbonNaphtheneAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("CarbonAromaticAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "CarbonAromaticAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("CarbonOlefinAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "CarbonOlefinAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("BranchAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "BranchAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("DBEAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "DBEAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("DBEParaffinAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "DBEParaffinAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("DBENaphtheneAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "DBENaphtheneAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            _PropFilterDic.Add("DBEAromaticAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "DBEAromaticAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            // DBEOlefinAverage ends the run of eleven average rows, all in the reduced pattern.
            _PropFilterDic.Add("DBEOlefinAverage", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "DBEOlefinAverage", true, true, true, true, false, true, false, false, false, false, false, false));
            // This row sets only the first flag, so it is shown for just one source.
            _PropFilterDic.Add("k1PNAViscosityParameter", new VALVARIAPropertyFilterCongiruration("Molecular Characterization", "k1PNAViscosityParameter", true, false, false, false, false, false, false, false, false, false, false, false));
        }
        /// <summary>
        /// This is an instance wrapper over the static check, for callers that hold only the
        /// interface.
        /// </summary>
        public bool ExcludePropertyFromSource(string propName, VALVARIAPropertyDisplaySource CallSource) => excludePropertyFromSource(propName, CallSource);
        /// <summary>
        /// Returns true when propName should be hidden for CallSource. A null propName makes
        /// ContainsKey throw ArgumentNullException.
        /// </summary>
        public static bool excludePropertyFromSource(string propName, VALVARIAPropertyDisplaySource CallSource)
        {
            // The fill matters here too. On an empty table every name would be unknown, and the
            // first call would report every property as excluded.
            InitializePropertyFilter();
            // A name that is not in the catalogue is always reported as excluded, so screens hide
            // any property the table does not list rather than showing it by default.
            if (!_PropFilterDic.ContainsKey(propName))
            {
                // For example, a name misspelled by one letter, or differing only in case from a
                // key, returns true here. That is the same answer given for a property that exists
                // but is hidden for this source.
                return true;
            }
            // Otherwise the result is the inverse of the entry's include rule for this source.
            return !_PropFilterDic[propName].PropertyNeedInclude(CallSource);
        }
        /// <summary>
        /// Adds a caller-supplied entry under propname and reports whether it was stored. An
        /// existing name is left untouched and false is returned, so this call never overwrites an
        /// entry. Because the table is static, the new entry is visible to every instance and to
        /// both static queries.
        /// </summary>
        public bool AddProperty(string propname, VALVARIAPropertyFilterCongiruration config)
        {
            // The fill must run before the duplicate check and the insert. If this method added
            // its entry to a still-empty table, the count would become one.
            // InitializePropertyFilter would then skip its fill on every later call, and none of
            // the built-in rows would ever be loaded.
            InitializePropertyFilter();
            // Because this check runs after the fill, a name that collides with a built-in row is
            // rejected with false. A null propname makes ContainsKey throw ArgumentNullException
            // before anything is stored.
            if (_PropFilterDic.ContainsKey(propname))
            {
                // The caller's config is dropped in this case. To change an existing entry, edit
                // the object returned by GetConfigByPropName, or remove the name and add it again.
                return false;
            }
            // The key is propname, not the name held inside config. If the two differ, group lists
            // show config's name while lookups and exclusion checks use propname.
            _PropFilterDic.Add(propname, config);
            // A true result means the entry is now in the shared table and takes part in every
            // later GetCorrectProperties and excludePropertyFromSource call. The stored config is
            // the caller's own object, so later edits the caller makes to it still affect
            // filtering.
            return true;
        }
        /// <summary>
        /// Removes the entry if present and does nothing for an unknown name. The removal affects
        /// every user of the shared table.
        /// </summary>
        public void RemoveProperty(string propname)
        {
            // Filling before removal keeps the result stable. Otherwise a removal requested before
            // any other call would find nothing to remove, and the next call would fill the table,
            // so the built-in row would still be present afterwards.
            InitializePropertyFilter();
            // An unknown name skips the removal, and the call returns with no error and no signal.
            // A null propname makes ContainsKey throw ArgumentNullException.
            if (_PropFilterDic.ContainsKey(propname))
            {
                // After removal, excludePropertyFromSource reports the name as excluded for every
                // source, because unknown names count as hidden. GetCorrectProperties also drops
                // it from its group, and a group whose last accepted entry is removed disappears
                // from results.
                _PropFilterDic.Remove(propname);
            }
        }
        /// <summary>
        /// Returns the stored configuration for propname, or null when no entry exists. The
        /// returned object is the same instance held in the table, so changes made to it by the
        /// caller affect later filtering. A null propname makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public VALVARIAPropertyFilterCongiruration GetConfigByPropName(string propname)
        {
            // The fill runs first so that a lookup of a built-in name succeeds even when this is
            // the first call made on the class.
            InitializePropertyFilter();
            VALVARIAPropertyFilterCongiruration RetFilterConFig = null;
            if (_PropFilterDic.TryGetValue(propname, out RetFilterConFig))
            {
                // A hit returns the entry stored under the key propname. For an entry added
                // through AddProperty, its PropName may differ from that key.
                return RetFilterConFig;
            }
            // A miss returns null, so callers must check the result before calling
            // PropertyNeedInclude or reading GroupName on it.
            return null;
        }
    }
}
