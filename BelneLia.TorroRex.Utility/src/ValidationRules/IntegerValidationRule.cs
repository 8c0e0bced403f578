/*
 * WPF validation rule that accepts a value only when its text parses as a 32-bit integer.
 */
using System.Globalization;
using System.Windows.Controls;

using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility.ValidationRules
{
    /// <summary>
    /// Integer validation.
    /// </summary>
    public class IntegerValidationRule : ValidationRule
    {
        #region Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool result = false;
            string errormsg = VALVARIAShellResource.ErrorMessageInvalidInteger;
            int valueD;
            // int.TryParse uses the current culture and rejects decimals, empty text and numbers
            // outside the Int32 range, such as "3000000000".
            if (value != null && int.TryParse(value.ToString(), out valueD))
            {
                result = true;
            }

            return new ValidationResult(result, errormsg);
        }
        #endregion
    }
}
