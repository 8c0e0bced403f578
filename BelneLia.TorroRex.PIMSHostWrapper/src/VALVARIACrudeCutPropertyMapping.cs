namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// VALVARIA Crude Cut Property Mapping class
    /// </summary>
    [DataContract(Name = "VALVARIACrudeCutPropertyMapping")]
    public class VALVARIACrudeCutPropertyMapping
    {
        /// <summary>
        /// Gets or sets Crudes, Collection of Crudes.
        /// </summary>
        [DataMember]
        public VALVARIAMappingCrudes<VALVARIAMappingCrude> Crudes { get; set; }

        /// <summary>
        /// Gets or sets Cuts, Collection of Cuts.
        /// </summary>
        [DataMember]
        public VALVARIAMappingCuts<VALVARIAMappingCut> Cuts { get; set; }

        /// <summary>
        /// Gets or sets Fractionations, Collection of Fractionations.
        /// </summary>
        [DataMember]
        public VALVARIAMappingFractionations<VALVARIAMappingFractionation> Fractionations { get; set; }

        /// <summary>
        /// Gets or sets Properties, Collection of Properties.
        /// </summary>
        [DataMember]
        public VALVARIAMappingProperties<VALVARIAMappingProperty> Properties { get; set; }
    }

    /// <summary>
    /// VALVARIA Mapping Crudes XML Structure
    /// </summary>
    /// <typeparam name="VALVARIAMappingCrude"> VALVARIA Mapping Crudes</typeparam>
    [CollectionDataContract(Name = "Crudes", ItemName = "Crude")]
    public class VALVARIAMappingCrudes<VALVARIAMappingCrude> : List<VALVARIAMappingCrude>
    {
    }

    /// <summary>
    /// VALVARIA Mapping Crude
    /// </summary>
    [DataContract]
    public class VALVARIAMappingCrude
    {
        /// <summary>
        /// Gets or sets Tag, represents the PIMS Crude Code
        /// </summary>
        [DataMember]
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets AssayName
        /// </summary>
        [DataMember]
        public string AssayName { get; set; }
    }

    /// <summary>
    /// VALVARIA MAPPING CUTS XML Structure
    /// </summary>
    /// <typeparam name="VALVARIAMappingCut"> VALVARIA MAPPING CUT </typeparam>
    [CollectionDataContract(Name = "Cuts", ItemName = "Cut")]
    public class VALVARIAMappingCuts<VALVARIAMappingCut> : List<VALVARIAMappingCut>
    {
    }

    /// <summary>
    /// VALVARIA Mapping Cut
    /// </summary>
    [DataContract]
    public class VALVARIAMappingCut
    {
        /// <summary>
        /// Gets or sets Tag, Represents cut Tag <Cut Tag="221" PureComponent="n-pentane"
        /// Description="PPF 1st atm First Distillation Column" NewIBP="80" NewFBP="135" Status="NOT EFFECTIVE" />
        /// </summary>
        [DataMember]
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets PureComponentName, PureComponent =	"N-pentane"
        /// </summary>
        [DataMember]
        public string PureComponentName { get; set; }

        /// <summary>
        /// Gets or sets IsHypo
        /// </summary>
        [DataMember]
        public bool IsHypo { get; set; }

        /// <summary>
        /// Gets or sets Description, Description = "PPF 1st atm First Distillation Column"
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets OldIBP
        /// </summary>
        [DataMember]
        public string OldIBP { get; set; }

        /// <summary>
        /// Gets or sets NewIBP, NewIBP=	"80"
        /// </summary>
        [DataMember]
        public string NewIBP { get; set; }

        /// <summary>
        /// Gets or sets OldFBP
        /// </summary>
        [DataMember]
        public string OldFBP { get; set; }

        /// <summary>
        /// Gets or sets NewFBP, NewFBP=	"135"
        /// </summary>
        [DataMember]
        public string NewFBP { get; set; }

        /// <summary>
        /// Gets or sets Unit
        /// </summary>
        [DataMember]
        public string Unit { get; set; }
    }

    /// <summary>
    /// VALVARIA Mapping FractionationS XML Structure
    /// </summary>
    /// <typeparam name="VALVARIAMappingFractionation"> VALVARIA Mapping Fractionation</typeparam>
    [CollectionDataContract(Name = "Fractionations", ItemName = "Fractionation")]
    public class VALVARIAMappingFractionations<VALVARIAMappingFractionation> : List<VALVARIAMappingFractionation>
    {
    }

    /// <summary>
    /// VALVARIA Mapping Fractionation
    /// </summary>
    [DataContract]
    public class VALVARIAMappingFractionation
    {
        /// <summary>
        /// Gets or sets Tag, Represents Fractionation Tag <Fractionation Tag="PPF 1st atm" Description="PPF 1st atm First
        /// Distillation Column"  EffectiveCutPoint="48" SITop="32"  SIBottom="323" />
        /// </summary>
        [DataMember]
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets Description, Description = "PPF 1st atm First Distillation Column"
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets EffectiveCutPoint, EffectiveCutPoint=	"48"
        /// </summary>
        [DataMember]
        public string EffectiveCutPoint { get; set; }

        /// <summary>
        /// Gets or sets SITop, SITop=	"32"
        /// </summary>
        [DataMember]
        public string SITop { get; set; }

        /// <summary>
        /// Gets or sets SIBottom, SIBottom=	"323"
        /// </summary>
        [DataMember]
        public string SIBottom { get; set; }
    }

    /// <summary>
    /// VALVARIA Mapping Propertys XML Structure
    /// </summary>
    /// <typeparam name="VALVARIAMappingProperty"> VALVARIA Mapping Property</typeparam>
    [CollectionDataContract(Name = "Properties", ItemName = "Property")]
    public class VALVARIAMappingProperties<VALVARIAMappingProperty> : List<VALVARIAMappingProperty>
    {
    }
}
