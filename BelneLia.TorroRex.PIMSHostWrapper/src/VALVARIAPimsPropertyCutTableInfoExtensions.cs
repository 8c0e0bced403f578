/*
 * Moves adjustment data between a property cut table info, another info and a recut adjustment
 * datum. The datum holds one object value, while the info keeps a numeric value and a formula.
 * SetAdjustmentObjValue routes the object into one of these through the private setters, which
 * clear the other, and CopyToDatum folds them back through GetAdjustmentValue. Most methods return
 * early on a null info or datum.
 */
using System;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public static class VALVARIAPimsPropertyCutTableInfoExtensions
    {
        public static void SetupData(this IValvariaPropertyCutTableInfo info, VALVARIARecutPropertyCutAdjustmentDatum datum, string propertyName)
        {
            if (info == null)
                return;
            if (datum == null)
                return;

            // Only the member named by propertyName is copied; any other name leaves info
            // unchanged.
            if (propertyName == "AdjustedObjValue")
            {
                info.SetAdjustmentObjValue(datum.AdjustedObjValue);
            }
            if (propertyName == "IndependentPropertyInstanceDic")
            {
                info.IndependentPropertyInstanceDic = datum.IndependentPropertyInstanceDic;
            }
        }
        public static void SetAdjustmentObjValue(this IValvariaPropertyCutTableInfo info, object objValue)
        {
            if (info == null)
                return;
            // Only a boxed Double counts as a number here; a boxed int, a float or null matches
            // neither branch and changes nothing.
            if (objValue is Double && objValue != null)
            {
                var doubleValue = (Double)objValue;
                info.SetAdjustmentValue(doubleValue);
            }
            else if (objValue is String)
            {
                var stringValue = objValue as String;
                Double? doubleValue = null;
                // Double.TryParse uses the current culture. "1.5" sets the value 1.5 and clears
                // the formula, while "A+B" fails to parse and is stored as a formula with the
                // value cleared.
                if (Double.TryParse(stringValue, out double result1))
                {
                    doubleValue = result1;
                    if (doubleValue.HasValue)
                        info.SetAdjustmentValue(doubleValue);
                }
                else
                {
                    info.SetAdjustmentFormula(stringValue);
                }
            }
        }
        private static void SetAdjustmentValue(this IValvariaPropertyCutTableInfo info, Double? value)
        {
            if (info == null)
                return;
            // Value and formula are kept exclusive: setting one clears the other.
            info.AdjustmentValue = value;
            info.AdjustmentFormula = null;
        }
        private static void SetAdjustmentFormula(this IValvariaPropertyCutTableInfo info, String formula)
        {
            if (info == null)
                return;
            info.AdjustmentValue = null;
            info.AdjustmentFormula = formula;
        }
        public static void CopyTo(this IValvariaPropertyCutTableInfo info, IValvariaPropertyCutTableInfo destInfo)
        {
            if (info == null)
                return;
            if (destInfo == null)
                return;
            // CopyTo assigns the stored value and formula directly, without routing them through
            // the setters, so the destination mirrors the source.
            destInfo.IsChecked = info.IsChecked;
            destInfo.AdjustmentValue = info.AdjustmentValue;
            destInfo.AdjustmentFormula = info.AdjustmentFormula;
            destInfo.IndependentPropertyInstanceDic = info.IndependentPropertyInstanceDic;
        }
        public static void CopyToDatum(this IValvariaPropertyCutTableInfo info, VALVARIARecutPropertyCutAdjustmentDatum datum)
        {
            if (info == null)
                return;
            if (datum == null)
                return;
            datum.IsChecked = info.IsChecked;
            // GetAdjustmentValue supplies the single object value the datum stores; CopyFromDatum
            // reverses this through SetAdjustmentObjValue.
            datum.AdjustedObjValue = info.GetAdjustmentValue();
            datum.IndependentPropertyInstanceDic = info.IndependentPropertyInstanceDic;
        }
        public static void CopyFromDatum(this IValvariaPropertyCutTableInfo info, VALVARIARecutPropertyCutAdjustmentDatum datum)
        {
            if (info == null)
                return;
            if (datum == null)
                return;
            info.IsChecked = datum.IsChecked;
            info.SetAdjustmentObjValue(datum.AdjustedObjValue);
            info.IndependentPropertyInstanceDic = datum.IndependentPropertyInstanceDic;
        }

        public static void Clear(this IValvariaPropertyCutTableInfo info)
        {
            // Leaves an empty-string formula rather than null, with no value.
            info.AdjustmentFormula = String.Empty;
            info.AdjustmentValue = null;
        }
      }
}
