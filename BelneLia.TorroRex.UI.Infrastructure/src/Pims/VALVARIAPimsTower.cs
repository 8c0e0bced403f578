using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// The VALVARIA tower properties and type.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsTower : VALVARIAPimsEntityBase
    {
        /// <summary>
        /// Gets or sets the distillation factor.
        /// </summary>
        [DataMember]
        public double ModeValue { get; set; }

        /// <summary>
        /// Gets or sets the utilities.
        /// </summary>
        [DataMember]
        public IEnumerable<VALVARIAPimsProperty> Utilities { get; set; }
    }
}
