/*
 * Inspects the assay tree returned by AFAMPIMSServiceProxy.GetPscAssays (modes, their crudes, each
 * crude's cuts and each cut's properties) for conflicting data. One check reports whether the
 * property names VBAL and WBAL both appear anywhere in the tree. Another reports whether any mode
 * holds two crudes with the same non-empty name. A third builds a message listing, per mode and
 * cut, property names repeated within a cut, skipping temperature tags. Each check fetches the
 * assays again and treats a null result as no conflict.
 */
using BelneLia.TorroRex.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Assays = PSCAssayContract.Assays;
using PSCAssayContract;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsDataChecker
    {
        #region TemperatureTags
        /// <summary>
        /// Property names excluded from the duplicate-property check, in plain and star-prefixed
        /// forms. The getter builds a new list on every access, which here means once per property
        /// examined by the filter.
        /// </summary>
        private static List<string> TemperatureTags
        {
            get
            {
                return new List<string>()
                {
                    "IVT", "FVT", "IBP", "FBP",  "IIVT", "IFVT", "IIBP", "IFBP",
                    "*IVT", "*FVT", "*IBP", "*FBP",  "*IIVT", "*IFVT", "*IIBP", "*IFBP"
                };
            }
        }
        #endregion

        #region The messages do not localize to others
        /// <summary>
        /// Duplicated Crude crude PIMS code.,
        /// </summary>
        public static string MessageBALCoexistenceCheck
        {
            get
            {
                return VALVARIABasicScreensResource.MessageBALCoexistenceCheck;
            }
        }

        /// <summary>
        /// The operation can not be done. Because the input assay name in document is duplicated with other assay.
        /// </summary>
        public static string MsgAssayPIMSCodeDuplicate => VALVARIABasicScreensResource.Msg_AssayPIMSCodeDuplicate;

        #endregion

        /// <summary>
        /// Exists both VBAL and WBAL properties in cut.
        /// </summary>
        /// <returns></returns>
        public static bool ExistVbalWbal()
        {
            Assays pimsAssays=AFAMPIMSServiceProxy.GetPscAssays();
            if (pimsAssays != null)
            {
                List<string> prospNames = GetPropPimsNames(pimsAssays);
                bool result=prospNames.Contains("VBAL");
                bool result1=prospNames.Contains("WBAL");
                // Both names must occur somewhere, not necessarily in the same cut, crude or mode.
                if ((result) && (result1))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the name of the pims property.
        /// </summary>
        /// <param name="pimsAssays">The pims assays.</param>
        /// <returns></returns>
        private static List<string> GetPropPimsNames(Assays pimsAssays)
        {
            // Collects distinct property names across every mode, crude and cut in first-seen
            // order, skipping null collections at each level.
            List<string> pimsPropNames = new List<string>();
            pimsAssays.ForEach(mode => {
                if (mode.Crudes != null)
                {
                    mode.Crudes.ToList().ForEach(crude=> {
                        if (crude.Cuts != null)
                        {
                            crude.Cuts.ToList().ForEach(cut => {                                
                                if (cut.Properties != null)
                                {
                                    cut.Properties.ToList().ForEach(prop => {
                                        if (!pimsPropNames.Contains(prop.Name))
                                            pimsPropNames.Add(prop.Name);
                                    });
                                }
                            });
                        }
                    });
                }
            });
            return pimsPropNames;
        }

        /// <summary>
        /// Exists duplicated Crude tag.
        /// </summary>
        /// <returns></returns>
        public static bool ExistDuplicatedCrudeTags()
        {
            Assays pimsAssays = AFAMPIMSServiceProxy.GetPscAssays();
            if (pimsAssays != null)
            {
                foreach (Mode mode in pimsAssays)
                {
                    if (mode.Crudes != null)
                    {
                        // Crudes with null or empty names are left out, so they never count as
                        // duplicates.
                        var crudeTags = mode.Crudes.Where(x => !string.IsNullOrEmpty(x.Name)).Select(x => x.Name);
                        foreach (var crudeTag in crudeTags)
                        {
                            // The deferred query is enumerated again for each tag, so the work
                            // grows with the square of the crude count. The comparison is ordinal
                            // and case-sensitive, and the first repeat found returns true.
                            if (crudeTags.Where(x => string.Equals(x, crudeTag)).Count() > 1)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether [exist duplicated property tags in cut] [the specified message].
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static bool ExistDuplicatedPropertyTags(ref string message)
        {
            // The message is assigned only at the end. When the assays are null, it keeps whatever
            // value the caller passed in.
            Assays pimsAssays = AFAMPIMSServiceProxy.GetPscAssays();
            if (pimsAssays == null)
                return false;
            var partMessage = string.Empty;
            foreach (Mode mode in pimsAssays)
            {
                if (mode.Crudes != null)
                {
                    string modeMessage = string.Empty;
                    // Maps each cut name to its repeated property names within this mode. Cuts
                    // with the same name in different crudes share one entry.
                    Dictionary<string, List<string>> cutPropertyKeyValue = new Dictionary<string, List<string>>();

                    foreach (Crude crude in mode.Crudes)
                    {
                        if (crude.Cuts != null)
                        {
                            //Cut1: Prop1, prop2 (Duplicated);
                            //Cut2: Prop2, prop3 (Duplicated);
                            foreach (Cut cut in crude.Cuts)
                            {
                                #region Judge property duplicated:Cut1: Prop1, prop2 (Duplicated);
                                if (cut.Properties != null)
                                {
                                    // Names are compared ordinally. For example, properties SG,
                                    // VBAL, SG, IBP, IBP in cut C1 give C1 → [SG], because IBP is
                                    // a temperature tag and is filtered out first.
                                    var propertyTags = cut.Properties.Where(x => !TemperatureTags.Contains(x.Name)).Select(x => x.Name);
                                    foreach (var propertyTag in propertyTags)
                                    {
                                        if (propertyTags.ToList().Where(x => string.Equals(x, propertyTag)).Count() > 1)
                                        {
                                            if (!cutPropertyKeyValue.ContainsKey(cut.Name))
                                            {
                                                List<string> duplicateTags = new List<string>();
                                                duplicateTags.Add(propertyTag);
                                                cutPropertyKeyValue.Add(cut.Name, duplicateTags);
                                            }
                                            else
                                            {
                                                // A repeated tag is met once per occurrence, so this
                                                // check keeps each tag listed only once per cut.
                                                if (!cutPropertyKeyValue[cut.Name].Contains(propertyTag))
                                                    cutPropertyKeyValue[cut.Name].Add(propertyTag);
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                        }
                    }
                    //Judge property duplicated:Cut1: Prop1, prop2 (Duplicated);
                    if (cutPropertyKeyValue.Count > 0)
                    {
                        // modeMessage is always empty here because it is reset for each mode. The
                        // header naming the mode is therefore added once for each mode that has
                        // duplicates.
                        if (string.IsNullOrEmpty(modeMessage))
                            modeMessage = String.Format(VALVARIABasicScreensResource.Msg_BranchAttachedExcelFileError, mode.Name) + Environment.NewLine;

                        foreach (var cutname in cutPropertyKeyValue.Keys)
                        {
                            var subProperty = string.Empty;
                            // Joins the tags with commas and no spaces, e.g. SG,VBAL.
                            foreach (var propertyName in cutPropertyKeyValue[cutname])
                            {
                                if (string.IsNullOrEmpty(subProperty))
                                    subProperty = propertyName;
                                else
                                    subProperty = subProperty + "," + propertyName;
                            }
                            modeMessage += String.Format(VALVARIABasicScreensResource.Msg_CutDuplicatePropertyError, cutname, subProperty) + Environment.NewLine;
                        }
                    }
                    if (!string.IsNullOrEmpty(modeMessage))
                    {
                        // The overall heading is written once, before the first mode's block.
                        // Modes without duplicates add nothing.
                        if (string.IsNullOrEmpty(partMessage))
                        {
                            partMessage = VALVARIABasicScreensResource.Msg_PropertyPIMSCodeDuplicate+Environment.NewLine;
                        }
                        partMessage +=modeMessage;
                    }
                }
            }
            message = partMessage;
            // Returns true exactly when at least one mode produced a block. In that case the
            // message holds the heading, then each mode line followed by one line per cut, every
            // line ending in Environment.NewLine.
            return !string.IsNullOrEmpty(partMessage);
        }
    }
}
