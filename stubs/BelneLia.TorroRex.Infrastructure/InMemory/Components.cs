// Plain stand-in for the host engine: the pure component list (light ends and the pure components a
// cut map can name), each with its normal boiling point, molecular weight and standard liquid
// density (15 °C). Components are found by name, display name or alias, ignoring case.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure.InMemory
{
    public class InMemoryComponent : IValvariaComponent
    {
        private readonly Dictionary<string, double> _propertiesSI;

        public InMemoryComponent(string name, string displayName, string groupName, string casNumber, double boilingPointK, double molecularWeight, double stdLiquidDensity)
        {
            Name = name;
            DisplayName = displayName;
            HysysDisplayName = displayName;
            GroupName = groupName;
            CASNumber = casNumber;
            Aliases = new List<string> { displayName };
            _propertiesSI = new Dictionary<string, double>
            {
                { "NormalBoilingPoint", boilingPointK }, { "MolecularWeight", molecularWeight }, { "StdLiquidDensity", stdLiquidDensity }
            };
        }

        public string Name { get; }
        public string DisplayName { get; }
        public string HysysDisplayName { get; }
        public string GroupName { get; }
        public string CASNumber { get; }
        public IEnumerable<string> Aliases { get; }
        public bool IsPredictable => false;
        public IValvariaPropertyValue BoilingPoint => GetPropertyByName("NormalBoilingPoint");

        /// <summary>The named property in SI, or null when the component has none.</summary>
        public IValvariaPropertyValue GetPropertyByName(string propertyName) =>
            propertyName != null && _propertiesSI.TryGetValue(propertyName, out double value) ? new InMemoryPropertyValue { ValueSI = value } : null;
    }

    public class InMemoryComponentList : IValvariaComponentList
    {
        private readonly List<IValvariaComponent> _components = new List<IValvariaComponent>
        {
            new InMemoryComponent("NITROGEN", "Nitrogen", "Inorganics", "7727-37-9", 77.35, 28.013, 806.1),
            new InMemoryComponent("CO2", "CO2", "Inorganics", "124-38-9", 194.67, 44.010, 827.0),
            new InMemoryComponent("H2S", "H2S", "Inorganics", "7783-06-4", 212.80, 34.081, 801.0),
            new InMemoryComponent("METHANE", "Methane", "Light Ends", "74-82-8", 111.66, 16.043, 300.0),
            new InMemoryComponent("ETHANE", "Ethane", "Light Ends", "74-84-0", 184.55, 30.070, 355.7),
            new InMemoryComponent("PROPANE", "Propane", "Light Ends", "74-98-6", 231.11, 44.097, 507.0),
            new InMemoryComponent("ISOBUTANE", "i-Butane", "Light Ends", "75-28-5", 261.43, 58.123, 562.9),
            new InMemoryComponent("N-BUTANE", "n-Butane", "Light Ends", "106-97-8", 272.65, 58.123, 584.1),
            new InMemoryComponent("ISOPENTANE", "i-Pentane", "Light Ends", "78-78-4", 300.99, 72.150, 624.7),
            new InMemoryComponent("N-PENTANE", "n-Pentane", "Light Ends", "109-66-0", 309.22, 72.150, 631.1),
            new InMemoryComponent("CYCLOPENTANE", "Cyclopentane", "Naphthenes", "287-92-3", 322.40, 70.134, 750.0),
            new InMemoryComponent("BENZENE", "Benzene", "Aromatics", "71-43-2", 353.24, 78.114, 884.6)
        };

        public IEnumerable<IValvariaComponent> Components => _components;
        public IEnumerable<string> ComponentNames => _components.Select(c => c.Name).ToList();
        public IEnumerable<string> Groups => _components.Select(c => c.GroupName).Distinct().ToList();
        public IEnumerable<IValvariaComponent> ComponentsByGroup(string group) => _components.Where(c => c.GroupName == group).ToList();

        public IValvariaComponent FindComponent(string name) =>
            _components.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
            ?? _components.FirstOrDefault(c => c.Aliases.Any(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase)));

        /// <summary>The name of the component shown as displayName, or null when none is.</summary>
        public string GetComponentNameByDisplayName(string displayName) =>
            _components.FirstOrDefault(c => string.Equals(c.DisplayName, displayName, StringComparison.OrdinalIgnoreCase))?.Name;
    }
}
