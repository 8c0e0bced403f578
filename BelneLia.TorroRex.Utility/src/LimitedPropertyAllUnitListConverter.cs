/*
 * Provides two one-way WPF converters for a limited cut property's unit selector. One turns a data
 * tag into the names of every unit in its property's unit dimension, and the other picks the unit
 * name currently chosen for that tag. Input that doesn't match gives an empty list or an empty
 * string. ConvertBack returns DependencyProperty.UnsetValue, so nothing flows back to the source.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using VALVARIALocalization = BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Convert DataTag's property to the list of unit names of its unit dimension.
    /// </summary>
    public class LimitedPropertyAllUnitListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Collect unit names from the property's unit dimension
            List<string> unitList = new List<string>();
            VALVARIADataTag Tag = value as VALVARIADataTag;
            if (Tag != null)
            {
                if (Tag.Property != null)
                {
                    // The dimension is looked up in the tag's unit table by the property's
                    // dimension name, and when none is found the list stays empty.
                    var dim = Tag.UnitTable.FindDimension(Tag.Property.UnitDimensionName);
                    if (dim != null)
                    {
                        foreach (var v in dim.Values)
                        {
                            // Names are added in the dimension's own order, and duplicates are
                            // kept.
                            unitList.Add(v.Name);
                        }
                    }
                }
            }
            // A new list is returned on every call and is never null.
            return unitList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    public class LimitedPropertyCurrentSelectedUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Find Current selected unit from DataTag
            string selectedUnit = string.Empty;
            VALVARIADataTag tag = value as VALVARIADataTag;
            
            if (tag != null)
            {
                // The result stays empty when the tag's CustomizedObject is not an
                // VALVARIALimitedCutPropertyVM.
                VALVARIALimitedCutPropertyVM vm = tag.CustomizedObject as VALVARIALimitedCutPropertyVM;
                // A unit set on the cut property's property wins. Without a cut property or that
                // unit, vm.PropUnitSelectItem is used instead.
                if (vm != null && vm.CutProperty != null && vm.CutProperty.Property.UnitValue != null)
                {
                    selectedUnit = vm.CutProperty.Property.UnitValue.Name;
                }
                else if (vm != null)
                {
                    selectedUnit = vm.PropUnitSelectItem;
                }
            }
            return selectedUnit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
   
}
