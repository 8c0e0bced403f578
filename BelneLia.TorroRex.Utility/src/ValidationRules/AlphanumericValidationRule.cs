/*
 * WPF validation rule that accepts a value only when its text is one or more ASCII letters or
 * digits.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility.ValidationRules
{
    /// <summary>
    /// Alphanumeric validation.
    /// </summary>
    public class AlphanumericValidationRule : ValidationRule
    {
        #region Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool result = false;
            // The pattern is anchored and uses +, so empty text, spaces, punctuation and accented
            // letters fail, while "Ab12" passes.
            string regexPattern = "^[a-zA-Z0-9]+$";
            if (value != null && Regex.IsMatch(value.ToString(), regexPattern))
            {
                result = true;
            }

            // The same error message is attached to valid and invalid results.
            return new ValidationResult(result, VALVARIABasicScreensResource.ErrorMessageOnlyLettersAndNumbersAreAllowed);
        }
        #endregion
    }
}
