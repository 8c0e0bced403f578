using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// The declaration of supply.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsSupply
    {
        /// <summary>
        /// Gets or sets the crudes.
        /// </summary>
        [DataMember]
        public IEnumerable<VALVARIAPimsCrude> Crudes { get; set; }

        /// <summary>
        /// Gets or sets the non crudes.
        /// </summary>
        [DataMember]
        public IEnumerable<VALVARIAPimsNonCrude> NonCrudes { get; set; }
    }
}
