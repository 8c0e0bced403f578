using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// Property values.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsDataValue
    {
        /// <summary>
        /// Gets or sets the fixed value.
        /// </summary>
        [DataMember]
        public double Fix { get; set; }

        /// <summary>
        /// Gets or sets the implicit price value.
        /// </summary>
        [DataMember]
        public double IPrice { get; set; }

        /// <summary>
        /// Gets or sets the marginal value.
        /// </summary>
        [DataMember]
        public double Marginal { get; set; }

        /// <summary>
        /// Gets or set the maximum value.
        /// </summary>
        [DataMember]
        public double Max { get; set; }

        /// <summary>
        /// Gets or set the minimum value.
        /// </summary>
        [DataMember]
        public double Min { get; set; }

        /// <summary>
        /// Gets or set the value.
        /// </summary>
        [DataMember]
        public double Value { get; set; }
    }
}
