/*
 * Applies the same parse-and-sign check as NonNegativeRule but rejects silently, so the failed
 * ValidationResult with null error content is the only feedback.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class SlicenceNonNegativeRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double num;

            // Unparseable text and negative numbers both fail (for example "x" or "-1"), while "0"
            // passes.
            if (Double.TryParse(value.ToString(), out num))
            {
                if (num < 0)
                {
                    return (new ValidationResult(false, null));
                }
                else
                {
                    return (new ValidationResult(true, null));
                }
            }
            else
            {
                return (new ValidationResult(false, null));
            }
        }
    }
}
