// Stands in for the host's assay engine API (BelneLia.TorroRex.Infrastructure): properties, property
// instances and values, tables of values per cut, with only the members the plug-ins call.
// Classes in InMemory/ implement these interfaces: whoever adds a member here adds it there too
// (members no job goes through throw InMemoryEngine.NotHere).
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    public interface IValvariaProperty : IValvariaObject
    {
        string Name { get; }
        string Description { get; }
        string GroupName { get; }
        string PIMSTag { get; set; }
        string UnitDimensionName { get; set; }
        IValvariaUnitDimension Units { get; }
        IValvariaUnitValue DefaultUnit { get; set; }
        string ParameterName { get; }
        ValvariaValueType ParameterType { get; set; }
        double ParameterDefaultValue { get; }
        string ParameterUnitDimensionName { get; }
        IValvariaUnitDimension ParameterUnits { get; }
        ValvariaPropertyClass PropertyClass { get; }
        ValvariaDisplayContext DisplayContext { get; }
        bool IsFormula { get; }
        string FormulaString { get; }
        string Method { get; }
        IEnumerable<string> Methods { get; }
        string EstimationMethod { get; set; }
        IEnumerable<string> EstimationMethods { get; }
        string BlendingMethod { get; set; }
        IEnumerable<string> BlendingMethods { get; }
        ValvariaPropertyRange RangeType { get; set; }
        double RangeMin { get; set; }
        double RangeMax { get; set; }
        double LowerLimit { get; set; }
        double UpperLimit { get; set; }
        string OutputFormat { get; set; }
        void AddMethod(string method);
        void AddBlendingMethod(string method);
    }

    public interface IValvariaPropertyInstance : IValvariaObject
    {
        IValvariaProperty Property { get; }
        string Description { get; }
        string Method { get; set; }
        IValvariaPropertyValue Parameter { get; }
        IValvariaUnitValue ParameterUnitValue { get; set; }
        string UnitDimensionName { get; }
        IValvariaUnitDimension UnitDimension { get; }
        IValvariaUnitValue UnitValue { get; set; }
        IValvariaPropertyValue CreatePropertyValue();
        int CompareTo(IValvariaPropertyInstance other);
    }

    public interface IValvariaPropertyInstanceList
    {
        IEnumerable<IValvariaPropertyInstance> PropertyInstances { get; }
        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);
        IValvariaPropertyInstance CreatePropertyInstance(IValvariaCase valvariaCase, string propertyName);
        int Length { get; }
        int IndexOf(IValvariaPropertyInstance instance);
        IEnumerable<IValvariaPropertyInstance> PropertyInstancesForProperty(string propertyName);
    }

    public interface IValvariaPropertyValue
    {
        ValvariaValueType VType { get; set; }
        ValvariaValueState State { get; set; }
        double ValueSI { get; set; }
        double ValueInCurrentUnits { get; }
        double ValueInDefaultUnits { get; set; }
        string ValueStringSI { get; }
        string StringValue { get; set; }
        int IntegerValue { get; set; }
        bool BooleanValue { get; set; }
        DateTime DateTimeValue { get; set; }
        ValvariaRelative Relationship { get; }
        double RelativeValueSI { get; }
        double GetValueInUnits(IValvariaUnitValue unit);
        void SetValueInUnits(double value, IValvariaUnitValue unit);
        double RelativeGetValueInUnits(IValvariaUnitValue unit);
        string ValueInCurrentUnitsString { get; }
        string ValueInDefaultUnitsString { get; }
        string GetValueStringInUnits(IValvariaUnitValue unit);
        void SetValueSI(double value, bool notify);
    }

    public interface IValvariaPropertyList
    {
        IEnumerable<IValvariaProperty> Properties { get; }
        IValvariaPropertyGroupList GroupList { get; }
        IValvariaProperty Find(string name);
        IValvariaProperty FindByPIMSTag(string pimsTag);
        IValvariaProperty CreateProperty(string name, string groupName);
    }

    public interface IValvariaPropertyGroup
    {
        string Name { get; }
        IList<IValvariaProperty> Properties { get; }
        void AddProperty(IValvariaProperty property);
        void RemoveProperty(IValvariaProperty property);
    }

    public interface IValvariaPropertyGroupList
    {
        IEnumerable<IValvariaPropertyGroup> Groups { get; }
        IValvariaPropertyGroup Find(string name);
        IValvariaPropertyGroup CreateGroup(string name);
    }

    public interface IValvariaPropertyFormula
    {
        int CheckFormula(IValvariaPropertyList propList, string propertyName, string expression, Dictionary<string, IValvariaPropertyInstance> independentProperties,
            List<double> startRanges, List<double> endRanges, ref Array data, ref double startRange, ref double endRange);
        IValvariaProperty CreateFormulaProperty(IValvariaPropertyList propList, string propertyName, string propertyGroup, string expression, double startRange, double endRange,
            Dictionary<string, IValvariaPropertyInstance> independentProperties, ValvariaValueType parameterType, string parameterName, object parameterValue);
        bool AddPropertyMethod(IValvariaPropertyList propList, string propertyName, string methodName, string expression, double startRange, double endRange,
            Dictionary<string, IValvariaPropertyInstance> independentProperties, ValvariaValueType parameterType, string parameterName, object parameterValue);
        bool RemovePropertyMethod(IValvariaPropertyList propList, string propertyName, string methodName);
    }

    public interface IValvariaPropertyFilter
    {
        bool ExcludePropertyFromSource(string propName, VALVARIAPropertyDisplaySource callSource);
    }

    public interface IValvariaPropertiesForCutsTable
    {
        IValvariaCutDescriptionList Cuts { get; }
        IValvariaPropertyInstanceList Properties { get; }
        IValvariaPropertyValue this[IValvariaCutDescription cut, IValvariaPropertyInstance instance] { get; set; }
        IValvariaPropertyValue this[int cutIndex, int propertyIndex] { get; }
        IValvariaPropertyValue CreateAt(IValvariaCutDescription cut, IValvariaPropertyInstance instance);
        IValvariaPropertyValue CreateAt(int cutIndex, int propertyIndex);
        Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue> ValuesForCut(IValvariaCutDescription cut);
        void MergeAndOverwrite(IValvariaPropertiesForCutsTable other);
        void Reset();
    }

    public interface IValvariaCutDescriptionList
    {
        IEnumerable<IValvariaCutDescription> Cuts { get; }
        int Length { get; }
        IValvariaCutDescription this[int index] { get; }
        IValvariaCutDescription CreateCut();
        int IndexOf(IValvariaCutDescription cut);
    }

    public interface IValvariaCutDescription : IValvariaObject
    {
        string Name { get; set; }
        string ComponentName { get; set; }
        string LightBasis { get; set; }
        IValvariaPropertyValue LowerTemperature { get; }
        IValvariaPropertyValue UpperTemperature { get; }
        IValvariaUnitValue TemperatureUnit { get; }
    }
}
