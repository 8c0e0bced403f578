/*
 * Holds a data-contract record for one mapping property, in which every value, including digit and
 * accuracy, is kept as a string. Also holds a plain, non-contract class that describes a cut by
 * name, hypo flag, lower and upper temperature, unit and component.
 */
using System;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    [DataContract]
    public class VALVARIAMappingProperty
    {
        [DataMember]
        public string Tag { get; set; }

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String PropertyName { get; set; }

        [DataMember]
        public String PropertyUnit { get; set; }

        [DataMember]
        public String ParameterValue { get; set; }

        [DataMember]
        public String ParameterUnit { get; set; }

        /// <summary>
        /// Digit and Accuracy are strings, so nothing checks that they hold numbers when they are
        /// set or serialized.
        /// </summary>
        [DataMember]
        public String Digit { get; set; }

        [DataMember]
        public String Accuracy { get; set; }
    }

    public class VALVARIACutDescriptionInformation
    {
        public string CutName { get; set; }
        public bool IsHypo { get; set; }
        public double LowerTemperature { get; set; }
        public double UpperTemperature { get; set; }
        public string Unit { get; set; }
        public string ComponentName { get; set; }
    }
}
