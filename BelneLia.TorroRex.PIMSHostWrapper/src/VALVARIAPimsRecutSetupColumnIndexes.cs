/*
 * Zero-based positions of the five recut setup columns; these are mutable public statics, so any
 * code may reassign them.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsRecutSetupColumnIndexes
    {
        public static int PimsCrudeCode = 0;
        public static int AssayName = 1;
        public static int CurrentlyUsedInPims = 2;
        public static int Action = 3;
        public static int AssayStatus = 4;
    }
}
