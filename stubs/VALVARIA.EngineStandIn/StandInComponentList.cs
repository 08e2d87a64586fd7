// Stand-in for the assay engine's pure component list (native ABMLdll.dll): a handful of
// components with a molecular weight (kg/kgmole), a standard liquid density (kg/m3) and a normal
// boiling point (C) each.
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace VALVARIA.EngineStandIn
{
    /// <summary>
    /// The list holds eight fixed components. FindComponent matches Name exactly, not DisplayName,
    /// and gives null when nothing matches. ComponentNames builds a new list on each read, and
    /// GetPropertyByName gives null for a null or unknown key.
    /// </summary>
    public class StandInComponentList : IValvariaComponentList
    {
        private readonly List<StandInComponent> _components = new List<StandInComponent>
        {
            new StandInComponent("Methane", "C1", 16.043, 300.0, -161.5),
            new StandInComponent("Ethane", "C2", 30.070, 355.7, -88.6),
            new StandInComponent("Propane", "C3", 44.097, 506.7, -42.1),
            new StandInComponent("i-Butane", "iC4", 58.123, 562.1, -11.7),
            new StandInComponent("n-Butane", "nC4", 58.123, 583.0, -0.5),
            new StandInComponent("i-Pentane", "iC5", 72.150, 623.3, 27.8),
            new StandInComponent("n-Pentane", "nC5", 72.150, 629.7, 36.1),
            new StandInComponent("H2O", "Water", 18.015, 998.0, 100.0)
        };

        public bool RefsysFlag { get; set; }

        public ICollection<string> ComponentNames
        {
            get { return _components.Select(c => c.Name).ToList(); }
        }

        public IValvariaComponent FindComponent(string name)
        {
            return _components.FirstOrDefault(c => c.Name == name);
        }
    }

    public class StandInComponent : IValvariaComponent
    {
        private readonly Dictionary<string, IValvariaValue> _properties = new Dictionary<string, IValvariaValue>();

        public StandInComponent(string name, string displayName, double molecularWeight, double stdLiquidDensity, double boilingPoint)
        {
            Name = name;
            DisplayName = displayName;
            _properties.Add("MolecularWeight", new StandInValue(molecularWeight));
            _properties.Add("StdLiquidDensity", new StandInValue(stdLiquidDensity));
            _properties.Add("BoilingPoint", new StandInValue(boilingPoint));
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public IValvariaValue BoilingPoint
        {
            get { return _properties["BoilingPoint"]; }
        }

        /// <summary>
        /// Returns null for a property the component does not have.
        /// </summary>
        public IValvariaValue GetPropertyByName(string name)
        {
            IValvariaValue value;
            return name != null && _properties.TryGetValue(name, out value) ? value : null;
        }
    }
}
