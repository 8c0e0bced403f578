/*
 * Zero-based column positions of the buy table, from Tag at 0 to SPG at 11.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsBuyTableColIndexes
    {
        /// <summary>
        /// These are mutable static fields, not constants, so assigning one changes that column for
        /// every reader.
        /// </summary>
        public static int Tag = 0;
        public static int Text = 1;
        public static int Min = 2;
        public static int Max = 3;
        public static int Fix = 4;
        public static int Cost = 5;
        public static int IPrice = 6;
        public static int WGT = 7;
        public static int Group = 8;
        public static int LIQ = 9;
        public static int API = 10;
        public static int SPG = 11;
    }
}
