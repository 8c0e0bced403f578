/*
 * Validates an entry as a number strictly between 0 and 100 that is not below the IBP cut point of
 * the static owner unit option, which every instance shares.
 */
using System.Globalization;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    public class FBPRule : ValidationRule
    {
        /// <summary>
        /// Holder of owner unit option
        /// </summary>
        public static UnitOption owner = null;

        /// <summary>
        /// Rule to validate value
        /// </summary>
        /// <param name="value">value to be validated</param>
        /// <param name="cultureInfo">info of culture</param>
        /// <returns>result of validation</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
                return new ValidationResult(false, "Please enter a valid double value greater than 0 and less than 100.");

            double d = 0;
            // Parsing uses value.ToString() with the current culture, not cultureInfo, and both
            // bounds are excluded, so 0 and 100 fail.
            if (double.TryParse(value.ToString(), out d) && d > 0 && d < 100)
            {
                // owner must be assigned before an in-range value arrives. A value equal to the
                // cut point passes: with a cut point of 40, 40 is accepted and 39.5 is rejected.
                if (d < owner.IBPCutPoint)
                {
                    return new ValidationResult(false, "Please enter a valid double value greater than 'IBP cut point'.");
                }
                else
                {
                    return new ValidationResult(true, null);
                }
            }
            else
            {
                return new ValidationResult(false, "Please enter a valid double value greater than 0 and less than 100.");
            }
        }
    }
}
