namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Runtime.Serialization;

    /// <summary>
    /// XmlSerializer will output each entry in the collection within:
    /// DistillationUnits
    ///   Modes
    ///     Mode (at index 0)
    ///     Mode (at index 1)
    ///     Mode (at index 2)
    /// </summary>
    [DataContract(Name = "DistillationUnits")]
    public class VALVARIACrdDistlXmlStructure
    {
        /// <summary>
        /// Gets or sets the Modes.
        /// </summary>
        [DataMember(Name = "Modes")]
        public VALVARIAModes<VALVARIAMode> Modes { get; set; }

        /// <summary>
        /// XmlSerializer will output each entry in the collection within:
        /// Modes
        /// </summary>
        public string MODES = "Modes";
    }
}
