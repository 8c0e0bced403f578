/*
 * Converts a bound data tag into the names of the units it can be shown in, for a WPF binding that
 * flows one way only. With a property, a component record and a unit table, names come from the
 * property's unit dimension. Otherwise a Temperature column with a unit table lists the
 * Temperature dimension. Any other input yields an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public class PropertyUnitListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<string> unitvalues = new List<string>();
            VALVARIADataTag tag = value as VALVARIADataTag;
            if (tag != null)
            {
                if (tag.Property != null && tag.ComponentUOMRecord != null && tag.UnitTable != null)
                {
                    foreach (IValvariaUnitValue item in tag.UnitTable.FindDimension(tag.Property.UnitDimensionName).Values)
                    {
                        unitvalues.Add(item.Name);
                    }
                }
                else
                {
                    if (tag.UnitTable != null && tag.DataType == VALVARIADataColumnType.Temperature)
                    {
                        foreach (IValvariaUnitValue item in tag.UnitTable.FindDimension("Temperature").Values)
                        {
                            unitvalues.Add(item.Name);
                        }
                    }
                }
            }
            return unitvalues;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A list of unit names cannot be mapped back, so the binding leaves its source
            // unchanged.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
