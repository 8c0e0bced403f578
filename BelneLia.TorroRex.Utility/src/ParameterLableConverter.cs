/*
 * Builds a label from bound values by taking the first non-null one and appending a colon.
 */
using BelneLia.TorroRex.Infrastructure;
using System;
using System.Globalization;

namespace BelneLia.TorroRex.Utility {
    public class ParameterLableConverter : System.Windows.Data.IMultiValueConverter {

        /// <summary>
        /// For example, {null, "Density"} gives "Density:"; an empty or all-null array gives null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            foreach (object value in values) {
                if (null != value) {
                    return value + ":";
                }
            }
            return null;
        }

        /// <summary>
        /// Only one-way conversion is supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
