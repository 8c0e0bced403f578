using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// Base for all PIMS Entities with properties.
    /// </summary>
    /// <remarks>
    /// A PropertiesEntity  is a PimsEntity with Properties.
    /// </remarks>
    [DataContract]
    public abstract class VALVARIAPimsPropertiesEntityBase : VALVARIAPimsEntityBase
    {
        /// <summary>
        /// Gets or sets the properties of the associated Pims entity.
        /// </summary>
        [DataMember]
        public IEnumerable<VALVARIAPimsProperty> Properties { get; set; }
    }
}
