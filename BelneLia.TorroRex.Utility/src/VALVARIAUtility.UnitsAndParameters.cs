/*
 * Static helpers that turn property instances and parameters into VALVARIAPropertyParameter
 * objects and description strings, and parse such strings back. They also convert values between
 * units and display formats, compare cuts by their temperatures, and search WPF visual trees. Unit
 * text follows a fixed precedence: an explicit unit on the instance or parameter, then the
 * property's default unit, then the unit set or case for the dimension. The description builders
 * and the parser share the "@" and " - " separators, so a string built here can be split back into
 * name, parameter and method. A few helpers resolve services from a Unity container on every call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// VALVARIA common function collection
    /// </summary>
    public partial class VALVARIAUtility
    {
        /// <summary>
        /// convert special value with FBP and IBP into
        /// string to be displayed
        /// </summary>
        /// <param name="value">
        /// value to be converted
        /// </param>
        /// <returns>the converted string ,if value is not predefined
        /// return value.ToString() instead</returns>
        public static string ConvertSpecialValueToString(double value)
        {
            // Sentinel matches run first and need a distance strictly below TOL. Any other value
            // beyond ±10000 is shown as a boundary label, for example 12000 -> "FBP" and -15000 ->
            // "IBP", while 350.5 -> "350.5". Because of this order, a value within TOL of FEMPTY
            // gives an empty string even if it lies outside that range.
            if (Math.Abs(value - VALVARIAPreDefineValue.FBP) < VALVARIAPreDefineValue.TOL)
            {
                return "FBP";
            }
            else if (Math.Abs(value - VALVARIAPreDefineValue.IBP) < VALVARIAPreDefineValue.TOL)
            {
                return "IBP";
            }
            else if (Math.Abs(value - VALVARIAPreDefineValue.FEMPTY) < VALVARIAPreDefineValue.TOL)
            {
                return string.Empty;
            }
            else if (value < -10000)
            {
                return "IBP";
            }
            else if (value > 10000)
            {
                return "FBP";
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// parse one property instance into string
        /// </summary>
        /// <param name="propinst">
        /// IValvariaPropertyInstance to be parsed
        /// </param>
        /// <returns>
        /// the result VALVARIAPropertyParameter with value
        /// with all neccessary information
        /// </returns>
        public static VALVARIAPropertyParameter GetPropertyParameterFromInstance(IValvariaPropertyInstance propinst, IValvariaUnitSet currentunitset)
        {
            // A null instance or property returns a fresh parameter with nothing filled in, never
            // null, so callers always get an object back.
            VALVARIAPropertyParameter parameterinstance = new VALVARIAPropertyParameter();
            if (propinst == null || propinst.Property == null)
            {
                return parameterinstance;
            }
            // Unit text is recorded only when the instance has both a dimension and a dimension
            // name; otherwise both fields are set to empty strings rather than left null.
            if (propinst.UnitDimension != null && propinst.UnitDimensionName != null)
            {
                parameterinstance.DimensionName = propinst.UnitDimensionName;
                if (propinst.UnitValue != null)
                {
                    parameterinstance.UnitValue = propinst.UnitValue.Name;
                }
                else
                {
                    // Fallback order for the value unit: the instance's own UnitValue, then the
                    // property's DefaultUnit, then whatever the current unit set holds for the
                    // dimension. An empty string is stored when none of these gives a unit.
                    IValvariaUnitValue v = propinst.Property.DefaultUnit;
                    if (v == null)
                    {
                        // currentunitset is dereferenced here without a check, so callers must
                        // pass a non-null unit set whenever an instance has no unit and its
                        // property has no default.
                        v = currentunitset.GetUnitValueForDimension(propinst.UnitDimensionName);
                    }
                    if (v != null)
                    {
                        parameterinstance.UnitValue = v.Name;
                    }
                    else
                    {
                        parameterinstance.UnitValue = string.Empty;
                    }
                }
            }
            else
            {
                parameterinstance.DimensionName = string.Empty;
                parameterinstance.UnitValue = string.Empty;
            }

            parameterinstance.PropertyName = propinst.Property.Name;
            parameterinstance.Group = propinst.Property.GroupName;
            // Empty parameters leave ParameterValue and ParameterObjectValue unset. A parameter
            // with a unit dimension is converted into a unit. Without one, the value is stored by
            // type: strings as an object, integers cast to double, everything else as the raw SI
            // value.
            if (propinst.Parameter != null && propinst.Parameter.VType != ValvariaValueType.valvariaEMPTY)
            {
                if (propinst.Property.ParameterUnitDimensionName != null)
                {
                    if (propinst.ParameterUnitValue == null)
                    {
                        // With no explicit parameter unit, the value is converted into the unit
                        // set's unit for the dimension, but ParameterUnitValue stays unset. The
                        // description builders then look the unit name up again from the unit set
                        // or case.
                        IValvariaUnitValue unitvalue = currentunitset.GetUnitValueForDimension(propinst.Property.ParameterUnitDimensionName);
                        parameterinstance.ParameterValue = propinst.Parameter.GetValueInUnits(unitvalue);
                    }
                    else
                    {
                        parameterinstance.ParameterValue = propinst.Parameter.GetValueInUnits(propinst.ParameterUnitValue);
                        parameterinstance.ParameterUnitValue = propinst.ParameterUnitValue.Name;
                    }
                }
                else if (propinst.Parameter.VType != ValvariaValueType.valvariaEMPTY)
                {
                    // This repeats the empty check from the outer condition, so it holds for every
                    // parameter that reaches here.
                    if (propinst.Parameter.VType == ValvariaValueType.valvariaSTRING)
                    {
                        parameterinstance.ParameterObjectValue = propinst.Parameter.StringValue;
                    }
                    else if (propinst.Parameter.VType == ValvariaValueType.valvariaINTEGER)
                    {
                        parameterinstance.ParameterValue = (double)propinst.Parameter.IntegerValue;
                    }
                    else
                    {
                        parameterinstance.ParameterValue = propinst.Parameter.ValueSI;
                    }
                }
            }
            // ParameterUnit receives the dimension name, not a unit name. This gate depends on
            // ParameterUnits, while the conversion above depends on ParameterUnitDimensionName.
            if (propinst.Property.ParameterUnits != null)
            {
                parameterinstance.ParameterUnit = propinst.Property.ParameterUnitDimensionName;
            }

            // The instance's Method string goes to CurveType for "Distillation" properties and to
            // Method for all others. The comparison is ordinal and case-sensitive.
            // AppendMethodToDescription reads the same two fields by the same group split.
            if (!string.IsNullOrEmpty(propinst.Method))
            {
                if (propinst.Property.GroupName != null && propinst.Property.GroupName.Equals("Distillation"))
                {
                    parameterinstance.CurveType = propinst.Method;
                }
                else
                {
                    parameterinstance.Method = propinst.Method;
                }
            }
            else
            {
                // GroupName is checked for null before Equals is called on it, as in the branch
                // above.
                if (propinst.Property.GroupName != null && propinst.Property.GroupName.Equals("Distillation"))
                {
                    parameterinstance.CurveType = null;
                }
                else
                {
                    parameterinstance.Method = null;
                }
            }

            return parameterinstance;
        }

        /// <summary>
        /// get the value with specific unit value
        /// </summary>
        /// <param name="unittable"></param>
        /// <param name="propertyvalue"></param>
        /// <param name="quantityType">the unit value type</param>
        /// <param name="unit">the unit</param>
        /// <returns></returns>
        public static double getValueWithSpecificUnit(IValvariaUnitTable unittable, IValvariaPropertyValue propertyvalue, string quantityType, string unit)
        {
            // Both lookups are chained without null checks, so an unknown dimension or unit name
            // throws rather than returning a default; GetUnitValue below is the null-tolerant
            // form.
            IValvariaUnitValue unitvalue = unittable.FindDimension(quantityType).FindValue(unit);
            return propertyvalue.GetValueInUnits(unitvalue);
        }

        /// <summary>
        /// extract the interger data from one given string
        /// </summary>
        /// <param name="datastring">
        /// a given string with some integer data in it
        /// </param>
        /// <returns>
        /// the integer data extracted from the given string, return -1
        /// if no integer found in the string
        /// </returns>
        public static int GetDataIndexFromString(string datastring)
        {
            // Only the first run of digits is taken, without a sign, so "Cut12-3" gives 12 and
            // "-5" gives 5.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\d+");
            var match = r.Match(datastring);
            if (match == null)
            {
                return -1;
            }
            int result = -1;
            // With no digits, Match returns an unsuccessful match whose Value is empty, so
            // TryParse fails and -1 is returned. A digit run too long for int also fails TryParse
            // and gives -1.
            if (int.TryParse(match.Value, out result))
            {
                return result;
            }
            return -1;
        }

        /// <summary>
        /// get the description string from parameters
        /// </summary>
        /// <param name="param">the parameter based on which the description is derived</param>
        /// <returns>the derived description</returns>
        public static string GetDescriptionStringFromParameter(VALVARIAPropertyParameter param, IValvariaUnitSet currentunitset = null)
        {
            // Builds "Name (unit)@ value (paramunit) - method". For example, PropertyName "Mass
            // Flow", UnitValue "kg/h", ParameterValue 350.456, ParameterUnitValue "C", Group
            // "Index" and Method "API" give "Mass Flow (kg/h)@ 350.46 (C) - API". A null parameter
            // gives an empty string.
            StringBuilder description = new StringBuilder();
            if (param == null)
            {
                return description.ToString();
            }

            description.Append(param.PropertyName);
            if (!string.IsNullOrEmpty(param.UnitValue))
            {
                string unitValue = string.Format(" ({0})", param.UnitValue);
                description.Append(unitValue);
            }
            else
            {
                // Without an explicit unit, the unit set's unit for DimensionName is used. With a
                // null unit set, no unit text is added.
                if (currentunitset != null && !string.IsNullOrEmpty(param.DimensionName))
                {
                    IValvariaUnitValue unitvalue = currentunitset.GetUnitValueForDimension(param.DimensionName);
                    if (unitvalue != null)
                    {
                        string storeunitvalue = string.Format(" ({0})", unitvalue.Name);
                        description.Append(storeunitvalue);
                    }
                }
            }

            if (param.ParameterValue != null)
            {
                // "#0.##" keeps at most two decimals and always at least one integer digit, so 0.5
                // prints as "0.5" and 12.0 as "12". The decimal separator follows the current
                // culture.
                string parameterValue = string.Format("@ {0}", param.ParameterValue.Value.ToString("#0.##"));
                description.Append(parameterValue);
            }
            else
            {
                // Only the "GC Properties" group prints a non-numeric parameter, as " of X". An
                // empty or null object value adds nothing, and the method continues to the
                // parameter unit step.
                if (param.Group != null && param.Group.Equals("GC Properties"))
                {
                    if (param.ParameterObjectValue != null && !string.IsNullOrEmpty(param.ParameterObjectValue.ToString()))
                    {
                        string parameterObjectValue = string.Format(" of {0}", param.ParameterObjectValue.ToString());
                        description.Append(parameterObjectValue);
                    }
                }
                else
                {
                    // display algorithms
                    AppendMethodToDescription(param, description);
                    // Other groups without a numeric parameter stop here after the method suffix,
                    // so no parameter unit text is appended for them.
                    return description.ToString();
                }
            }

            // Same precedence as the value unit: the stored ParameterUnitValue, otherwise the unit
            // set's unit for the ParameterUnit dimension.
            if (!string.IsNullOrEmpty(param.ParameterUnitValue))
            {
                string parameterUnitValue = string.Format(" ({0})", param.ParameterUnitValue);
                description.Append(parameterUnitValue);
            }
            else
            {
                if (!string.IsNullOrEmpty(param.ParameterUnit) && currentunitset != null)
                {
                    IValvariaUnitValue unitvalue = currentunitset.GetUnitValueForDimension(param.ParameterUnit);
                    // When the unit set gives no unit for ParameterUnit, no unit text is appended.
                    string storeunitvalue = unitvalue != null ? unitvalue.Name : null;
                    if (!string.IsNullOrEmpty(storeunitvalue))
                    {
                        string storeUnitValue = string.Format(" ({0})", storeunitvalue);
                        description.Append(storeUnitValue);
                    }
                }
            }

            // The method or curve suffix is always last, after the separator " - ", which the
            // parser splits on.
            AppendMethodToDescription(param, description);
            return description.ToString();
        }

        /// <summary>
        /// the private method to build the properties method string
        /// only the distillation and index properties will have groups
        /// and methods.
        /// </summary>
        /// <param name="param"></param>
        /// <param name="sb"></param>
        private static void AppendMethodToDescription(VALVARIAPropertyParameter param, StringBuilder sb)
        {
            // display algorithms
            if (!string.IsNullOrEmpty(param.Group))
            {
                // Only "Distillation" (CurveType) and "Index" (Method) groups get a suffix. Group
                // names are matched ordinally and are case-sensitive; any other group adds
                // nothing.
                if (param.Group.Equals("Distillation"))
                {
                    if (!string.IsNullOrEmpty(param.CurveType))
                    {
                        sb.Append(string.Format(" - {0}", param.CurveType));
                    }
                }
                else if (param.Group.Equals("Index"))
                {
                    if (!string.IsNullOrEmpty(param.Method))
                    {
                        sb.Append(string.Format(" - {0}", param.Method));
                    }
                }
            }
        }

        public static ObservableCollection<T> ConvertToOC<T>(IEnumerable<T> enumerableT)
        {
            // Items are added in enumeration order. A null source gives an empty collection rather
            // than null.
            ObservableCollection<T> co = new ObservableCollection<T>();

            if (enumerableT == null)
            {
                return co;
            }

            foreach (T vm in enumerableT)
            {
                co.Add(vm);
            }

            return co;
        }


        /// <summary>
        /// accoring to the data tag , get the description string
        /// clould be used in chart, data grid, tab window header, etc
        /// </summary>
        /// <param name="tag">the data tag</param>
        /// <returns>the object result</returns>
        public static string GetDescriptionStringFromTag(VALVARIADataTag tag, IValvariaProperty property)
        {
            // tag is read before any null check, so it must be non-null; a null property or
            // parameter gives an empty string.
            VALVARIAPropertyParameter param = tag.PropertyParameter;
            if (property == null || param == null)
            {
                return string.Empty;
            }
            StringBuilder description = new StringBuilder();
            description.Append(param.PropertyName);
            if (!string.IsNullOrEmpty(param.UnitValue))
            {
                string unitValue = string.Format(" ({0})", param.UnitValue);
                description.Append(unitValue);
            }
            else
            {
                // The case's unit is found first but is replaced whenever the property has a
                // DefaultUnit. Both are used only when the tag has a case and the parameter has a
                // dimension name.
                if (tag.Case != null && !string.IsNullOrEmpty(param.DimensionName))
                {
                    // the default unit of the property takes precedence over the case unit
                    IValvariaUnitValue unitvalue = tag.Case.CurrentUnits.GetUnitValueForDimension(param.DimensionName);
                    if (property.DefaultUnit != null)
                    {
                        unitvalue = property.DefaultUnit;
                    }

                    if (unitvalue != null && !string.IsNullOrEmpty(unitvalue.Name))
                    {
                        string storeUnitValue = string.Format(" ({0})", unitvalue.Name);
                        description.Append(storeUnitValue);
                    }
                }
            }

            // Values with an explicit parameter unit are rounded to two decimals, so 350.456
            // becomes "350.46". The ToString call is unformatted, so 12.0 prints as "12".
            if (param.ParameterValue != null && !string.IsNullOrEmpty(param.ParameterUnitValue))
            {
                string toAppend = string.Format("@ {0}", Math.Round(param.ParameterValue.Value, 2).ToString());
                description.Append(toAppend);
            }
            else
            {
                // Unlike GetDescriptionStringFromParameter, GC properties print their object value
                // after "@ " instead of " of ", and an empty ToString result is still appended.
                if (param.Group != null && param.Group.Equals("GC Properties"))
                {
                    if (param.ParameterObjectValue != null)
                    {
                        string toappend = string.Format("@ {0}", param.ParameterObjectValue.ToString());
                        description.Append(toappend);
                    }
                }
                else
                {
                    // Only a missing numeric value ends here with the method suffix. A numeric
                    // value without a parameter unit falls through and is printed in the block
                    // below.
                    if (param.ParameterValue == null)
                    {
                        // display algorithms
                        AppendMethodToDescription(param, description);
                        return description.ToString();
                    }
                }
            }

            if (!string.IsNullOrEmpty(param.ParameterUnitValue))
            {
                string parameterUnitValue = string.Format(" ({0})", param.ParameterUnitValue);
                description.Append(parameterUnitValue);
            }
            else
            {
                // When the tag has a case and a parameter dimension, the value is printed against
                // the case's current unit for that dimension, followed by that unit's name.
                if (!string.IsNullOrEmpty(param.ParameterUnit) && tag.Case != null)
                {
                    IValvariaUnitValue unitvalue = tag.Case.CurrentUnits.GetUnitValueForDimension(param.ParameterUnit);
                    // When the tag's instance is for the same property, its parameter is converted
                    // again into the case unit, with no rounding. This reflects the current unit
                    // set rather than the value stored in the parameter.
                    if (tag.PropertyInstance != null && tag.PropertyParameter.PropertyName.Equals(tag.PropertyInstance.Property.Name))
                    {
                        double ParameterValue = tag.PropertyInstance.Parameter.GetValueInUnits(unitvalue);
                        string toappend = string.Format("@ {0}", ParameterValue);
                        description.Append(toappend);
                    }
                    else
                    {
                        // For a nullable double with no value, ToString returns an empty string,
                        // so this branch can append just "@ ".
                        string toappend = string.Format("@ {0}", param.ParameterValue.ToString());
                        description.Append(toappend);
                    }

                    string storeunitvalue = unitvalue != null ? unitvalue.Name : null;
                    if (!string.IsNullOrEmpty(storeunitvalue))
                    {
                        string storeUnitValue = string.Format(" ({0})", storeunitvalue);
                        description.Append(storeUnitValue);
                    }
                }
                else
                {
                    // Without a case, a numeric value is printed only when no parameter dimension
                    // is recorded.
                    if (param.ParameterValue != null && string.IsNullOrEmpty(param.ParameterUnit))
                    {
                        string toappend = string.Format("@ {0}", param.ParameterValue.ToString());
                        description.Append(toappend);
                    }
                }
            }

            AppendMethodToDescription(param, description);
            return description.ToString();
        }

        /// <summary>
        /// check wheather the cutyield can be calculated
        /// with the cut yield information
        /// </summary>
        /// <returns></returns>
        public static bool IsCutYieldCompleted(IUnityContainer container, IValvariaAssay assay)
        {
            // Only assays with status InputComplete or PartiallyCalculated are checked by the
            // calculation service, which is resolved from the container on each call.
            if (assay.Description.Status == ValvariaAssayStatus.valvariaInputComplete || assay.Description.Status == ValvariaAssayStatus.valvariaPartiallyCalculated)
            {
                var act = container.Resolve<IValvariaCalculateAssay>();
                bool isValid = false;
                try
                {
                    // Any exception from validation counts as invalid input instead of propagating
                    // to the caller.
                    isValid = act.IsInputDataValid(assay);
                }
                catch (Exception)
                {
                    isValid = false;
                }

                return isValid;
            }

            // Any other status is reported as complete without validation.
            return true;
        }

        /// <summary>
        /// check whether the assay has a valid fluid package
        /// when the run mode requires an input fluid package
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assay"></param>
        /// <returns></returns>
        public static bool IsWithValidFp(IUnityContainer container, IValvariaAssay assay)
        {
            // A fluid package is required only in the RunWithInputFluidPkg run mode; in that mode,
            // a missing or invalid package gives false.
            var caseoptions = container.Resolve<IValvariaOptions>();
            if (caseoptions.RunMode == VALVARIARunMode.valvariaRunWithInputFluidPkg)
            {
                // validate the fluid package
                if (assay.RefsysFluidPkg == null || !assay.RefsysFluidPkg.IsValid)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// check wheather the cut is a whole crude cut
        /// </summary>
        /// <param name="cut"></param>
        /// <returns>true if it is the whole crude cut from IBP to FBP</returns>
        public static bool IsWholeCrudeCut(IValvariaCutDescription cut)
        {
            // Both ends are compared in current units, with distance inclusive of TOL (<=).
            // ConvertSpecialValueToString and IsSameCut use a strict less-than.
            if (Math.Abs(cut.LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL
                && Math.Abs(cut.UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
            {
                return true;
            }
            return false;
        }

        public static IValvariaAssay GetCurrentAssay(IValvariaViewModel vm)
        {
            if (vm == null)
            {
                return null;
            }
            // Only these three view model type names, compared ordinally, yield an assay, taken
            // from the parent's data object. Parent must be non-null for them, and a data object
            // of another type gives null.
            bool isRequiredData = vm.Type.Equals("VALVARIAInputViewModel") || vm.Type.Equals("ValvariaCharacterizationViewModel") || vm.Type.Equals("LightStreamsViewModel");
            if (isRequiredData)
            {
                return vm.Parent.GetDataObject() as IValvariaAssay;
            }

            return null;
        }

        /// <summary>
        /// parse the string to one VALVARIAPropertyParameter instance
        /// </summary>
        /// <param name="propertyinstancestring">
        /// the string format likes :
        /// Mass Flow @ DistillateIbpFbpTruboil - YInterceptLiquid (MASS-FLOW)
        /// </param>
        /// <returns>the parameter instance</returns>
        public static VALVARIAPropertyParameter ParseStringToVALVARIAPropertyParameter(string propertyinstancestring)
        {
            // A null or empty string gives null. Otherwise the string is split into up to three
            // sections: name with unit, parameter with unit, and method.
            if (string.IsNullOrEmpty(propertyinstancestring))
            {
                return null;
            }

            string[] separator = { "@", " - " };
            string[] strParseResult = new string[]{string.Empty, 
                                            string.Empty, 
                                            string.Empty};

            int parameterIndex = propertyinstancestring.IndexOf("@");
            int methodIndex = propertyinstancestring.IndexOf(" - ");

            string[] retval = propertyinstancestring.Split(separator, System.StringSplitOptions.None);
            // The branch depends on which separators occur and in which order. For example, "Mass
            // Flow @ 350 (C) - API" splits into "Mass Flow ", " 350 (C)" and "API". Extra
            // separators produce further pieces, which are ignored.
            if (propertyinstancestring.Contains("@") && propertyinstancestring.Contains(" - ") && parameterIndex < methodIndex)
            {
                if (retval.Count() >= 3)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        strParseResult[i] = retval[i];
                    }
                }
            }
            else if (propertyinstancestring.Contains("@") && !propertyinstancestring.Contains(" - "))
            {
                if (retval.Count() >= 2)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        strParseResult[i] = retval[i];
                    }
                    // A null section means "absent" and is skipped in the loop below, the same as
                    // an empty one.
                    strParseResult[2] = null;
                }
            }
            else if (!propertyinstancestring.Contains("@") && propertyinstancestring.Contains(" - "))
            {
                if (retval.Count() >= 2)
                {
                    strParseResult[0] = retval[0];
                    strParseResult[1] = null;
                    strParseResult[2] = retval[1];
                }
            }
            else
            {
                // Also reached when " - " comes before "@". Then only the text before " - " is
                // kept as the name, and the parameter and method are dropped.
                if (retval.Count() > 0)
                {
                    strParseResult[0] = retval[0];
                    strParseResult[1] = null;
                    strParseResult[2] = null;
                }
            }


            // Both the property list and the unit table are resolved from the global Unity
            // container on every call.
            VALVARIAPropertyParameter propertyparameter = new VALVARIAPropertyParameter();
            var propertylist = VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaPropertyList>();
            var unittable = VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaUnitTable>();
            int section = 0;
            foreach (var param in strParseResult)
            {
                if (string.IsNullOrEmpty(param))
                {
                    // Skipped sections still advance the counter, so the parameter is always
                    // section 1 and the method section 2. If section 0 is empty, the property
                    // lookup never runs and a parameter without PropertyName is returned instead
                    // of null.
                    section++;
                    continue;
                }

                string main = null;
                string unit = null;
                RemoveLastBrace(param, ref main, ref unit);

                if (section == 0)
                {
                    // The first property whose name matches exactly, case-sensitive, supplies the
                    // name and group.
                    foreach (IValvariaProperty prop in propertylist.Properties)
                    {
                        if (string.Equals(prop.Name, main))
                        {
                            propertyparameter.PropertyName = main;
                            propertyparameter.Group = prop.GroupName;
                            break;
                        }
                    }

                    // An unknown property name makes the whole parse fail with null.
                    if (string.IsNullOrEmpty(propertyparameter.PropertyName))
                    {
                        return null;
                    }

                    propertyparameter.UnitValue = unit;
                }
                else if (section == 1)
                {
                    double result = 0.0;
                    // A numeric parameter becomes ParameterValue, for example " 350 (C)" -> 350.
                    // Anything else, such as a GC component name, is kept as ParameterObjectValue.
                    // Parsing uses the current culture.
                    if (double.TryParse(main, out result))
                    {
                        propertyparameter.ParameterValue = result;
                    }
                    else
                    {
                        propertyparameter.ParameterObjectValue = main;
                    }

                    // Every dimension is searched without stopping. If a unit name occurs in
                    // several dimensions, the last match sets ParameterUnit, and an unknown unit
                    // leaves both fields unset.
                    foreach (IValvariaUnitDimension dim in unittable.Dimensions)
                    {
                        foreach (IValvariaUnitValue value in dim.Values)
                        {
                            if (string.Equals(value.Name, unit))
                            {
                                propertyparameter.ParameterUnitValue = unit;
                                propertyparameter.ParameterUnit = dim.Name;
                            }
                        }
                    }
                }
                else if (section == 2)
                {
                    // The method section is always stored as Method, including for "Distillation"
                    // properties, whose descriptions use CurveType.
                    propertyparameter.Method = main;
                }

                section++;
            }

            return propertyparameter;
        }

        private static void RemoveLastBrace(string param, ref string main, ref string unit)
        {
            int lastindex;
            // Splits at the last '(' so that "Flow (a) (kg/h)" gives main "Flow (a)" and unit
            // "kg/h". Without '(' the whole trimmed text is main and unit keeps the value passed
            // in.
            lastindex = param.LastIndexOf('(');
            main = param.Trim();
            if (lastindex >= 0)
            {
                main = param.Substring(0, lastindex);
                main = main.Trim();
                unit = param.Substring(lastindex + 1);
                int frontindex;
                // If no ')' follows the '(', unit is everything after the '(', left untrimmed.
                frontindex = unit.LastIndexOf(')');
                if (frontindex >= 0)
                {
                    unit = unit.Substring(0, frontindex);
                    unit = unit.Trim();
                }
            }
        }

        public static IValvariaUnitValue GetCurrentUnitFromCase(IValvariaCase afamcase, string dimensionname)
        {
            // A null case or an empty dimension name gives null instead of asking the unit set.
            if (afamcase == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(dimensionname))
            {
                return null;
            }

            return afamcase.CurrentUnits.GetUnitValueForDimension(dimensionname);
        }

        public static double ConvertValueBetweenUnits(IValvariaUnitValue originunit, IValvariaUnitValue targetunit, double value)
        {
            // A null unit on either side returns the value unchanged, with no conversion.
            if (originunit == null || targetunit == null)
            {
                return value;
            }

            // Conversion always passes through SI: the origin unit converts to SI, then the target
            // unit converts from SI, so no direct unit-to-unit factor is needed.
            double valueSI = originunit.ConvertToSI(value);
            value = targetunit.ConvertSIToThis(valueSI);
            return value;
        }

        public static string GetFormatDisplayValue(double inputVal, string outFormat)
        {
            // NaN and the FEMPTY sentinel both display as an empty string.
            if (double.IsNaN(inputVal))
            {
                return string.Empty;
            }
            else if (Math.Abs(inputVal - VALVARIAPreDefineValue.FEMPTY) < VALVARIAPreDefineValue.TOL)
            {
                return string.Empty;
            }

            string returnString = "{0:";
            // A printf-style format such as "%10.3f" becomes "10.3", giving integer part 10 and
            // decimal count 3. The output format is "F3", so 3.14159 prints as "3.142".
            outFormat = outFormat.Replace('%', ' ');
            outFormat = outFormat.Replace('f', ' ');
            outFormat = outFormat.Trim();
            int intLength = 0;
            int floatLenth = 0;

            int dotIndex = outFormat.IndexOf('.');
            if (dotIndex == -1)
            {
                return inputVal.ToString();
            }
            else
            {
                // Each side of the dot must parse as an int. "%.2f" leaves an empty part before
                // the dot, and an "e" format leaves "2e" after it; both return the plain ToString
                // result.
                if (!int.TryParse(outFormat.Substring(0, dotIndex), out intLength))
                {
                    return inputVal.ToString();
                }
                if (!int.TryParse(outFormat.Substring(dotIndex + 1), out floatLenth))
                {
                    return inputVal.ToString();
                }

                if (inputVal.ToString().Length - inputVal.ToString().IndexOf('.') > floatLenth)
                {
                    inputVal = Math.Round(inputVal, floatLenth);
                }

                // Only the decimal count is used in the format; the width before the dot does not
                // pad the result.
                returnString = "F" + floatLenth.ToString();
                return inputVal.ToString(returnString);
            }
        }

        /// <summary>
        /// FormatDoubleValue
        /// </summary>
        /// <param name="inputVal"></param>
        /// <param name="digitNumber"></param>
        /// <returns></returns>
        public static double? FormatDoubleValue(double inputVal, int digitNumber)
        {
            // NaN and infinities give null. Other values are rounded to at most digitNumber
            // decimals by formatting and parsing again.
            if (double.IsNaN(inputVal) || double.IsInfinity(inputVal))
            {
                return null;
            }

            string exp = string.Empty;
            string inputValStr = inputVal.ToString();
            // The exponent is split off and kept, so that only the mantissa is rounded. For
            // example, 1.23456E-05 with two digits gives "1.23" + "E-05" = 1.23E-05.
            if (inputValStr.ToUpperInvariant().Contains("E"))
            {
                int indexE = inputValStr.ToUpperInvariant().IndexOf("E");
                exp = inputValStr.Substring(indexE);
                inputValStr = inputValStr.Substring(0, indexE);
            }

            // A value printed with no decimal point and no exponent is already whole and is
            // returned unchanged.
            if (!inputVal.ToString().Contains(".") && string.IsNullOrEmpty(exp))
            {
                return inputVal;
            }

            // "#." followed by digitNumber '#' characters rounds to that many decimals and drops
            // trailing zeros. For example, 3.14159 with 2 gives "3.14".
            string formatString = @"#.";
            for (int ii = 0; ii < digitNumber; ii++)
            {
                formatString += "#";
            }

            double returnVal = 0;

            if (!string.IsNullOrEmpty(exp))
            {
                double doubleValue;
                if (double.TryParse(inputValStr, out doubleValue))
                {
                    if (double.TryParse(doubleValue.ToString(formatString) + exp, out returnVal))
                    {
                        return returnVal;
                    }
                }
            }
            else
            {
                // A value that rounds to zero formats as an empty string under '#' digits, so
                // TryParse fails and null is returned.
                if (double.TryParse(inputVal.ToString(formatString), out returnVal))
                {
                    return returnVal;
                }
            }


            return null;
        }


        /// <summary>
        /// convert the SIValue to the CurrentUnit
        /// </summary>
        /// <param name="siVal"></param>
        /// <returns></returns>
        public static double ConvertSIValueToCurrentUnit(IValvariaUnitSet CurrentUnits, double siVal, IValvariaUnitDimension dimension, IValvariaUnitValue PropertyDefaultUnit)
        {
            // Without a dimension the SI value is returned unchanged, and the FEMPTY sentinel is
            // passed through without conversion.
            if (dimension == null)
            {
                return siVal;
            }

            if (Math.Abs(siVal - VALVARIAPreDefineValue.FEMPTY) <= VALVARIAPreDefineValue.TOL)
            {
                return VALVARIAPreDefineValue.FEMPTY;
            }

            IValvariaUnitValue setUnit = CurrentUnits.GetUnitValueForDimension(dimension.Name);
            string currentUnit = setUnit != null ? setUnit.Name : null;
            // The unit set's unit is looked up by name in the dimension's own values; a missing
            // unit name matches nothing.
            IValvariaUnitValue currentUnits = dimension.Values.FirstOrDefault(u => u.Name.Equals(currentUnit));

            // The property's default unit overrides the unit set, matching the precedence used for
            // description text. With neither, the SI value is returned.
            if (PropertyDefaultUnit != null)
            {
                //use the default unit of the property instead
                currentUnits = PropertyDefaultUnit;
            }
            return currentUnits != null ? currentUnits.ConvertSIToThis(siVal) : siVal;
        }

        /// <summary>
        /// compare cut with given lt and ut and cut description
        /// </summary>
        /// <param name="lt"></param>
        /// <param name="ut"></param>
        /// <param name="unit"></param>
        /// <param name="cut"></param>
        /// <returns></returns>
        public static bool IsSameCut(string lt, string ut, IValvariaUnitValue unit, IValvariaCutDescription cut)
        {
            // A cut with an empty lower or upper temperature never matches.
            if (cut.LowerTemperature.VType == ValvariaValueType.valvariaEMPTY || cut.UpperTemperature.VType == ValvariaValueType.valvariaEMPTY)
            {
                return false;
            }

            double doubletemp = cut.LowerTemperature.GetValueInUnits(unit);
            string cuttemp = ConvertSpecialValueToString(doubletemp);

            double doubletemp1 = cut.UpperTemperature.GetValueInUnits(unit);
            string cuttemp1 = ConvertSpecialValueToString(doubletemp1);

            // Both bounds are converted into the given unit and turned into text, where boundary
            // sentinels become "IBP" or "FBP". Each side is then compared with the given text, and
            // both must match.
            bool isSameLow = EqualsCutTemp(lt, doubletemp, cuttemp);
            bool isSameHigh = EqualsCutTemp(ut, doubletemp1, cuttemp1);
            if (isSameHigh && isSameLow)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// check wheather the two cuts have the same temperatures
        /// by comparing their SI values.
        /// </summary>
        /// <param name="cut1"></param>
        /// <param name="cut2"></param>
        /// <returns></returns>
        public static bool IsSameCut(IValvariaCutDescription cut1, IValvariaCutDescription cut2)
        {
            // Any empty bound on either cut gives false.
            if (cut1.LowerTemperature.VType == ValvariaValueType.valvariaEMPTY || cut1.UpperTemperature.VType == ValvariaValueType.valvariaEMPTY ||
                cut2.LowerTemperature.VType == ValvariaValueType.valvariaEMPTY || cut2.UpperTemperature.VType == ValvariaValueType.valvariaEMPTY)
            {
                return false;
            }

            double lower1 = cut1.LowerTemperature.ValueSI;
            double upper1 = cut1.UpperTemperature.ValueSI;

            double lower2 = cut2.LowerTemperature.ValueSI;
            double upper2 = cut2.UpperTemperature.ValueSI;
            // Comparing SI values avoids differences caused by display units; both bounds must lie
            // strictly within TOL.
            if (Math.Abs(lower1 - lower2) < VALVARIAPreDefineValue.TOL && Math.Abs(upper1 - upper2) < VALVARIAPreDefineValue.TOL)
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// get the output format of the given propinstance
        /// </summary>
        /// <param name="propIns"></param>
        /// <returns></returns>
        public static string GetPropertyInsFormat(IValvariaPropertyInstance propIns)
        {
            // propIns must be non-null; a null Property gives an empty format.
            return GetPropertyValueFormat(propIns.Property);
        }

        /// <summary>
        /// get the proptable's property instance by the properitname
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        public static IValvariaPropertyInstance GetPropertyInstance(string sName, IValvariaPropertiesForCutsTable cutTable)
        {
            if (cutTable == null || cutTable.Properties == null)
            {
                return null;
            }
            // Returns the first instance whose property name matches exactly, case-sensitive. A
            // null table or property collection gives null.
            foreach (var propIns in cutTable.Properties.PropertyInstances)
            {
                if (propIns.Property.Name.Equals(sName))
                {
                    return propIns;
                }
            }

            return null;
        }

        /// <summary>
        /// get the output format of the given property object
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        public static string GetPropertyValueFormat(IValvariaProperty prop)
        {
            if (prop == null)
            {
                return string.Empty;
            }

            return prop.OutputFormat;
        }

        /// <summary>
        /// release the com object
        /// </summary>
        public static void ReleaseComObject(object obj)
        {
            // Exceptions from Marshal.ReleaseComObject, such as when obj is not a COM object, are
            // swallowed.
            try
            {
                if (obj != null)
                {
                    Marshal.ReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception)
            {
                obj = null;
            }
            finally
            {
                // A full garbage collection runs on every call, including for a null object or
                // after an exception, so frequent calls are costly.
                GC.Collect();
            }
        }

        public static IValvariaUnitValue GetUnitValueFromUnitDimensionNameAndUnitValueName(IValvariaUnitTable unitTable, string unitDimensionName, string unitValueName)
        {
            // Same lookup as GetUnitValueFromDimensionAndUnit, with no null checks; an unknown
            // dimension throws.
            return unitTable.FindDimension(unitDimensionName).FindValue(unitValueName);
        }

        public static IValvariaUnitValue GetUnitValueFromDimensionAndUnit(IValvariaUnitTable unitTable, string unitDimensionName, string unitValueName)
        {
            return unitTable.FindDimension(unitDimensionName).FindValue(unitValueName);
        }

        public static IValvariaUnitValue GetUnitValue(IValvariaUnitTable unitTable, string unitDimensionName, string unitValueName)
        {
            // Null-tolerant form of the lookup: a null table or unknown dimension gives null
            // instead of throwing.
            IValvariaUnitValue unitValue = null;
            if (unitTable != null)
            {
                IValvariaUnitDimension dimension = unitTable.FindDimension(unitDimensionName);
                if (dimension != null)
                {
                    unitValue = dimension.FindValue(unitValueName);
                }
            }

            return unitValue;
        }

        /// <summary>
        /// get the specific parent control menthod
        /// </summary>
        /// <param name="orginctrl"></param>
        /// <param name="parenttype"></param>
        /// <returns></returns>
        public static DependencyObject GetParentByType(DependencyObject orginctrl, Type parenttype)
        {
            if (orginctrl == null)
            {
                return null;
            }

            // VisualTreeHelper.GetParent needs a Visual or Visual3D, so other dependency objects,
            // such as content elements, end the search with null.
            if (!(orginctrl is Visual) && !(orginctrl is Visual3D))
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(orginctrl);
            if (parent == null)
            {
                return null;
            }

            // The starting control itself is never tested, only its ancestors. A match is the
            // exact type or any subclass, found by recursing one parent at a time up to the root.
            if (parent.GetType().IsSubclassOf(parenttype) || parent.GetType().Equals(parenttype))
            {
                return parent;
            }
            else
            {
                return GetParentByType(parent, parenttype);
            }
        }

        /// <summary>
        /// get the specific child control by the type
        /// </summary>
        /// <param name="orginctrl"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DependencyObject GetChildByType(DependencyObject orginctrl, Type type)
        {
            if (orginctrl == null)
            {
                return null;
            }

            // Search is depth-first: each child is tested and then searched in full before its
            // next sibling, so a matching grandchild of the first child wins over a matching
            // second child.
            int count = VisualTreeHelper.GetChildrenCount(orginctrl);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(orginctrl, i);
                if (child == null)
                {
                    // A null child ends the whole search with null, even if later siblings would
                    // match.
                    return null;
                }

                if (child.GetType().IsSubclassOf(type) || child.GetType().Equals(type))
                {
                    return child;
                }
                DependencyObject parent = GetChildByType(child, type);
                if (parent != null)
                {
                    return parent;
                }
            }
            return null;
        }

        /// <summary>
        /// convert a printf style format string into the c# numeric format string,
        /// for example:
        /// "%3.2f" -> "f2"
        /// "%3.2e" -> "e2"
        /// " %.2f" -> "f2"
        /// "%.2e" -> "e2"
        /// 
        /// Notes: a curve output format such as "%10.3f[IBP~FBP]" can not be parsed by the function,
        ///        the format part needs to be extracted before parsing. This function will only return the FORMAT STRING
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string ConvertFormat(string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                return null;
            }

            // step 1: remove '%' and set char
            string nFormat = format;
            // Replace keeps the length, so '%' becomes a space that is trimmed away later.
            nFormat = nFormat.Replace('%', ' ');
            if (string.IsNullOrEmpty(nFormat))
            {
                return null;
            }

            // step 2: set char, and remove it
            char charF = 'f';
            // 'e' is chosen only when the format ends with 'e' and not 'f'. Every occurrence of
            // the chosen letter is then replaced, not just the last one.
            if (!nFormat.EndsWith("f") && nFormat.EndsWith("e"))
            {
                charF = 'e';
            }

            nFormat = nFormat.Replace(charF, ' ');

            // step 3 : trim
            nFormat = nFormat.Trim();

            int findIndex = nFormat.IndexOf('.');
            // Without a dot the width is kept as a general format, so "%5f" gives "g5". With a
            // dot, only the precision is kept, so "%10.3f" gives "f3".
            if (findIndex < 0)
            {
                nFormat = "g" + nFormat;
            }
            else
            {
                nFormat = charF + nFormat.Substring(findIndex + 1);
            }

            return nFormat;
        }

        /// <summary>
        /// get parent case view model by the current view model
        /// </summary>
        /// <param name="currentmodel"></param>
        /// <returns></returns>
        public static IValvariaCase GetParentCase(IValvariaViewModel currentmodel)
        {
            // Walks up the Parent chain from the given view model itself, so a case view model
            // passed in returns its own case; returns null when no ancestor has the
            // "VALVARIACaseViewModel" type.
            for (IValvariaViewModel viewModel = currentmodel; viewModel != null; viewModel = viewModel.Parent)
            {
                if (viewModel.Type.Equals("VALVARIACaseViewModel"))
                {
                    return viewModel.GetDataObject() as IValvariaCase;
                }
            }

            return null;
        }

        public static IValvariaAssayLibrary GetCustomAssayLibraryByFilePath(IValvariaAssayLibraryManager manager, string folder, string filenamewithoutextension)
        {
            string find = string.Empty;
            // Every key is checked without stopping, so when several keys match, the last one in
            // dictionary order is returned; no match gives null.
            foreach (string key in manager.UserLibraries.Keys)
            {
                if (IsConfigFile(key, folder, filenamewithoutextension))
                {
                    find = key;
                }
            }

            if (!string.IsNullOrEmpty(find))
            {
                return manager.UserLibraries[find];
            }

            return null;
        }
    }
}
