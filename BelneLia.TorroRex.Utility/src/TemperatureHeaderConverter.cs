/*
 * Multi-binding converter that builds a temperature header text from a property value in values[0]
 * and a data tag in values[1]. The tag's cut description supplies the temperature unit. It returns
 * an empty string for missing or wrongly typed inputs, a tag without a cut description, or a value
 * that is not Double or Integer. ConvertBack throws, so the binding has to be one-way.
 */
using System;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Data;

namespace BelneLia.TorroRex.Utility
{
    public class TemperatureHeaderConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;
            VALVARIADataTag tagPara = values[1] as VALVARIADataTag;
            IValvariaPropertyValue propertyCell = values[0] as IValvariaPropertyValue;
            
            if(tagPara == null || tagPara.CutDescription==null || propertyCell == null)
            {
                return result;
            }

            if(propertyCell.VType == ValvariaValueType.Double || propertyCell.VType == ValvariaValueType.Integer)
            {
                // Special values come back as their text form; other numbers come back as
                // ConvertSpecialValueToString renders them in the cut's unit.
                result = VALVARIAUtility.ConvertSpecialValueToString(propertyCell.GetValueInUnits(tagPara.CutDescription.TemperatureUnit));
            }

            return result; 
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
