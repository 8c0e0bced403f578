/*
 * Static helpers that turn engine property values into display objects or strings, and parse typed
 * text back into a value type, a relationship and a number. The readers switch on VType: Double
 * values are converted into a unit chosen from the property instance, the property's default unit
 * or the case's current units, with each method using its own order. RelativeVector values get a
 * comparison prefix from getRelativeRelationship, while String, Integer and Boolean pass through.
 * Parsing runs getValueTypeFromsValue to strip a prefix, then getPropertyValueFromsValue to read a
 * number or keyword. No state is kept between calls.
 */
using System;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using System.IO;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Utils is a static class which is used to transfer the format
    /// between engine value and display value.
    /// 
    /// Sometime, engine value are not used in display.
    /// 
    /// </summary>
    public static class VALVARIAGetValueUtility
    {
        /// <summary>
        /// We can get the value which tranfer from value in engine
        /// </summary>
        /// <param name="v">The value which need to transfer</param>
        /// <param name="valvariaCase">The case value which contains unit.</param>
        /// <returns>The transfer value which used in display.</returns>
        public static object GetPropertyValueFromEngine(IValvariaCase valvariaCase, IValvariaPropertyInstance ins, IValvariaPropertyValue v)
        {
            object result = null;
            double d = 0.0;

            if (v == null)
                return null;

            // Empty and unlisted types leave result null, so callers see null for both missing and
            // unsupported values.
            switch (v.VType)   
            {   
                case ValvariaValueType.Double:

                    // The dimension only decides whether to convert; the unit used is the
                    // property's DefaultUnit, not the instance unit or the case's current units.
                    if (ins.UnitDimension != null)
                    {
                        IValvariaUnitValue uvc = ins.Property.DefaultUnit;
                        d = v.GetValueInUnits(uvc);
                    }
                    else
                    {
                        d = v.ValueSI;
                    }
                    // A number within TOL of the FEMPTY marker counts as unset and yields null
                    // instead of a value.
                    if (Math.Abs(d - BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.FEMPTY) < BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.TOL)
                    {
                        return null;
                    }
                    result = d;
                    break;

                case ValvariaValueType.RelativeVector:

                    string relative = getRelativeRelationship(v);

                    if (ins.UnitDimension != null)
                    {
                        // Unlike the Double branch above, this converts with the case's current
                        // unit for the instance's dimension name.
                        IValvariaUnitValue uvc = valvariaCase.CurrentUnits.GetUnitValueForDimension(ins.UnitDimensionName);

                        d = v.RelativeGetValueInUnits(uvc);
                    }
                    else
                    {
                        d = v.RelativeValueSI;
                    }

                    // Prefix plus the raw number, unformatted; for example, relationship Open and
                    // 25 give ">25".
                    result = string.Format("{0}{1}", relative, d);

                    break;
                case ValvariaValueType.String:

                    result = v.StringValue;
                    break;

                case ValvariaValueType.Integer:

                    result = v.IntegerValue;
                    break;

                case ValvariaValueType.Boolean:

                    result = v.BooleanValue;
                    break;

            }

            return result;
        }

        /// <summary>
        /// Unit order for Double: the instance's UnitValue, then the property's DefaultUnit, then
        /// the case's current unit for the dimension, and ValueInDefaultUnits when none of these
        /// exists.
        /// </summary>
        public static object GetPropertyValueFromEngineByInstanceUnit(IValvariaCase valvariaCase, IValvariaPropertyInstance ins, IValvariaPropertyValue v)
        {
            object result = null;
            double d = 0.0;

            if (v == null)
                return null;

            switch (v.VType)
            {
                case ValvariaValueType.Double:

                    if (ins.UnitDimension != null)
                    {
                        if (ins.UnitValue == null)
                        {
                            // The case unit is looked up first and then replaced whenever
                            // DefaultUnit is set, so it only matters for properties without a
                            // default.
                            IValvariaUnitValue uvc = valvariaCase.CurrentUnits.GetUnitValueForDimension(ins.UnitDimensionName);
                            if (ins.Property.DefaultUnit != null)
                            {
                                uvc = ins.Property.DefaultUnit;
                            }

                            if (uvc != null)
                            {
                                d = v.GetValueInUnits(uvc);
                            }
                            else
                            {
                                d = v.ValueInDefaultUnits;
                            }
                        }
                        else
                        {
                            d = v.GetValueInUnits(ins.UnitValue);
                        }
                    }
                    else
                    {
                        d = v.ValueSI;
                    }

                    // A number that ValidateValue rejects for this instance and the case's units
                    // is shown as null; this check runs before the FEMPTY test.
                    if(!VALVARIAUtility.ValidateValue(d,ins,valvariaCase.CurrentUnits))
                    {
                        return null;
                    }
                    if (Math.Abs(d - BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.FEMPTY) < BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.TOL)
                    {
                        return null;
                    }

                    result = d;
                    break;

                case ValvariaValueType.RelativeVector:

                    string relative = getRelativeRelationship(v);

                    if (ins.UnitDimension != null)
                    {
                        // Same unit order as the Double branch, but with no default-units
                        // fallback; uvc is passed on even when all sources are null.
                        IValvariaUnitValue uvc = ins.UnitValue;
                        if (uvc == null)
                        {
                            uvc = valvariaCase.CurrentUnits.GetUnitValueForDimension(ins.UnitDimensionName);
                            if (ins.Property.DefaultUnit != null)
                            {
                                uvc = ins.Property.DefaultUnit;
                            }
                        }

                        d = v.RelativeGetValueInUnits(uvc);
                    }
                    else
                    {
                        d = v.RelativeValueSI;
                    }

                    result = string.Format("{0}{1}", relative, d);

                    break;
                case ValvariaValueType.String:

                    result = v.StringValue;
                    break;

                case ValvariaValueType.Integer:

                    result = v.IntegerValue;
                    break;

                case ValvariaValueType.Boolean:

                    result = v.BooleanValue;
                    break;

            }

            return result;
        }


        /// <summary>
        /// Empty or null gives an empty string. Double and RelativeVector numbers are formatted
        /// with the instance's format, while Integer and Boolean use ToString. Units come from the
        /// instance's UnitValue, else from the case's current unit; the property's DefaultUnit is
        /// not consulted here.
        /// </summary>
        public static string GetPropertyValueStringFromEngineWithFormat(IValvariaCase valvariaCase, IValvariaPropertyInstance ins, IValvariaPropertyValue v)
        {
            string strReuslt = string.Empty;
            double d = 0.0;

            if ((v == null) || (v.VType == ValvariaValueType.Empty))
                return string.Empty;

            switch (v.VType)
            {
                case ValvariaValueType.Double:

                    if (ins.UnitDimension != null)
                    {
                        if (ins.UnitValue == null)
                        {
                            IValvariaUnitValue uvc = valvariaCase.CurrentUnits.GetUnitValueForDimension(ins.UnitDimensionName);
                            d = v.GetValueInUnits(uvc);
                        }
                        else
                        {
                            d = v.GetValueInUnits(ins.UnitValue);
                        }
                    }
                    else
                    {
                        d = v.ValueSI;
                    }
                    strReuslt = VALVARIAUtility.GetFormatDisplayValue(d, VALVARIAUtility.GetPropertyInsFormat(ins));
                    break;

                case ValvariaValueType.RelativeVector:

                    string relative = getRelativeRelationship(v);

                    if (ins.UnitDimension != null)
                    {
                        IValvariaUnitValue uvc = ins.UnitValue;
                        if (uvc == null)
                        {
                            uvc = valvariaCase.CurrentUnits.GetUnitValueForDimension(ins.UnitDimensionName);
                        }

                        d = v.RelativeGetValueInUnits(uvc);
                    }
                    else
                    {
                        d = v.RelativeValueSI;
                    }
                    string formatRelativeVal = VALVARIAUtility.GetFormatDisplayValue(d, VALVARIAUtility.GetPropertyInsFormat(ins));
                    // The prefix is joined to the already formatted number, so the relationship
                    // text is never affected by the format.
                    strReuslt = string.Format("{0}{1}", relative, formatRelativeVal);

                    break;
                case ValvariaValueType.String:

                    strReuslt = v.StringValue;
                    break;

                case ValvariaValueType.Integer:
                    strReuslt = v.IntegerValue.ToString();
                    break;

                case ValvariaValueType.Boolean:
                    strReuslt = v.BooleanValue.ToString();

                    break;

            }
            return strReuslt;
        }

        /// <summary>
        /// format the value of temperature property based on the Property Setting dialog
        /// </summary>
        /// <param name="valvariaCase"></param>
        /// <param name="pl">temperature Property</param>
        /// <param name="v">temperature value</param>
        /// <returns></returns>
        public static string GetTemperatureValueStringWithFormat(IValvariaCase valvariaCase, IValvariaPropertyList pl, IValvariaPropertyValue v)
        {
            // Looks up the "Temperature" property inside the "Required" group of the list; a
            // missing list, group list, group or property each gives an empty string.
            if (pl == null)
            {
                return string.Empty;
            }

            IValvariaPropertyGroupList groupList = pl.GroupList;
            if (groupList == null)
            {
                return string.Empty;
            }

            IValvariaPropertyGroup required = groupList.Find("Required");
            if (required == null)
            {
                return string.Empty;
            }

            IValvariaProperty temperature = required.Properties.FirstOrDefault(t => t.Name.Equals("Temperature"));
            if (temperature == null)
            {
                return string.Empty;
            }

            // Unit order is the property's DefaultUnit, else the case's current "Temperature"
            // unit; with neither, nothing is shown rather than an unconverted number.
            IValvariaUnitValue uvc = null;
            if(temperature.DefaultUnit != null)
            {
                uvc=temperature.DefaultUnit;
            }
            else
            {
                uvc = valvariaCase.CurrentUnits.GetUnitValueForDimension("Temperature");
            }
            if(uvc == null)
            {
                return string.Empty;
            }

            // v is shown with the found property's units and format, not with any property tied to
            // v itself.
            return TemperatureValueString(v, temperature, uvc);
        }

        /// <summary>
        /// convert temperature to a specific unit and format it
        /// </summary>
        /// <param name="v">temperature value</param>
        /// <param name="prop">temperature property</param>
        /// <param name="uvc">the temperature unit</param>
        /// <returns></returns>
        public static string TemperatureValueString(IValvariaPropertyValue v, IValvariaProperty prop, IValvariaUnitValue uvc)
        {
            string str = string.Empty;
            double d = 0.0;

            // Null and Empty show blank; other types follow the engine readers, but special values
            // keep their text form.
            if (v == null || v.VType == ValvariaValueType.Empty)
            {
                return string.Empty;
            }

            switch (v.VType)
            {
                case ValvariaValueType.Double:

                    // Converts only when the property declares Units and a unit is given;
                    // otherwise ValueInDefaultUnits is used, which is what a null CurrentUnit from
                    // the temperature converters leads to.
                    if (prop.Units != null && uvc != null)
                    {
                        d = v.GetValueInUnits(uvc);
                    }
                    else
                    {
                        d = v.ValueInDefaultUnits;
                    }

                    // The TryParse probe below relies on special values coming back as non-numeric
                    // text; only text that parses as a number is reformatted with the property's
                    // value format.
                    str = VALVARIAUtility.ConvertSpecialValueToString(d);
                    double x1;
                    //if the converted result is a special value, it doesnt need formatting
                    //otherwise need formatting
                    if (Double.TryParse(str, out x1))
                    {
                        str = VALVARIAUtility.GetFormatDisplayValue(d, VALVARIAUtility.GetPropertyValueFormat(prop));
                    }

                    break;

                case ValvariaValueType.RelativeVector:

                    string relative = getRelativeRelationship(v);

                    // Only prop.Units is checked before converting with uvc, unlike the Double
                    // branch, which also requires uvc.
                    if (prop.Units != null)
                    {
                        d = v.RelativeGetValueInUnits(uvc);
                    }
                    else
                    {
                        d = v.RelativeValueSI;
                    }

                    string relativeVal = VALVARIAUtility.ConvertSpecialValueToString(d);

                    double x2;
                    //if the converted result is a special value, it doesnt need formatting
                    //otherwise need formatting
                    if (Double.TryParse(relativeVal, out x2))
                    {
                        relativeVal = VALVARIAUtility.GetFormatDisplayValue(d, VALVARIAUtility.GetPropertyValueFormat(prop));
                    }

                    str = string.Format("{0}{1}", relative, relativeVal);

                    break;
                case ValvariaValueType.String:

                    str = v.StringValue;
                    break;

                case ValvariaValueType.Integer:
                    // Integers go through the same special-value check, but an ordinary integer is
                    // printed with ToString, not with the property's format.
                    str = VALVARIAUtility.ConvertSpecialValueToString(v.IntegerValue);
                    double x;
                    if(Double.TryParse(str,out x))
                    {
                        str = v.IntegerValue.ToString();
                    }                                       
                    break;

                case ValvariaValueType.Boolean:
                    str = v.BooleanValue.ToString();
                    break;
            }

            return str;

        }

        /// <summary>
        /// Mirrors getValueTypeFromsValue: None maps to "=", so a RelativeVector with no
        /// relationship shows as "=5" and parses back to None. Any enum value not listed gives an
        /// empty prefix.
        /// </summary>
        private static string getRelativeRelationship(IValvariaPropertyValue v)
        {
            string relativeStr = string.Empty;

            switch (v.Relationship)
            {
                case ValvariaRelative.None:
                    relativeStr = "=";
                    break;

                case ValvariaRelative.Open:
                    relativeStr = ">";
                    break;

                case ValvariaRelative.OpenClose:
                    relativeStr = ">=";
                    break;

                case ValvariaRelative.Close:
                    relativeStr = "<";
                    break;
                case ValvariaRelative.CloseOpen:
                    relativeStr = "<=";
                    break;
            }

            return relativeStr;
        }
        /// <summary>
        /// Get Value from string value
        /// </summary>
        /// <param name="sValue">string value</param>
        /// <param name="valueType">the type of value</param>
        /// <param name="relative">ValvariaRelative</param>
        /// <param name="dv"> double </param>
        /// <returns>true or false</returns>
        public static bool GetPropertyValueFromsValue(string sValue,out ValvariaValueType valueType,out ValvariaRelative relative, out double dv)
        {
            bool bOK = false;

            valueType = ValvariaValueType.Empty;
            relative = ValvariaRelative.None;
            dv = 0;
            string sNewValue;

            if (getValueTypeFromsValue(sValue, out valueType, out relative, out sNewValue))
            {
                if(getPropertyValueFromsValue(sNewValue,out dv))
                {
                    bOK = true ;
                }
            }
            return bOK;
        }

        /// <summary>
        /// Get type of Value from string value
        /// </summary>
        /// <param name="sValue">string value</param>
        /// <param name="valueType">the type of value</param>
        /// <param name="relative"> relative </param>
        /// <param name="sNewValue">string </param>
        /// <returns>true or false</returns>

        private static bool getValueTypeFromsValue(string sValue, out ValvariaValueType valueType, out ValvariaRelative relative, out string sNewValue)
        {
            bool bOK = false;

            valueType = ValvariaValueType.Empty;
            relative = ValvariaRelative.None;

            sNewValue = sValue;

            // Null or empty input fails with Empty/None, and sNewValue is the input itself.
            if (string.IsNullOrEmpty(sValue))
            {
                return bOK;
            }
            // double value
            double dvalue;
            // Order matters: a plain number is tried first, and the two-character prefixes before
            // the one-character ones, since "<=5" also starts with "<" and would otherwise become
            // Close with rest "=5".
            if (Double.TryParse(sValue, out dvalue))
            {
                valueType = ValvariaValueType.Double;
                relative = ValvariaRelative.None;
                sNewValue = sValue;
                bOK = true;
            }
            //one of <=  > >= < = 
            else if (sValue.StartsWith("<=", StringComparison.Ordinal))
            {
                valueType = ValvariaValueType.RelativeVector;
                relative = ValvariaRelative.CloseOpen;
                sNewValue = sValue.Substring(2, sValue.Length - 2);
                bOK = true;
            }
            else if (sValue.StartsWith(">=", StringComparison.Ordinal))
            {
                valueType = ValvariaValueType.RelativeVector;
                relative = ValvariaRelative.OpenClose;
                sNewValue = sValue.Substring(2, sValue.Length - 2);
                bOK = true;
            }
            else if (sValue.Substring(0, 1) == "<")
            {
                valueType = ValvariaValueType.RelativeVector;
                relative = ValvariaRelative.Close;
                sNewValue = sValue.Substring(1, sValue.Length - 1);
                bOK = true;
            }
            else if (sValue.Substring(0, 1) == ">")
            {
                valueType = ValvariaValueType.RelativeVector;
                relative = ValvariaRelative.Open;
                sNewValue = sValue.Substring(1, sValue.Length - 1);
                bOK = true;
            }
            else if (sValue.Substring(0, 1) == "=")
            {
                // A leading "=" still yields RelativeVector, with relationship None.
                valueType = ValvariaValueType.RelativeVector;
                relative = ValvariaRelative.None;
                sNewValue = sValue.Substring(1, sValue.Length - 1);
                bOK = true;
            }
           
            
            // Text that is neither a number nor prefixed returns false, with sNewValue unchanged.
            return bOK;
        }

        /// <summary>
        /// Get value from string value
        /// </summary>
        /// <param name="sValue">string </param>
        /// <param name="d"> double d</param>
        /// <returns>true or false</returns>
        public static bool getPropertyValueFromsValue(string sValue, out double d)
        {
            bool bOK = false;
            // d stays -99999 whenever no keyword matches and the text does not parse, and false is
            // returned.
            d = -99999;
            // Keywords match case-insensitively after trimming, so " fbp " gives the FBP constant.
            string up = sValue.ToUpperInvariant().Trim();
            switch (up)
            {
                case "IBP":
                    d = BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.IBP;
                    bOK = true;
                    break;
                case "C5":
                    d = BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.C5;
                    bOK = true;
                    break;
                case "FBP":
                    d = BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.FBP;
                    bOK = true;
                    break;
                default:
                    double tryValue;
                    // The untrimmed original string is parsed here, in the current culture, not
                    // the uppercased copy.
                    if (double.TryParse(sValue, out tryValue))
                    {
                        d = tryValue;
                        bOK = true;
                    }
                    break;

            }

            return bOK;
        }

        public static string GetHelpFilePath()
        {
            // Resolves against the application's base directory, not the working directory; the
            // file's existence is not checked.
            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(basePath, "TorroRex.chm");
        }

        public static bool CanGetPropertyValue(IValvariaPropertyValue v)
        {
            // True for any non-null value whose VType is not Empty, including String and Boolean.
            bool ret = false;
            if ((v == null) || (v.VType == ValvariaValueType.Empty))
            {
                ret = false;
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        public static double GetPropertyValue(IValvariaPropertyValue v,IValvariaPropertyInstance ins)
        {
            // NaN marks both unreadable values and types other than Double and Integer; callers
            // must test with double.IsNaN, since NaN never equals itself.
            double dResult = double.NaN;
            if (CanGetPropertyValue(v)==false)
            {
                return dResult;
            }

            if (v.VType == ValvariaValueType.Double || v.VType == ValvariaValueType.Integer)
            {
                if (ins.UnitDimension == null)
                {
                     dResult = v.ValueSI;
                }
                else
                {
                    // The instance's UnitValue is used when set, else the property's DefaultUnit.
                    IValvariaUnitValue  uvc = GetUnitValueByPropertyInstance(ins);
                    dResult = v.GetValueInUnits(uvc);
                }
            }

            return dResult;
        }

        // consider the unit is overtiden
        public static IValvariaUnitValue GetUnitValueByPropertyInstance(IValvariaPropertyInstance ins)
        {
            // Null when the instance has no dimension. Otherwise the instance's UnitValue
            // overrides the property's DefaultUnit, with no fallback to the case's current units,
            // so the result can still be null.
            IValvariaUnitValue result = null;
            if (ins.UnitDimension == null)
            {
                return result;
            }

            if (ins.UnitValue != null)
            {
                result = ins.UnitValue;
            }
            else
            {
                result = ins.Property.DefaultUnit;
            }

            return result;

        }


    }
}
