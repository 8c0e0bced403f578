/*
 * Mutable static column positions, with Description at 0 and OffGasCol at 1.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIALightDataModelColIndexes
    {
        public static int Description = 0;
        public static int OffGasCol = 1;
    }
}
