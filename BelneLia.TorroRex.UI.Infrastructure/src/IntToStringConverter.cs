/*
 * Binding converter that shows any value as its ToString text and parses text back to an int,
 * giving null for a null value and int.MinValue for text that does not parse.
 */
using Infragistics.Windows.Ribbon;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;



namespace BelneLia.TorroRex.UI.Infrastructure
{
    [ValueConversion(typeof(int), typeof(string))]
    public class IntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int intvalue = -1;
            // int.MinValue marks a failed parse, so "12a" converts back to int.MinValue while "
            // 42" gives 42, because TryParse accepts surrounding white space.
            if (int.TryParse(value.ToString(), out intvalue))
                return intvalue;
            else
                return int.MinValue;
        }
    }
}
