/*
 * Holds the zero-based column positions of the recut cut information table: cut code, description,
 * then old and new IBP and FBP.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsRecutCutInformationColumnIndexes
    {
        public static int PimsCutCode = 0;
        public static int PimsCutDescription = 1;
        public static int OldIBP = 2;
        public static int OldFBP = 3;
        public static int NewIBP = 4;
        public static int NewFBP = 5;
    }
}
