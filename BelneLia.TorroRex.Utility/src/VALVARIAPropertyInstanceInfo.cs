/*
 * A plain holder of six settable strings describing a property instance: a tag, a method, a
 * property name and unit, and a parameter value and unit.
 */
namespace BelneLia.TorroRex.Utility
{
    public class VALVARIAPropertyInstanceInfo
    {
        public string PIMSTag
        {
            get;
            set;
        }

        public string Method
        {
            get;
            set;
        }

        public string PropertyName
        {
            get;
            set;
        }

        public string PropertyUnit
        {
            get;
            set;
        }

        public string ParameterValue
        {
            get;
            set;
        }

        public string ParameterUnit
        {
            get;
            set;
        }

        /// <summary>
        /// The parameters map by position, not by name: tag sets PIMSTag, unitName sets
        /// PropertyUnit, and paramunit sets ParameterUnit.
        /// </summary>
        public VALVARIAPropertyInstanceInfo(string tag, string method, string propName, string unitName,
                                        string paramValue, string paramunit)
        {
            PIMSTag = tag;
            Method = method;
            PropertyName = propName;
            PropertyUnit = unitName;
            ParameterValue = paramValue;
            ParameterUnit = paramunit;
        }

        /// <summary>
        /// Leaves all six properties null until they are assigned.
        /// </summary>
        public VALVARIAPropertyInstanceInfo()
        {
        }
    }
}
