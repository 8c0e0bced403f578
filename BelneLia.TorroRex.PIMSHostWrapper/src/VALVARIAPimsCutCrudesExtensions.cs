using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The PIMS cut crudes extensions.
    /// </summary>
    public static class VALVARIAPimsCutCrudesExtensions
    {
        /// <summary>
        /// Finds the set up information.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <param name="crudeTag">The crude tag.</param>
        /// <returns>Get the specific setup information.</returns>
        public static IValvariaCutCrudesSetUp FindSetupInfo(this IValvariaCutCrudes cutCrudes, string crudeTag)
        {
            // Every lookup here returns null rather than throwing when the container, its list or
            // the tag is missing, so callers must null-check the result.
            if (cutCrudes == null)
            {
                return null;
            }

            if (cutCrudes.SetupList == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(crudeTag))
            {
                return null;
            }

            // Tags are compared with ordinal, case-sensitive string equality, and only the first
            // match is returned if a crude code appears twice.
            return cutCrudes.SetupList.FirstOrDefault(x => x.PIMSCrudeCode == crudeTag);
        }

        /// <summary>
        /// Finds the cut information.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <param name="cutTag">The cut tag.</param>
        /// <returns>Get the specific cut information.</returns>
        public static IValvariaCutCrudesCutInfo FindCutInfo(this IValvariaCutCrudes cutCrudes, string cutTag)
        {
            if (cutCrudes == null)
            {
                return null;
            }

            if (cutCrudes.CutInfoList == null)
            {
                return null;
            }

            // Unlike FindSetupInfo, a null or empty tag is not rejected here; it is simply
            // compared against each cut code.
            return cutCrudes.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutTag);
        }

        /// <summary>
        /// Finds the fraction model information.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <param name="cutTag">The cut tag.</param>
        /// <returns>Get specific fraction model information.</returns>
        public static IValvariaCutCrudesFracModelInfo FindFracModelInfo(this IValvariaCutCrudes cutCrudes, string cutTag)
        {
            if (cutCrudes == null)
            {
                return null;
            }

            if (cutCrudes.CrdFractionationList == null)
            {
                return null;
            }

            return cutCrudes.CrdFractionationList.FirstOrDefault(x => x.PIMSCutCode == cutTag);
        }

        /// <summary>
        /// Merges the specified cut crudes.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        public static void Merge(this IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }

            // Nothing is merged unless there is at least one pure component and a cut list to
            // merge into.
            if (cutCrudes.PureCompList == null || cutCrudes.PureCompList.Count == 0)
            {
                return;
            }

            if (cutCrudes.CutInfoList == null)
            {
                return;
            }

            // Add cut informations.
            foreach (IValvariaCutCrudesPureComp pinfo in cutCrudes.PureCompList)
            {
                // Components whose code already exists as a cut are skipped, so calling Merge
                // again adds no duplicates.
                if (cutCrudes.CutInfoList.ContainsCode(pinfo.PIMSGCCode))
                {
                    continue;
                }

                // The new cut is inserted at the component's position in the pure component list,
                // which keeps the same relative order as that list. If the code appears twice in
                // the list, IndexOf returns the first position for both.
                int index = cutCrudes.PureCompList.IndexOf(pinfo);
                if (index == -1)
                {
                    continue;
                }

                IValvariaCutCrudesCutInfo cutInfo = cutCrudes.CreateCutInfoAt(pinfo.PIMSGCCode, index);
                cutInfo.IsPureComponent = true;
                cutInfo.PIMSCutDescription = pinfo.ComponentName;
                cutInfo.IsFromPIMS = true;
                cutInfo.IsNonDistillationCut = false;
                cutInfo.IsLossStream = false;
                // Boiling points equal to the predefined empty marker are turned into NaN, so
                // downstream code treats them as "no value" instead of as a number.
                if (cutInfo.OldIBP.EqualsByGalvara(VALVARIAPreDefineValue.FEMPTY))
                {
                    cutInfo.OldIBP = double.NaN;
                }

                if (cutInfo.OldFBP.EqualsByGalvara(VALVARIAPreDefineValue.FEMPTY))
                {
                    cutInfo.OldFBP = double.NaN;
                }

                if (cutInfo.NewIBP.EqualsByGalvara(VALVARIAPreDefineValue.FEMPTY))
                {
                    cutInfo.NewIBP = double.NaN;
                }

                if (cutInfo.NewFBP.EqualsByGalvara(VALVARIAPreDefineValue.FEMPTY))
                {
                    cutInfo.NewFBP = double.NaN;
                }
            }

            // Add Fraction Module Informations
            foreach (IValvariaCutCrudesPureComp pinfo in cutCrudes.PureCompList)
            {
                // A null fractionation list makes ContainsCode return false, so CreateFracModelAt
                // is still called for every component.
                if (cutCrudes.CrdFractionationList.ContainsCode(pinfo.PIMSGCCode))
                {
                    continue;
                }

                int index = cutCrudes.PureCompList.IndexOf(pinfo);
                if (index == -1)
                {
                    continue;
                }

                IValvariaCutCrudesFracModelInfo fracModelInfo = cutCrudes.CreateFracModelAt(pinfo.PIMSGCCode, index);
                fracModelInfo.IsFromPIMS = true;
                fracModelInfo.PIMSCutDescription = pinfo.ComponentName;
                // Pure components have no side-cut top or bottom value, so both start as NaN.
                fracModelInfo.SITop = double.NaN;
                fracModelInfo.SIBottom = double.NaN;
            }
        }

        /// <summary>
        /// Determines whether [contains code] [the specified cut information list].
        /// </summary>
        /// <param name="cutInfoList">The cut information list.</param>
        /// <param name="cutCode">The cut code.</param>
        /// <returns><c>true</c> if [contains code] [the specified cut information list]; otherwise, <c>false</c>.</returns>
        public static bool ContainsCode(this IEnumerable<IValvariaCutCrudesCutInfo> cutInfoList, string cutCode)
        {
            if (cutInfoList == null)
            {
                return false;
            }

            // Null list means false, and otherwise a match is decided by the same first-match rule
            // as FindCutInfo.
            return cutInfoList.FindCutInfo(cutCode) != null;
        }

        /// <summary>
        /// Finds the cut information.
        /// </summary>
        /// <param name="cutInfoList">The cut information list.</param>
        /// <param name="cutCode">The cut code.</param>
        /// <returns>Get the specific cut information.</returns>
        public static IValvariaCutCrudesCutInfo FindCutInfo(this IEnumerable<IValvariaCutCrudesCutInfo> cutInfoList, string cutCode)
        {
            if (cutInfoList == null)
            {
                return null;
            }

            return cutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutCode);
        }

        /// <summary>
        /// Determines whether [contains code] [the specified frac information list].
        /// </summary>
        /// <param name="fracInfoList">The frac information list.</param>
        /// <param name="cutCode">The cut code.</param>
        /// <returns><c>true</c> if [contains code] [the specified frac information list]; otherwise, <c>false</c>.</returns>
        public static bool ContainsCode(this IEnumerable<IValvariaCutCrudesFracModelInfo> fracInfoList, string cutCode)
        {
            if (fracInfoList == null)
            {
                return false;
            }

            return fracInfoList.FindFracInfo(cutCode) != null;
        }

        /// <summary>
        /// Finds the frac information.
        /// </summary>
        /// <param name="fracInfoList">The frac information list.</param>
        /// <param name="cutCode">The cut code.</param>
        /// <returns>Get the specific fraction information.</returns>
        public static IValvariaCutCrudesFracModelInfo FindFracInfo(this IEnumerable<IValvariaCutCrudesFracModelInfo> fracInfoList, string cutCode)
        {
            if (fracInfoList == null)
            {
                return null;
            }

            return fracInfoList.FirstOrDefault(x => x.PIMSCutCode == cutCode);
        }

        /// <summary>
        /// Find the property cut table information.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <param name="cutTag">The cut.</param>
        /// <param name="propertyTag">The property tag.</param>
        /// <returns>Get the specific cut in table information.</returns>
        public static IValvariaPropertyCutTableInfo FindPropertyCutTableInfo(this IValvariaCutCrudes cutCrudes, string cutTag, string propertyTag)
        {
            if (cutCrudes == null)
            {
                return null;
            }

            if (cutCrudes.PropertyCutTableInfoDic == null)
            {
                return null;
            }

            // An empty cut or property tag is treated as not found, so callers get null instead of
            // a dictionary key exception.
            if (string.IsNullOrEmpty(cutTag) || string.IsNullOrEmpty(propertyTag))
            {
                return null;
            }

            if (!cutCrudes.PropertyCutTableInfoDic.ContainsKey(cutTag))
            {
                return null;
            }

            // Both key levels are checked before the indexer, because a missing key would throw
            // KeyNotFoundException.
            if (!cutCrudes.PropertyCutTableInfoDic[cutTag].ContainsKey(propertyTag))
            {
                return null;
            }

            return cutCrudes.PropertyCutTableInfoDic[cutTag][propertyTag];
        }

        /// <summary>
        /// Gets from PIMS crude tags.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <returns>Get the list of PIMS crude codes.</returns>
        public static List<string> GetFromPimsCrudeTags(this IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null || cutCrudes.SetupList == null)
            {
                return null;
            }

            // Only setups flagged for the PIMS table are listed, in setup list order; a null setup
            // list gives null, not an empty list.
            return cutCrudes.SetupList.Where(x => x.IsUsedInPIMSTable).Select(x => x.PIMSCrudeCode).ToList();
        }

        /// <summary>
        /// Gets from PIMS non distillation cut tags.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <returns>Get the list of non distillation cut tags.</returns>
        public static List<string> GetFromPimsNonDistCutTags(this IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return null;
            }

            // Pure components come first, then the non-distillation cuts.
            List<string> tags = new List<string>();

            if (cutCrudes.PureCompList != null)
            {
                cutCrudes.PureCompList.ForEach(x =>
                {
                    if (!x.IsFromPIMS)
                    {
                        return;
                    }

                    tags.Add(x.PIMSGCCode);
                });
            }

            if (cutCrudes.CutInfoList != null)
            {
                cutCrudes.CutInfoList.ForEach(x =>
                {
                    if (!x.IsFromPIMS)
                    {
                        return;
                    }

                    // Only cuts flagged as non-distillation are listed here.
                    if (!x.IsNonDistillationCut)
                    {
                        return;
                    }

                    tags.Add(x.PIMSCutCode);
                });
            }

            return tags;
        }

        /// <summary>
        /// Clears the property infos.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        public static void ClearPropInfos(this IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }

            if (cutCrudes.PropInfoList == null)
            {
                return;
            }

            cutCrudes.PropInfoList.Clear();
        }

        /// <summary>
        /// Clears the buy infos.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        public static void ClearBuyInfos(this IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }

            if (cutCrudes.BuyTable == null)
            {
                return;
            }

            cutCrudes.BuyTable.Clear();
        }

        /// <summary>
        /// Clears the CRD distl infos.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        public static void ClearCrdDistlInfos(this IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return;
            }

            if (cutCrudes.CrdDistTable == null)
            {
                return;
            }

            cutCrudes.CrdDistTable.Clear();
        }

        /// <summary>
        /// Copies the property cut table dic.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <returns>Get the copy of Property cut information dictionary.</returns>
        public static Dictionary<string, Dictionary<string, VALVARIARecutPropertyCutAdjustmentDatum>> CopyPropertyCutTableDic(this IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return null;
            }

            if (cutCrudes.PropertyCutTableInfoDic == null)
            {
                return null;
            }

            // Builds a new outer and inner dictionary of datum objects filled through CopyToDatum,
            // so adding or removing keys in the result leaves the source dictionary unchanged.
            Dictionary<string, Dictionary<string, VALVARIARecutPropertyCutAdjustmentDatum>> target = new Dictionary<string, Dictionary<string, VALVARIARecutPropertyCutAdjustmentDatum>>();
            foreach (KeyValuePair<string, Dictionary<string, IValvariaPropertyCutTableInfo>> kvpcut in cutCrudes.PropertyCutTableInfoDic)
            {
                string cutTag = kvpcut.Key;
                Dictionary<string, IValvariaPropertyCutTableInfo> propDic = kvpcut.Value;

                if (!target.ContainsKey(cutTag))
                {
                    target.Add(cutTag, new Dictionary<string, VALVARIARecutPropertyCutAdjustmentDatum>());
                }

                foreach (KeyValuePair<string, IValvariaPropertyCutTableInfo> kvpprop in propDic)
                {
                    string tag = kvpprop.Key;
                    IValvariaPropertyCutTableInfo propCutTableInfo = kvpprop.Value;

                    VALVARIARecutPropertyCutAdjustmentDatum datum = new VALVARIARecutPropertyCutAdjustmentDatum(cutTag, tag);
                    propCutTableInfo.CopyToDatum(datum);

                    // The key is added first and then overwritten, so the last datum written for a
                    // tag wins.
                    if (!target[cutTag].ContainsKey(tag))
                    {
                        target[cutTag].Add(tag, null);
                    }

                    target[cutTag][tag] = datum;
                }
            }

            return target;
        }

        /// <summary>
        /// Determines whether [has adjusted value] [the specified path table information dic].
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <returns><c>true</c> if [has adjusted value] [the specified path table information dic]; otherwise, <c>false</c>.</returns>
        public static bool HasAdjustedValue(this IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                return false;
            }

            if (cutCrudes.PropertyCutTableInfoDic == null)
            {
                return false;
            }

            foreach (KeyValuePair<string, Dictionary<string, IValvariaPropertyCutTableInfo>> kvpcut in cutCrudes.PropertyCutTableInfoDic)
            {
                foreach (KeyValuePair<string, IValvariaPropertyCutTableInfo> kvpprop in kvpcut.Value)
                {
                    // Returns true at the first adjustment found anywhere, and false for an empty
                    // dictionary.
                    if (kvpprop.Value.HasAdjustmentValue())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the specified cut crudes.
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        public static void Clear(this IValvariaCutCrudes cutCrudes)
        {
            // PropInfoList, BuyTable and CrdDistTable are not cleared here; each has its own Clear
            // method.
            if (cutCrudes == null)
            {
                return;
            }

            if (cutCrudes.SetupList != null)
            {
                cutCrudes.SetupList.Clear();
            }

            if (cutCrudes.CutInfoList != null)
            {
                cutCrudes.CutInfoList.Clear();
            }

            if (cutCrudes.CrdFractionationList != null)
            {
                cutCrudes.CrdFractionationList.Clear();
            }

            if (cutCrudes.PropertyCutTableInfoDic != null)
            {
                cutCrudes.PropertyCutTableInfoDic.Clear();
            }

            if (cutCrudes.ResultList != null)
            {
                cutCrudes.ResultList.Clear();
            }
        }

        /// <summary>
        /// Determines whether [has property adjusted] [the specified path table information dic].
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <param name="cutCode">The cut code.</param>
        /// <param name="propCode">The property code.</param>
        /// <param name="allCutSign">All cut sign.</param>
        /// <returns><c>true</c> if [has property adjusted] [the specified path table information dic]; otherwise, <c>false</c>.</returns>
        public static bool HasPropertyAdjusted(this IValvariaCutCrudes cutCrudes, string cutCode, string propCode, string allCutSign)
        {
            if (cutCrudes == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(cutCode) || string.IsNullOrEmpty(propCode) || string.IsNullOrEmpty(allCutSign))
            {
                return false;
            }

            if (cutCrudes.PropertyCutTableInfoDic == null || cutCrudes.PropertyCutTableInfoDic.Count == 0)
            {
                return false;
            }

            // An adjustment under the all-cut key applies to every cut, so it is checked before
            // the cut's own entry.
            IValvariaPropertyCutTableInfo propertySpecial = cutCrudes.FindPropertyCutTableInfo(allCutSign, propCode);
            if (propertySpecial != null && propertySpecial.HasAdjustmentValue())
            {
                return true;
            }

            IValvariaPropertyCutTableInfo property = cutCrudes.FindPropertyCutTableInfo(cutCode, propCode);
            if (property != null && property.HasAdjustmentValue())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [has property code checked] [the specified path table information dic].
        /// </summary>
        /// <param name="cutCrudes">The cut crudes.</param>
        /// <param name="propertyCode">The property code.</param>
        /// <returns><c>true</c> if [has property code checked] [the specified path table information dic]; otherwise, <c>false</c>.</returns>
        public static bool HasPropertyCodeChecked(this IValvariaCutCrudes cutCrudes, string propertyCode)
        {
            if (cutCrudes == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(propertyCode))
            {
                return false;
            }

            if (cutCrudes.PropertyCutTableInfoDic == null || cutCrudes.PropertyCutTableInfoDic.Count == 0)
            {
                return false;
            }

            foreach (KeyValuePair<string, Dictionary<string, IValvariaPropertyCutTableInfo>> kvpcut in cutCrudes.PropertyCutTableInfoDic)
            {
                foreach (KeyValuePair<string, IValvariaPropertyCutTableInfo> kvpprop in kvpcut.Value)
                {
                    // Property codes are matched with ordinal, case-sensitive equality across
                    // every cut.
                    if (string.Equals(kvpprop.Key, propertyCode) && kvpprop.Value.IsChecked)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
