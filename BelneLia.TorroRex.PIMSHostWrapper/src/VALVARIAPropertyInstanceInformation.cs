/*
 * Collects the parts of a property instance and joins them into a readable label through
 * Description, which is rebuilt from the current values on every read.
 */
using System;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPropertyInstanceInformation
    {
        public string PropertyName { get; set; }
        public string PropertyUnit { get; set; }
        public string ParameterValue { get; set; }
        public string ParameterUnit { get; set; }
        public string PimsTag { get; set; }
        public string Method { get; set; }
        /// <summary>
        /// Example: PropertyName "Density", PropertyUnit "kg/m3", ParameterValue "15" and
        /// ParameterUnit "C" give "Density (kg/m3) @ 15 C". With ParameterValue "Crude" the result
        /// is "Density (kg/m3) of Crude", and ParameterUnit is left out.
        /// </summary>
        public string Description
        {
            get
            {
                string ret = string.Empty;

                string seperator = " ";
                string LB = "(";
                string RB = ")";
                string string_AT = "@";
                string string_of = "of";

                if (!string.IsNullOrEmpty(PropertyName))
                {
                    ret = PropertyName;
                }
                else
                {
                    // With no PropertyName the label is empty, whatever the other parts hold.
                    return ret;
                }

                if (!string.IsNullOrEmpty(PropertyUnit))
                {
                    ret += string.Format("{0}{1}{2}{3}", seperator, LB, PropertyUnit, RB);
                }

                if (!string.IsNullOrEmpty(ParameterValue))
                {
                    double test = Double.NaN;

                    // double.TryParse uses the current culture, so whether a value such as "1,5"
                    // takes the "@" form or the "of" form depends on the machine's culture
                    // settings.
                    if (double.TryParse(ParameterValue, out test))
                    {
                        ret += string.Format("{0}{1}{2}{3}", seperator, string_AT, seperator, ParameterValue);

                        if (!string.IsNullOrEmpty(ParameterUnit))
                        {
                            ret += string.Format("{0}{1}", seperator, ParameterUnit);
                        }
                    }
                    else
                    {
                        ret += string.Format("{0}{1}{2}{3}", seperator, string_of, seperator, ParameterValue);
                    }
                }
                return ret;
            }
        }
    }
}
