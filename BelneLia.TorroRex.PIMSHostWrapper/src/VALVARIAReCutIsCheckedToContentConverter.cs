/*
 * A one-way WPF value converter that turns a boolean, such as a checkbox state, into the text
 * shown for updating or not updating all PIMS crudes.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System;
    using System.Windows.Data;

    /// <summary>
    /// VALVARIAReCutIsCheckedToContentConverter
    /// </summary>
    internal class VALVARIAReCutIsCheckedToContentConverter : IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>convertValue</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value, such as an unset binding source, yields an empty string.
            string convertValue = string.Empty;
            if (value != null)
            {
                // The value is unboxed straight to bool, so the binding must supply a boolean; any
                // other type raises InvalidCastException.
                if ((bool)value)
                {
                    convertValue = VALVARIAPimsRecutSetupSupport.UpdatePimsCrudes.UpdateAllPimsCrudes;
                }
                else
                {
                    convertValue = VALVARIAPimsRecutSetupSupport.UpdatePimsCrudes.DonotUpdateAllPimsCrudes;
                }
            }

            return convertValue;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value">Object</param>
        /// <param name="targetType">type Info</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">Culture Info</param>
        /// <returns>Object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target conversion exists, so bindings that use this converter must
            // not be TwoWay or OneWayToSource.
            throw new NotSupportedException();
        }
    }
}
