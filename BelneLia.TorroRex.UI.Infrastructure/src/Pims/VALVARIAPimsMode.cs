using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// Pims mode object from the UI database.
    /// </summary>
    /// <remarks>
    /// This is the base for Assays, schedule modes, and distillation unit modes.
    /// </remarks>
    [DataContract]
    public class VALVARIAPimsMode : VALVARIAPimsEntityBase
    {
        /// <summary>
        /// Gets or sets the atmospheric pressure tower.
        /// </summary>
        [DataMember]
        public VALVARIAPimsTower Atmospheric { get; set; }

        /// <summary>
        /// Gets or sets the crudes in the the assay.
        /// </summary>
        [DataMember]
        public IEnumerable<VALVARIAPimsCrude> Crudes { get; set; }

        /// <summary>
        /// Gets or sets the source of data, VALVARIA or MESH.
        /// </summary>
        [DataMember]
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets last upate time.
        /// </summary>
        [DataMember]
        public DateTime Updated { get; set; }

        /// <summary>
        /// Gets or sets the vacuum pressure tower.
        /// </summary>
        [DataMember]
        public VALVARIAPimsTower Vacuum { get; set; }
    }
}
