/*
 * Turns a Visibility into a small triangle geometry for one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAVisibilityToContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is Visibility))
            {
                return Binding.DoNothing;
            }
            Visibility sourceValue = (Visibility)value;
            if (sourceValue == Visibility.Visible)
            {
                // A triangle 6 wide and 4 high with its point at the bottom (0,0 to 3,4 to 6,0). A
                // new geometry is parsed on each call.
                return Geometry.Parse("M0,0 L3,4 6,0z");
            }
            else if (sourceValue == Visibility.Collapsed)
            {
                // The same size of triangle, with its point at the top.
                return Geometry.Parse("M0,4 L6,4 3,0z");
            }
            // Hidden falls through to here, so, like a value that is not a Visibility, it leaves
            // the target's current value unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter cannot be used in a TwoWay or OneWayToSource binding.
            throw new NotSupportedException();
        }
    }
}
