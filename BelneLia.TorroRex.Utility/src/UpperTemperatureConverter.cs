/*
 * Two-way converter for a cut's upper temperature, built like LowerTemperatureConverter but
 * reading and writing UpperTempVal. Convert formats UpperTempVal in CurrentUnit. ConvertBack turns
 * typed text into a numeric or IBP/FBP update of UpperTempVal and returns Cut, or returns
 * Binding.DoNothing when nothing applies.
 */
using System;
using System.Windows.Data;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;


namespace BelneLia.TorroRex.Utility
{
    public class UpperTemperatureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An Empty value shows as a blank cell, so UpperTempVal must be set before the binding
            // first displays.
            if (UpperTempVal.VType == ValvariaValueType.Empty)
            {
                return string.Empty;
            }
                     
            return VALVARIAGetValueUtility.TemperatureValueString(UpperTempVal, TemperatureProperty, CurrentUnit);
        }

       
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double d;
            // Double.TryParse without a provider reads the text in the current culture, not the
            // culture parameter.
            if (Double.TryParse(value.ToString(), out d) == true)
            {
                if (CurrentUnit == null)
                {
                    // Example: with 350 stored in default units, typing "350.0" gives a difference
                    // of 0, which is not above ten times TOL, so there is no write.
                    if (UpperTempVal.VType == ValvariaValueType.Empty || Math.Abs(UpperTempVal.ValueInDefaultUnits - d) > VALVARIAPreDefineValue.TOL * 10)
                    {
                        UpperTempVal.ValueInDefaultUnits = d;
                    }
                }
                else
                {
                    // The comparison is made in CurrentUnit, so the tolerance applies to the
                    // number as the user sees it.
                    if (UpperTempVal.VType == ValvariaValueType.Empty || Math.Abs(UpperTempVal.GetValueInUnits(CurrentUnit) - d) > VALVARIAPreDefineValue.TOL * 10)
                    {
                        UpperTempVal.SetValueInUnits(d, CurrentUnit);
                    }
                }
            }                  
            else if (value.ToString().Equals("IBP") && Math.Abs(UpperTempVal.ValueSI - VALVARIAPreDefineValue.IBP) > VALVARIAPreDefineValue.TOL)
            {
                UpperTempVal.ValueSI = VALVARIAPreDefineValue.IBP;
            }
            else if (value.ToString().Equals("FBP") && Math.Abs(UpperTempVal.ValueSI - VALVARIAPreDefineValue.FBP) > VALVARIAPreDefineValue.TOL)
            {
                UpperTempVal.ValueSI = VALVARIAPreDefineValue.FBP;
            }
            else
            {
                // Covers unparsable text and an IBP/FBP entry the value already holds; the binding
                // source is not updated.
                return Binding.DoNothing;
            }
            // Returning Cut pushes the whole cut object back to the source after UpperTempVal was
            // changed in place.
            return Cut;
        }

        public IValvariaProperty TemperatureProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the current unit descriptor.
        /// </summary>
        public IValvariaUnitValue CurrentUnit
        {
            get;
            set;
        }
        public IValvariaPropertyValue UpperTempVal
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
