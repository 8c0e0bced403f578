/*
 * Two one-way binding converters: one maps true to Visible and false to Collapsed, the other
 * negates a bool. Both treat null as false, so null gives Collapsed and true respectively. A
 * non-null value that is not a bool throws on the cast. ConvertBack always throws, so these
 * converters suit only one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIABoolToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            var visibility = Visibility.Collapsed;
            if (value != null)
            {
                visibility = (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    public class VALVARIAReverseBoolConverter: IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            bool reverseBool = true;
            if (value != null)
            {
                reverseBool = !(bool)value;
            }
            return reverseBool;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
