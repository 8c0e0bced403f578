/*
 * Validation rule that accepts any text parsing to a number of zero or more, and reports a message
 * through VALVARIAMessageService whenever it rejects input.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class NonNegativeRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double num;

            // Text that does not parse as a double, such as "abc", fails with the same message as
            // a negative number.
            if (Double.TryParse(value.ToString(), out num))
            {
                // "-0" parses to negative zero, which is not less than 0 and so passes.
                if (num < 0)
                {
                    VALVARIAMessageService.HandleMessage("Please input non negative value.");

                    return (new ValidationResult(false, null));
                }
                else
                {
                    return (new ValidationResult(true, null));
                }
            }
            else
            {
                VALVARIAMessageService.HandleMessage("Please input non negative value.");
                return (new ValidationResult(false, null));
            }
        }
    }
}
