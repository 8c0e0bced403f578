using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// A scalar property of pims material.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsProperty : VALVARIAPimsEntityBase
    {
        /// <summary>
        /// Gets or sets a string value, if that's what it needs.
        /// </summary>
        [DataMember]
        public string StringValue { get; set; }

        /// <summary>
        /// Gets or sets the value of the property.
        /// </summary>
        [DataMember]
        public double Value { get; set; }
    }
}
