/*
 * WPF validation rule that accepts integers strictly greater than LowerBound, using
 * IntegerValidationRule for the parse check first.
 */
using System.Globalization;
using System.Windows.Controls;

using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility.ValidationRules
{
    /// <summary>
    /// Integer larger than lower bound validation.
    /// </summary>
    public class IntegerLargerThanValidationRule : IntegerValidationRule
    {
        /// <summary>
        /// Lower bound
        /// </summary>
        public int LowerBound { get; set; } = int.MinValue;

        #region Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Test integer first
            var integerResult = base.Validate(value, cultureInfo);
            if (!integerResult.IsValid)
            {
                return integerResult;
            }

            // Parsing cannot fail here, because the base rule has already accepted the same text
            // with int.TryParse.
            var valueD = int.Parse(value.ToString());

            bool result = false;
            string errormsg = string.Format(VALVARIAShellResource.ErrorMessageInvalidIntegerLargerThan, LowerBound);

            // The comparison is strict: with LowerBound 5, 6 passes and 5 fails. The default
            // int.MinValue admits every integer except int.MinValue.
            if (valueD > LowerBound)
            {
                result = true;
            }

            return new ValidationResult(result, errormsg);
        }
        #endregion
    }
}
