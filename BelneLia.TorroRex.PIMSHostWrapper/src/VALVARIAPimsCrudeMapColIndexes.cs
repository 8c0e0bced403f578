/*
 * Column positions 0 to 3 for PimsCrudeCode, AssayName, Remap and AssayStatus, exposed as static
 * getters.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsCrudeMapColIndexes
    {
        public static int PimsCrudeCode { get { return 0; } }
        public static int AssayName { get { return 1; } }
        public static int Remap { get { return 2; } }
        public static int AssayStatus { get { return 3; } }
    }
}
