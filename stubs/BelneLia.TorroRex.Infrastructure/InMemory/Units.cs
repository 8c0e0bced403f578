// Plain stand-in for the host engine: an in-memory unit table. Each unit converts linearly to SI
// (SI = value * Factor + Offset), API gravity excepted; a table made with CreateSI holds one SI unit
// per dimension, whose conversion is the identity, with the other units the plug-ins name (C and F
// beside K for cut points, fract. beside % for the PIMS balances, SG_60/60 and API beside kg/m3 for
// the PIMS gravities), and one unit set named "SI".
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

    /// <summary>API gravity of a density (kg/m3): 141.5 / SG - 131.5, SG the density over water's at 60 °F.</summary>
    public class InMemoryApiGravity : IValvariaUnitValue
    {
        public string Name => "API";
        public double ConvertToSI(double value) => 141.5 / (value + 131.5) * InMemoryUnitTable.WaterDensity60F;
        public double ConvertSIToThis(double value) => 141.5 * InMemoryUnitTable.WaterDensity60F / value - 131.5;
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
        /// <summary>The density of water at 60 °F (kg/m3), the reference of the specific gravities.</summary>
        public const double WaterDensity60F = 999.016;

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
                table.AddDimension(new InMemoryUnitDimension(pair.Key, new IValvariaUnitValue[] { unit }.Concat(OtherUnits(pair.Value)).ToArray()));
                si[pair.Key] = unit;
            }
            table.AddUnitSet(new InMemoryUnitSet("SI", si));
            return table;
        }

        private static IValvariaUnitValue[] OtherUnits(string siUnit)
        {
            switch (siUnit)
            {
                case "K":
                    return new IValvariaUnitValue[] { new InMemoryUnitValue("C", 1, 273.15), new InMemoryUnitValue("F", 5.0 / 9, 273.15 - 32 * 5.0 / 9) };
                case "%":
                    return new IValvariaUnitValue[] { new InMemoryUnitValue("fract.", 100) };
                case "kg/m3":
                    return new IValvariaUnitValue[] { new InMemoryUnitValue("SG_60/60", WaterDensity60F), new InMemoryApiGravity() };
                default:
                    return new IValvariaUnitValue[0];
            }
        }
    }
}
