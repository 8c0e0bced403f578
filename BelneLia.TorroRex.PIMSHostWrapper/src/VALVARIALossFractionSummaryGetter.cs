/*
 * Answers two questions about a crude source's cut list: whether any cut is marked as a loss
 * stream, and what the loss fractions of those cuts add up to. A missing source or an empty list
 * counts as no loss, giving false and 0.0.
 */
using BelneLia.TorroRex.Infrastructure;
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIALossFractionSummaryGetter
    {
        /// <summary>
        /// Hidden so that a source must be passed in; a null source is still accepted, and both
        /// methods handle it.
        /// </summary>
        private VALVARIALossFractionSummaryGetter()
        {
        }

        private IValvariaCutCrudes CutCrudes { get; set; }

        public VALVARIALossFractionSummaryGetter(IValvariaCutCrudes cutCrudes)
        {
            CutCrudes = cutCrudes;
        }

        public bool HasLossStream()
        {
            if (CutCrudes == null || CutCrudes.CutInfoList == null || CutCrudes.CutInfoList.Count == 0)
            {
                return false;
            }

            return CutCrudes.CutInfoList.FirstOrDefault(x => x.IsLossStream) != null;
        }

        public double GetLossFractionSummary()
        {
            if (CutCrudes == null)
            {
                return 0.0;
            }

            if (CutCrudes.CutInfoList == null || CutCrudes.CutInfoList.Count == 0)
            {
                return 0.0;
            }

            double lossFractionSummary = 0.000;

            // Only cuts flagged as loss streams contribute. For fractions 0.02 (loss), 0.5 (not
            // loss) and 0.01 (loss), the result is 0.03.
            foreach (var cutInfo in CutCrudes.CutInfoList)
            {
                if (cutInfo.IsLossStream)
                {
                    lossFractionSummary += cutInfo.LossFraction;
                }
            }

            return lossFractionSummary;
        }
    }
}
