/*
 * Extensions on crude distillation tables. They provide a null-guarded copy through a shared
 * utility, a crude-tag lookup from the table's name, and a classification of how a branch uses the
 * table. GetBranchUseType chains the others: it finds the branch's assay record by name, derives
 * the tag, then looks up that tag's setup info.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsCrdDistlInfoExtensions
    {
        public static void Copy(this IValvariaCutCrudesCrdDistTable sourceCrdDistInfo, IValvariaCutCrudesCrdDistTable destCrdDistInfo)
        {
            if (sourceCrdDistInfo == null)
                return;
            if (destCrdDistInfo == null)
                return;

            VALVARIAPimsHostWrapperUtility.CopyCutCrudesCrdDistInfo(sourceCrdDistInfo, destCrdDistInfo);
        }
        public static String GetCrudeTag(this IValvariaCutCrudesCrdDistTable crdDistlInfo)
        {
            if (crdDistlInfo == null)
                return String.Empty;

            if (String.IsNullOrEmpty(crdDistlInfo.CrdDistName))
                return String.Empty;

            var tag = VALVARIAPimsCrdDistlSupprot.GetCrudeTag(crdDistlInfo.CrdDistName);
            return tag;
        }
        public static VALVARIAPimsCrdDistlBranchUseType GetBranchUseType(this IValvariaCutCrudesCrdDistTable crdDistlInfo,
            String currentPimsBranchName, IValvariaPIMSTables pimsTable, List<string> pimsCrdDistlNames)
        {
            // NotInUse is the answer for every missing input or failed lookup below.
            var result = VALVARIAPimsCrdDistlBranchUseType.NotInUse;
            if (crdDistlInfo == null)
                return result;
            if (String.IsNullOrEmpty(currentPimsBranchName))
                return result;
            if (pimsTable == null)
                return result;
            if (pimsTable.PIMSTableAssays == null)
                return result;

            var pimsTableRecord = pimsTable.PIMSTableAssays.FirstOrDefault(x => x.PIMSTableAssayName == currentPimsBranchName);

            if (pimsTableRecord == null)
                return result;

            var tag = crdDistlInfo.GetCrudeTag();
            if (String.IsNullOrEmpty(tag))
                return result;

            if (pimsTableRecord.CutCrudes == null)
                return result;

            if (pimsTableRecord.CutCrudes.SetupList == null)
                return result;

            var setupInfo = pimsTableRecord.CutCrudes.FindSetupInfo(tag);
            if (setupInfo != null)
            {
                // This is the engine action code that the UI label "Do not use" maps to, and it is
                // compared against the setup's action.
                var doNotUseInPimsInt = VALVARIAPimsRecutSetupSupport.Action.GetEngineActionFromUI("Do not use");

                // Order matters: a setup used in the PIMS table counts as FromPims even if its
                // action is "Do not use"; otherwise that action gives NotInUse and any other
                // action gives NotFromPims.
                if (setupInfo.IsUsedInPIMSTable)
                    return VALVARIAPimsCrdDistlBranchUseType.FromPims;
                else if (setupInfo.Action == doNotUseInPimsInt)
                    return VALVARIAPimsCrdDistlBranchUseType.NotInUse;
                else
                    return VALVARIAPimsCrdDistlBranchUseType.NotFromPims;
            }

            else if (pimsCrdDistlNames != null && pimsCrdDistlNames.Contains(crdDistlInfo.CrdDistName))
                return VALVARIAPimsCrdDistlBranchUseType.FromPims;

            // Reached when there is no setup info and the name is not in pimsCrdDistlNames, or
            // that list is null.
            return result;

        }
   }
}
