using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// Crude material.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsCrude : VALVARIAPimsMaterialBase
    {
        /// <summary>
        /// Gets or set the cuts of this material.
        /// </summary>
        [DataMember]
        public IEnumerable<VALVARIAPimsCut> Cuts { get; set; }
    }
}
