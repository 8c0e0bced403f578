/*
 * Turns a data tag bound in WPF into the text of its current unit, one way only. A tag with both a
 * property and a component record takes the unit stored on that record for the property. Otherwise
 * only Temperature columns with a unit table yield a unit, read either from the tag's temperature
 * unit or from its customized object. Anything else, including a value that is not a tag, gives an
 * empty string.
 */
using System;
using System.Windows.Data;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public class PropertyCurrentUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string unitvalues = string.Empty;
            VALVARIADataTag tag = value as VALVARIADataTag;
            if (tag != null)
            {
                if (tag.Property != null && tag.ComponentUOMRecord != null)
                {
                    VALVARIAComponent record = tag.ComponentUOMRecord;
                    // Hyphens are stripped before the lookup, so a property named "a-b" is looked
                    // up as "ab".
                    string propName = tag.Property.Name.Replace("-", "");


                    if (record.ContainPropertyData(propName))
                    {
                        ComponentPropertyValueAndUnit taginfo = record.GetPropertyData(propName);
                        if (taginfo != null)
                        {
                            unitvalues = taginfo.Unit;
                        }
                    }
                }
                else
                {
                    if (tag.UnitTable != null && tag.DataType == VALVARIADataColumnType.Temperature)
                    {
                        // In this branch a non-null record means Property was null, so the unit
                        // comes from the customized object instead.
                        if (tag.ComponentUOMRecord == null)
                        {
                            if (tag.TemperatureUnitForPIMS != null)
                            {
                                unitvalues = tag.TemperatureUnitForPIMS.Unit;
                            }
                        }
                        else
                        {
                            if (tag.CustomizedObject != null)
                            {
                                ComponentPropertyValueAndUnit pulsevalue = tag.CustomizedObject as ComponentPropertyValueAndUnit;
                                if (pulsevalue != null)
                                {
                                    unitvalues = pulsevalue.Unit;
                                }
                            }
                        }
                    }
                }
            }
            return unitvalues;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue tells the binding that no value flows back to the source.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
