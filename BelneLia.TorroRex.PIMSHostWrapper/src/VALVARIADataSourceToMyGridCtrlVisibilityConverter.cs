/*
 * Maps a bound value to Visible only when it is a DataTable whose Rows is non-null and holds a
 * row; null, another type or an empty table gives Collapsed. ConvertBack throws, so bindings must
 * be one-way.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// A grid control is shown only while its data source has rows.
    /// </summary>
    public class VALVARIADataSourceToMyGridCtrlVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DataTable table = value as DataTable;
            return (table != null && table.Rows != null && table.Rows.Any()) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
