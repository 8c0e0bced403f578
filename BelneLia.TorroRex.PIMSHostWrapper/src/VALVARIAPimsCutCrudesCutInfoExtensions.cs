using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The PIMS cut crudes cut information.
    /// </summary>
    public static class VALVARIAPimsCutCrudesCutInfoExtensions
    {
        /// <summary>
        /// Determines whether [is normal cut] [the specified cut information].
        /// </summary>
        /// <param name="cutInfo">The cut information.</param>
        /// <returns><c>true</c> if [is normal cut] [the specified cut information]; otherwise, <c>false</c>.</returns>
        public static bool IsNormalCut(this IValvariaCutCrudesCutInfo cutInfo)
        {
            if (cutInfo == null)
            {
                return false;
            }

            // A normal cut is a distillation cut that is neither a pure component nor a loss
            // stream; all three flags must be false.
            if (cutInfo.IsNonDistillationCut)
            {
                return false;
            }

            if (cutInfo.IsPureComponent)
            {
                return false;
            }

            if (cutInfo.IsLossStream)
            {
                return false;
            }

            return true;
        }
    }
}
