/*
 * Turns a bool binding value into a foreground brush: true gives black and false gives a grey of
 * RGB 173, 173, 173. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Converter used to set foreground - Black if true
    /// </summary>
    public class ForgroundBindingEnableConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so a null or non-bool source throws instead of
            // falling back to grey.
            if ((bool)value)
            {
                return new SolidColorBrush(Colors.Black);
            }
            return new SolidColorBrush(Color.FromRgb(173, 173, 173));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion //IValueConverter Members
    }
}
