/*
 * Copies a cut-crudes buy table into another through the shared utility, doing nothing when either
 * table is null.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsBuyInfoExtensions
    {
        public static void Copy(this IValvariaCutCrudesBuyTable sourceBuyInfo, IValvariaCutCrudesBuyTable destBuyInfo)
        {
            if (sourceBuyInfo == null)
                return;
            if (destBuyInfo == null)
                return;

            VALVARIAPimsHostWrapperUtility.CopyCutCrudesBuyInfo(sourceBuyInfo, destBuyInfo);
        }
    }
}
