using System;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// This class holds PIMS recut property cut map column indexes in GC.
    /// </summary>
    public static class VALVARIAPimsRecutPropertyCutMapColumnIndexes
    {
        /// <summary>
        /// Shared mutable static with no initializer, so it reads 0 until assigned, and a write
        /// from one screen is seen by every reader.
        /// </summary>
        public static int CutTag;
    }
}
