/*
 * Inverts a boolean for WPF bindings in either direction, so true becomes false and false becomes
 * true. Null or any non-boolean value yields DependencyProperty.UnsetValue, which makes the
 * binding use its fallback or the target's default value.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class RevertButtonStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var v = value as bool?;
            if (v != null)
            {
                return !v.Value;
            }
            else
                return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var v = value as bool?;
            if (v != null)
            {
                return !v.Value;
            }
            else
                return DependencyProperty.UnsetValue;
        }

    }
}
