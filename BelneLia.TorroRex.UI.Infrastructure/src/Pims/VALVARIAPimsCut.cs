using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// Cut of a Pims assay.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsCut : VALVARIAPimsPropertiesEntityBase
    {
        /// <summary>
        /// Gets or set the composition of this cut.
        /// </summary>
        [DataMember]
        public IEnumerable<VALVARIAPimsComponent> Composition { get; set; }
    }
}
