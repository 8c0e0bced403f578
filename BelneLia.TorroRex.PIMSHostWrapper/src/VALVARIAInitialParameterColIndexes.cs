/*
 * Gives the column positions of the initial parameter generator grid as named static fields, so
 * code can index that grid's cells by name instead of by raw number.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    // Column index in datagrid for initial parameter generator.
    public static class VALVARIAInitialParameterColIndexes
    {
        public static int Product = 0;

        /// <summary>
        /// Each quantity uses three adjacent columns, in the order value, minimum, maximum; ECP
        /// therefore spans columns 1 to 3.
        /// </summary>
        public static int ECP = 1;
        public static int MinECP = 2;
        public static int MaxECP = 3;

        public static int SITop = 4;
        public static int MinSITop = 5;
        public static int MaxSITop = 6;

        public static int SIBOT = 7;
        public static int MinSIBOT = 8;
        public static int MaxSIBOT = 9;

        public static int ECPOffset = 10;
        public static int MinECPOffset = 11;
        public static int MaxECPOffset = 12;
    }
}
