// Stands in for the PIMS service's case data contracts (namespace PSCCase).
namespace PSCCase
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class Case
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    public class Cases : List<Case> { }

    /// <summary>Units of the planning model: crude quantity (e.g. "BBLS") and currency (e.g. "USD").</summary>
    [DataContract]
    public class Units
    {
        [DataMember] public string Quantity { get; set; }
        [DataMember] public string Currency { get; set; }
    }
}
