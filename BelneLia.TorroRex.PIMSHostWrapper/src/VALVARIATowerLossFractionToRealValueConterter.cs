using System;
using System.Globalization;
using System.Windows.Data;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Shows a stored loss fraction: no value, NaN or the empty marker show as an empty cell.
    /// </summary>
    public class VALVARIATowerLossFractionToRealValueConterter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double? fraction = value as double?;
            if (!fraction.HasValue || double.IsNaN(fraction.Value)
                || fraction.Value <= UI.Infrastructure.VALVARIAPreDefineValue.FEMPTY
                || fraction.Value >= UI.Infrastructure.VALVARIAPreDefineValue.PimsEmptyValue)
            {
                return string.Empty;
            }
            return fraction.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
