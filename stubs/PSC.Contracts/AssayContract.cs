// Stands in for the PIMS service's assay data contracts (namespace PSCAssayContract): plain data
// classes with the members the plug-in uses, written and read with DataContractJsonSerializer.
namespace PSCAssayContract
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class EntityBase
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public IEnumerable<string> References { get; set; }
    }

    [DataContract]
    public class PropertiedEntityBase : EntityBase
    {
        [DataMember] public List<Property> Properties { get; set; }
    }

    [DataContract]
    public class Property : EntityBase
    {
        [DataMember] public double Value { get; set; }
        [DataMember] public string StringValue { get; set; }
    }

    [DataContract]
    public class Component : PropertiedEntityBase { }

    [DataContract]
    public class Cut : PropertiedEntityBase
    {
        [DataMember] public List<Component> Composition { get; set; }
    }

    public enum BasisType { Unknown, Volume, Mass }

    /// <summary>Cost and quantity bounds of a purchased crude.</summary>
    [DataContract]
    public class DataValue
    {
        [DataMember] public double Fix { get; set; }
        [DataMember] public double IPrice { get; set; }
        [DataMember] public double Max { get; set; }
        [DataMember] public double Min { get; set; }
        [DataMember] public double Value { get; set; }
    }

    [DataContract]
    public class NonCrude : PropertiedEntityBase
    {
        [DataMember] public BasisType Basis { get; set; }
        [DataMember] public DataValue Cost { get; set; }
        [DataMember] public int Group { get; set; }
        [DataMember] public bool Liquid { get; set; }
    }

    [DataContract]
    public class Crude : NonCrude
    {
        [DataMember] public List<Cut> Cuts { get; set; }
    }

    [DataContract]
    public class Tower : EntityBase
    {
        [DataMember] public double ModeValue { get; set; }
        [DataMember] public List<Property> Utilities { get; set; }
    }

    /// <summary>One assay branch (mode) of the planning model.</summary>
    [DataContract]
    public class Mode : EntityBase
    {
        [DataMember] public Tower Atmospheric { get; set; }
        [DataMember] public Tower Vacuum { get; set; }
        [DataMember] public List<Crude> Crudes { get; set; }
        [DataMember] public string Source { get; set; }
        [DataMember] public DateTime Updated { get; set; }
    }

    public class Assays : List<Mode> { }

    public class DistillationUnits : List<Mode> { }

    [DataContract]
    public class Supply : EntityBase
    {
        [DataMember] public List<Crude> Crudes { get; set; }
        [DataMember] public List<NonCrude> NonCrudes { get; set; }
    }

    public class Supplies : List<Supply> { }

    /// <summary>One assay table of the planning model: a sheet of a workbook.</summary>
    [DataContract]
    public class AssayExcelFile
    {
        [DataMember] public string AssayName { get; set; }
        [DataMember] public string Workbook { get; set; }
        [DataMember] public string Worksheet { get; set; }
        [DataMember] public bool Enabled { get; set; }
    }

    public class AssayExcelFiles : List<AssayExcelFile> { }

    [DataContract]
    public class Period : EntityBase { }

    public class Periods : List<Period> { }

    // Named by using-aliases of the plug-in only.
    public class UnitValue { }

    public class Assay { }

    /// <summary>Receives the service's messages ("UpdateAssaysComplete", "CrudeEvaluationComplete", ...).</summary>
    public interface ICallback
    {
        void Send(string data);
    }
}
