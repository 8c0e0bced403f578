// Plain stand-in for the host engine: in-memory property catalogue, property instances and values.
// A value keeps its number in SI and converts through the unit it is asked for. Members that no job
// of the plug-ins goes through throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    internal static class InMemoryEngine
    {
        public static Exception NotHere(string member) =>
            new NotSupportedException(member + " is not kept by the in-memory stand-in of the host engine.");
    }

    /// <summary>A property definition; set what the host knows with an object initializer.</summary>
    public class InMemoryProperty : IValvariaProperty
    {
        public InMemoryProperty(string name) { Name = name; }

        public Guid uuid { get; } = Guid.NewGuid();
        public string Name { get; }
        public string Description { get; set; }
        public string GroupName { get; set; }
        public string PIMSTag { get; set; }
        public string UnitDimensionName { get; set; }
        public IValvariaUnitDimension Units { get; set; }
        public IValvariaUnitValue DefaultUnit { get; set; }
        public string ParameterName { get; set; }
        public ValvariaValueType ParameterType { get; set; }
        public double ParameterDefaultValue { get; set; }
        public string ParameterUnitDimensionName { get; set; }
        public IValvariaUnitDimension ParameterUnits { get; set; }
        public ValvariaPropertyClass PropertyClass { get; set; }
        public ValvariaDisplayContext DisplayContext { get; set; }
        public bool IsFormula { get; set; }
        public string FormulaString { get; set; }
        public string Method { get; set; }
        public IEnumerable<string> Methods => _methods;
        public string EstimationMethod { get; set; }
        public IEnumerable<string> EstimationMethods { get; set; } = new List<string>();
        public string BlendingMethod { get; set; }
        public IEnumerable<string> BlendingMethods => _blendingMethods;
        public ValvariaPropertyRange RangeType { get; set; }
        public double RangeMin { get; set; }
        public double RangeMax { get; set; }
        public double LowerLimit { get; set; } = double.MinValue;
        public double UpperLimit { get; set; } = double.MaxValue;
        public string OutputFormat { get; set; } = "%10.4f";

        private readonly List<string> _methods = new List<string>();
        private readonly List<string> _blendingMethods = new List<string>();
        public void AddMethod(string method) => _methods.Add(method);
        public void AddBlendingMethod(string method) => _blendingMethods.Add(method);
    }

    /// <summary>The property catalogue of the engine; instances find their units in Units.</summary>
    public class InMemoryPropertyList : IValvariaPropertyList
    {
        private readonly List<IValvariaProperty> _properties = new List<IValvariaProperty>();

        public InMemoryPropertyList(IValvariaUnitTable units)
        {
            Units = units;
            GroupList = new InMemoryPropertyGroupList(this);
        }

        public IValvariaUnitTable Units { get; }
        public IEnumerable<IValvariaProperty> Properties => _properties;
        public IValvariaPropertyGroupList GroupList { get; }

        public void Add(IValvariaProperty property) => _properties.Add(property);
        public IValvariaProperty Find(string name) => _properties.FirstOrDefault(p => p.Name == name);
        public IValvariaProperty FindByPIMSTag(string pimsTag) => _properties.FirstOrDefault(p => p.PIMSTag == pimsTag);

        public IValvariaProperty CreateProperty(string name, string groupName)
        {
            var property = new InMemoryProperty(name) { GroupName = groupName };
            Add(property);
            return property;
        }
    }

    /// <summary>A property group: the properties it was given and those of the catalogue that name it.</summary>
    public class InMemoryPropertyGroup : IValvariaPropertyGroup
    {
        public InMemoryPropertyGroup(string name) { Name = name; }

        public string Name { get; }
        public IList<IValvariaProperty> Properties { get; } = new List<IValvariaProperty>();

        public void AddProperty(IValvariaProperty property)
        {
            if (!Properties.Contains(property))
            {
                Properties.Add(property);
            }
        }

        public void RemoveProperty(IValvariaProperty property) => Properties.Remove(property);
    }

    /// <summary>The groups of the catalogue, made from the group names of its properties.</summary>
    public class InMemoryPropertyGroupList : IValvariaPropertyGroupList
    {
        private readonly List<InMemoryPropertyGroup> _groups = new List<InMemoryPropertyGroup>();
        private readonly InMemoryPropertyList _catalogue;
        private readonly HashSet<IValvariaProperty> _grouped = new HashSet<IValvariaProperty>();

        public InMemoryPropertyGroupList(InMemoryPropertyList catalogue) { _catalogue = catalogue; }

        public IEnumerable<IValvariaPropertyGroup> Groups
        {
            get
            {
                // A property joins its group once; a later RemoveProperty keeps it out.
                foreach (IValvariaProperty property in _catalogue.Properties.Where(p => !string.IsNullOrEmpty(p.GroupName) && _grouped.Add(p)))
                {
                    (FindGroup(property.GroupName) ?? (InMemoryPropertyGroup)CreateGroup(property.GroupName)).AddProperty(property);
                }
                return _groups.ToList();
            }
        }

        public IValvariaPropertyGroup Find(string name) => Groups.FirstOrDefault(g => g.Name == name);

        public IValvariaPropertyGroup CreateGroup(string name) => InMemoryPIMSTables.Add(_groups, new InMemoryPropertyGroup(name));

        private InMemoryPropertyGroup FindGroup(string name) => _groups.FirstOrDefault(g => g.Name == name);
    }

    public class InMemoryPropertyValue : IValvariaPropertyValue
    {
        private double _valueSI = double.NaN;
        private string _string;

        /// <param name="currentUnit">Unit of ValueInCurrentUnits; SI when null.</param>
        /// <param name="defaultUnit">Unit of ValueInDefaultUnits; SI when null.</param>
        public InMemoryPropertyValue(IValvariaUnitValue currentUnit = null, IValvariaUnitValue defaultUnit = null)
        {
            CurrentUnit = currentUnit;
            DefaultUnit = defaultUnit;
        }

        public IValvariaUnitValue CurrentUnit { get; }
        public IValvariaUnitValue DefaultUnit { get; }
        public ValvariaValueType VType { get; set; } = ValvariaValueType.Empty;
        public ValvariaValueState State { get; set; }
        public ValvariaRelative Relationship => ValvariaRelative.None;
        public double RelativeValueSI => ValueSI;

        public double ValueSI
        {
            get => _valueSI;
            set { _valueSI = value; VType = ValvariaValueType.Double; }
        }

        public string StringValue
        {
            get => _string;
            set { _string = value; VType = ValvariaValueType.String; }
        }

        public int IntegerValue { get => (int)ValueSI; set => ValueSI = value; }
        public bool BooleanValue { get => ValueSI != 0; set => ValueSI = value ? 1 : 0; }
        public DateTime DateTimeValue { get => DateTime.FromOADate(ValueSI); set => ValueSI = value.ToOADate(); }

        public double ValueInCurrentUnits => CurrentUnit == null ? ValueSI : CurrentUnit.ConvertSIToThis(ValueSI);

        public double ValueInDefaultUnits
        {
            get => DefaultUnit == null ? ValueSI : DefaultUnit.ConvertSIToThis(ValueSI);
            set => ValueSI = DefaultUnit == null ? value : DefaultUnit.ConvertToSI(value);
        }

        public string ValueStringSI => ValueSI.ToString(CultureInfo.InvariantCulture);
        public string ValueInCurrentUnitsString => ValueInCurrentUnits.ToString(CultureInfo.InvariantCulture);
        public string ValueInDefaultUnitsString => ValueInDefaultUnits.ToString(CultureInfo.InvariantCulture);

        public double GetValueInUnits(IValvariaUnitValue unit) => unit == null ? ValueSI : unit.ConvertSIToThis(ValueSI);
        public double RelativeGetValueInUnits(IValvariaUnitValue unit) => GetValueInUnits(unit);
        public string GetValueStringInUnits(IValvariaUnitValue unit) => GetValueInUnits(unit).ToString(CultureInfo.InvariantCulture);
        public void SetValueInUnits(double value, IValvariaUnitValue unit) => ValueSI = unit == null ? value : unit.ConvertToSI(value);
        public void SetValueSI(double value, bool notify) => ValueSI = value;
    }

    public class InMemoryPropertyInstance : IValvariaPropertyInstance
    {
        private readonly IValvariaUnitTable _units;

        public InMemoryPropertyInstance(IValvariaProperty property, IValvariaUnitTable units)
        {
            Property = property;
            _units = units;
            // Only a property with a parameter (for example a viscosity at a temperature) has one.
            if (!string.IsNullOrEmpty(property.ParameterName))
            {
                Parameter = new InMemoryPropertyValue();
            }
        }

        public Guid uuid { get; } = Guid.NewGuid();
        public IValvariaProperty Property { get; }
        public IValvariaPropertyValue Parameter { get; }
        public IValvariaUnitValue ParameterUnitValue { get; set; }
        public IValvariaUnitValue UnitValue { get; set; }
        public string Method { get; set; }
        public string UnitDimensionName => Property.UnitDimensionName;
        public IValvariaUnitDimension UnitDimension =>
            string.IsNullOrEmpty(UnitDimensionName) ? null : _units?.FindDimension(UnitDimensionName);

        /// <summary>Property description, followed by the parameter (in SI) when one is set.</summary>
        public string Description
        {
            get
            {
                string text = Property.Description ?? Property.Name;
                if (Parameter != null && Parameter.VType != ValvariaValueType.Empty)
                {
                    text += " @ " + Parameter.ValueSI.ToString(CultureInfo.InvariantCulture);
                }
                return text;
            }
        }

        public IValvariaPropertyValue CreatePropertyValue() => new InMemoryPropertyValue(UnitValue, Property.DefaultUnit);

        public int CompareTo(IValvariaPropertyInstance other)
        {
            int byName = string.CompareOrdinal(Property.Name, other?.Property.Name);
            if (byName != 0 || Parameter == null || other.Parameter == null)
            {
                return byName;
            }
            return Parameter.ValueSI.CompareTo(other.Parameter.ValueSI);
        }

        /// <summary>True when both name the same property at the same parameter value.</summary>
        internal bool SameAs(IValvariaPropertyInstance other) =>
            Property.Name == other.Property.Name
            && (Parameter == null || Parameter.VType == ValvariaValueType.Empty
                ? other.Parameter == null || other.Parameter.VType == ValvariaValueType.Empty
                : other.Parameter != null && other.Parameter.VType != ValvariaValueType.Empty
                  && Math.Abs(Parameter.ValueSI - other.Parameter.ValueSI) < 1e-9);
    }

    public class InMemoryPropertyInstanceList : IValvariaPropertyInstanceList
    {
        private readonly List<IValvariaPropertyInstance> _instances = new List<IValvariaPropertyInstance>();

        public InMemoryPropertyInstanceList(InMemoryPropertyList catalogue) { Catalogue = catalogue; }

        public InMemoryPropertyList Catalogue { get; }
        public IEnumerable<IValvariaPropertyInstance> PropertyInstances => _instances;
        public int Length => _instances.Count;

        /// <summary>Adds a new instance of the named property; null when the catalogue has no such property.</summary>
        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName)
        {
            IValvariaProperty property = Catalogue.Find(propertyName);
            if (property == null)
            {
                return null;
            }
            var instance = new InMemoryPropertyInstance(property, Catalogue.Units);
            _instances.Add(instance);
            return instance;
        }

        public IValvariaPropertyInstance CreatePropertyInstance(IValvariaCase valvariaCase, string propertyName) => CreatePropertyInstance(propertyName);
        public int IndexOf(IValvariaPropertyInstance instance) => _instances.IndexOf(instance);
        public IEnumerable<IValvariaPropertyInstance> PropertyInstancesForProperty(string propertyName) =>
            _instances.Where(i => i.Property.Name == propertyName).ToList();
    }
}
