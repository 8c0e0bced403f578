/*
 * Converts a temperature typed into a XamTextEditor from the unit the user selected into a target
 * unit. The target is DefaultUnit when the tag has no cut-description temperature unit, otherwise
 * that temperature unit. Conversion goes through SI, and the result is written back as formatted
 * text. The offered units are the "Temperature" dimension of the tag's unit table. The initial
 * unit is DefaultUnit, or the unit named "C" when DefaultUnit is unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using BelneLia.TorroRex.Infrastructure;
using Infragistics.Windows.Editors;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAColumnHeaderUnitDataHandler : VALVARIAUnitDataHandler
    {
        #region ==========  properties  ===========
        public IValvariaUnitValue DefaultUnit { get; set; }
        #endregion

        /// <summary>
        /// Returns true only when the target unit's name differs from the selected unit's and the
        /// editor text parses as a double. Otherwise it returns false and leaves the text
        /// unchanged.
        /// </summary>
        public override bool DoConvert(IValvariaUnitValue currentselunit, IEnumerable<IValvariaUnitValue> PropertyUnits, Control adorningControl, VALVARIADataTag datatag)
        {
            XamTextEditor cvp = adorningControl as XamTextEditor;
            if (null == cvp)
                return false;

            if (null == datatag)
            {
                return false;
            }

            VALVARIADataTag currentatg = datatag as VALVARIADataTag;
            if (null == currentatg)
            {
                return false;
            }

            IValvariaProperty property = currentatg.Property;
            // If the current unit of the dropdown is not equal to the selected unit.
            IValvariaUnitValue unitvalue = null;
            bool currenttemperature = false;
            // Both branches that continue set currenttemperature to true, so a successful
            // conversion always reformats the text.
            if (null == currentatg || null == currentatg.CutDescription || null == currentatg.CutDescription.TemperatureUnit)
            {
                currenttemperature = true;
                unitvalue = DefaultUnit;
            }
            else if (null != currentatg.CutDescription.TemperatureUnit)
            {
                currenttemperature = true;
                unitvalue = currentatg.CutDescription.TemperatureUnit;
            }
            else
            {
                return false;
            }

            if (null == unitvalue)
            {
                return false;
            }

            bool commit = false;

            // Units are compared by Name. Equal names skip conversion and the method returns
            // false.
            if (!unitvalue.Name.Equals(currentselunit.Name))
            {
                double value = 0;
                if (double.TryParse(cvp.Text, out value))
                {                                            
                    // Example: 100 in a Celsius unit goes to SI and comes back as 212 in a
                    // Fahrenheit unit.
                    double sivalue = currentselunit.ConvertToSI(value);
                    value = unitvalue.ConvertSIToThis(sivalue);
                    if (currenttemperature)
                    {
                        string valuestr = value.ToString();
                        if (valuestr.Contains('-') || valuestr.Contains('+'))
                        {
                            valuestr = valuestr.Substring(1);
                        }

                        int count = 0;
                        if (valuestr.Contains('.'))
                        {
                            // Counts the digits after the decimal point. For example "212.5" gives
                            // 5-3-1=1, producing the format "%5.4f".
                            count = valuestr.Length - valuestr.IndexOf('.') - 1;
                        }

                        // The width is that digit count plus 4, and the precision is always 4.
                        string format = "%" + (count + 4).ToString() + ".4f";
                        cvp.Text = VALVARIAUtility.GetFormatDisplayValue(value, format);
                    }

                    commit = true;
                }
                else
                {
                    commit = false;
                }
            }

            // Focus returns to the editor whatever the outcome.
            cvp.Focus();
            return commit;
        }

        public override IEnumerable<IValvariaUnitValue> GetInitializedUnitList(VALVARIADataTag tag, IEnumerable<IValvariaPropertyGroup> grouplist)
        {
            // Returns null when the tag has no unit table. A null tag is not checked.
            if (null == tag.UnitTable)
            {
                return null;
            }

            return tag.UnitTable.FindDimension("Temperature").Values;           
        }

        public override IValvariaUnitValue GetInitializedUnit(VALVARIADataTag tag, IEnumerable<IValvariaUnitValue> unitlist)
        {
            if (null != DefaultUnit)
            {
                return DefaultUnit;
            }

            // Returns null if the list has no unit named "C".
            return unitlist.FirstOrDefault(u => u.Name.Equals("C"));
        }        

    }
}
