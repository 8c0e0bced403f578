// Stands in for the host's assay engine API (BelneLia.TorroRex.Infrastructure): unit table, dimensions,
// unit values and unit sets, with only the members the plug-ins call.
// Classes in InMemory/ implement these interfaces: whoever adds a member here adds it there too
// (members no job goes through throw InMemoryEngine.NotHere).
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    public interface IValvariaUnitTable
    {
        IEnumerable<IValvariaUnitDimension> Dimensions { get; }
        IEnumerable<IValvariaUnitSet> UnitSets { get; }
        IValvariaUnitDimension FindDimension(string name);
    }

    public interface IValvariaUnitDimension
    {
        string Name { get; }
        IEnumerable<IValvariaUnitValue> Values { get; }
        IValvariaUnitValue FindValue(string name);
    }

    public interface IValvariaUnitValue
    {
        string Name { get; }
        double ConvertToSI(double value);
        double ConvertSIToThis(double value);
    }

    public interface IValvariaUnitSet
    {
        string Name { get; }
        IValvariaUnitValue GetUnitValueForDimension(string dimensionName);
    }
}
