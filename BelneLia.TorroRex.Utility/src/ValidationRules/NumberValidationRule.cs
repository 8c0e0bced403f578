/*
 * WPF validation rule that accepts a value only when its text parses as a double.
 */
using System.Globalization;
using System.Windows.Controls;

using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility.ValidationRules
{
    /// <summary>
    /// Number validation rule.
    /// </summary>
    public class NumberValidationRule : ValidationRule
    {
        #region Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool result = false;
            string errormsg = VALVARIAShellResource.ErrorMessageInvalidNumber;
            double valueD;
            // double.TryParse uses the current culture, so the accepted decimal separator depends
            // on it; a null value fails.
            if (value != null && double.TryParse(value.ToString(), out valueD))
            {
                result = true;
            }

            return new ValidationResult(result, errormsg);
        }
        #endregion
    }
}
