/*
 * Two-way converter for a cut's lower temperature that works on its LowerTempVal property rather
 * than on the bound value. Convert formats LowerTempVal in CurrentUnit through
 * VALVARIAGetValueUtility.TemperatureValueString. ConvertBack parses the typed text, writes a
 * changed number or the IBP/FBP predefined value into LowerTempVal, and hands Cut back as the new
 * source value. LowerTempVal must be assigned before either method runs.
 */
using System;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using System.Windows.Data;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public class LowerTemperatureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (LowerTempVal.VType == ValvariaValueType.Empty)
            {
                return string.Empty;
            }

            return VALVARIAGetValueUtility.TemperatureValueString(LowerTempVal, TemperatureProperty, CurrentUnit);
        }

        /// <summary>
        /// The reverse conversion, the value set to the property.
        /// </summary>
        /// <param name="value">Value from binding target</param>
        /// <param name="targetType">Type to convert to</param>
        /// <param name="parameter">Optional parameter</param>
        /// <param name="culture">Current language location</param>
        /// <returns>Value to set as property value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double d;

            // Numeric text is tested first, so a number never reaches the IBP/FBP checks;
            // Double.TryParse without a provider uses the current culture, not the culture
            // argument.
            if (Double.TryParse(value.ToString(), out d) == true)
            {
                // With no CurrentUnit the typed number is taken to be in the value's default
                // units.
                if (CurrentUnit == null)
                {
                    // Writes only when the value is empty or differs by more than ten times TOL.
                    // For example, with 150 stored, typing "150" changes nothing, though Cut is
                    // still returned below.
                    if (LowerTempVal.VType == ValvariaValueType.Empty || Math.Abs(LowerTempVal.ValueInDefaultUnits - d) > VALVARIAPreDefineValue.TOL * 10)
                    {
                        LowerTempVal.ValueInDefaultUnits = d;
                    }
                }
                else
                {
                    if (LowerTempVal.VType == ValvariaValueType.Empty || Math.Abs(LowerTempVal.GetValueInUnits(CurrentUnit) - d) > VALVARIAPreDefineValue.TOL * 10)
                    {
                        LowerTempVal.SetValueInUnits(d, CurrentUnit);
                    }
                }
            }
            else if (value.ToString().Equals("IBP") && Math.Abs(LowerTempVal.ValueSI - VALVARIAPreDefineValue.IBP) > VALVARIAPreDefineValue.TOL)
            {
                LowerTempVal.ValueSI = VALVARIAPreDefineValue.IBP;
            }
            else if (value.ToString().Equals("FBP") && Math.Abs(LowerTempVal.ValueSI - VALVARIAPreDefineValue.FBP) > VALVARIAPreDefineValue.TOL)
            {
                LowerTempVal.ValueSI = VALVARIAPreDefineValue.FBP;
            }
            else
            {
                // Reached for unparsable text, and also for "IBP" or "FBP" when LowerTempVal
                // already holds that constant within TOL, so the source is left untouched.
                return Binding.DoNothing;
            }
            // The same cut object is returned, with its lower temperature already mutated in
            // place.
            return Cut;
        }
        /// <summary>
        /// Passed to TemperatureValueString, which uses its Units and value format when displaying.
        /// </summary>
        public IValvariaProperty TemperatureProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets current unit descriptor.
        /// </summary>
        public IValvariaUnitValue CurrentUnit
        {
            get;
            set;
        }

        public IValvariaPropertyValue LowerTempVal
        {
            get;
            set;
        }

        public IValvariaCutDescription Cut
        {
            get;
            set;
        }
    }
}
