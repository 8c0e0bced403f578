/*
 * Column positions in the crude cutting results grid: property, then cut, then text.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsCrudesCuttingResultsColumnIndexes
    {
        public static int Property = 0;
        public static int Cut = 1;
        public static int Text = 2;
    }
}
