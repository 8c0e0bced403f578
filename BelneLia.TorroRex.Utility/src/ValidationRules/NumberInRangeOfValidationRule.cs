/*
 * WPF validation rule that accepts numbers strictly between LowerBound and UpperBound, once
 * NumberValidationRule's parse check has passed.
 */
using System.Globalization;
using System.Windows.Controls;

using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility.ValidationRules
{
    /// <summary>
    /// Number in range validation rule.
    /// </summary>
    public class NumberInRangeOfValidationRule : NumberValidationRule
    {
        /// <summary>
        /// Both bounds default to NaN, and any comparison with NaN is false, so every value fails
        /// until both bounds are set.
        /// </summary>
        public double LowerBound { get; set; } = double.NaN;

        public double UpperBound { get; set; } = double.NaN;
        #region Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Test number at first
            var numberResult = base.Validate(value, cultureInfo);
            if (!numberResult.IsValid)
            {
                return numberResult;
            }

            var valueD = double.Parse(value.ToString());

            bool result = false;
            string errormsg = string.Format(VALVARIAShellResource.ErrorMessageInvalidNumberInRangeOf, LowerBound, UpperBound);

            // Both ends are exclusive: with bounds 0 and 100, the values 0 and 100 fail while 0.5
            // passes.
            if (valueD > LowerBound && valueD < UpperBound)
            {
                result = true;
            }

            return new ValidationResult(result, errormsg);
        }
        #endregion
    }
}
