using System.Collections.Generic;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// A cut row of the recut cut map (MappingCut on the screen). The cut points are kept as the
    /// text the grid shows: a number, or IVT/FVT/PC for the named points.
    /// </summary>
    public class AFAMUICut
    {
        public string Tag { get; set; }
        public string Description { get; set; }
        public string OldIBP { get; set; }
        public string OldFBP { get; set; }
        public string NewIBP { get; set; }
        public string NewFBP { get; set; }
        public bool IsInculded { get; set; }
        public bool IsFromPIMS { get; set; }
        public bool IsDBALCut { get; set; }
        public bool IsLastCut { get; set; }
        public bool IsUsedLV { get; set; }

        /// <summary>
        /// The wide cut this cut was put off to, when SortOutCuts defers it.
        /// </summary>
        public AFAMUICut DeferredCut { get; set; }

        /// <summary>
        /// The weight-balance cuts that lie inside this cut.
        /// </summary>
        public List<AFAMUICut> DBALCuts { get; set; }

        /// <summary>
        /// Cut points that hold the PIMS empty value (1e30) become empty text.
        /// </summary>
        public void EmptyPimsEmptyValue()
        {
            OldIBP = EmptyIfPimsEmpty(OldIBP);
            OldFBP = EmptyIfPimsEmpty(OldFBP);
            NewIBP = EmptyIfPimsEmpty(NewIBP);
            NewFBP = EmptyIfPimsEmpty(NewFBP);
        }

        /// <summary>
        /// The named boiling points are shown as temperatures: IBP becomes IVT, FBP becomes FVT.
        /// </summary>
        public void UseVT()
        {
            OldIBP = ToVT(OldIBP);
            OldFBP = ToVT(OldFBP);
            NewIBP = ToVT(NewIBP);
            NewFBP = ToVT(NewFBP);
        }

        private static string EmptyIfPimsEmpty(string bp)
        {
            double value;
            if (!string.IsNullOrEmpty(bp) && double.TryParse(bp, out value) && value >= VALVARIAPreDefineValue.PimsEmptyValue)
            {
                return string.Empty;
            }
            return bp;
        }

        private static string ToVT(string bp)
        {
            if (bp == "IBP")
            {
                return "IVT";
            }
            if (bp == "FBP")
            {
                return "FVT";
            }
            return bp;
        }
    }
}
