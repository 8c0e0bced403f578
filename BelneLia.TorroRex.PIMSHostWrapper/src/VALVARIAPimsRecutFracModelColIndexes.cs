namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Class to describe the fraction model column index
    /// </summary>
    public static class VALVARIAPimsRecutFracModelColIndexes
    {
        /// <summary>
        /// Same first six columns as the cut information grid, with SI top and bottom added at 6
        /// and 7.
        /// </summary>
        public static int PimsCutCode = 0;
        public static int PimsCutDescription = 1;
        public static int OldIBP = 2;
        public static int OldFBP = 3;
        public static int NewIBP = 4;
        public static int NewFBP = 5;
        public static int SITop = 6;
        public static int SIBottom = 7;
    }
}
