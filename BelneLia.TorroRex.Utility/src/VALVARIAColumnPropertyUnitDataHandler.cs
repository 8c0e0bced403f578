/*
 * Converts a grid cell's numeric value from the unit the user selected into the unit stored for
 * the cell's property on the column's component. The handler keeps state between calls.
 * GetInitializedUnitList finds the property and sets _CurrentProp, and GetInitializedUnit finds
 * the stored unit and sets _CurrentUnit. DoConvert does nothing unless both fields are set, so the
 * calls must happen in that order for each column. Temperature columns with a unit table take a
 * separate path: the "Temperature" dimension and property, and the component's normal boiling
 * point unit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAColumnPropertyUnitDataHandler : VALVARIAUnitDataHandler
    {
        #region ==========  members  ===========
        // Adorn information
        private IValvariaProperty _CurrentProp = null;
        /// <summary>
        /// The component's stored unit for the current property. Null makes DoConvert return false.
        /// </summary>
        private IValvariaUnitValue _CurrentUnit = null;
        #endregion

        /// <summary>
        /// Returns true only when the units' names differ and the cell's text parses. The converted
        /// double is written straight into Cell.Value without formatting.
        /// </summary>
        public override bool DoConvert(IValvariaUnitValue currentselunit, IEnumerable<IValvariaUnitValue> PropertyUnits, Control adorningControl, VALVARIADataTag datatag)
        {
            GridControlCell cvp = adorningControl as GridControlCell;
            if (null == cvp)
                return false;

            // Only cells whose column is tagged with a VALVARIADataTag are converted.
            if (!(cvp.Cell.Column.Tag is VALVARIADataTag))
            {
                return false;
            }

            if (null == _CurrentUnit)
            {
                return false;
            }

            if (null == _CurrentProp)
            {
                return false;
            }
                       
            bool commit = false;

            if (!_CurrentUnit.Name.Equals(currentselunit.Name))
            {
                double value = 0;

                if (double.TryParse(cvp.Cell.ValueAsString, out value))
                {
                    // Example: 100 in a Celsius unit, with a Fahrenheit stored unit, becomes 212
                    // in the cell.
                    double sivalue = currentselunit.ConvertToSI(value);
                    value = _CurrentUnit.ConvertSIToThis(sivalue);
                    cvp.Cell.Value = value;
                    commit = true;
                }
                else
                {
                    commit = false;
                }
            }

            return commit;
        }

        public override IEnumerable<IValvariaUnitValue> GetInitializedUnitList(VALVARIADataTag tag, IEnumerable<IValvariaPropertyGroup> grouplist)
        {          
            // Temperature path: units come from the "Temperature" dimension rather than from the
            // property.
            if (tag.DataType == VALVARIADataColumnType.Temperature && null != tag.UnitTable)
            {
                IValvariaUnitDimension temperatureDimention = tag.UnitTable.FindDimension("Temperature");
                foreach (IValvariaPropertyGroup pg in grouplist)
                {
                    // The loop has no break, so a later group named "Required" overwrites an
                    // earlier match. A "Required" group without a "Temperature" property sets
                    // _CurrentProp to null.
                    if (pg.Name.Equals("Required"))
                    {
                        _CurrentProp = pg.Properties.FirstOrDefault(t => t.Name.Equals("Temperature"));
                    }
                }
                return temperatureDimention.Values;
            }
           
            IList<IValvariaProperty> currentPropList = null;
            foreach (IValvariaPropertyGroup pggroup in grouplist)
            {
                // Takes the first group whose name equals the tag property's GroupName.
                if (pggroup.Name.Equals(tag.Property.GroupName))
                {
                    currentPropList = pggroup.Properties;
                    break;
                }
            }
            if (null == currentPropList)
            {
                return null;
            }
            foreach (IValvariaProperty prop in currentPropList)
            {
                if (prop.Name.Equals(tag.Property.Name))
                {
                    _CurrentProp = prop;
                    break;
                }
            }
            // _CurrentProp is not cleared before the search, so a value set by an earlier call
            // survives here when nothing matches now.
            if (null == _CurrentProp)
            {
                return null;
            }           
            if (null != _CurrentProp.Units)
            {
                return _CurrentProp.Units.Values;
            }

            return null;
        }

        /// <summary>
        /// Every exit sets _CurrentUnit. It becomes null for a null list, a record that is not a
        /// VALVARIAComponent, a missing property, missing component data, or a unit name absent
        /// from the list.
        /// </summary>
        public override IValvariaUnitValue GetInitializedUnit(VALVARIADataTag tag, IEnumerable<IValvariaUnitValue> unitlist)
        {
            if (null != unitlist)
            {
                VALVARIAComponent comp = tag.ComponentUOMRecord as VALVARIAComponent;
                if (null == comp)
                {
                    _CurrentUnit = null;
                    return null;
                }

                if (tag.DataType == VALVARIADataColumnType.Temperature && null != tag.UnitTable)
                {
                    // Temperature columns use the unit of the component's normal boiling point.
                    // The result is null if that name is not in the list.
                    _CurrentUnit = unitlist.FirstOrDefault(u => u.Name.Equals(comp.NormalBoilingPoint.Unit));
                    return _CurrentUnit;
                }

                if (null == tag.Property)
                {
                    _CurrentUnit = null;
                    return null;
                }

                string propName = tag.Property.Name;
                // The component data key is the property name without spaces or hyphens. For
                // example "Normal Boiling-Point" becomes "NormalBoilingPoint".
                propName = propName.Replace(" ", "").Replace("-", "");
                if (!comp.ContainPropertyData(propName))
                {
                    // Like the other exits, this one clears the current unit.
                    _CurrentUnit = null;
                    return null;
                }

                ComponentPropertyValueAndUnit valueandunit = comp.GetPropertyData(propName);
                string currentUnit = valueandunit.Unit;

                // Null when the component's stored unit name does not appear in the offered list.
                IValvariaUnitValue tmpunit = unitlist.FirstOrDefault(u => u.Name.Equals(currentUnit));
                _CurrentUnit = tmpunit;
                return tmpunit;
            }
            _CurrentUnit = null;
            return null;
        }
    }
}
