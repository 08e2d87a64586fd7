using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The engine's pure components.
    /// </summary>
    public interface IValvariaComponentList
    {
        bool RefsysFlag { get; set; }

        ICollection<string> ComponentNames { get; }

        /// <summary>
        /// Returns null when there is no component of this name.
        /// </summary>
        IValvariaComponent FindComponent(string name);
    }

    public interface IValvariaComponent
    {
        string Name { get; }

        string DisplayName { get; }

        IValvariaValue BoilingPoint { get; }

        IValvariaValue GetPropertyByName(string name);
    }
}
