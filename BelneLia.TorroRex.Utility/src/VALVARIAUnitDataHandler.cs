/*
 * Works out which units a grid value may be shown in and rewrites a cell's number when the user
 * picks another unit. GetInitializedUnitList and GetInitializedUnit choose the list and the
 * starting unit from the tag's property parameter, the named property group, or the Temperature
 * dimension. GetDefaultUnitValueFromTag supplies a fallback from the case or the property.
 * DoConvert reads the cell's record tag, finds the unit the value is held in, and converts through
 * SI when that unit differs from the picked one. _CurrentProp records the property matched by the
 * last list lookup.
 */
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAUnitDataHandler
    {
        /// <summary>
        /// Set by GetInitializedUnitList and reset to null at the start of each property search.
        /// </summary>
        private IValvariaProperty _CurrentProp = null;

        /// <summary>
        /// return true mean commit change to the grid
        /// </summary>
        /// <param name="currentselunit"></param>
        /// <param name="PropertyUnits"></param>
        /// <param name="adorningControl"></param>
        /// <param name="datatag"></param>
        /// <returns></returns>
        public virtual bool DoConvert(IValvariaUnitValue currentselunit, IEnumerable<IValvariaUnitValue> PropertyUnits, Control adorningControl, VALVARIADataTag datatag)
        {
            // Only grid cells can be converted; any control that is not a GridControlCell returns
            // false here.
            GridControlCell GridControlCell = adorningControl as GridControlCell;
            if (GridControlCell == null)
            {
                return false;
            }

            VALVARIADataRecord record = (GridControlCell.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;

            if (record == null || record.Tag == null)
            {
                return false;
            }

            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag == null)
            {
                return false;
            }

            VALVARIAPropertyParameter propparam = tag.PropertyParameter;
            IValvariaUnitValue tmpUnitsel = null;   
            // For GC and Distillation rows, the cell's own tag, not the row's, supplies the
            // parameter and its stored unit.
            if (tag.Source == VALVARIAGridDataSource.GC || tag.Source == VALVARIAGridDataSource.Distillation)
            {
                tag = GridControlCell.Cell.Tag as VALVARIADataTag;
                propparam = tag.PropertyParameter;
                tmpUnitsel = PropertyUnits.FirstOrDefault(u => u.Name.Equals(propparam.UnitValue));
                if (tmpUnitsel == null)
                {
                    return false;
                }
                // Equal names fall through to the general path below.
                if (!tmpUnitsel.Name.Equals(currentselunit.Name))
                {
                    double tvalue = 0;
                    if (GridControlCell.Cell.Value != null && double.TryParse(GridControlCell.Cell.Value.ToString(), out tvalue))
                    {
                        // The cell number is read as being in the picked unit, taken to SI and
                        // then into the stored unit, so a cell holding 100 becomes
                        // tmpUnitsel.ConvertSIToThis(currentselunit.ConvertToSI(100)).
                        double tvale = currentselunit.ConvertToSI(tvalue);
                        tvalue = tmpUnitsel.ConvertSIToThis(tvale);
                        GridControlCell.Cell.Value = tvalue;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            bool isC = false;
            // A Temperature column without a property parameter is treated as held in "C", and its
            // result is formatted further down.
            if (propparam == null && tag.UnitTable != null && tag.DataType == VALVARIADataColumnType.Temperature)
            {
                isC = true;
                tmpUnitsel = tag.UnitTable.FindDimension("Temperature").FindValue("C");
            }
            else if (string.IsNullOrEmpty(propparam.UnitValue))
            {
                // An empty stored unit falls back to the case or property default, then to the
                // first unit in the list.
                tmpUnitsel = this.GetDefaultUnitValueFromTag(tag);
                if (tmpUnitsel == null)
                {
                    tmpUnitsel = PropertyUnits.First();
                }
            }
            else
            {
                tmpUnitsel = PropertyUnits.FirstOrDefault(u => u.Name.Equals(propparam.UnitValue));
            }


            bool isChanged = false;
            // Nothing changes when the stored and picked units share a name, and a cell that is
            // empty or not a number returns false.
            if (!tmpUnitsel.Name.Equals(currentselunit.Name))
            {
                double tvalue = 0.0;
                if (GridControlCell.Cell.Value != null && double.TryParse(GridControlCell.Cell.Value.ToString(), out tvalue))
                {
                    double tvale = currentselunit.ConvertToSI(tvalue);
                    tvalue = tmpUnitsel.ConvertSIToThis(tvale);
                    if (isC)
                    {
                        // The digit count after the decimal point sets the field width: -12.345
                        // loses its sign as "12.345", has 3 decimals, and gives "%7.4f".
                        string tValue = tvalue.ToString();
                        if (tValue.Contains('-')||tValue.Contains('+'))
                        { tValue = tValue.Substring(1); }
                        var postionNum = 0;
                        if (tValue.Contains('.'))
                        {
                            postionNum = tValue.Length - tValue.IndexOf('.') - 1;
                        }

                        var formatString = "%" + (postionNum + 4) + ".4f";
                        GridControlCell.Cell.Value = VALVARIAUtility.GetFormatDisplayValue(tvalue,formatString);
                    }
                    else
                    {
                        GridControlCell.Cell.Value = tvalue; 
                    }
                    isChanged = true;
                }
                else
                {
                    isChanged = false;
                }
            }
            return isChanged;
        }

        public virtual IEnumerable<IValvariaUnitValue> GetInitializedUnitList(VALVARIADataTag tag, IEnumerable<IValvariaPropertyGroup> grouplist)
        {
            // GC and Distillation tags list the units of the parameter's dimension and ignore
            // grouplist.
            if (tag.Source == VALVARIAGridDataSource.GC || tag.Source == VALVARIAGridDataSource.Distillation)
            {
                if (tag.UnitTable == null)
                {
                    return null;
                }
                return tag.UnitTable.FindDimension(tag.PropertyParameter.DimensionName).Values;
            }

            VALVARIAPropertyParameter propparam = tag.PropertyParameter;


            // Without a parameter, a unit table alone gives the Temperature dimension's units;
            // without either, the result is null.
            if (propparam == null && tag.UnitTable != null)
            {
                return tag.UnitTable.FindDimension("Temperature").Values;
            }
            else if (propparam == null)
            {
                return null;
            }

            IList<IValvariaProperty> props = null;
            // The first group whose name equals the parameter's group wins, and the comparison is
            // case-sensitive.
            foreach (IValvariaPropertyGroup group in grouplist)
            {
                if (group.Name.Equals(propparam.Group))
                {
                    props = group.Properties;
                    break;
                }
            }

            if (props == null)
            {
                return null;
            }

            this._CurrentProp = null;
            // Likewise the first property with the parameter's name is taken; a missing group or
            // property gives null.
            foreach (IValvariaProperty prop in props)
            {
                if (prop.Name.Equals(propparam.PropertyName))
                {
                    this._CurrentProp = prop;
                    break;
                }
            }
            if (this._CurrentProp == null)
            {
                return null;
            }

            if (this._CurrentProp.Units != null)
            {
                return _CurrentProp.Units.Values;
            }

            return null;
        }

        public virtual IValvariaUnitValue GetInitializedUnit(VALVARIADataTag tag, IEnumerable<IValvariaUnitValue> unitlist)
        {
            VALVARIAPropertyParameter propparam = tag.PropertyParameter;
            if (unitlist != null)
            {
                // Mirrors GetInitializedUnitList: with no parameter but a unit table, "C" is the
                // starting unit, or null if the list has none.
                if (propparam == null && tag.UnitTable != null)
                {
                    return unitlist.FirstOrDefault(u => u.Name.Equals("C"));
                }

                string strUnit = string.Empty;
                // An empty stored unit uses the tag's default, else the list's first entry; a
                // stored name not in the list gives null.
                if (string.IsNullOrEmpty(propparam.UnitValue))
                {
                    IValvariaUnitValue value = this.GetDefaultUnitValueFromTag(tag);
                    if (value == null)
                    {
                        return unitlist.First();
                    }
                    else
                    {
                        return value;
                    }
                }
                strUnit = propparam.UnitValue;
                return unitlist.FirstOrDefault(u => u.Name.Equals(strUnit));
            }

            return null;
        }

        public IValvariaUnitValue GetDefaultUnitValueFromTag(VALVARIADataTag tag)
        {
            if (tag.Case != null && tag.PropertyParameter != null && !string.IsNullOrEmpty(tag.PropertyParameter.DimensionName) )
            {
                // The case's current unit for the dimension is the first choice, overridden
                // whenever the property defines its own default unit.
                IValvariaUnitValue value = tag.Case.CurrentUnits.GetUnitValueForDimension(tag.PropertyParameter.DimensionName);
                if (tag.PropertyInstance.Property.DefaultUnit != null)
                {
                    value = tag.PropertyInstance.Property.DefaultUnit;
                }

                // Null is returned when the case, the parameter or the dimension name is missing,
                // or when neither source gives a unit.
                if (value != null)
                {
                    return value;
                }
            }
            return null;
        }
    }
}
