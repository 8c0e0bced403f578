/*
 * WPF validation rule that accepts codes of exactly three ASCII letters or digits.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility.ValidationRules
{
    /// <summary>
    /// PIMS code validation.
    /// </summary>
    public class PimsCodeValidationRule : ValidationRule
    {
        #region Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool result = false;
            // The pattern is anchored with {3}: "A1B" passes, while "A1" and "A1B2" fail.
            string regexPattern = "^[a-zA-Z0-9]{3}$";
            if (value != null && Regex.IsMatch(value.ToString(), regexPattern))
            {
                result = true;
            }

            return new ValidationResult(result, VALVARIAShellResource.ErrorMessageInvalidPimsCode);
        }
        #endregion
    }
}
