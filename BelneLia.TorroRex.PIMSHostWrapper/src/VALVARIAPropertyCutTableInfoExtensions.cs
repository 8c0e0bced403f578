/*
 * Reads a property-cut adjustment, which is either a numeric value or a formula text. The numeric
 * value wins when both are set.
 */
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPropertyCutTableInfoExtensions
    {
        public static object GetAdjustmentValue(this IValvariaPropertyCutTableInfo info)
        {
            if (info == null)
                return null;

            object adjustmentValue = null;
            if (info.AdjustmentValue.HasValue)
            {
                adjustmentValue = info.AdjustmentValue.Value;
            }
            else
            {
                // The formula is returned even when it is null or empty, so this can yield an
                // empty string in a case where HasAdjustmentValue reports false.
                adjustmentValue = info.AdjustmentFormula;
            }

            return adjustmentValue;
        }

        public static bool HasAdjustmentValue(this IValvariaPropertyCutTableInfo info)
        {
            if (info == null)
                return false;

            if (info.AdjustmentValue.HasValue)
                return true;
            if (!string.IsNullOrEmpty(info.AdjustmentFormula))
                return true;

            return false;

        }
    }
}
