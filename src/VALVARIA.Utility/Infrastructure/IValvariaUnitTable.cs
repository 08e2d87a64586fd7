using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The engine's units: the unit sets and the dimensions with their unit values.
    /// </summary>
    public interface IValvariaUnitTable
    {
        IValvariaUnitSet SISet { get; }

        IEnumerable<IValvariaUnitSet> UnitSets { get; }

        IEnumerable<IValvariaUnitDimension> Dimensions { get; }

        IValvariaUnitSet CreateUnitSet(string name, IValvariaUnitSet basedOn);
    }

    public interface IValvariaUnitSet
    {
        string Name { get; }
    }

    public interface IValvariaUnitDimension
    {
        IEnumerable<IValvariaUnitValue> Values { get; }

        /// <summary>
        /// Returns null when the dimension has no unit of this name.
        /// </summary>
        IValvariaUnitValue FindValue(string unitName);
    }

    public interface IValvariaUnitValue
    {
        string Name { get; }
    }
}
