namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Supplies XMl Structure
    /// </summary>
    /// <typeparam name="VALVARIABuySupply"> VALVARIA Supply</typeparam>
    [CollectionDataContract(Name = "Supplies", ItemName = "Supply")]
    public class VALVARIABuyXmlStructure<VALVARIABuySupply> : List<VALVARIABuySupply>
    {
    }

    /// <summary>
    /// VALVARIA Supply
    /// </summary>
    [DataContract]
    public class VALVARIABuySupply
    {
        /// <summary>
        /// Gets or sets Crudes, Collection of Crudes.
        /// </summary>
        [DataMember]
        public VALVARIACrudes<VALVARIACrude> Crudes { get; set; }

        /// <summary>
        /// Gets or sets NONCrudes, Collection of NONCrudes.
        /// </summary>
        [DataMember]
        public AFAMNONCrudes<AFAMNONCrude> NONCrudes { get; set; }
    }

    /// <summary>
    /// Non Crudes XML Structure
    /// </summary>
    /// <typeparam name="AFAMNONCrude"> VALVARIA NON Crude</typeparam>
    [CollectionDataContract(Name = "NONCrudes", ItemName = "NONCrude")]
    public class AFAMNONCrudes<AFAMNONCrude> : List<AFAMNONCrude>
    {
    }

    /// <summary>
    /// Crude Properties
    /// </summary>
    [DataContract]
    public class AFAMNONCrude
    {
        /// <summary>
        /// const string DESCRIPTION
        /// </summary>
        public const string DESCRIPTION = "Description";

        /// <summary>
        /// const string NAME
        /// </summary>
        public const string NAME = "Name";

        /// <summary>
        ///  const string PROPERTIES
        /// </summary>
        public const string PROPERTIES = "Properties";

        /// <summary>
        /// const string BASIS
        /// </summary>
        public const string BASIS = "Basis";

        /// <summary>
        /// const string COST
        /// </summary>
        public const string COST = "Cost";

        /// <summary>
        /// const string GROUP
        /// </summary>
        public const string GROUP = "Group";

        /// <summary>
        /// const string LIQUID
        /// </summary>
        public const string LIQUID = "Liquid";

        /// <summary>
        /// Gets or sets Description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets Name of the Crude
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets List of Crude Properties
        /// </summary>
        [DataMember(Name = "Properties")]
        public VALVARIAProperties<VALVARIAProperty> Properties { get; set; }

        /// <summary>
        /// Gets or sets Basis for Crude
        /// </summary>
        [DataMember]
        public string Basis { get; set; }

        /// <summary>
        /// Gets or sets Crude Cost
        /// </summary>
        [DataMember]
        public DataValue Cost { get; set; }

        /// <summary>
        /// Gets or sets Group type for Crude
        /// </summary>
        [DataMember]
        public int Group { get; set; }

        /// <summary>
        /// Gets or sets Liquid for Crude
        /// </summary>
        [DataMember]
        public bool Liquid { get; set; }
    }
}
