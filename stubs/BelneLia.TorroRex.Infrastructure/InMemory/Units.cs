// Plain stand-in for the host engine: an in-memory unit table. Each unit converts linearly to SI
// (SI = value * Factor + Offset); a table made with CreateSI holds one SI unit per dimension, whose
// conversion is the identity (Temperature also C and F, the units the plug-ins name for cut
// points), and one unit set named "SI".
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    public class InMemoryUnitValue : IValvariaUnitValue
    {
        public InMemoryUnitValue(string name, double factor = 1.0, double offset = 0.0)
        {
            Name = name;
            Factor = factor;
            Offset = offset;
        }

        public string Name { get; }
        public double Factor { get; }
        public double Offset { get; }
        public double ConvertToSI(double value) => value * Factor + Offset;
        public double ConvertSIToThis(double value) => (value - Offset) / Factor;
    }

    public class InMemoryUnitDimension : IValvariaUnitDimension
    {
        private readonly List<IValvariaUnitValue> _values;

        /// <summary>The first unit is the SI unit, returned for an empty unit name.</summary>
        public InMemoryUnitDimension(string name, params IValvariaUnitValue[] values)
        {
            Name = name;
            _values = values.ToList();
        }

        public string Name { get; }
        public IEnumerable<IValvariaUnitValue> Values => _values;

        public IValvariaUnitValue FindValue(string name) =>
            string.IsNullOrEmpty(name) ? _values.FirstOrDefault() : _values.FirstOrDefault(v => v.Name == name);
    }

    public class InMemoryUnitSet : IValvariaUnitSet
    {
        private readonly Dictionary<string, IValvariaUnitValue> _units;

        public InMemoryUnitSet(string name, Dictionary<string, IValvariaUnitValue> unitByDimension)
        {
            Name = name;
            _units = unitByDimension;
        }

        public string Name { get; }

        public IValvariaUnitValue GetUnitValueForDimension(string dimensionName) =>
            dimensionName != null && _units.TryGetValue(dimensionName, out var unit) ? unit : null;
    }

    public class InMemoryUnitTable : IValvariaUnitTable
    {
        private readonly List<IValvariaUnitDimension> _dimensions = new List<IValvariaUnitDimension>();
        private readonly List<IValvariaUnitSet> _unitSets = new List<IValvariaUnitSet>();

        public IEnumerable<IValvariaUnitDimension> Dimensions => _dimensions;
        public IEnumerable<IValvariaUnitSet> UnitSets => _unitSets;

        public IValvariaUnitDimension FindDimension(string name) => _dimensions.FirstOrDefault(d => d.Name == name);

        public void AddDimension(IValvariaUnitDimension dimension) => _dimensions.Add(dimension);

        public void AddUnitSet(IValvariaUnitSet unitSet) => _unitSets.Add(unitSet);

        /// <summary>Builds a table from dimension name -> SI unit name, with the unit set "SI".</summary>
        public static InMemoryUnitTable CreateSI(IDictionary<string, string> siUnitByDimension)
        {
            var table = new InMemoryUnitTable();
            var si = new Dictionary<string, IValvariaUnitValue>();
            foreach (var pair in siUnitByDimension)
            {
                var unit = new InMemoryUnitValue(pair.Value);
                table.AddDimension(pair.Key == "Temperature"
                    ? new InMemoryUnitDimension(pair.Key, unit, new InMemoryUnitValue("C", 1, 273.15), new InMemoryUnitValue("F", 5.0 / 9, 273.15 - 32 * 5.0 / 9))
                    : new InMemoryUnitDimension(pair.Key, unit));
                si[pair.Key] = unit;
            }
            table.AddUnitSet(new InMemoryUnitSet("SI", si));
            return table;
        }
    }
}
