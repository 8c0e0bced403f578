namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Linq;

    using BelneLia.TorroRex.Infrastructure;

    /// <summary>
    /// PIMS Table Extension
    /// </summary>
    public static class VALVARIAPimsPimsTableExtensions
    {
        /// <summary>
        /// Searches the pims table for the associate um property tag
        /// </summary>
        /// <param name="pimsTable"></param>
        /// <param name="propTag"></param>
        /// <returns></returns>
        public static IValvariaCutCrudesPropertyInfo FindPropInfo(this IValvariaPIMSTables pimsTable, string propTag)
        {
            if (pimsTable == null)
            {
                return null;
            }

            if (pimsTable.PropInfoList == null)
            {
                return null;
            }

            // The tag is compared directly with PIMSPropertyCode without mapping, and the first
            // entry wins.
            return pimsTable.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == propTag);
        }

        /// <summary>
        /// Returns list of from PIMS property tags
        /// </summary>
        /// <param name="pimsTable"></param>
        /// <returns></returns>
        public static List<string> GetFromPimsPropTags(this IValvariaPIMSTables pimsTable)
        {
            // Null means no table or property list, which callers must tell apart from an empty
            // result.
            if (pimsTable == null || pimsTable.PropInfoList == null)
            {
                return null;
            }

            return pimsTable.PropInfoList.Where(x => x.IsFromPIMS).Select(x => x.PIMSPropertyCode).ToList();
        }

        /// <summary>
        /// Gets List of PIMS Property Tags that have been mapped to.  
        /// Remember, not all PIMS property tags are mapped.
        /// </summary>
        /// <param name="pimsTable"></param>
        /// <returns></returns>
        public static List<string> GetMappedPropTags(this IValvariaPIMSTables pimsTable)
        {
            // Unlike the sibling lookups, a missing table gives an empty list, never null.
            List<string> propertyTags = new List<string>();
            if (pimsTable == null || pimsTable.PropInfoList == null)
            {
                return propertyTags;
            }

            // A tag counts as mapped when it has an assay-manager property instance.
            pimsTable.PropInfoList.Where(x => x.AssayManagerPropInstance != null).Select(x => x.PIMSPropertyCode).ToList().ForEach(tag =>
            {
                propertyTags.Add(tag);
            });

            return propertyTags;
        }
        
        /// <summary>
        /// Gets the cutcrude objects associated with the the pimstable current branch
        /// </summary>
        /// <param name="pimsTable">pims table</param>
        /// <param name="currentBranchName">current branch name</param>
        /// <returns></returns>
        public static IValvariaCutCrudes GetCutCrudes(this IValvariaPIMSTables pimsTable, string currentBranchName)
        {
            if (pimsTable == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(currentBranchName))
            {
                return null;
            }

            if (pimsTable.PIMSTableAssays == null)
            {
                return null;
            }

            // Branch names match exactly; the first branch with the given name is used.
            IValvariaPIMSTableAssays branch = pimsTable.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == currentBranchName);

            if (branch == null)
            {
                return null;
            }

            return branch.CutCrudes;
        }

        /// <summary>
        /// Does the PIMS Table have data?
        /// </summary>
        /// <param name="pimsTable"></param>
        /// <returns></returns>
        public static bool HasData(this IValvariaPIMSTables pimsTable)
        {
            if (pimsTable == null)
            {
                return false;
            }

            // All three lists (setup, assays and property info) must be non-empty for the table to
            // count as having data.
            if (pimsTable.SetupList == null || pimsTable.SetupList.Count == 0)
            {
                return false;
            }

            if (pimsTable.PIMSTableAssays == null || pimsTable.PIMSTableAssays.Count == 0)
            {
                return false;
            }

            if (pimsTable.PropInfoList == null || pimsTable.PropInfoList.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the Buy table
        /// </summary>
        /// <param name="pimsTable"></param>
        public static void SaveBuyTable(this IValvariaPIMSTables pimsTable)
        {
            // No null check here; handling of a null table is left to the utility.
            VALVARIAPimsHostWrapperUtility.SaveBuyTable(pimsTable);
        }

        /// <summary>
        /// Saves the Process Assay 
        /// </summary>
        /// <param name="pimsTable"></param>
        public static void SaveCrdDistlTable(this IValvariaPIMSTables pimsTable)
        {
            VALVARIAPimsHostWrapperUtility.SaveCrdDistTable(pimsTable);
        }
    }
}
