using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.Pims
{
    /// <summary>
    /// The AssayExcelFile objects fielded from the UI.db file.
    /// </summary>
    [DataContract]
    public class VALVARIAPimsAssayExcelFile
    {
        /// <summary>
        /// Gets or sets the AssayName
        /// </summary>
        [DataMember]
        public string AssayName { get; set; }

        /// <summary>
        /// Gets or sets the Description
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the Enabled
        /// </summary>
        [DataMember]
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the Workbook
        /// </summary>
        [DataMember]
        public string Workbook { get; set; }

        /// <summary>
        /// Gets or sets the Worksheet
        /// </summary>
        [DataMember]
        public string Worksheet { get; set; }
    }
}
