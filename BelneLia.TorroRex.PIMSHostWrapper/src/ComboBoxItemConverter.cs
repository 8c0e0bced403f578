/*
 * Maps a boolean source to a two-item selection index and back, so true selects the first entry
 * and anything else selects the second.
 */
using System;
using System.Windows.Data;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Convert the combobox item to a numeric value based on the index
    /// </summary>
    public class ComboBoxItemConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast yields null for any non-bool value, so null, false or another type all
            // return 1.
            if (value as bool? == true)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int? newValue = value as int?;
            if (newValue == null)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // Any positive index reads as false, while 0 or a negative index reads as true (for
            // example 1 gives false and -1 gives true).
            if (newValue > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
    }
}
