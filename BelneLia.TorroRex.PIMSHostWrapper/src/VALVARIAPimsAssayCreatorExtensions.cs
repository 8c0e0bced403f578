/*
 * Looks up one property value of a PIMS cut for a crude, returning NaN when the creator, crude or
 * either tag is missing, or when no cut info matches the cut tag. If a VBAL or WBAL value is
 * absent and the cut is neither a non-distillation cut nor a loss stream, the DBAL value for the
 * same cut is returned instead.
 */
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    static class VALVARIAPimsAssayCreatorExtensions
    {
        public static double GetPimsCutYield(this VALVARIAPimsAssayCreator creator, PSCAssayContract.Crude crude, string sCutTag, string pimsPropertyTag)
        {
            if (creator == null)
            {
                return double.NaN;
            }

            if (crude == null || string.IsNullOrEmpty(sCutTag) || string.IsNullOrEmpty(pimsPropertyTag))
            {
                return double.NaN;
            }

            // The cut info is matched by exact, case-sensitive PIMSCutCode, and the first match
            // wins.
            IValvariaCutCrudesCutInfo cutInfo = creator.Info.CutInfos.FirstOrDefault(x => x.PIMSCutCode == sCutTag);
            if (cutInfo == null)
            {
                return double.NaN;
            }

            double yield = VALVARIAPimsHostWrapperUtility.FindPimsPropertyValue(crude, sCutTag, pimsPropertyTag);

            if (double.IsNaN(yield))
            {
                if (pimsPropertyTag == "VBAL" || pimsPropertyTag == "WBAL")
                {
                    if (!cutInfo.IsNonDistillationCut && !cutInfo.IsLossStream)
                    {
                        string sTagIfMissing = "DBAL";
                        yield = VALVARIAPimsHostWrapperUtility.FindPimsPropertyValue(crude, sCutTag, sTagIfMissing);
                    }
                }
            }
            return yield;
        }
    }
}
