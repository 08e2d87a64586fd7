// Stand-in for the assay engine's unit table and values (native ABMLdll.dll): unit sets, a few
// dimensions with their unit names, and a plain value holder. No unit conversion is done.
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace VALVARIA.EngineStandIn
{
    public class StandInUnitTable : IValvariaUnitTable
    {
        private static readonly List<StandInUnitDimension> _dimensions = new List<StandInUnitDimension>
        {
            new StandInUnitDimension("Temperature", "C", "K", "F"),
            new StandInUnitDimension("Fraction", "fraction", "%"),
            new StandInUnitDimension("Density", "kg/m3", "g/cm3", "API"),
            new StandInUnitDimension("MolecularWeight", "kg/kgmole", "lb/lbmole"),
            new StandInUnitDimension("Viscosity", "cP", "cSt"),
            new StandInUnitDimension("Dimensionless", "")
        };

        private readonly List<StandInUnitSet> _unitSets = new List<StandInUnitSet>
        {
            new StandInUnitSet("SI"),
            new StandInUnitSet("EuroSI"),
            new StandInUnitSet("Field")
        };

        public IValvariaUnitSet SISet
        {
            get { return _unitSets[0]; }
        }

        public IEnumerable<IValvariaUnitSet> UnitSets
        {
            get { return _unitSets; }
        }

        public IEnumerable<IValvariaUnitDimension> Dimensions
        {
            get { return _dimensions; }
        }

        /// <summary>
        /// A unit set of a name already there is returned as it is.
        /// </summary>
        public IValvariaUnitSet CreateUnitSet(string name, IValvariaUnitSet basedOn)
        {
            StandInUnitSet unitSet = _unitSets.FirstOrDefault(s => s.Name == name);
            if (unitSet == null)
            {
                unitSet = new StandInUnitSet(name);
                _unitSets.Add(unitSet);
            }
            return unitSet;
        }

        public IValvariaUnitSet FindUnitSet(string name)
        {
            return _unitSets.FirstOrDefault(s => s.Name == name);
        }

        /// <summary>
        /// The dimension a property's values are given in, guessed from its name.
        /// </summary>
        public static StandInUnitDimension DimensionOfProperty(string propertyName)
        {
            string name = propertyName ?? string.Empty;
            string dimension = "Dimensionless";
            if (name.Contains("Composition") || name.Contains("Yield") || name.Contains("Content"))
            {
                dimension = "Fraction";
            }
            else if (name.Contains("Temperature") || name.Contains("Point"))
            {
                dimension = "Temperature";
            }
            else if (name.Contains("Density") || name.Contains("Gravity"))
            {
                dimension = "Density";
            }
            else if (name.Contains("MolecularWeight"))
            {
                dimension = "MolecularWeight";
            }
            else if (name.Contains("Viscosity"))
            {
                dimension = "Viscosity";
            }
            return FindDimension(dimension);
        }

        public static StandInUnitDimension FindDimension(string name)
        {
            return _dimensions.First(d => d.Name == name);
        }
    }

    public class StandInUnitSet : IValvariaUnitSet
    {
        public StandInUnitSet(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class StandInUnitDimension : IValvariaUnitDimension
    {
        private readonly List<StandInUnitValue> _values;

        public StandInUnitDimension(string name, params string[] unitNames)
        {
            Name = name;
            _values = unitNames.Select(n => new StandInUnitValue(n)).ToList();
        }

        public string Name { get; private set; }

        public IEnumerable<IValvariaUnitValue> Values
        {
            get { return _values; }
        }

        public IValvariaUnitValue FindValue(string unitName)
        {
            return _values.FirstOrDefault(v => v.Name == unitName);
        }
    }

    public class StandInUnitValue : IValvariaUnitValue
    {
        public StandInUnitValue(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// One value; it starts empty (FEMPTY, invalid, initialized). Current units are SI units here.
    /// </summary>
    public class StandInValue : IValvariaValue
    {
        private double _value = VALVARIAPreDefineValue.FEMPTY;

        public StandInValue()
        {
            VType = ValvariaValueType.Invalid;
            State = ValvariaValueState.Initialized;
        }

        public StandInValue(double value)
            : this()
        {
            ValueSI = value;
        }

        /// <summary>
        /// Storing a value other than FEMPTY makes it a valid input.
        /// </summary>
        public double ValueSI
        {
            get { return _value; }
            set
            {
                _value = value;
                if (value != VALVARIAPreDefineValue.FEMPTY)
                {
                    VType = ValvariaValueType.Valid;
                    State = ValvariaValueState.Input;
                }
            }
        }

        public double ValueInCurrentUnits
        {
            get { return ValueSI; }
            set { ValueSI = value; }
        }

        public string StringValue { get; set; }

        public ValvariaValueType VType { get; set; }

        public ValvariaValueState State { get; set; }

        public void SetValueInUnits(double value, IValvariaUnitValue unit)
        {
            ValueSI = value;
        }
    }
}
