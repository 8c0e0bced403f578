using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// Base for all PIMS Entities.
    /// </summary>
    /// <remarks>
    /// Entities are the name mode, id, reference, and description level.
    /// </remarks>
    [DataContract]
    public abstract class VALVARIAPimsEntityBase
    {
        /// <summary>
        /// Gets or sets the description of the associated Pims Entity.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the name of the associated Pims Entity.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the references relevant to the associated Pims entity.
        /// </summary>
        [DataMember]
        public IEnumerable<string> References { get; set; }
    }
}
