// Stand-in for the assay engine's properties-for-cuts tables (native ABMLdll.dll): cuts as rows,
// property instances as columns, and a cell for each pair, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace VALVARIA.EngineStandIn
{
    public class StandInPropertiesTable : IValvariaPropertiesForCutsTable
    {
        private readonly StandInCutsCollection _cuts = new StandInCutsCollection();
        private readonly StandInPropertiesCollection _properties = new StandInPropertiesCollection();
        private readonly Dictionary<Tuple<IValvariaCutDescription, IValvariaPropertyInstance>, StandInValue> _cells =
            new Dictionary<Tuple<IValvariaCutDescription, IValvariaPropertyInstance>, StandInValue>();

        public IValvariaCutsCollection Cuts
        {
            get { return _cuts; }
        }

        public IValvariaPropertiesCollection Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// The cell of the row's cut and the column's property; an empty one is made when there
        /// is none yet.
        /// </summary>
        public IValvariaValue this[int row, int column]
        {
            get { return CreateAt(_cuts[row], _properties.At(column)); }
        }

        /// <summary>
        /// Returns the existing cell of the pair, or a new empty one.
        /// </summary>
        public IValvariaValue CreateAt(IValvariaCutDescription cut, IValvariaPropertyInstance property)
        {
            var key = Tuple.Create(cut, property);
            StandInValue cell;
            if (!_cells.TryGetValue(key, out cell))
            {
                cell = new StandInValue();
                _cells.Add(key, cell);
            }
            return cell;
        }

        /// <summary>
        /// Adds a copy of the other table's cuts, property instances and cells.
        /// </summary>
        public void CopyFrom(StandInPropertiesTable source)
        {
            var cuts = new Dictionary<IValvariaCutDescription, IValvariaCutDescription>();
            foreach (IValvariaCutDescription cut in source._cuts.Cuts)
            {
                IValvariaCutDescription copy = _cuts.CreateCut();
                copy.Name = cut.Name;
                copy.LowerTemperature.ValueSI = cut.LowerTemperature.ValueSI;
                copy.UpperTemperature.ValueSI = cut.UpperTemperature.ValueSI;
                cuts.Add(cut, copy);
            }
            var properties = new Dictionary<IValvariaPropertyInstance, IValvariaPropertyInstance>();
            foreach (StandInPropertyInstance property in source._properties.PropertyInstances)
            {
                StandInPropertyInstance copy = (StandInPropertyInstance)_properties.CreatePropertyInstance(property.Name);
                copy.UnitValue = property.UnitValue;
                copy.ParameterUnitValue = property.ParameterUnitValue;
                copy.Parameter.ValueSI = property.Parameter.ValueSI;
                copy.Parameter.StringValue = property.Parameter.StringValue;
                properties.Add(property, copy);
            }
            foreach (var cell in source._cells)
            {
                IValvariaValue copy = CreateAt(cuts[cell.Key.Item1], properties[cell.Key.Item2]);
                copy.ValueSI = cell.Value.ValueSI;
                copy.StringValue = cell.Value.StringValue;
                copy.VType = cell.Value.VType;
                copy.State = cell.Value.State;
            }
        }
    }

    public class StandInCutsCollection : IValvariaCutsCollection
    {
        private readonly List<StandInCut> _cuts = new List<StandInCut>();

        public IEnumerable<IValvariaCutDescription> Cuts
        {
            get { return _cuts; }
        }

        public IValvariaCutDescription this[int index]
        {
            get { return _cuts[index]; }
        }

        /// <summary>
        /// Appends a cut named "Cut n" with empty temperatures.
        /// </summary>
        public IValvariaCutDescription CreateCut()
        {
            var cut = new StandInCut { Name = "Cut " + (_cuts.Count + 1) };
            _cuts.Add(cut);
            return cut;
        }

        public int IndexOf(IValvariaCutDescription cut)
        {
            return _cuts.IndexOf(cut as StandInCut);
        }
    }

    public class StandInCut : IValvariaCutDescription
    {
        private readonly StandInValue _lowerTemperature = new StandInValue();
        private readonly StandInValue _upperTemperature = new StandInValue();

        public string Name { get; set; }

        public IValvariaValue LowerTemperature
        {
            get { return _lowerTemperature; }
        }

        public IValvariaValue UpperTemperature
        {
            get { return _upperTemperature; }
        }
    }

    public class StandInPropertiesCollection : IValvariaPropertiesCollection
    {
        private readonly List<StandInPropertyInstance> _instances = new List<StandInPropertyInstance>();

        public IEnumerable<IValvariaPropertyInstance> PropertyInstances
        {
            get { return _instances; }
        }

        public IValvariaPropertyInstance At(int index)
        {
            return _instances[index];
        }

        /// <summary>
        /// Appends an instance of the property; a property may have several (with different
        /// parameters).
        /// </summary>
        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName)
        {
            var instance = new StandInPropertyInstance(propertyName);
            _instances.Add(instance);
            return instance;
        }

        public IEnumerable<IValvariaPropertyInstance> PropertyInstancesForProperty(string propertyName)
        {
            return _instances.Where(i => i.Name == propertyName).ToList();
        }

        public int IndexOf(IValvariaPropertyInstance propertyInstance)
        {
            return _instances.IndexOf(propertyInstance as StandInPropertyInstance);
        }
    }

    /// <summary>
    /// A column: the property, its unit (the dimension's first unit until one is set) and its
    /// parameter (a temperature, or a component name as text).
    /// </summary>
    public class StandInPropertyInstance : IValvariaPropertyInstance
    {
        private readonly StandInProperty _property;
        private readonly StandInValue _parameter = new StandInValue();

        public StandInPropertyInstance(string propertyName)
        {
            _property = new StandInProperty(propertyName);
            UnitDimension = StandInUnitTable.DimensionOfProperty(propertyName);
            UnitValue = UnitDimension.Values.First();
        }

        public string Name
        {
            get { return _property.Name; }
        }

        public IValvariaProperty Property
        {
            get { return _property; }
        }

        public IValvariaUnitDimension UnitDimension { get; private set; }

        public IValvariaUnitValue UnitValue { get; set; }

        public IValvariaUnitValue ParameterUnitValue { get; set; }

        public IValvariaValue Parameter
        {
            get { return _parameter; }
        }
    }

    public class StandInProperty : IValvariaProperty
    {
        public StandInProperty(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Parameters are temperatures here.
        /// </summary>
        public IValvariaUnitDimension ParameterUnits
        {
            get { return StandInUnitTable.FindDimension("Temperature"); }
        }
    }
}
