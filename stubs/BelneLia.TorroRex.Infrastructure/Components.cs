// Stands in for the host's assay engine API (BelneLia.TorroRex.Infrastructure): the pure component list,
// with only the members the plug-ins call.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    public interface IValvariaComponentList
    {
        IEnumerable<IValvariaComponent> Components { get; }
        IEnumerable<string> ComponentNames { get; }
        IEnumerable<string> Groups { get; }
        IEnumerable<IValvariaComponent> ComponentsByGroup(string group);
        IValvariaComponent FindComponent(string name);
        string GetComponentNameByDisplayName(string displayName);
    }

    public interface IValvariaComponent
    {
        string Name { get; }
        string DisplayName { get; }
        string HysysDisplayName { get; }
        string GroupName { get; }
        string CASNumber { get; }
        IEnumerable<string> Aliases { get; }
        bool IsPredictable { get; }
        IValvariaPropertyValue BoilingPoint { get; }
        IValvariaPropertyValue GetPropertyByName(string propertyName);
    }
}
