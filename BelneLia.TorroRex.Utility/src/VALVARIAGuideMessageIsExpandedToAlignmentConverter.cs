using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// <para>Converts the IsMessageExpanded value to a Alignment</para>
    /// </summary>
    public class VALVARIAGuideMessageIsExpandedToAlignmentConverter : IValueConverter
    {
        /// <summary>
        /// <para>Convert method. Converts the isMessageExpanded value to an horizontal alignment of the message</para>
        /// </summary>
        /// <param name="value">A value of type boolean that keeps the datas of the isMessageExpanded property</param>
        /// <param name="targetType">trageType parameter</param>
        /// <param name="parameter">parameter parameter</param>
        /// <param name="culture">culture parameter</param>
        /// <returns>Returns a value of the type HorizontalAlignment</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null counts as collapsed and gives Right. Any non-null value must be a bool, or the
            // cast throws.
            HorizontalAlignment returnValue = HorizontalAlignment.Right;
            if (value != null)
            {
                if ((bool)value)
                {
                    returnValue = HorizontalAlignment.Left;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// The convert back method. Efectivelly not implemented since the converter is used one way
        /// It throws a NotImplementedException if used
        /// </summary>
        /// <param name="value">Not implemented</param>
        /// <param name="targetType">Not implemented</param>
        /// <param name="parameter">Not implemented</param>
        /// <param name="culture">Not implemented</param>
        /// <returns>Not implemented</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack throws, so this converter may only be used in one-way bindings, such as
            // the alignment binding in the guide message control.
            throw new System.NotImplementedException();
        }
    }
}
