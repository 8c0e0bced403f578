/*
 * Passes an int source to a double target and back; either direction returns UnsetValue when the
 * value is not the expected boxed type, so the binding leaves the other side unchanged.
 */
using System;
using System.Windows.Data;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Convert an integer value to a double and back
    /// </summary>
    public class DoubleIntConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int? intValue = value as int?;
            if (intValue == null)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            return ((double)intValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? doubleValue = value as double?;
            if (doubleValue == null)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
            return (int)doubleValue;
        }
        #endregion
    }
}
