using System.Runtime.Serialization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The recut mapping file: which PIMS crudes, pure components, cuts, properties, fractionation
    /// settings and property-cut cells a branch maps to assays. Its parts share the contract
    /// namespace of the mapping entries.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/BelneLia.TorroRex.BasicScreens")]
    public class VALVARIARecutMapping
    {
        [DataMember]
        public VALVARIARecutMappingVersion Version { get; set; }

        [DataMember]
        public VALVARIAMappingAssay<MappingAssay> Assays { get; set; }

        [DataMember]
        public VALVARIAMappingPureComponent<MappingPureComponent> PureComponents { get; set; }

        [DataMember]
        public VALVARIAMappingCut<MappingCut> Cuts { get; set; }

        [DataMember]
        public VALVARIAMappingProperty<MappingProperty> Properties { get; set; }

        [DataMember]
        public VALVARIAMappingFactionationMode<MappingFactionationMode> Factionations { get; set; }

        [DataMember]
        public VALVARIAMappingPropertyCutMap<MappingPropertyCutMap> PropertyCutMaps { get; set; }
    }
}
