/*
 * Supports a replace-cut workflow between PIMS cut structures, dialog tables and property
 * instances. Cut helpers read IBP, FBP and balance properties from VALVARIACut objects.
 * SortOutCuts and SortedCutsWithCutMappingInput split AFAMUICut lists by IsDBALCut, order them
 * with OrderUICuts, then fill in boundaries and DBAL children, changing the cut objects passed in.
 * Dialog readers turn BindingDataTable rows back into UI assays, cuts, pure components and
 * properties. Property-instance builders apply tag, unit, parameter unit, method and then
 * parameter, and the Real parameter conversion depends on that order. All members are static, and
 * the flag lists and name constants are only read.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using Infrastructure;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Composite.Presentation.Events;
    using Microsoft.Practices.Unity;
    using UI.Infrastructure;
    using GridControls;
    using GridControls.Bindings;
    using Utility;
    using Localization;
    using System.Windows.Media;
    using VALVARIAProperty = BelneLia.TorroRex.PIMSHostWrapper.VALVARIAProperty;
    using VALVARIACutDescriptionInformation = BelneLia.TorroRex.PIMSHostWrapper.VALVARIACutDescriptionInformation;

    /// <summary>
    ///   Define utility method for Replace cut.
    /// </summary>
    public static class ReCutUtilities
    {
        /// <summary>
        /// the dbal property name
        /// </summary>
        private const string DBALPropertyName = "DBAL";

        /// <summary>
        /// the vbal property name
        /// </summary>
        private const string VBALPropertyName = "VBAL";

        /// <summary>
        /// the wbal property name
        /// </summary>
        private const string WBALPropertyName = "WBAL";

        /// <summary>
        /// the possible flags that indicate the IBP value of a cut.
        /// refer to PIMS value.tlib to get detail.
        /// </summary>
        private static List<string> IBPFlags = new List<string>() { "IIVT", "IIBP", "IVT", "IBP" };

        /// <summary>
        /// the possible flags that indicate the IBP value of a cut. but with comment.
        /// refer to PIMS value.tlib to get detail.
        /// </summary>
        private static List<string> IBPFlagsWithComment = new List<string>() { "*IVT", "*IBP", "*IIVT", "*IIBP" };

        /// <summary>
        /// the possible flags that indicate the FBP value of a cut. 
        /// refer to PIMS value.tlib to get detail.
        /// </summary>
        private static List<string> FBPFlags = new List<string>() { "IFVT", "IFBP", "FVT", "FBP" };

        /// <summary>
        /// the possible flags that indicate the FBP value of a cut.but with comment
        /// refer to PIMS value.tlib to get detail.
        /// </summary>
        private static List<string> FBPFlagsWithComment = new List<string>() { "*FVT", "*FBP", "*IFVT", "*IFBP" };

        /// <summary>
        /// Get the assay tag from assay name.
        /// </summary>
        /// <param name="assay"> The assay.</param>
        /// <returns> The assay tag.</returns>
        public static string GetAssayTagFromAssay(IValvariaAssay assay)
        {
            // The tag is the first three characters of the assay name, so "ABC-Light" gives "ABC".
            // A name shorter than three characters makes Substring throw
            // ArgumentOutOfRangeException, and a null assay or null Name throws as well.
            return assay.Name.Substring(0, 3);
        }

        /// <summary>
        /// Find the IBP from cut by the "IVT" property
        /// </summary>
        /// <param name="cut"> The cut.</param>
        /// <returns> Return the found IBP</returns>
        public static string FindIBPFromCut(VALVARIACut cut)
        {
            // A cut with no property list yields the empty string. Otherwise two passes run: plain
            // flags first, then the asterisk-prefixed variants. The second pass is reached only
            // when no plain flag held a usable value.
            if (cut.Properties != null)
            {
                // The property loop is outer and the flag loop inner, so the winner is the first
                // property in cut order whose name is any plain flag, not the first flag in list
                // order. With properties [IBP=50, IIVT=40], "50.0000" is returned.
                foreach (VALVARIAProperty property in cut.Properties)
                {
                    foreach (string flag in IBPFlags)
                    {
                        if (string.Equals(flag, property.Name))
                        {
                            // A NaN value does not end the search. The loops go on to later
                            // properties, so a later flagged property with a real number can still
                            // supply the result.
                            if (!Double.IsNaN(property.Value))
                            {
                                double value = property.Value;
                                // The "#0.0000" format always gives four decimals and at least one
                                // integer digit, using the current culture's separator. For
                                // example, 36.5 becomes "36.5000" and 0.12345 becomes "0.1235"
                                // after rounding.
                                return value.ToString("#0.0000");
                            }
                        }
                    }
                }

                //if the PIMS structure has comment, return the IVT property
                foreach (VALVARIAProperty property in cut.Properties)
                {
                    // This fallback pass only runs when every plain-flag match was missing or NaN.
                    // It matches names such as "*IBP" exactly, so the asterisk is part of the
                    // compared name.
                    foreach (string flag in IBPFlagsWithComment)
                    {
                        if (string.Equals(flag, property.Name))
                        {
                            if (!Double.IsNaN(property.Value))
                            {
                                double value = property.Value;
                                return value.ToString("#0.0000");
                            }
                        }
                    }
                }
            }

            // The empty string is the only not-found signal, covering null properties, no flag
            // match, and flags whose values are all NaN.
            return string.Empty;
        }

        /// <summary>
        /// Find the FBP by seraching the FVT property in the cut.
        /// </summary>
        /// <param name="cut"> The cut </param>
        /// <returns> The FBP.</returns>
        public static string FindFBPFromCut(VALVARIACut cut)
        {
            // This mirrors FindIBPFromCut with the FBP flag lists. The first property in cut order
            // that carries a plain FBP flag and a non-NaN value wins. Only if none does are the
            // asterisk-prefixed names tried.
            if (cut.Properties != null)
            {
                foreach (VALVARIAProperty property in cut.Properties)
                {
                    foreach (string flag in FBPFlags)
                    {
                        if (string.Equals(flag, property.Name))
                        {
                            if (!Double.IsNaN(property.Value))
                            {
                                double value = property.Value;
                                // The result uses the same four-decimal format as the IBP lookup,
                                // so 350 becomes "350.0000". Both boundaries therefore compare
                                // consistently when SortOutCuts matches them as strings.
                                return value.ToString("#0.0000");
                            }
                        }
                    }
                }

                //if the PIMS structure has comment, return the FVT property
                foreach (VALVARIAProperty property in cut.Properties)
                {
                    // This is the commented-name fallback for FBP. It runs only when the
                    // plain-flag pass found no non-NaN value.
                    foreach (string flag in FBPFlagsWithComment)
                    {
                        if (string.Equals(flag, property.Name))
                        {
                            if (!Double.IsNaN(property.Value))
                            {
                                double value = property.Value;
                                return value.ToString("#0.0000");
                            }
                        }
                    }
                }
            }

            // An empty string means no usable FBP was found. ParseDoubleFromString later turns
            // this into NaN.
            return string.Empty;
        }

        /// <summary>
        /// Determines whether the specified cut is dbal cut.
        /// </summary>
        /// <param name="cut">The cut.</param>
        /// <returns>If the cut is a DBAL cut return true, otherwise return false.</returns>
        public static bool IsDBALCut(VALVARIACut cut)
        {
            // A cut counts as DBAL when any property is named exactly "DBAL". The comparison is
            // ordinal and case-sensitive, and the property's value is never looked at. Null
            // Properties means false.
            if (cut.Properties != null)
            {
                foreach (VALVARIAProperty property in cut.Properties)
                {
                    if (string.Equals(property.Name, DBALPropertyName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified cut is VBAL cut.
        /// </summary>
        /// <param name="cut"> The cut </param>
        /// <returns> bool </returns>
        public static bool IsVBALCut(VALVARIACut cut)
        {
            // This is the same presence test as IsDBALCut, for a property named exactly "VBAL".
            // The value is ignored and a null list gives false.
            if (cut.Properties != null)
            {
                foreach (VALVARIAProperty property in cut.Properties)
                {
                    if (string.Equals(property.Name, VBALPropertyName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified cut is WBAL cut.
        /// </summary>
        /// <param name="cut"> The cut </param>
        /// <returns> bool </returns>
        public static bool IsWBALCut(VALVARIACut cut)
        {
            // This is the same presence test, for a property named exactly "WBAL". The value is
            // ignored and a null list gives false.
            if (cut.Properties != null)
            {
                foreach (VALVARIAProperty property in cut.Properties)
                {
                    if (string.Equals(property.Name, WBALPropertyName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Get formula for WBAL DBAL VBAL in PIMS structure.
        /// if not found, return No.
        /// </summary>
        /// <param name="propertyName">The name of property that need search.</param>
        /// <param name="PIMSStructure">The PIMS structure.</param>
        /// <returns>
        /// If found one formula, return Yes. otherwise return No.
        /// </returns>
        public static string GetFormulaForProperty(string propertyName, AFAMPIMSXmlStructure PIMSStructure)
        {
            // The flag is set once a matching property with non-empty StringValue is found
            // anywhere in the first mode. The nested breaks below then unwind every loop.
            bool found = false;

            // A null or empty property name skips the whole search and the method returns "No".
            if (!string.IsNullOrEmpty(propertyName))
            {
                if (PIMSStructure != null)
                {
                    // Only Modes[0] is searched, so formulas that exist only in later modes are
                    // reported as "No".
                    if (PIMSStructure.Modes != null && PIMSStructure.Modes.Count > 0)
                    {
                        if (PIMSStructure.Modes[0].Crudes != null)
                        {
                            foreach (VALVARIACrude crude in PIMSStructure.Modes[0].Crudes)
                            {
                                if (crude.Cuts != null)
                                {
                                    foreach (VALVARIACut cut in crude.Cuts)
                                    {
                                        if (cut.Properties != null)
                                        {
                                            foreach (VALVARIAProperty property in cut.Properties)
                                            {
                                                // The name must match exactly. The property must
                                                // also have a non-empty StringValue to count as a
                                                // formula, so a present but blank property still
                                                // gives "No".
                                                if (string.Equals(property.Name, propertyName))
                                                {
                                                    if (!string.IsNullOrEmpty(property.StringValue))
                                                    {
                                                        found = true;
                                                        // This break leaves only the property loop. The
                                                        // found checks after the cut loop and the crude loop
                                                        // carry the exit outward.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        if (found)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (found)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The answer is the literal text "Yes" or "No", not a bool, so callers compare or
            // display the string.
            if (!found)
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }

        /// <summary>
        /// Sort out wide cut's IBP and FBP.
        /// </summary>
        /// <param name="cuts"> The wide cuts </param>
        /// <param name="intialedIBPFromPureComponent">The IBP that calculate from pure component.</param>
        /// <param name="losscut">The loss cut.</param>
        /// <returns> The cuts sorted ordered.</returns>
        public static List<AFAMUICut> SortOutCuts(List<AFAMUICut> cuts, string intialedIBPFromPureComponent, MappingCut losscut)
        {
            // The split keeps input order within each group. Every later step edits these same
            // AFAMUICut instances in place: boundaries, DBALCuts, DeferredCut, IsUsedLV and
            // IsLastCut. The caller's objects therefore change even though new lists are returned.
            List<AFAMUICut> dbalCuts = cuts.Where(x => x.IsDBALCut).ToList();
            List<AFAMUICut> wideCuts = cuts.Where(x => !x.IsDBALCut).ToList();

            // OrderUICuts sorts by numeric FBP, falling back to IBP. Keys that are NaN sort first,
            // so cuts whose boundaries are not numeric lead each list.
            dbalCuts = OrderUICuts(dbalCuts);
            wideCuts = OrderUICuts(wideCuts);

            // The first phase runs only when the first ordered wide cut has an IBP. It builds each
            // wide cut's FBP from the IBP of a following cut.
            if (wideCuts.Count > 0)
            {
                if (!string.IsNullOrEmpty(wideCuts[0].OldIBP))
                {
                    // The last wide cut gets the literal text "FBP" instead of a number. Any later
                    // ParseDoubleFromString of this value gives NaN.
                    wideCuts[wideCuts.Count - 1].OldFBP = "FBP";
                    wideCuts[wideCuts.Count - 1].NewFBP = "FBP";

                    // Every wide cut except the last takes its FBP from the first following cut
                    // whose IBP is at least its own. With ordered IBPs 20, 80, 150 the FBPs become
                    // "80", "150" and "FBP". With IBPs 20, 10, 80, cut 0 skips the 10 and takes
                    // "80".
                    for (int i = 0; i < wideCuts.Count - 1; i++)
                    {
                        // An IBP that cannot be parsed becomes NaN. Every comparison against NaN
                        // is false, so such a cut keeps whatever OldFBP it already had.
                        double iIBPValue = ParseDoubleFromString(wideCuts[i].OldIBP);

                        for (int p = i + 1; p <= wideCuts.Count - 1; p++)
                        {
                            if (ParseDoubleFromString(wideCuts[p].OldIBP) >= iIBPValue)
                            {
                                wideCuts[i].OldFBP = wideCuts[p].OldIBP;
                                // IsUsedLV marks a cut whose FBP came from a cut beyond its
                                // immediate neighbour, meaning at least one intervening cut had a
                                // lower IBP and was skipped.
                                if (p > i + 1)
                                {
                                    wideCuts[i].IsUsedLV = true;
                                }

                                break;
                            }
                        }

                        // The New values start as copies of the Old values. Later steps change
                        // them separately.
                        wideCuts[i].NewFBP = wideCuts[i].OldFBP;
                        wideCuts[i].NewIBP = wideCuts[i].OldIBP;

                        // When the FBP text equals the IBP text, both FBP fields are cleared. For
                        // example, two cuts both starting at "80.0000" would otherwise produce a
                        // zero-width cut. The comparison is on strings, so "80" and "80.0000" are
                        // not equal.
                        if (string.Equals(wideCuts[i].NewFBP, wideCuts[i].NewIBP))
                        {
                            wideCuts[i].NewFBP = string.Empty;
                            wideCuts[i].OldFBP = string.Empty;
                        }
                    }

                    // This forward pass hands out DBAL cuts to wide cuts. A wide cut is picked
                    // when its OldIBP text equals the current DBAL cut's OldIBP text. The run of
                    // DBAL cuts up to the next wide-cut boundary then becomes its children.
                    if (dbalCuts.Count > 0)
                    {
                        int currentDBALIndex = 0;
                        int lastDBALIndex = 0;
                        for (int i = 0; i < wideCuts.Count; i++)
                        {
                            // Both indexes start at 0. With a single DBAL cut (Count - 1 == 0) the
                            // loop ends at once, and that cut is left for the second phase or for
                            // the standalone list.
                            if (lastDBALIndex == dbalCuts.Count - 1)
                            {
                                break;
                            }
                            // The match is an exact string comparison of IBPs. Both sides normally
                            // come from the same four-decimal formatting, but "80" and "80.0000"
                            // would not match.
                            if (string.Equals(wideCuts[i].OldIBP, dbalCuts[currentDBALIndex].OldIBP))
                            {
                                //the last cuts, pass
                                if (i == wideCuts.Count - 1)
                                {
                                    // When the matching wide cut is the last one, every DBAL cut
                                    // from the current index to the end goes under it. The final
                                    // DBAL cut gets the literal "FBP" boundary.
                                    if (lastDBALIndex < dbalCuts.Count - 1)
                                    {
                                        lastDBALIndex = dbalCuts.Count - 1;
                                        dbalCuts[lastDBALIndex].OldFBP = "FBP";
                                        dbalCuts[lastDBALIndex].NewFBP = dbalCuts[lastDBALIndex].OldFBP;
                                        dbalCuts[lastDBALIndex].NewIBP = dbalCuts[lastDBALIndex].NewIBP;
                                        // These DBAL cuts are chained: each one's FBP is the next
                                        // one's IBP. For IBPs 150, 200, 260 the FBPs become "200",
                                        // "260" and then "FBP" for the last.
                                        for (int j = currentDBALIndex; j < lastDBALIndex; j++)
                                        {
                                            dbalCuts[j].OldFBP = dbalCuts[j + 1].OldIBP;
                                            dbalCuts[j].NewFBP = dbalCuts[j].OldFBP;
                                        }

                                        wideCuts[i].DBALCuts = new List<AFAMUICut>();
                                        for (int j = currentDBALIndex; j <= lastDBALIndex; j++)
                                        {
                                            // A DBAL cut already listed under some wide cut, with
                                            // DeferredCut set, is not added again. Each DBAL cut
                                            // therefore ends up with at most one parent from this
                                            // pass.
                                            if (!IsDBALCutHasParent(dbalCuts[j], wideCuts))
                                            {
                                                wideCuts[i].DBALCuts.Add(dbalCuts[j]);
                                                dbalCuts[j].DeferredCut = wideCuts[i];
                                            }
                                        }
                                    }

                                    break;
                                }

                                // The search starts at the current DBAL cut and finds the first
                                // one whose IBP reaches this wide cut's FBP. The cuts before it
                                // belong to this wide cut. Reaching the last DBAL cut also ends
                                // the search.
                                for (int p = currentDBALIndex; p < dbalCuts.Count; p++)
                                {
                                    string iFBPStringValue = string.Empty;
                                    if (i + 1 == wideCuts.Count)
                                    {
                                        iFBPStringValue = wideCuts[i + 1].OldIBP;
                                    }
                                    else
                                    {
                                        iFBPStringValue = wideCuts[i].OldFBP;
                                    }

                                    // Worked example: a wide cut 20–80, a next wide cut IBP 80,
                                    // and DBAL IBPs 20, 40, 80, 120. At p=2, 80 >= 80, so
                                    // lastDBALIndex=1. DBAL0's FBP becomes "40", DBAL1's becomes
                                    // "80", both become children, and the next wide cut starts
                                    // from DBAL2.
                                    if (ParseDoubleFromString(dbalCuts[p].OldIBP) >= ParseDoubleFromString(iFBPStringValue) ||
                                        p == dbalCuts.Count - 1)
                                    {
                                        // When the scan reaches the last DBAL cut, that cut is
                                        // included in this run even if its IBP already passes the
                                        // wide cut's FBP. Otherwise the run stops just before the
                                        // cut that crossed the boundary.
                                        if (p == dbalCuts.Count - 1)
                                        {
                                            lastDBALIndex = p;
                                        }
                                        else
                                        {
                                            lastDBALIndex = p - 1;
                                        }
                                        // The last child's FBP is set to the next wide cut's IBP.
                                        // This closes the run exactly at the boundary between the
                                        // two wide cuts.
                                        dbalCuts[lastDBALIndex].OldFBP = wideCuts[i + 1].OldIBP;
                                        dbalCuts[lastDBALIndex].NewFBP = dbalCuts[lastDBALIndex].OldFBP;
                                        for (int j = currentDBALIndex; j < lastDBALIndex; j++)
                                        {
                                            dbalCuts[j].OldFBP = dbalCuts[j + 1].OldIBP;
                                            dbalCuts[j].NewFBP = dbalCuts[j].OldFBP;
                                        }

                                        // The wide cut's child list is replaced, not extended, so
                                        // children from an earlier assignment are dropped before
                                        // the new run is added.
                                        wideCuts[i].DBALCuts = new List<AFAMUICut>();
                                        for (int j = currentDBALIndex; j <= lastDBALIndex; j++)
                                        {
                                            if (!IsDBALCutHasParent(dbalCuts[j], wideCuts))
                                            {
                                                dbalCuts[j].DeferredCut = wideCuts[i];
                                                wideCuts[i].DBALCuts.Add(dbalCuts[j]);
                                            }
                                        }

                                        // The DBAL cut that ended this run becomes the starting
                                        // point for the next matching wide cut. lastDBALIndex is
                                        // reset with it so the check at the top of the loop uses
                                        // the new position.
                                        currentDBALIndex = p;
                                        lastDBALIndex = currentDBALIndex;

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The second phase runs when the first wide cut has an FBP, whether it came from the
            // first phase or was already in the input. It mirrors phase one, building IBPs from
            // preceding FBPs and giving out DBAL cuts from the top end down.
            if (wideCuts.Count > 0)
            {
                if (!string.IsNullOrEmpty(wideCuts[0].OldFBP))
                {
                    // The last wide cut is flagged as last, and its displayed FBP is forced back
                    // to "FBP" whatever the first phase produced.
                    wideCuts[wideCuts.Count - 1].NewFBP = "FBP";
                    wideCuts[wideCuts.Count - 1].IsLastCut = true;

                    // A non-empty IBP derived from pure components replaces the first wide cut's
                    // IBP. It then flows into NewIBP on the next line.
                    if (!string.IsNullOrEmpty(intialedIBPFromPureComponent))
                    {
                        wideCuts[0].OldIBP = intialedIBPFromPureComponent;
                    }

                    wideCuts[0].NewIBP = wideCuts[0].OldIBP;
                    wideCuts[0].NewFBP = wideCuts[0].OldFBP;

                    // Each later cut takes as its IBP the FBP of the nearest earlier cut whose FBP
                    // does not exceed its own. With FBPs 80 and 150, cut 1 gets IBP "80". The last
                    // cut's FBP "FBP" parses to NaN, no comparison holds, and its IBP is left
                    // unchanged.
                    for (int p = 1; p < wideCuts.Count; p++)
                    {
                        double iFBPValue = ParseDoubleFromString(wideCuts[p].OldFBP);
                        for (int iIBPp = p - 1; iIBPp >= 0; iIBPp--)
                        {
                            if (ParseDoubleFromString(wideCuts[iIBPp].OldFBP) <= iFBPValue)
                            {
                                wideCuts[p].OldIBP = wideCuts[iIBPp].OldFBP;
                                // IsUsedLV marks a cut whose IBP came from a cut further back than
                                // its immediate predecessor, because the predecessor's FBP was
                                // higher.
                                if (iIBPp < p - 1)
                                {
                                    wideCuts[p].IsUsedLV = true;
                                }

                                break;
                            }
                        }

                        wideCuts[p].NewIBP = wideCuts[p].OldIBP;
                        // The last cut's NewFBP is not copied from OldFBP, so the "FBP" text set
                        // above stays.
                        if (p != wideCuts.Count - 1)
                        {
                            wideCuts[p].NewFBP = wideCuts[p].OldFBP;
                        }

                        // When IBP and FBP text are equal, the IBP is cleared on both old and new
                        // fields. This is the reverse of the FBP clearing in phase one.
                        if (string.Equals(wideCuts[p].NewIBP, wideCuts[p].NewFBP))
                        {
                            wideCuts[p].NewIBP = string.Empty;
                            wideCuts[p].OldIBP = string.Empty;
                        }
                    }

                    // This backward pass walks wide cuts from last to first. A wide cut is picked
                    // when its OldFBP text equals the current DBAL cut's OldFBP, and the run of
                    // DBAL cuts down to its IBP boundary then becomes its children.
                    if (dbalCuts.Count > 0)
                    {
                        int currentDBALIndex = dbalCuts.Count - 1;
                        int lastDBALIndex = dbalCuts.Count - 1;
                        for (int p = wideCuts.Count - 1; p >= 0; p--)
                        {
                            // Both indexes start at the last DBAL cut. The pass stops once
                            // lastDBALIndex reaches 0, so a single DBAL cut is never assigned
                            // here.
                            if (lastDBALIndex == 0)
                            {
                                break;
                            }

                            if (string.Equals(wideCuts[p].OldFBP, dbalCuts[currentDBALIndex].OldFBP))
                            {
                                // When the match is the first wide cut, every remaining DBAL cut
                                // from index 0 up to the current index goes under it. The first
                                // DBAL cut's IBP may be replaced by the pure-component IBP.
                                if (p == 0)
                                {
                                    if (lastDBALIndex > 0)
                                    {
                                        lastDBALIndex = 0;
                                        if (!string.IsNullOrEmpty(intialedIBPFromPureComponent))
                                        {
                                            dbalCuts[lastDBALIndex].OldIBP = intialedIBPFromPureComponent;
                                        }
                                        dbalCuts[lastDBALIndex].NewIBP = dbalCuts[lastDBALIndex].OldIBP;
                                        dbalCuts[lastDBALIndex].NewFBP = dbalCuts[lastDBALIndex].OldFBP;
                                        // These DBAL cuts are chained upward: each IBP is the
                                        // previous cut's FBP. For FBPs 40 and 80, the second cut's
                                        // IBP becomes "40".
                                        for (int j = lastDBALIndex + 1; j <= currentDBALIndex; j++)
                                        {
                                            dbalCuts[j].OldIBP = dbalCuts[j - 1].OldFBP;
                                            dbalCuts[j].NewIBP = dbalCuts[j].OldIBP;
                                            dbalCuts[j].NewFBP = dbalCuts[j].OldFBP;
                                        }

                                        wideCuts[p].DBALCuts = new List<AFAMUICut>();
                                        for (int j = lastDBALIndex; j <= currentDBALIndex; j++)
                                        {
                                            if (!IsDBALCutHasParent(dbalCuts[j], wideCuts))
                                            {
                                                wideCuts[p].DBALCuts.Add(dbalCuts[j]);
                                                dbalCuts[j].DeferredCut = wideCuts[p];
                                            }
                                        }
                                    }

                                    break;
                                }

                                // The scan goes down from the current DBAL cut to find the first
                                // one whose FBP is at or below this wide cut's IBP, using
                                // VALVARIAComparison.CompareDouble. That DBAL cut lies below the
                                // wide cut, so the run normally starts just after it.
                                for (int j = currentDBALIndex; j >= 0; j--)
                                {
                                    if (VALVARIAComparison.CompareDouble(ParseDoubleFromString(dbalCuts[j].OldFBP), ParseDoubleFromString(wideCuts[p].OldIBP)) <= 0 ||
                                        j == 0)
                                    {
                                        // Choosing the start of the run: index 0 when the scan
                                        // reaches the bottom; j + 1 when j is not the last DBAL
                                        // cut; and j itself when j is the last. Example: wide IBP
                                        // 80, DBAL FBPs 40, 80, 120, 150, current 3. At j=1, 80 <=
                                        // 80, so the run is DBAL2 and DBAL3.
                                        if (j == 0)
                                        {
                                            lastDBALIndex = 0;
                                        }
                                        else if (j < dbalCuts.Count - 1)
                                        {
                                            // replace cut made the IBP incorrect when one dbal is seperate into two.
                                            lastDBALIndex = j + 1;
                                        }
                                        else
                                        {
                                            lastDBALIndex = j;
                                        }
                                        // The first DBAL cut in the run takes the wide cut's IBP.
                                        // In the example, DBAL2's IBP becomes "80" and DBAL3's
                                        // then becomes DBAL2's FBP, "120".
                                        dbalCuts[lastDBALIndex].OldIBP = wideCuts[p].OldIBP;
                                        dbalCuts[lastDBALIndex].NewIBP = dbalCuts[lastDBALIndex].OldIBP;
                                        dbalCuts[lastDBALIndex].NewFBP = dbalCuts[lastDBALIndex].OldFBP;
                                        for (int m = lastDBALIndex + 1; m <= currentDBALIndex; m++)
                                        {
                                            dbalCuts[m].OldIBP = dbalCuts[m - 1].OldFBP;
                                            dbalCuts[m].NewIBP = dbalCuts[m].OldIBP;
                                            // Inside the last wide cut, the top DBAL cut of the
                                            // run mirrors the wide cut: it shows "FBP" and is
                                            // flagged as the last cut.
                                            if (p == wideCuts.Count - 1 && m == currentDBALIndex)
                                            {
                                                dbalCuts[m].NewFBP = "FBP";
                                                dbalCuts[m].IsLastCut = true;
                                            }
                                            else
                                            {
                                                dbalCuts[m].NewFBP = dbalCuts[m].OldFBP;
                                            }
                                        }

                                        wideCuts[p].DBALCuts = new List<AFAMUICut>();
                                        for (int j1 = lastDBALIndex; j1 <= currentDBALIndex; j1++)
                                        {
                                            if (!IsDBALCutHasParent(dbalCuts[j1], wideCuts))
                                            {
                                                wideCuts[p].DBALCuts.Add(dbalCuts[j1]);
                                                dbalCuts[j1].DeferredCut = wideCuts[p];
                                            }
                                        }

                                        // The DBAL cut found below the boundary (j) becomes the
                                        // current index. The next, lower wide cut then searches
                                        // downward from there.
                                        currentDBALIndex = j;
                                        lastDBALIndex = currentDBALIndex;

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // This flag records whether any DBAL cut was left without a parent and appended at the
            // top level. The final loop uses it.
            bool hasCustomizedCut = false;
            //Add the cut that should be added but missed in PIMS.
            foreach (AFAMUICut dbalCut in dbalCuts)
            {
                // A DBAL cut not claimed by any wide cut joins the top-level list as a cut of its
                // own. An empty NewFBP is filled from OldFBP so that it shows a boundary.
                if (!IsDBALCutHasParent(dbalCut, wideCuts))
                {
                    if (string.IsNullOrEmpty(dbalCut.NewFBP) && !string.IsNullOrEmpty(dbalCut.OldFBP))
                    {
                        dbalCut.NewFBP = dbalCut.OldFBP;
                    }

                    hasCustomizedCut = true;
                    wideCuts.Add(dbalCut);
                }
            }

            // The result follows the caller's original order. For each input cut, the first entry
            // in wideCuts with the same Tag is taken. DBAL cuts attached as children are not in
            // wideCuts, so they appear only through their parent's DBALCuts, and input cuts with
            // no matching tag are dropped.
            List<AFAMUICut> sortedCuts = new List<AFAMUICut>();

            foreach (AFAMUICut originalCut in cuts)
            {
                foreach (AFAMUICut targetCut in wideCuts)
                {
                    if (string.Equals(originalCut.Tag, targetCut.Tag))
                    {
                        sortedCuts.Add(targetCut);
                        break;
                    }

                    //change the FBP from FBP --> Blank automatically when EndPoint column has been copied.
                    if (hasCustomizedCut && string.Equals(targetCut.NewFBP, "FBP"))
                    {
                        // This runs only for entries scanned before the matching tag in each pass,
                        // because the match breaks the inner loop. Any such entry that still shows
                        // "FBP" reverts to its OldFBP once orphan DBAL cuts have been appended.
                        targetCut.NewFBP = targetCut.OldFBP;
                    }
                }
            }

            return sortedCuts;
        }

        /// <summary>
        /// Sortouts the cuts.
        /// </summary>
        /// <param name="cuts"> The cuts.</param>
        /// <returns> Return sorted cuts.</returns>
        public static List<AFAMUICut> SortedCutsWithCutMappingInput(List<AFAMUICut> cuts, string intialedIBPFromPureComponent, MappingCut losscut)
        {
            // The loss cut, when one is given, is left out of both groups by Tag. It never appears
            // in the returned list.
            List<AFAMUICut> dbalCuts = cuts.Where(x => x.IsDBALCut && (losscut == null || !string.Equals(losscut.Tag, x.Tag))).ToList();
            List<AFAMUICut> wideCuts = cuts.Where(x => !x.IsDBALCut && (losscut == null || !string.Equals(losscut.Tag, x.Tag))).ToList();

            dbalCuts = OrderUICuts(dbalCuts);
            wideCuts = OrderUICuts(wideCuts);

            if (dbalCuts == null && wideCuts == null)
            {
                return null;
            }
            else
            {
                // When no cuts remain after the loss cut is excluded, the method returns null
                // rather than an empty list.
                if (dbalCuts != null && dbalCuts.Count == 0 &&
                    wideCuts != null && wideCuts.Count == 0)
                {
                    return null;
                }
            }

            List<AFAMUICut> sortedCuts = new List<AFAMUICut>();
            List<AFAMUICut> removedDBALCuts = new List<AFAMUICut>();

            // set DBAL cuts to its corresponding wide cut.
            foreach (AFAMUICut wideCut in wideCuts)
            {
                // Every wide cut is added in FBP order. Matching DBAL cuts are attached as
                // children and then taken out of the top-level list.
                sortedCuts.Add(wideCut);

                // Find if there is a  DBALCut in the WideCuts by the WideCut.
                if (!string.IsNullOrEmpty(wideCut.NewFBP))
                {
                    double wideCutNewFBP = 0;
                    double wideCutNewIBP = 0;

                    // Both new boundaries must parse as numbers under the current culture. A wide
                    // cut whose NewFBP is the text "FBP" never receives children here.
                    if (double.TryParse(wideCut.NewFBP, out wideCutNewFBP) && double.TryParse(wideCut.NewIBP, out wideCutNewIBP))
                    {
                        // This gate requires that some DBAL cut share this wide cut's exact IBP
                        // text and that some DBAL cut share its exact FBP text. They need not be
                        // the same cut. Only then is the numeric containment test below applied.
                        if (dbalCuts.FirstOrDefault(x => string.Equals(x.NewIBP, wideCut.NewIBP)) != null &&
                    dbalCuts.FirstOrDefault(x => string.Equals(x.NewFBP, wideCut.NewFBP)) != null)
                        {
                            foreach (AFAMUICut dbalCut in dbalCuts)
                            {
                                if (!string.IsNullOrEmpty(dbalCut.NewFBP) && !string.IsNullOrEmpty(dbalCut.NewIBP))
                                {
                                    double dbalNewFBP = 0;
                                    double dbalNewIBP = 0;
                                    if (double.TryParse(dbalCut.NewIBP, out dbalNewIBP) && double.TryParse(dbalCut.NewFBP, out dbalNewFBP))
                                    {
                                        // A DBAL cut is attached when its range lies inside the
                                        // wide cut's range. For a wide cut 80–150, DBAL cuts
                                        // 80–120 and 120–150 attach, but 150–200 does not because
                                        // its FBP is above 150.
                                        if (!(dbalNewIBP < wideCutNewIBP) &&
                                            !(dbalNewFBP > wideCutNewFBP))
                                        {
                                            // The child list is extended rather than replaced, so
                                            // children attached before this call stay.
                                            if (wideCut.DBALCuts == null)
                                            {
                                                wideCut.DBALCuts = new List<AFAMUICut>();
                                            }

                                            wideCut.DBALCuts.Add(dbalCut);

                                            // Removal waits until later because dbalCuts is being
                                            // enumerated here. Removing now would make the foreach
                                            // throw InvalidOperationException. A cut contained in
                                            // two wide cuts is listed twice, and the second Remove
                                            // simply returns false.
                                            removedDBALCuts.Add(dbalCut);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (AFAMUICut removedCut in removedDBALCuts)
            {
                dbalCuts.Remove(removedCut);
            }

            // Add rest of the DBAL cuts to the sorted cuts
            foreach (AFAMUICut dbalCut in dbalCuts)
            {
                sortedCuts.Add(dbalCut);
            }

            return sortedCuts;
        }

        /// <summary>
        /// whether the dbal cut has a father cut (wide cut)
        /// </summary>
        /// <param name="dbalCut">The dbal cut.</param>
        /// <param name="wideCuts">The wide cuts.</param>
        /// <returns>if find a father dbal cut return true; otherwise return false.</returns>
        private static bool IsDBALCutHasParent(AFAMUICut dbalCut, List<AFAMUICut> wideCuts)
        {
            // A cut with no DeferredCut is treated as having no parent without any search.
            // Otherwise membership is decided by Tag in the wide cuts' child lists, so a
            // DeferredCut that no list contains still gives false.
            if (dbalCut.DeferredCut == null)
            {
                return false;
            }

            // Only the wide cuts passed in are searched. A DBAL cut whose parent is missing from
            // this list counts as having no parent.
            foreach (AFAMUICut wideCut in wideCuts)
            {
                if (wideCut.DBALCuts != null && wideCut.DBALCuts.Count > 0)
                {
                    foreach (AFAMUICut childDBALCut in wideCut.DBALCuts)
                    {
                        if (string.Equals(dbalCut.Tag, childDBALCut.Tag))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Orders the UI cuts.
        /// </summary>
        /// <param name="wideCuts"> The wide cuts.</param>
        /// <returns> The ordered cuts.</returns>
        private static List<AFAMUICut> OrderUICuts(List<AFAMUICut> wideCuts)
        {
            // The sort key is the numeric OldFBP. If OldFBP is present but not numeric, such as
            // "FBP", the key is OldIBP. An empty OldFBP gives NaN even when OldIBP parses. OrderBy
            // is stable and puts NaN before every number, so those cuts come first in input order.
            return wideCuts.OrderBy(x =>
            {
                double value = double.NaN;
                double doubleValue = double.NaN;

                if (!string.IsNullOrEmpty(x.OldFBP))
                {
                    if (Double.TryParse(x.OldFBP, out doubleValue))
                    {
                        value = doubleValue;
                    }
                    else if (Double.TryParse(x.OldIBP, out doubleValue))
                    {
                        value = doubleValue;
                    }
                }

                return value;
            }).ToList();
        }

        
        /// <summary>
        /// Parse double from string value.
        /// </summary>
        /// <param name="stringValue"> The string value.</param>
        /// <returns> The parsed double value.</returns>
        public static double ParseDoubleFromString(string stringValue)
        {
            // Null, empty or non-numeric text gives NaN rather than an exception. Parsing uses the
            // current culture, so "80.5" and "80,5" depend on the user's settings.
            double value = double.NaN;
            double doubleValue = double.NaN;

            if (Double.TryParse(stringValue, out doubleValue))
            {
                value = doubleValue;
            }

            return value;
        }

        /// <summary>
        /// Get the pre defined FBP by current unit.
        /// </summary>
        /// <param name="currentUnit"> The current unit.</param>
        /// <param name="unitTable"> The unit table.</param>
        /// <returns> The FBP.</returns>
        public static string GetPreDefinedFBP(string currentUnit, IValvariaUnitTable unitTable)
        {
            // The predefined FBP constant is taken to be in Celsius. It is converted to SI and
            // then into the requested temperature unit; for instance, 100 in Celsius would become
            // 212 in Fahrenheit. The result uses default double formatting.
            double value = VALVARIAPreDefineValue.FBP;

            IValvariaUnitValue celsiusUV = GetUnitValue("Temperature", "C", unitTable);
            // An unknown unit name or missing dimension is not checked here. The conversion chain
            // relies on both lookups returning a unit value.
            IValvariaUnitValue currentUV = GetUnitValue("Temperature", currentUnit, unitTable);
            double siValue = celsiusUV.ConvertToSI(value);
            return (currentUV.ConvertSIToThis(siValue)).ToString();
        }

        /// <summary>
        /// Get the pre defined IBP by current unit.
        /// </summary>
        /// <param name="currentUnit"> The current unit.</param>
        /// <param name="unitTable"> The unit table.</param>
        /// <returns> The IBP.</returns>
        public static string GetPreDefinedIBP(string currentUnit, IValvariaUnitTable unitTable)
        {
            // This uses the same Celsius-to-SI-to-current-unit conversion as GetPreDefinedFBP,
            // applied to the predefined IBP constant.
            double value = VALVARIAPreDefineValue.IBP;

            IValvariaUnitValue celsiusUV = GetUnitValue("Temperature", "C", unitTable);
            IValvariaUnitValue currentUV = GetUnitValue("Temperature", currentUnit, unitTable);
            double siValue = celsiusUV.ConvertToSI(value);
            return (currentUV.ConvertSIToThis(siValue)).ToString();
        }

        /// <summary>
        /// retrieve unit valude from string value
        /// </summary>
        /// <param name="dimensionName"> The dimension name.</param>
        /// <param name="unit"> The unit.</param>
        /// <param name="unitTable"> The unit tables.</param>
        /// <returns> unit value</returns>
        public static IValvariaUnitValue GetUnitValue(string dimensionName, string unit, IValvariaUnitTable unitTable)
        {
            // The dimension is looked up first and then the unit within it. Nothing is checked in
            // between, so a missing dimension ends in a null dereference.
            return unitTable.FindDimension(dimensionName).FindValue(unit);
        }

         /// <summary>
        /// Finds the tag property value in PIMS structure.
        /// </summary>
        /// <param name="valvariaCrude"> The VALVARIA crude.</param>
        /// <param name="sCutTag"> The cut tag.</param>
        /// <param name="sPropertyTag"> The property tag.</param>
        /// <returns>The property value.</returns>
        public static double FindPropertyValueInPimsStructure(VALVARIACrude valvariaCrude, string sCutTag, string sPropertyTag)
        {
            // NaN is the not-found result for empty tags, a null crude or cut list, an unmatched
            // cut or property name, and a null property list.
            double result = Double.NaN;

            if (string.IsNullOrEmpty(sCutTag) || string.IsNullOrEmpty(sPropertyTag))
            {
                return double.NaN;
            }

            if (valvariaCrude == null || valvariaCrude.Cuts == null)
            {
                return result;
            }

            // VALVARIA property tags are turned into their PIMS form first. For example, "API" becomes
            // "IAPI", while the balance names stay unchanged.
            string ValvariaPimsPropertyTag = GetPimsPropertyTagFromValvariaPropertyTag(sPropertyTag);

            // Cuts are matched by exact Name. A cut with a null property list that comes before
            // the target ends the whole search with NaN, even if a later cut matches.
            foreach (VALVARIACut sCut in valvariaCrude.Cuts)
            {
                if (sCut.Properties == null)
                {
                    return result;
                }

                if (string.Equals(sCut.Name, sCutTag))
                {
                    foreach (VALVARIAProperty sProperty in sCut.Properties)
                    {
                        // The comparison uses the converted name, so asking for "API" finds a
                        // property named "IAPI". The first match in property order is returned,
                        // and a stored NaN is returned as it is.
                        if (string.Equals(sProperty.Name, ValvariaPimsPropertyTag))
                        {
                            result = sProperty.Value;
                            return result;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// View the VALVARIA table in a datatable.
        /// </summary>
        /// <param name="table"> The VALVARIA table.</param>
        /// <returns> A datatable.</returns>
        public static System.Data.DataTable ViewDataInAssayTable(IValvariaPropertiesForCutsTable table)
        {
            // This builds a text-only DataTable that shows an assay table. Column 0 holds cut
            // names, and each property instance gets its own column.
            System.Data.DataTable dt = new System.Data.DataTable();

            // add column
            dt.Columns.Add("Cut", typeof(string));

            foreach (IValvariaPropertyInstance propertyInstance in table.Properties.PropertyInstances)
            {
                // Column names use zero-based positions, such as "0-Density". The index prefix
                // keeps names unique when two properties share a description, since DataTable
                // rejects duplicate column names.
                int propertyIndex = table.Properties.PropertyInstances.ToList().IndexOf(propertyInstance);
                string display = string.Format("{0}-{1}", propertyIndex, propertyInstance.Description);
                dt.Columns.Add(display, typeof(string));
            }

            System.Data.DataRow dr = dt.NewRow();
            dr[0] = "Cut";

            // Add property
            foreach (IValvariaPropertyInstance propertyInstance in table.Properties.PropertyInstances)
            {
                // The first data row repeats the headers with one-based numbering, so column
                // "0-Density" shows "1-Density". Adding 1 also skips column 0, which holds the row
                // label "Cut".
                int propertyIndex = table.Properties.PropertyInstances.ToList().IndexOf(propertyInstance);
                propertyIndex = propertyIndex + 1;
                string display = string.Format("{0}-{1}", propertyIndex, propertyInstance.Description);
                dr[propertyIndex] = display;
            }

            dt.Rows.Add(dr);

            // One row is added per cut description. Each cell holds "value,type", "no value" when
            // the value type is None, or "Null v" when the table has no value object for that cut
            // and property.
            foreach (IValvariaCutDescription cutDescription in table.Cuts.Cuts)
            {
                dr = dt.NewRow();
                dr[0] = cutDescription.Name;

                foreach (IValvariaPropertyInstance propertyInstance in table.Properties.PropertyInstances)
                {
                    // The column is found through the property collection's own IndexOf plus one
                    // for the "Cut" column. It must agree with the ToList positions used to build
                    // the headers.
                    int propertyIndex = table.Properties.IndexOf(propertyInstance) + 1;
                    IValvariaPropertyValue propertyValue = table[cutDescription, propertyInstance];
                    string value = string.Empty;

                    if (propertyValue == null)
                    {
                        value = "Null v";
                    }
                    else
                    {
                        if (propertyValue.VType == ValvariaValueType.None)
                        {
                            value = "no value";
                        }
                        else
                        {
                            if (propertyInstance.UnitDimension != null)
                            {
                                // Properties with a unit dimension show the value in the
                                // instance's chosen unit. Others show the raw SI value. The type
                                // name is always appended after a comma.
                                value = propertyValue.GetValueInUnits(propertyInstance.UnitValue) + "," + propertyValue.VType;
                            }
                            else
                            {
                                value = propertyValue.ValueSI + "," + propertyValue.VType;
                            }
                        }
                    }

                    dr[propertyIndex] = value;
                }

                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// Get Valvaria property tag from Pims property tag
        /// </summary>
        /// <param name="pimsPropertyTag"> The pims property tag.</param>
        /// <returns> The valvaria property tag.</returns>
        public static string GetValvariaPropertyTagFromPimsPropertyTag(string pimsPropertyTag)
        {
            // A leading "I" is removed only from tags of four or more characters. "IAPI" becomes
            // "API", "IBP" keeps all three characters, and a four-character tag not starting with
            // "I" is returned unchanged. A null tag throws on Length.
            string valvariaPimsTag = string.Empty;
            string pimsTag = "I";
            if (pimsPropertyTag.Length < 4)
            {
                valvariaPimsTag = pimsPropertyTag;
            }
            else
            {
                if (!pimsPropertyTag.StartsWith(pimsTag))
                {
                    valvariaPimsTag = pimsPropertyTag;
                }
                else
                {
                    valvariaPimsTag = pimsPropertyTag.Substring(1);
                }
            }

            return valvariaPimsTag;
        }

        /// <summary>
        /// Get pims property tag from valvaria property tag/
        /// </summary>
        /// <param name="valvariaPropertyTag"> The valvaria property tag.</param>
        /// <returns> The Pims property tag.</returns>
        public static string GetPimsPropertyTagFromValvariaPropertyTag(string valvariaPropertyTag)
        {
            // Null gives null. The three balance names pass through unchanged, and every other tag
            // gets an "I" prefix, so "API" becomes "IAPI". The reverse method only strips the
            // prefix from four-character or longer tags, so "AB" becomes "IAB" and stays "IAB"
            // going back.
            if (valvariaPropertyTag == null)
            {
                return null;
            }
            string valvariaPimsTag = string.Empty;
            string pimsTag = "I";
            if (string.Equals(valvariaPropertyTag, WBALPropertyName) ||
                string.Equals(valvariaPropertyTag, VBALPropertyName) ||
                string.Equals(valvariaPropertyTag, DBALPropertyName))
            {
                valvariaPimsTag = valvariaPropertyTag;
            }
            else
            {
                valvariaPimsTag = pimsTag + valvariaPropertyTag;
            }

            return valvariaPimsTag;
        }

        /// <summary>
        /// Get assays from assay table on PIMS dialog.
        /// </summary>
        /// <param name="assaysTable"> The assays table.</param>
        /// <returns> The assays.</returns>
        public static List<AFAMUIAssay> GetAssaysFromAssayTableOnPIMSDialog(BindingDataTable assaysTable)
        {
            // A missing table or items source gives null. An items source that is not an
            // ObservableCollection of records gives an empty list instead.
            if (assaysTable == null || assaysTable.ItemsSource == null)
            {
                return null;
            }

            int CrudeCode = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.PimsCrudeCode;
            int CrudeName = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.PimsCrudeName;
            int Source = VALVARIAReCutColumnIndexes.PimsAssayMapColumns.AssayDataSource;

            List<AFAMUIAssay> assays = new List<AFAMUIAssay>();

            ObservableCollection<VALVARIADataRecord> assayDataCollection = assaysTable.ItemsSource as ObservableCollection<VALVARIADataRecord>;
            if (assayDataCollection != null)
            {
                foreach (VALVARIADataRecord assayRecord in assayDataCollection)
                {
                    // The record's position in ItemsSource is used as the row index into Rows,
                    // which assumes both are in the same order. IndexOf scans the collection for
                    // every record, and equal records resolve to the first position.
                    int index = assayDataCollection.IndexOf(assayRecord);

                    IDataCell crudeNameCellContentWrapper = assaysTable.Rows[index][CrudeName];
                    // The crude-name cell can hold several assay names. The helper reads them out
                    // of the cell wrapper, not the record value.
                    List<string> existingAssayNames = VALVARIAReCutViewModel.GetAssayNamesFromCell(crudeNameCellContentWrapper);
                    AFAMUIAssay tempAssay = new AFAMUIAssay()
                    {
                        Tag = assayRecord[CrudeCode] != null ? assayRecord[CrudeCode].ToString() : string.Empty,
                        //set AssayName to be display
                        AssayName = assayRecord[CrudeName] != null ? assayRecord[CrudeName].ToString() : string.Empty,
                        Source = assayRecord[Source] != null ? assayRecord[Source].ToString() : string.Empty
                    };

                    // An assay counts as coming from PIMS only when its Source text equals the
                    // view model's FromPIMSSource value. An empty Source is always false.
                    tempAssay.IsFromPIMS = !string.IsNullOrEmpty(tempAssay.Source) ? string.Equals(tempAssay.Source, VALVARIAReCutViewModel.FromPIMSSource) : false;

                    // The names list is created only if the object did not already provide one.
                    // The names from the cell are then appended in order.
                    if (tempAssay.AssayNames == null)
                    {
                        tempAssay.AssayNames = new List<string>();
                    }

                    existingAssayNames.ForEach(delegate(string name)
                    {
                        tempAssay.AssayNames.Add(name);
                    });

                    assays.Add(tempAssay);
                }
            }

            return assays;
        }

        /// <summary>
        /// Get the cuts from cut table on PIMS dialog.
        /// </summary>
        /// <param name="cutsTable"> The cuts table.</param>
        /// <returns> List of UICuts</returns>
        public static List<AFAMUICut> GetCutFromCutTableOnPIMSDialog(BindingDataTable cutsTable)
        {
            // Null table or items source gives null. Items that are not VALVARIADataRecord are
            // skipped silently.
            if (cutsTable == null || cutsTable.ItemsSource == null)
            {
                return null;
            }

            // Create a list to store the cuts in the PIMSCutsMapScreen
            List<AFAMUICut> cuts = new List<AFAMUICut>();

            int nonDistillationCut = VALVARIAReCutColumnIndexes.PimsCutMapColumns.NonDistillationCut;

            foreach (object record in cutsTable.ItemsSource)
            {
                VALVARIADataRecord valvariaRecord = record as VALVARIADataRecord;

                if (valvariaRecord != null)
                {
                    // Notice that we only add the non pure component cut into cut list.
                    if (valvariaRecord[nonDistillationCut] == null || !(string.Equals(valvariaRecord[nonDistillationCut].ToString(), bool.TrueString)))
                    {
                        // Only rows whose column 2 text is exactly "False" are read as cuts. The
                        // pure-component reader takes the "True" rows of the same column. Rows
                        // flagged as non-distillation cuts were skipped just above.
                        if (string.Equals(valvariaRecord.DataColumns[2].ToString(), bool.FalseString))
                        {
                            AFAMUICut tempCut = null;
                            VALVARIADataTag tempTag = valvariaRecord.Tag as VALVARIADataTag;

                            // A cut stored in the record's tag is reused, so its Tag and other
                            // state carry over and the edits below change that same object.
                            // Otherwise a new cut is made with its tag taken from column 0.
                            if (tempTag != null && tempTag.CustomizedObject is AFAMUICut)
                            {
                                //value AFAMUICut in TagInfo.
                                tempCut = tempTag.CustomizedObject as AFAMUICut;
                            }
                            else
                            {
                                tempCut = new AFAMUICut();
                                tempCut.Tag = valvariaRecord.DataColumns[0] != null ? valvariaRecord.DataColumns[0].ToString() : string.Empty;
                            }

                            tempCut.Description = valvariaRecord.DataColumns[1] != null ? valvariaRecord.DataColumns[1].ToString() : string.Empty;
                            tempCut.NewIBP = valvariaRecord.DataColumns[3] != null ? valvariaRecord.DataColumns[3].ToString() : string.Empty;
                            tempCut.NewFBP = valvariaRecord.DataColumns[4] != null ? valvariaRecord.DataColumns[4].ToString() : string.Empty;
                            // Old boundaries are set equal to the new ones from columns 3 and 4.
                            // SortOutCuts then starts from exactly what the table shows.
                            tempCut.OldIBP = tempCut.NewIBP;
                            tempCut.OldFBP = tempCut.NewFBP;

                            // Add the cut into cut list
                            cuts.Add(tempCut);
                        }
                    }
                }
            }

            return cuts;
        }

        /// <summary>
        /// Get the pure components from cut table on PIMS dialog.
        /// </summary>
        /// <param name="cutsTable"> The cuts table.</param>
        /// <returns>List of UIPureComponents </returns>
        public static List<AFAMUIPureComponent> GetPureComponentFromCutTableOnPIMSDialog(BindingDataTable cutsTable)
        {
            // Null table or items source gives null. Only records whose column 2 text is "True"
            // become pure components, and there is no non-distillation filter here.
            if (cutsTable == null || cutsTable.ItemsSource == null)
            {
                return null;
            }

            // Create a list to store the cuts in the PIMSCutsMapScreen
            List<AFAMUIPureComponent> pureComponents = new List<AFAMUIPureComponent>();

            foreach (object record in cutsTable.ItemsSource)
            {
                VALVARIADataRecord valvariaRecord = record as VALVARIADataRecord;

                if (valvariaRecord != null)
                {
                    // Notice that we only add the pure component cut into cut list.
                    if (string.Equals(valvariaRecord.DataColumns[2].ToString(), bool.TrueString))
                    {
                        AFAMUIPureComponent tempPureComponent = null;
                        VALVARIADataTag tempTag = valvariaRecord.Tag as VALVARIADataTag;

                        // A pure component stored in the record's tag is reused and updated in
                        // place. Otherwise a new one gets its tag name from column 0.
                        if (tempTag != null && tempTag.CustomizedObject is AFAMUIPureComponent)
                        {
                            //value AFAMUIPureCmponent in TagInfo.
                            tempPureComponent = tempTag.CustomizedObject as AFAMUIPureComponent;
                        }
                        else
                        {
                            tempPureComponent = new AFAMUIPureComponent();
                            tempPureComponent.TagName = valvariaRecord.DataColumns[0] != null ? valvariaRecord.DataColumns[0].ToString() : string.Empty;
                        }

                        tempPureComponent.Description = valvariaRecord.DataColumns[1] != null ? valvariaRecord.DataColumns[1].ToString() : string.Empty;
                        // The boiling point is kept as the cell's text from column 3, not parsed.
                        tempPureComponent.BoilingPoint = valvariaRecord.DataColumns[3] != null ? valvariaRecord.DataColumns[3].ToString() : string.Empty;

                        // Add the cut into cut list
                        pureComponents.Add(tempPureComponent);
                    }
                }
            }

            return pureComponents;
        }

        /// <summary>
        /// Get the properties from propertytable on PIMS dialog.
        /// </summary>
        /// <param name="propertiesTable"> The properties table.</param>
        /// <returns> List of UIProperyiTy.</returns>
        public static List<AFAMUIProperty> GetPropertyFromPropertyTableOnPIMSDialog(BindingDataTable propertiesTable)
        {
            int pimsTagColumn = VALVARIAReCutColumnIndexes.PimsPropertyMapColumns.PimsPropertyCode;
            int pimsDescriptionColumn = VALVARIAReCutColumnIndexes.PimsPropertyMapColumns.PimsPropertyDescription;
            int pimsToValvariaMappingColumn = VALVARIAReCutColumnIndexes.PimsPropertyMapColumns.MappedAssayManagerProperty;
            int propertyValueFromPimsColumn = VALVARIAReCutColumnIndexes.PimsPropertyMapColumns.SampleValueFromPims;
            int digitColumn = VALVARIAReCutColumnIndexes.PimsPropertyMapColumns.Digit;
            int accuracyColumn = VALVARIAReCutColumnIndexes.PimsPropertyMapColumns.Accuracy;
            int checkColumn = VALVARIAReCutColumnIndexes.PimsPropertyMapColumns.Include;
            int formulaColumn = VALVARIAReCutColumnIndexes.PimsPropertyMapColumns.Formual;
            int preserveFormulaColumn = VALVARIAReCutColumnIndexes.PimsPropertyMapColumns.PreserveFormula;

            // Null table or items source gives null. Unlike the assay reader, a source that is not
            // an ObservableCollection also gives null.
            if (propertiesTable == null || propertiesTable.ItemsSource == null)
            {
                return null;
            }

            ObservableCollection<VALVARIADataRecord> valvariaDataCollection = propertiesTable.ItemsSource as ObservableCollection<VALVARIADataRecord>;

            if (valvariaDataCollection == null)
            {
                return null;
            }

            List<AFAMUIProperty> properties = new List<AFAMUIProperty>();

            foreach (VALVARIADataRecord record in valvariaDataCollection)
            {
                AFAMUIProperty property = new AFAMUIProperty();

                property.Tag = record.DataColumns[pimsTagColumn] != null ? record.DataColumns[pimsTagColumn].ToString() : string.Empty;
                property.Descrption = record.DataColumns[pimsDescriptionColumn] != null ? record.DataColumns[pimsDescriptionColumn].ToString() : string.Empty;

                // Record tags carry the property instance and parameter chosen on the dialog.
                // Without a tag, only the plain cell values below are filled in.
                VALVARIADataTag tempTag = record.Tag as VALVARIADataTag;

                if (tempTag != null)
                {
                    IValvariaPropertyInstance insOfDataTag = tempTag.PropertyInstance;

                    if (insOfDataTag != null)
                    {
                        property.PropertyName = insOfDataTag.Property.Name;

                        // the unit value
                        if (insOfDataTag.UnitDimension != null &&
                            tempTag.PropertyParameter != null &&
                            tempTag.PropertyParameter.UnitValue != null)
                        {
                            property.PropertyUnit = tempTag.PropertyParameter.UnitValue;
                        }

                        // Real and Integer parameters are read from ParameterValue, and String
                        // parameters from ParameterObjectValue. Boolean, DateTime and None
                        // parameters leave ParameterValue unset.
                        switch (insOfDataTag.Property.ParameterType)
                        {
                            case ValvariaValueType.Real:
                            case ValvariaValueType.Integer:
                                if (tempTag.PropertyParameter.ParameterValue != null)
                                {
                                    property.ParameterValue = tempTag.PropertyParameter.ParameterValue.ToString();
                                }
                                break;

                            case ValvariaValueType.String:
                                if (tempTag.PropertyParameter.ParameterObjectValue != null)
                                {
                                    property.ParameterValue = tempTag.PropertyParameter.ParameterObjectValue.ToString();
                                }
                                break;

                            case ValvariaValueType.Boolean:
                                break;

                            case ValvariaValueType.DateTime:
                                break;

                            case ValvariaValueType.None:
                                break;

                            default:
                                break;
                        }

                        // The parameter unit is copied whatever the parameter type, so it may be
                        // null for properties without one.
                        property.ParameterUnit = tempTag.PropertyParameter.ParameterUnitValue;

                        property.PropertyInstance = insOfDataTag;
                    }
                    // The sample value from PIMS is read only when the record has a tag. Untagged
                    // rows leave it at its default.
                    property.SampleValueFromPIMS = record.DataColumns[propertyValueFromPimsColumn] != null ? record.DataColumns[propertyValueFromPimsColumn].ToString() : string.Empty;
                }
                // The cast with "as" gives null for cells that are not strings, so a numeric cell
                // leaves Digit and Accuracy null instead of failing.
                property.Digit = record.DataColumns[digitColumn] as string;

                property.Accuracy = record.DataColumns[accuracyColumn] as string;

                // A cell that is not a bool, or is null, leaves IsIncluded at the property's
                // default.
                bool? isChecked = record.DataColumns[checkColumn] as bool?;

                if (isChecked.HasValue)
                {
                    property.IsIncluded = isChecked.Value;
                }

                property.Formula = record.DataColumns[formulaColumn] as string;

                bool? preserveFormula = record.DataColumns[preserveFormulaColumn] as bool?;

                if (preserveFormula.HasValue)
                {
                    property.PreserveFormula = preserveFormula.Value;
                }

                // The method is copied only when the tagged instance defines a non-empty one.
                if (tempTag != null && tempTag.PropertyInstance != null && !string.IsNullOrEmpty(tempTag.PropertyInstance.Method))
                {
                    property.Method = tempTag.PropertyInstance.Method;
                }

                properties.Add(property);
            }

            return properties;
        }

        /// <summary>
        /// Get the index of column header in a table
        /// </summary>
        /// <param name="table"> The table</param>
        /// <param name="columnHeader"> column header</param>
        /// <returns> index of this column in the table</returns>
        public static int GetHeaderIndexFromTable(BindingDataTable table, string columnHeader)
        {
            // Returns -1 for a null table, null or empty columns, or no matching header. When
            // several headers match, the first one is returned. The comparison is exact and
            // case-sensitive.
            if (table == null || table.Columns == null || table.Columns.Count == 0)
            {
                return -1;
            }

            int index = -1;

            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (string.Equals(table.Columns[i].Header, columnHeader))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Get the digit value from valvaria property.
        /// </summary>
        /// <param name="property"> The property.</param>
        /// <returns>Digit.</returns>
        public static string GetDigitValueFromValvariaProperty(IValvariaProperty property)
        { 
            if (property == null)
            {
                return string.Empty;
            }

            // Every "%", "f" and "e" is removed, then the part before the first "." is taken. For
            // example "%8.2f" becomes "8.2" and gives "8", and "%10e" gives "10". A format like
            // "%.3f" gives the empty string. A null OutputFormat throws.
            string digit = "0";
            string outPutString = property.OutputFormat.Replace("%", "").Trim();
            outPutString = outPutString.Replace("f", "").Trim();
            outPutString = outPutString.Replace("e", "").Trim();
            
            if (outPutString.Contains("."))
            {
                int index = outPutString.IndexOf(".");
                digit = outPutString.Substring(0, index);
            }
            else
            {
                digit = outPutString;
            }

            return digit;
        }

        /// <summary>
        /// Applies the same stripping as the digit reader, then returns what follows the first ".".
        /// For example "%8.2f" gives "2", and a format without a dot, such as "%10e", gives the
        /// default "0".
        /// </summary>
        public static string GetAccuracyValueFromValvariaProperty(IValvariaProperty property)
        { 
            if (property == null)
            {
                return string.Empty;
            }

            string accuracy = "0";
            string outPutString = property.OutputFormat.Replace("%", "").Trim();
            outPutString = outPutString.Replace("f", "").Trim();
            outPutString = outPutString.Replace("e", "").Trim();
            
            if (outPutString.Contains("."))
            {
                int index = outPutString.IndexOf(".");
                accuracy = outPutString.Substring(index + 1);
            }

            return accuracy;
        }

        /// <summary>
        /// Whether the row is a blank row. -- cut tag is empty, and include is false.
        /// </summary>
        /// <param name="record"> The data record.</param>
        /// <returns> if the row is a blank return true; otherwise return false.</returns>
        public static bool IsBlankRow(VALVARIADataRecord record)
        {
            // A record counts as blank when every cell is null, an empty string, a false bool, or
            // any other non-string value that is not a bool, such as a number. A non-empty string
            // or a true bool makes it non-blank. A record with no columns is blank.
            bool isBlankRow = true;
	        for (int i = 0; i < record.DataColumns.Count; i++)
            {
                if (string.IsNullOrEmpty(record[i] as string))
                {
                    // The cell is not a non-empty string here. Only a bool set to true stops the
                    // row from being blank, and every other value moves on to the next cell.
                    if ((record[i] as bool?).HasValue)
                    {
                        if (!(record[i] as bool?).Value)
                        {continue;}
                    }
                    else 
                    {
                        continue;
                    }
                }

                isBlankRow = false;
                break;
            }
            return isBlankRow;
        }


        /// <summary>
        /// If value <= -32766, reset its value to 1.0E30 
        /// </summary>
        /// <param name="dv">The double value.</param>
        /// <returns>if double is <= -32766, return 1.0E30; otherwise ruturn itself.</returns>
        public static double BlockMinus32766(double dv)
        {
            // Values at or below -32766 are replaced with the PIMS empty value. For example,
            // -32766 and -40000 are replaced, while -32765 is kept. NaN fails the comparison and
            // passes through unchanged.
            if (dv <= -32766)
            {
                dv = VALVARIAPreDefineValue.PimsEmptyValue;//for anything <= -32766, coerce to 1.0E30
            }
            return dv;
        }

        /// <summary>
        /// Sets the image source.
        /// </summary>
        /// <param name="bInputStatus">if set to <c>true</c> [b input status].</param>
        /// <returns>The widget image to display.</returns>
        public static ImageSource SetImageSource(bool bInputStatus)
        {
            // A false status gives the "incomplete" image and a true status gives the "complete"
            // image. Both come from shared image resources.
            if (bInputStatus == false)
            {
                return ImageResources.FormInputInComplete;
            }

            return ImageResources.FormInputComplete;
        }

        /// <summary>
        /// Gets the boiling point.
        /// </summary>
        /// <param name="pureComponent">The pure component.</param>
        /// <param name="uv">The unit value.</param>
        /// <returns>the boiling point</returns>
        public static double GetBoilingPoint(IValvariaComponent pureComponent, IValvariaUnitValue uv)
        {
            double value = double.NaN;

            // NaN means no boiling point, either because the component or the unit was null.
            // Otherwise the component's boiling point is read in the given unit.
            if (pureComponent != null && uv != null)
            {
                value = pureComponent.BoilingPoint.GetValueInUnits(uv);
            }

            return value;
        }

        /// <summary>
        /// Navigates to assays summary.
        /// </summary>
        /// <param name="unityContainer">The unity container.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        public static void NavigateToAssaysSummary(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            // The current case model is resolved through the container's IValvariaDocument.
            // Navigation targets its first child by DataId. ShowScreen is false.
            IValvariaViewModel assaysNavigationNode = unityContainer.Resolve<IValvariaDocument>().GetCurrentCaseModel();
            // With no case model or no children, no navigation event is published.
            if (assaysNavigationNode != null && assaysNavigationNode.Children.Count > 0)
            {
                eventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(new VALVARIANavigatorToEventArgs
                {
                    Path = new List<string> { assaysNavigationNode.Children[0].DataId.ToString() },
                    ShowScreen = false
                });
            }
        }

        /// <summary>
        /// Determines whether [is only blank record exist] [the specified data collection].
        /// </summary>
        /// <param name="dataCollection">The data collection.</param>
        /// <returns>If the only record is blank return true; otherwise return false.</returns>
        public static bool IsOnlyBlankRecordExist(VALVARIADataCollection dataCollection)
        {
            // True only when the collection holds exactly one record and that record is blank. A
            // null collection, zero records or several records all give false.
            bool isOnlyBlankRecordExist = true;

            if (dataCollection != null)
            {
                if (dataCollection.DataRecords.Count == 1)
                {
                    return IsBlankRow(dataCollection.DataRecords[0]);
                }
            }

            isOnlyBlankRecordExist = false;
            return isOnlyBlankRecordExist;
        }

        public static IValvariaPropertyInstance CreatePropertyInstanceByMappingProperty(IUnityContainer container, IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, MappingProperty mappingProperty)
        {
            IValvariaPropertyInstance instance = null;

            // A null mapping or null property information returns null before the case is asked to
            // create anything.
            if (mappingProperty == null || mappingProperty.PropertyInformation == null)
            {
                return instance;
            }

            // The case builds the instance from the property name. A null result is returned as it
            // is.
            instance = valvariaCase.CreatePropertyInstance(mappingProperty.PropertyInformation.PropertyName);

            if (instance == null)
            {
                return instance;
            }

            // the unit value
            if (instance.UnitDimension != null)
            {
                if (mappingProperty.PropertyInformation != null)
                {
                    string unitString = mappingProperty.PropertyInformation.PropertyUnit;
                    if (!string.IsNullOrEmpty(unitString))
                    {
                        // The unit value is set only when the instance has a unit dimension and
                        // the mapping supplies a unit name. Otherwise the instance keeps its
                        // default unit.
                        instance.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, instance.UnitDimensionName, unitString);
                    }
                }
            }

            switch (instance.Property.ParameterType)
            {
                // For Integer parameters the state is set to Valid whether or not the text parsed.
                // On failure the parameter keeps its previous integer value.
                case ValvariaValueType.Integer:
                    int parameterIntegerValue = int.MinValue;
                    if (int.TryParse(mappingProperty.PropertyInformation.ParameterValue, out parameterIntegerValue))
                    {
                        instance.Parameter.IntegerValue = parameterIntegerValue;
                    }

                    instance.Property.ParameterType = ValvariaValueType.Integer;
                    instance.Parameter.State = ValvariaValueState.Valid;
                    break;

                // A Real parameter is stored only if the text parses. It is set in the mapped unit
                // when the property has a parameter dimension and a unit name is supplied, and
                // otherwise directly as SI. Failed parsing leaves the state unchanged.
                case ValvariaValueType.Real:
                    double paramRealValue = double.NaN;
                    if (double.TryParse(mappingProperty.PropertyInformation.ParameterValue, out paramRealValue))
                    {
                        if (instance.Property.ParameterUnitDimensionName != null && !string.IsNullOrEmpty(mappingProperty.PropertyInformation.ParameterUnit))
                        {
                            string paramUnitString = mappingProperty.PropertyInformation.ParameterUnit;
                            IValvariaUnitValue paramUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, instance.Property.ParameterUnitDimensionName, paramUnitString);
                            instance.Parameter.SetValueInUnits(paramRealValue, paramUnitValue);
                        }
                        else
                        {
                            instance.Parameter.ValueSI = paramRealValue;
                        }

                        instance.Property.ParameterType = ValvariaValueType.Real;
                        instance.Parameter.State = ValvariaValueState.Valid;
                    }
                    break;

                case ValvariaValueType.String:
                    // For String parameters, the display name from the mapping is converted to a
                    // component name through the container before it is stored. The result is
                    // marked Valid.
                    instance.Parameter.StringValue = VALVARIAUtility.getCompNameByDisplayName(container, mappingProperty.PropertyInformation.ParameterValue);
                    instance.Property.ParameterType = ValvariaValueType.String;
                    instance.Parameter.State = ValvariaValueState.Valid;
                    break;

                case ValvariaValueType.Boolean:
                    break;

                case ValvariaValueType.DateTime:
                    break;

                case ValvariaValueType.None:
                    break;

                default:
                    break;
            }

            // The mapping's method is copied only for properties in the "Distillation" group.
            // Other groups keep the instance's own method.
            if (string.Equals(instance.Property.GroupName, "Distillation"))
            {
                instance.Method = mappingProperty.PropertyInformation.Method;
            }

            return instance;
        }

        /// <summary>
        /// Creates the property instance by info.
        /// </summary>
        /// <param name="valvariaCase"> The valvaria case.</param>
        /// <param name="valvariaUnitTable"> The valvaria unit table.</param>
        /// <param name="pii"> The pii.</param>
        /// <returns> The created property instance.</returns>
        public static IValvariaPropertyInstance CreatePropertyInstanceByInfo(
            IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropertyInstanceInfo pii)
        {
            // The steps run in order: PIMS tag, unit, parameter unit, method, then parameter
            // value. The parameter step reads the parameter unit set just before it. A failed unit
            // step throws away the newly created instance and returns null.
            IValvariaPropertyInstance instance = null;

            if (pii == null)
            {
                return instance;
            }

            instance = valvariaCase.CreatePropertyInstance(pii.PropertyName);

            if (instance == null)
            {
                return instance;
            }

            SetPropertyInstancePropertyPIMSTag(pii, instance);

            if (!SetPropertyInstanceUnitValue(valvariaUnitTable, instance, pii))
            {
                return null;
            }

            if (!SetPropertyInstanceParameterUnitValue(valvariaUnitTable, instance, pii))
            {
                return null;
            }

            SetPropertyInstanceMethod(instance, pii);

            SetPropertyInstanceParameter(instance, pii);

            return instance;
        }

        /// <summary>
        /// Sets the property instance pimss the tag.
        /// </summary>
        /// <param name="pii"> The pii.</param>
        /// <param name="ins"> The INS.</param>
        private static void SetPropertyInstancePropertyPIMSTag(VALVARIAPropertyInstanceInfo pii, IValvariaPropertyInstance ins)
        {
            // An empty tag in the info leaves the property's existing PIMS tag as it is.
            if (!string.IsNullOrEmpty(pii.PIMSTag))
            {
                ins.Property.PIMSTag = pii.PIMSTag;
            }
        }

        /// <summary>
        /// Sets the property instance unit value.
        /// </summary>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="ins"> The INS.</param>
        /// <param name="pii"> The pii.</param>
        /// <returns> if cannot set the unit value, return false.</returns>
        private static bool SetPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInfo pii)
        {
            // Instances without a unit dimension, and "Unitless" ones, succeed without any change.
            // A dimensioned instance with no unit name in the info fails, and that makes the
            // caller return null.
            if (ins.UnitDimension != null)
            {
                string unitDimension = ins.UnitDimensionName;

                if (string.Equals(unitDimension, "Unitless"))
                {
                    return true;
                }

                string unitString = pii.PropertyUnit;

                if (string.IsNullOrEmpty(unitString))
                {
                    return false;
                }

                ins.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimension, unitString);
            }

            return true;
        }

        /// <summary>
        /// Sets the property instance parameter unit value.
        /// </summary>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="ins"> The INS.</param>
        /// <param name="pii"> The pii.</param>
        /// <returns> if cannot parse the parameter unit value, return false.</returns>
        private static bool SetPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInfo pii)
        {
            // The check only applies when the parameter has a type and a unit dimension.
            // "Unitless" succeeds, and a missing parameter unit name fails.
            if (ins.Property.ParameterType != ValvariaValueType.None && !string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
            {
                string unitDimension = ins.Property.ParameterUnitDimensionName;

                if (string.Equals(unitDimension, "Unitless"))
                {
                    return true;
                }

                string unitString = pii.ParameterUnit;

                if (string.IsNullOrEmpty(unitString))
                {
                    return false;
                }

                ins.ParameterUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimension, unitString);
            }

            return true;
        }

        /// <summary>
        /// Sets the property instance method.
        /// </summary>
        /// <param name="ins"> The INS.</param>
        /// <param name="pii"> The pii.</param>
        private static void SetPropertyInstanceMethod(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInfo pii)
        {
            if (!string.IsNullOrEmpty(pii.Method))
            {
                ins.Method = pii.Method;
            }
        }

        /// <summary>
        /// Sets the property instance parameter.
        /// </summary>
        /// <param name="ins"> The INS.</param>
        /// <param name="pii"> The pii.</param>
        private static void SetPropertyInstanceParameter(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInfo pii)
        {
            // Text is converted by parameter type. The state becomes Valid only when parsing
            // succeeds, except for String, which is always accepted, even null. Real values use
            // the parameter unit if one was set; for example "2.5" is stored as 2.5 in that unit,
            // and otherwise as SI.
            ValvariaValueType paramType = ins.Property.ParameterType;
            switch (paramType)
            {
                case ValvariaValueType.Integer:
                    int paramIntVaue = int.MinValue;
                    if (int.TryParse(pii.ParameterValue, out paramIntVaue))
                    {
                        ins.Parameter.IntegerValue = paramIntVaue;
                        ins.Parameter.State = ValvariaValueState.Valid;
                    }
                    break;

                case ValvariaValueType.Real:
                    double paramRealValue = double.NaN;
                    if (double.TryParse(pii.ParameterValue, out paramRealValue))
                    {
                        if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                        {
                            ins.Parameter.SetValueInUnits(paramRealValue, ins.ParameterUnitValue);
                        }
                        else
                        {
                            ins.Parameter.ValueSI = paramRealValue;
                        }

                        ins.Parameter.State = ValvariaValueState.Valid;
                    }
                    break;

                case ValvariaValueType.String:
                    ins.Parameter.StringValue = pii.ParameterValue;
                    ins.Parameter.State = ValvariaValueState.Valid;
                    break;

                case ValvariaValueType.Boolean:
                    bool paramBoolValue = false;
                    if (bool.TryParse(pii.ParameterValue, out paramBoolValue))
                    {
                        ins.Parameter.BooleanValue = paramBoolValue;
                        ins.Parameter.State = ValvariaValueState.Valid;
                    }
                    break;

                case ValvariaValueType.DateTime:
                    DateTime paramDateValue = DateTime.Now;
                    // DateTime parsing follows the current culture. On failure the parameter and
                    // its state are left as they were.
                    if (DateTime.TryParse(pii.ParameterValue, out paramDateValue))
                    {
                        ins.Parameter.DateTimeValue = paramDateValue;
                        ins.Parameter.State = ValvariaValueState.Valid;
                    }

                    break;

                case ValvariaValueType.None:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Copies the property instance.
        /// </summary>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="insSource">The ins source.</param>
        /// <param name="insDestination">The ins destination.</param>
        public static void CopyPropertyInstance(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // A null on either side means nothing is copied. The PIMS tag is not copied by this
            // overload.
            if (insSource == null || insDestination == null)
            {
                return;
            }

            CopyPropertyInstanceUnitValue(valvariaUnitTable, insSource, insDestination);

            CopyPropertyInstanceParameterUnitValue(valvariaUnitTable, insSource, insDestination);

            CopyPropertyInstanceMethod(insSource, insDestination);

            CopyPropertyInstanceParameter(insSource, insDestination);
        }

        /// <summary>
        /// Copies the property instance.
        /// </summary>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="insSource">The ins source.</param>
        /// <param name="insDestination">The ins destination.</param>
        /// <param name="isCopyTag">Whether need copy the pims tag.</param>
        public static void CopyPropertyInstance(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination, bool isCopyTag)
        {
            // Same as the other overload, except that the PIMS tag is also copied first when
            // isCopyTag is true.
            if (insSource == null || insDestination == null)
            {
                return;
            }

            if (isCopyTag)
            {
                CopyPropertyInstancePropertyPIMSTag(insSource, insDestination);
            }

            CopyPropertyInstanceUnitValue(valvariaUnitTable, insSource, insDestination);

            CopyPropertyInstanceParameterUnitValue(valvariaUnitTable, insSource, insDestination);

            CopyPropertyInstanceMethod(insSource, insDestination);

            CopyPropertyInstanceParameter(insSource, insDestination);
        }

        private static void CopyPropertyInstancePropertyPIMSTag(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            insDestination.Property.PIMSTag = insSource.Property.PIMSTag;
        }

        /// <summary>
        /// Copies the property instance unit value.
        /// </summary>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="insSource">The ins source.</param>
        /// <param name="insDestination">The ins destination.</param>
        private static void CopyPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            if (insSource.UnitDimension != null)
            {
                string unitDimension = insSource.UnitDimensionName;
                // Units are copied by name and looked up again in the unit table, not shared by
                // reference. The source's UnitValue must be set whenever it has a dimension.
                string unitString = insSource.UnitValue.Name;
                insDestination.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimension, unitString);
            }
        }

        /// <summary>
        /// Copies the property instance parameter unit value.
        /// </summary>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="insSource">The ins source.</param>
        /// <param name="insDestination">The ins destination.</param>
        private static void CopyPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            if (insSource.Property.ParameterType != ValvariaValueType.None && !string.IsNullOrEmpty(insSource.Property.ParameterUnitDimensionName))
            {
                string unitDimension = insSource.Property.ParameterUnitDimensionName;
                // The source must have a parameter unit whenever its parameter has a type and a
                // dimension name. Only the unit's name is used for the lookup.
                string unitString = insSource.ParameterUnitValue.Name;

                insDestination.ParameterUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimension, unitString);
            }
        }

        /// <summary>
        /// Copies the property instance method.
        /// </summary>
        /// <param name="insSource">The ins source.</param>
        /// <param name="insDestination">The ins destination.</param>
        private static void CopyPropertyInstanceMethod(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            if (!string.IsNullOrEmpty(insSource.Method))
            {
                insDestination.Method = insSource.Method;
            }
        }

        /// <summary>
        /// Copies the property instance parameter.
        /// </summary>
        /// <param name="insSource">The ins source.</param>
        /// <param name="insDestination">The ins destination.</param>
        private static void CopyPropertyInstanceParameter(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // Each parameter type is copied across and the destination marked Valid. Real values
            // are read in the source's parameter unit and written in the destination's, which was
            // matched by name just before, so the SI value carries over.
            ValvariaValueType paramType = insSource.Property.ParameterType;

            switch (paramType)
            {
                case ValvariaValueType.Integer:
                    insDestination.Parameter.IntegerValue = insSource.Parameter.IntegerValue;
                    insDestination.Parameter.State = ValvariaValueState.Valid;
                    break;

                case ValvariaValueType.Real:
                    double paramRealValue = double.NaN;
                    if (!string.IsNullOrEmpty(insSource.Property.ParameterUnitDimensionName))
                    {
                        paramRealValue = insSource.Parameter.GetValueInUnits(insSource.ParameterUnitValue);
                    }
                    else
                    {
                        paramRealValue = insSource.Parameter.ValueSI;
                    }

                    if (insDestination.Property.ParameterUnitDimensionName != null && insDestination.ParameterUnitValue != null)
                    {
                        insDestination.Parameter.SetValueInUnits(paramRealValue, insDestination.ParameterUnitValue);
                    }
                    else
                    {
                        insDestination.Parameter.ValueSI = paramRealValue;
                    }

                    insDestination.Parameter.State = ValvariaValueState.Valid;
                    break;

                case ValvariaValueType.String:
                    insDestination.Parameter.StringValue = insSource.Parameter.StringValue;
                    insDestination.Parameter.State = ValvariaValueState.Valid;
                    break;

                case ValvariaValueType.Boolean:
                    insDestination.Parameter.BooleanValue = insSource.Parameter.BooleanValue;
                    insDestination.Parameter.State = ValvariaValueState.Valid;
                    break;

                case ValvariaValueType.DateTime:
                    insDestination.Parameter.DateTimeValue = insSource.Parameter.DateTimeValue;
                    insDestination.Parameter.State = ValvariaValueState.Valid;
                    break;

                case ValvariaValueType.None:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// A null list, or one with zero or one item, makes the cell read-only plain text with the
        /// default background. Two or more items make it an editable combo box with a light-yellow
        /// background.
        /// </summary>
        public static void SetContentToDataCell(IDataCell cell, List<string> itemsSource)
        {
            if (itemsSource == null)
            {
                SetDataCellToPlainText(cell);
                return;
            }

            int count = itemsSource.Count;

            switch (count)
            {
                case 0:
                case 1:
                    SetDataCellToPlainText(cell);
                    break;
                default:
                    SetDataCellToComboBox(cell, itemsSource);
                    break;
            }
        }

        private static void SetDataCellToPlainText(IDataCell cell)
        {
            cell.IsReadOnly = true;
            cell.UIType = CellUIType.PlainText;
            VALVARIAUtility.SetDataCellBackground(cell, null);
        }

        private static void SetDataCellToComboBox(IDataCell cell, List<string> itemsSource)
        {
            cell.IsReadOnly = false;
            cell.UIType = CellUIType.ComboBox;
            cell.ItemsSource = itemsSource;
            VALVARIAUtility.SetDataCellBackground(cell, Brushes.LightYellow);
        }

        /// <summary>
        /// Gets the property instance information by property instance.
        /// </summary>
        /// <param name="ins"> The instance.</param>
        /// <returns> Returns instance information.</returns>
        public static VALVARIAPropertyInstanceInfo GetPropertyInstanceInfoByPropertyInstance(IValvariaPropertyInstance ins)
        {
            // Every field defaults to the empty string, so a null instance gives an info object
            // made entirely of empty strings.
            string PIMSTag = string.Empty;
            string propertyName = string.Empty;
            string propertyUnit = string.Empty;
            string parameterValue = string.Empty;
            string parameterUnit = string.Empty;
            string method = string.Empty;

            if (ins != null)
            {
                PIMSTag = ins.Property.PIMSTag;
                propertyName = ins.Property.Name;

                if (ins.UnitValue != null)
                {
                    propertyUnit = ins.UnitValue.Name;
                }
                // Passing the empty string means it comes back unchanged for None or unknown
                // parameter types, or when there is no Parameter.
                parameterValue = GetPropertyValueFromPropertyInstance(ins, parameterValue);

                if (ins.ParameterUnitValue != null)
                {
                    parameterUnit = ins.ParameterUnitValue.Name;
                }

                method = ins.Method;
            }

            VALVARIAPropertyInstanceInfo instanceInfo = new VALVARIAPropertyInstanceInfo()
            {
                PIMSTag = PIMSTag,
                PropertyName = propertyName,
                PropertyUnit = propertyUnit,
                ParameterValue = parameterValue,
                ParameterUnit = parameterUnit,
                Method = method
            };

            return instanceInfo;
        }

        /// <summary>
        /// Gets the property value from property instance.
        /// </summary>
        /// <param name="ins"> The instance.</param>
        /// <param name="parameterValue"> The parameter value.</param>
        /// <returns> Return the string value.</returns>
        private static string GetPropertyValueFromPropertyInstance(IValvariaPropertyInstance ins, string parameterValue)
        {
            // The parameter is turned into text according to its type, using the current culture.
            // A Real uses its parameter unit when it has a dimension. A DateTime keeps only the
            // short date, so the time of day is lost.
            if (ins.Parameter != null)
            {
                switch (ins.Property.ParameterType)
                {
                    case ValvariaValueType.None:
                        break;

                    case ValvariaValueType.Real:
                        if (!string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
                        {
                            parameterValue = ins.Parameter.GetValueInUnits(ins.ParameterUnitValue).ToString();
                        }
                        else
                        {
                            parameterValue = ins.Parameter.ValueSI.ToString();
                        }
                        break;

                    case ValvariaValueType.String:
                        parameterValue = ins.Parameter.StringValue;
                        break;

                    case ValvariaValueType.Integer:
                        parameterValue = ins.Parameter.IntegerValue.ToString();
                        break;

                    case ValvariaValueType.Boolean:
                        parameterValue = ins.Parameter.BooleanValue.ToString();
                        break;

                    case ValvariaValueType.DateTime:
                        parameterValue = ins.Parameter.DateTimeValue.ToShortDateString();
                        break;

                    default:
                        break;
                }
            }

            return parameterValue;
        }

        /// <summary>
        /// Adds the cut description to assay table.
        /// </summary>
        /// <param name="assayTable">The assay table.</param>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="cutInformation">The cut information.</param>
        public static void AddCutDescriptionToAssayTable(IValvariaPropertiesForCutsTable assayTable, IValvariaUnitTable valvariaUnitTable, VALVARIACutDescriptionInformation cutInformation)
        {
            // A null description does nothing. A hypothetical cut takes lower and upper
            // temperatures in the given unit. Any other cut is tied to a component by name.
            if (cutInformation != null)
            {
                string cutName = cutInformation.CutName;

                IValvariaCutDescription cut = assayTable.Cuts.CreateCut();

                cut.Name = cutName;

                if (cutInformation.IsHypo)
                {
                    double lowerTemper = cutInformation.LowerTemperature;
                    double upperTemper = cutInformation.UpperTemperature;
                    string unitStrng = cutInformation.Unit;

                    IValvariaUnitValue uv = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, "Temperature", unitStrng);
                    cut.LowerTemperature.SetValueInUnits(lowerTemper, uv);
                    cut.UpperTemperature.SetValueInUnits(upperTemper, uv);
                }
                else
                {
                    cut.ComponentName = cutInformation.ComponentName;
                }
            }
        }

        /// <summary>
        /// Adds the property instance to table.
        /// </summary>
        /// <param name="assayTable"> The assay table.</param>
        /// <param name="valvariaCase"> The valvaria case.</param>
        /// <param name="valvariaUnitTable"> The valvaria unit table.</param>
        /// <param name="piInformation"> The pi information.</param>
        public static void AddPropertyInstanceToTable(IValvariaPropertiesForCutsTable assayTable, IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropertyInstanceInformation piInformation)
        {
            if (piInformation != null)
            {
                string propertyName = piInformation.PropertyName;

                // A fully configured source instance is built from the case. A fresh instance is
                // created in the table and the source settings are copied into it. If the source
                // cannot be built, the copy does nothing and the table keeps a default instance.
                IValvariaPropertyInstance sourcePropertyInstance = GetPropertyInstance(valvariaCase, valvariaUnitTable, piInformation);

                IValvariaPropertyInstance destPropertyInstance = assayTable.Properties.CreatePropertyInstance(propertyName);

                CopyPropertyInstance(valvariaUnitTable, sourcePropertyInstance, destPropertyInstance);
            }
        }

        /// <summary>
        /// Gets the property instance information.
        /// </summary>
        /// <param name="ins"> The instance.</param>
        /// <returns> The property instance information.</returns>
        public static VALVARIAPropertyInstanceInformation GetPropertyInstanceInformation(IValvariaPropertyInstance ins)
        {
            if (ins == null)
            {
                return null;
            }

            if (ins.Property == null)
            {
                return null;
            }

            // The PIMS tag is not captured. The unit name is empty when the instance has no unit
            // value.
            VALVARIAPropertyInstanceInformation pii = new VALVARIAPropertyInstanceInformation()
            {
                PropertyName = ins.Property.Name,
                PropertyUnit = ins.UnitValue != null ? ins.UnitValue.Name : string.Empty
            };

            // Only Real and String parameters are captured. A Real is stored in its parameter unit
            // together with that unit's name, or as SI with an empty unit. Integer, Boolean and
            // DateTime values are left unset.
            switch (ins.Property.ParameterType)
            {
                case ValvariaValueType.Real:
                    if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                    {
                        pii.ParameterValue = ins.Parameter.GetValueInUnits(ins.ParameterUnitValue).ToString();
                        pii.ParameterUnit = ins.ParameterUnitValue.Name;
                    }
                    else
                    {
                        pii.ParameterValue = ins.Parameter.ValueSI.ToString();
                        pii.ParameterUnit = string.Empty;
                    }

                    break;

                case ValvariaValueType.String:
                    pii.ParameterValue = ins.Parameter.StringValue;
                    break;

                case ValvariaValueType.None:
                    break;

                case ValvariaValueType.Integer:
                    break;

                case ValvariaValueType.Boolean:
                    break;

                case ValvariaValueType.DateTime:
                    break;

                default:
                    break;
            }

            pii.Method = ins.Method;

            return pii;
        }

        /// <summary>
        /// Gets the property instance.
        /// </summary>
        /// <param name="valvariaCase">The valvaria case.</param>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="propInsInfo">The prop ins info.</param>
        /// <returns>The IValvariaPropertyInstance.</returns>
        public static IValvariaPropertyInstance GetPropertyInstance(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            // This repeats the steps of CreatePropertyInstanceByInfo for the other info type: tag,
            // unit, parameter unit, method, then parameter. A unit step that fails returns null.
            IValvariaPropertyInstance instance = null;

            if (propInsInfo == null)
            {
                return instance;
            }

            instance = valvariaCase.CreatePropertyInstance(propInsInfo.PropertyName);

            if (instance == null)
            {
                return instance;
            }

            SetPropertyInstancePropertyPIMSTag(propInsInfo, instance);

            if (!SetPropertyInstanceUnitValue(valvariaUnitTable, instance, propInsInfo))
            {
                return null;
            }

            if (!SetPropertyInstanceParameterUnitValue(valvariaUnitTable, instance, propInsInfo))
            {
                return null;
            }

            SetPropertyInstanceMethod(instance, propInsInfo);

            SetPropertyInstanceParameter(instance, propInsInfo);

            return instance;
        }

        /// <summary>
        /// Sets the property instance pimss the tag.
        /// </summary>
        /// <param name="propInsInfo">The pii.</param>
        /// <param name="ins">The INS.</param>
        private static void SetPropertyInstancePropertyPIMSTag(VALVARIAPropertyInstanceInformation propInsInfo, IValvariaPropertyInstance ins)
        {
            // An empty PimsTag leaves the property's existing PIMS tag unchanged.
            if (!string.IsNullOrEmpty(propInsInfo.PimsTag))
            {
                ins.Property.PIMSTag = propInsInfo.PimsTag;
            }
        }

        /// <summary>
        /// Sets the property instance unit value.
        /// </summary>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="ins">The INS.</param>
        /// <param name="propInsInfo">The pii.</param>
        /// <returns> if cannot set the unit value, return false.</returns>
        private static bool SetPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            // The rules match the other overload: no dimension or "Unitless" succeeds, and a
            // dimensioned instance with no unit name fails.
            if (ins.UnitDimension != null)
            {
                string unitDimension = ins.UnitDimensionName;

                if (string.Equals(unitDimension, "Unitless"))
                {
                    return true;
                }

                string unitString = propInsInfo.PropertyUnit;

                if (string.IsNullOrEmpty(unitString))
                {
                    return false;
                }

                ins.UnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimension, unitString);
            }

            return true;
        }

        /// <summary>
        /// Sets the property instance parameter unit value.
        /// </summary>
        /// <param name="valvariaUnitTable">The valvaria unit table.</param>
        /// <param name="ins">The INS.</param>
        /// <param name="propInsInfo">The pii.</param>
        /// <returns> if cannot parse the parameter unit value, return false.</returns>
        private static bool SetPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            // The parameter unit is resolved only for typed parameters with a dimension name. A
            // missing unit name fails and aborts instance creation.
            if (ins.Property.ParameterType != ValvariaValueType.None && !string.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
            {
                string unitDimension = ins.Property.ParameterUnitDimensionName;

                if (string.Equals(unitDimension, "Unitless"))
                {
                    return true;
                }

                string unitString = propInsInfo.ParameterUnit;

                if (string.IsNullOrEmpty(unitString))
                {
                    return false;
                }

                ins.ParameterUnitValue = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimension, unitString);
            }

            return true;
        }

        /// <summary>
        /// Sets the property instance method.
        /// </summary>
        /// <param name="ins">The INS.</param>
        /// <param name="propInsInfo">The pii.</param>
        private static void SetPropertyInstanceMethod(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            if (!string.IsNullOrEmpty(propInsInfo.Method))
            {
                ins.Method = propInsInfo.Method;
            }
        }

        /// <summary>
        /// Sets the property instance parameter.
        /// </summary>
        /// <param name="ins">The INS.</param>
        /// <param name="propInsInfo">The pii.</param>
        private static void SetPropertyInstanceParameter(IValvariaPropertyInstance ins, VALVARIAPropertyInstanceInformation propInsInfo)
        {
            // Text is parsed by parameter type. The state becomes Valid only on success, except
            // for String, which always succeeds. Real values are set in the parameter unit
            // resolved above when one exists.
            switch (ins.Property.ParameterType)
            {
                case ValvariaValueType.Integer:

                    int paramIntVaue = int.MinValue;
                    if (int.TryParse(propInsInfo.ParameterValue, out paramIntVaue))
                    {
                        ins.Parameter.IntegerValue = paramIntVaue;
                        ins.Parameter.State = ValvariaValueState.Valid;
                    }

                    break;

                case ValvariaValueType.Real:

                    double paramRealValue = double.NaN;
                    if (double.TryParse(propInsInfo.ParameterValue, out paramRealValue))
                    {
                        if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                        {
                            ins.Parameter.SetValueInUnits(paramRealValue, ins.ParameterUnitValue);
                        }
                        else
                        {
                            ins.Parameter.ValueSI = paramRealValue;
                        }

                        ins.Parameter.State = ValvariaValueState.Valid;
                    }

                    break;

                case ValvariaValueType.String:

                    ins.Parameter.StringValue = propInsInfo.ParameterValue;
                    ins.Parameter.State = ValvariaValueState.Valid;
                    break;

                case ValvariaValueType.Boolean:

                    bool paramBoolValue = false;
                    if (bool.TryParse(propInsInfo.ParameterValue, out paramBoolValue))
                    {
                        ins.Parameter.BooleanValue = paramBoolValue;
                        ins.Parameter.State = ValvariaValueState.Valid;
                    }

                    break;

                case ValvariaValueType.DateTime:

                    DateTime paramDateValue = DateTime.Now;
                    if (DateTime.TryParse(propInsInfo.ParameterValue, out paramDateValue))
                    {
                        ins.Parameter.DateTimeValue = paramDateValue;
                        ins.Parameter.State = ValvariaValueState.Valid;
                    }

                    break;

                case ValvariaValueType.None:
                    break;

                default:
                    break;
            }
        }

        //need exit the std crude name in PIMS structure by the given tag.
        public static string GetPimsCrudeNameFromTag(string crudeTag, IValvariaOptions option)
        {
            #region Find Pims Crude Name by given Tag Of PIMS Structure
            // The crude name is chosen with increasing precedence: the tag itself, then the
            // "*NAMCRD" value from the assay structure, then the description from the buy
            // structure. Both service lookups always run.
            string pimsCrudeName = crudeTag;

            //Find Pims Crude Name By PIMS Structure in Assay
            string structureCrudeName = FindPimsCrudeNameByPimsStructure(crudeTag, option);

            if (!String.IsNullOrEmpty(structureCrudeName))
            {
                pimsCrudeName = structureCrudeName;
            }
            #endregion

            #region Find Pims Crude Name By given Tag Of PIMS Buy Structure
            string buyCrudeName = FindPimsCrudeNameFromBuyStructure(crudeTag);
            if (!String.IsNullOrEmpty(buyCrudeName))
            {
                pimsCrudeName = buyCrudeName;
            }
            #endregion

            return pimsCrudeName;
        }

        private static string FindPimsCrudeNameByPimsStructure(string crudeTag, IValvariaOptions option)
        {
            string pimsCrudeName = string.Empty;
            // The crude is looked up in the current PIMS branch. Its name comes from the string
            // value of a property named "*NAMCRD", and an empty string means none was found.
            VALVARIACrude crude = FindValvariaCrudeByTag(crudeTag, option);
            if (crude != null && crude.Properties != null)
            {
                VALVARIAProperty crudeNameProperty = crude.Properties.Find(delegate(VALVARIAProperty x)
                {
                    return (x.Name == "*NAMCRD");
                });
                if (crudeNameProperty != null)
                {
                    pimsCrudeName = crudeNameProperty.StringValue;
                }
            }
            return pimsCrudeName;
        }

        private static VALVARIACrude FindValvariaCrudeByTag(string crudeTag, IValvariaOptions option)
        {
            VALVARIACrude valvariaCrude = null;
            // Assays are fetched from the service proxy on every call. The mode whose name equals
            // the options' current branch is used, and within it the first crude whose Name equals
            // the tag.
            AFAMPIMSXmlStructure valvariaStructure = VALVARIAPimsHostWrapperUtility.GetValvariaStructureFromPscAssays(AFAMPIMSServiceProxy.GetPscAssays());
            if (valvariaStructure != null && valvariaStructure.Modes != null && valvariaStructure.Modes.Count != 0)
            {
                VALVARIAMode mode = valvariaStructure.Modes.FirstOrDefault(m => m.Name == option.CurrentPimsBranch);
                if (mode != null && mode.Crudes != null)
                {
                    valvariaCrude = mode.Crudes.Find(delegate(VALVARIACrude x)
                    {
                        return x.Name == crudeTag;
                    });
                }
            }
            return valvariaCrude;
        }


        private static string FindPimsCrudeNameFromBuyStructure(string crudeTag)
        {
            string pimsCrudeName = string.Empty;
            // Supplies are fetched on every call, and only the first supply is searched. A
            // matching crude's Description becomes the name.
            VALVARIABuyXmlStructure<VALVARIABuySupply> valvariaBuyStructure = VALVARIAPimsHostWrapperUtility.GetBuyStructureByPscSupplies(AFAMPIMSServiceProxy.GetSupplies());
            if (valvariaBuyStructure != null && valvariaBuyStructure.Count != 0)
            {
                VALVARIABuySupply supply = valvariaBuyStructure[0];
                if (supply != null && supply.Crudes != null)
                {
                    VALVARIACrude crude = supply.Crudes.Find(delegate(VALVARIACrude x)
                    {
                        return (x.Name == crudeTag);
                    });
                    if (crude != null)
                    {
                        pimsCrudeName = crude.Description;
                    }
                }
            }

            return pimsCrudeName;
        }

        public static string GetUnduplicatedAssayName(List<AFAMUIAssay> assays, string assayName, string tag)
        {

            // The name is checked against every name of every assay. A taken name gets the tag
            // appended, so "Light" with tag "LT1" becomes "Light(LT1)". The suffixed name itself
            // is not checked again.
            if (GetExistingAssayNameList(assays).Contains(assayName))
            {
                return string.Format("{0}({1})", assayName, tag);
            }
            else
            {
                return assayName;
            }
        }

        private static List<string> GetExistingAssayNameList(List<AFAMUIAssay> assays)
        {
            List<string> existingAssayNames = new List<string>();
            // Names from all assays are flattened into one list in order, keeping duplicates.
            // Assays with a null names list add nothing.
            assays.ForEach(delegate(AFAMUIAssay x)
            {
                if (x.AssayNames != null)
                {
                    x.AssayNames.ForEach(delegate(string y)
                    {
                        existingAssayNames.Add(y);
                    });
                }
            });
            return existingAssayNames;
        }
    }
}
