/*
 * Validates a typed cut temperature: null fails, the exact case-sensitive text "IBP" or "FBP"
 * passes, and anything else passes only if Double.TryParse accepts it in the current culture. For
 * example, "ibp" or "12x" fails with the same message.
 */
using System;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    public class CutTemperatureValueRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, "Please enter a valid double value.");
            }

            double d = 0.0;
            if (value.ToString().Equals("IBP") || value.ToString().Equals("FBP"))
            {
                return new ValidationResult(true, null);
            }

            if (Double.TryParse(value.ToString(), out d) == true)
            {
                return new ValidationResult(true, null);
            }
            else
            {
               
                return new ValidationResult(false, "Please enter a valid double value.");
            }
        }
    }

}
