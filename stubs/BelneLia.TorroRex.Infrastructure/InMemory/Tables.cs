// Plain stand-in for the host engine: an in-memory table of property values per cut, its cut list and
// cut descriptions. Values are kept per (cut, property instance); nothing is calculated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    public class InMemoryCutDescription : IValvariaCutDescription
    {
        public InMemoryCutDescription(IValvariaUnitTable units)
        {
            TemperatureUnit = units?.FindDimension("Temperature")?.FindValue(string.Empty);
            LowerTemperature = new InMemoryPropertyValue(TemperatureUnit, TemperatureUnit);
            UpperTemperature = new InMemoryPropertyValue(TemperatureUnit, TemperatureUnit);
        }

        public Guid uuid { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string ComponentName { get; set; }
        public string LightBasis { get; set; }
        public IValvariaPropertyValue LowerTemperature { get; }
        public IValvariaPropertyValue UpperTemperature { get; }
        public IValvariaUnitValue TemperatureUnit { get; }
    }

    public class InMemoryCutList : IValvariaCutDescriptionList
    {
        private readonly List<IValvariaCutDescription> _cuts = new List<IValvariaCutDescription>();
        private readonly IValvariaUnitTable _units;

        public InMemoryCutList(IValvariaUnitTable units) { _units = units; }

        public IEnumerable<IValvariaCutDescription> Cuts => _cuts;
        public int Length => _cuts.Count;
        public IValvariaCutDescription this[int index] => _cuts[index];
        public int IndexOf(IValvariaCutDescription cut) => _cuts.IndexOf(cut);

        public IValvariaCutDescription CreateCut()
        {
            var cut = new InMemoryCutDescription(_units);
            _cuts.Add(cut);
            return cut;
        }
    }

    public class InMemoryPropertiesForCutsTable : IValvariaPropertiesForCutsTable
    {
        private readonly Dictionary<(IValvariaCutDescription, IValvariaPropertyInstance), IValvariaPropertyValue> _values =
            new Dictionary<(IValvariaCutDescription, IValvariaPropertyInstance), IValvariaPropertyValue>();
        private readonly InMemoryCutList _cuts;
        private readonly InMemoryPropertyInstanceList _properties;

        public InMemoryPropertiesForCutsTable(InMemoryPropertyList catalogue)
        {
            _cuts = new InMemoryCutList(catalogue.Units);
            _properties = new InMemoryPropertyInstanceList(catalogue);
        }

        public IValvariaCutDescriptionList Cuts => _cuts;
        public IValvariaPropertyInstanceList Properties => _properties;

        /// <summary>The value at a cut and property; setting null removes it.</summary>
        public IValvariaPropertyValue this[IValvariaCutDescription cut, IValvariaPropertyInstance instance]
        {
            get => _values.TryGetValue((cut, instance), out var value) ? value : null;
            set
            {
                if (value == null)
                {
                    _values.Remove((cut, instance));
                }
                else
                {
                    _values[(cut, instance)] = value;
                }
            }
        }

        public IValvariaPropertyValue this[int cutIndex, int propertyIndex] => this[_cuts[cutIndex], _properties.PropertyInstances.ElementAt(propertyIndex)];

        public IValvariaPropertyValue CreateAt(IValvariaCutDescription cut, IValvariaPropertyInstance instance)
        {
            IValvariaPropertyValue value = this[cut, instance];
            if (value == null)
            {
                value = new InMemoryPropertyValue(instance.UnitValue, instance.Property.DefaultUnit);
                this[cut, instance] = value;
            }
            return value;
        }

        public IValvariaPropertyValue CreateAt(int cutIndex, int propertyIndex) => CreateAt(_cuts[cutIndex], _properties.PropertyInstances.ElementAt(propertyIndex));

        public Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue> ValuesForCut(IValvariaCutDescription cut) =>
            _values.Where(pair => pair.Key.Item1 == cut).ToDictionary(pair => pair.Key.Item2, pair => pair.Value);

        public void Reset() => _values.Clear();

        /// <summary>Copies every value of the other table here, matching cuts by name and instances by
        /// property and parameter, and adding the cuts and instances this table lacks.</summary>
        public void MergeAndOverwrite(IValvariaPropertiesForCutsTable other)
        {
            foreach (IValvariaCutDescription otherCut in other.Cuts.Cuts)
            {
                IValvariaCutDescription cut = _cuts.Cuts.FirstOrDefault(c => c.Name == otherCut.Name);
                if (cut == null)
                {
                    cut = _cuts.CreateCut();
                    cut.Name = otherCut.Name;
                    cut.LowerTemperature.ValueSI = otherCut.LowerTemperature.ValueSI;
                    cut.UpperTemperature.ValueSI = otherCut.UpperTemperature.ValueSI;
                }
                foreach (IValvariaPropertyInstance otherInstance in other.Properties.PropertyInstances)
                {
                    IValvariaPropertyValue otherValue = other[otherCut, otherInstance];
                    if (otherValue == null)
                    {
                        continue;
                    }
                    CopyValue(otherValue, CreateAt(cut, FindOrAddInstance(otherInstance)));
                }
            }
        }

        internal IValvariaPropertyInstance FindOrAddInstance(IValvariaPropertyInstance like)
        {
            IValvariaPropertyInstance instance = _properties.PropertyInstances.OfType<InMemoryPropertyInstance>().FirstOrDefault(i => i.SameAs(like));
            if (instance == null)
            {
                instance = _properties.CreatePropertyInstance(like.Property.Name);
                if (instance.Parameter != null && like.Parameter != null && like.Parameter.VType != ValvariaValueType.Empty)
                {
                    instance.Parameter.ValueSI = like.Parameter.ValueSI;
                }
            }
            return instance;
        }

        internal static void CopyValue(IValvariaPropertyValue from, IValvariaPropertyValue to)
        {
            if (from.VType == ValvariaValueType.String)
            {
                to.StringValue = from.StringValue;
            }
            else if (from.VType != ValvariaValueType.Empty)
            {
                to.ValueSI = from.ValueSI;
            }
        }
    }
}
