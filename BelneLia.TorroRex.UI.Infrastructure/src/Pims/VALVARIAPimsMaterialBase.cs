using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// Base of Pims Crudes and NonCrudes.
    /// </summary>
    [DataContract]
    public abstract class VALVARIAPimsMaterialBase : VALVARIAPimsPropertiesEntityBase
    {
        /// <summary>
        /// Gets or sets a relevant quantity.
        /// </summary>
        [DataMember]
        public VALVARIAPimsBasisType Basis { get; set; }

        /// <summary>
        /// Gets or set the cost data for a Crude or NonCrude.
        /// </summary>
        [DataMember]
        public VALVARIAPimsDataValue Cost { get; set; }

        /// <summary>
        /// Gets or sets the discrete group of Crude or Non Crude/
        /// </summary>
        [DataMember]
        public int Group { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the crude is liquid.
        /// </summary>
        [DataMember]
        public bool Liquid { get; set; }
    }
}
