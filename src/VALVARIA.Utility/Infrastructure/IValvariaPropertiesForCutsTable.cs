/*
 * Declares the value model of a cut table: a table read by row and column, together with its
 * collection of cuts and its collection of property instances. CreateAt makes a value for a given
 * cut and property instance. Each value carries its number in SI and in current units, a string
 * form, a validity and a state. A property instance has its own unit dimension and unit, and an
 * optional parameter with its own unit.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// Numbered 0 and 1 in order, since neither member has an explicit value.
    /// </summary>
    public enum ValvariaValueType
    {
        Valid,
        Invalid
    }

    /// <summary>
    /// Numbered 0 to 2 in order.
    /// </summary>
    public enum ValvariaValueState
    {
        Initialized,
        Calculated,
        Input
    }

    /// <summary>
    /// FEMPTY is a const, so its value is copied into each assembly that uses it at compile time;
    /// changing it requires rebuilding those assemblies.
    /// </summary>
    public static class VALVARIAPreDefineValue
    {
        /// <summary>
        /// The value of an empty cell.
        /// </summary>
        public const double FEMPTY = -32767.0;
    }

    /// <summary>
    /// A table of property values: one row per cut, one column per property instance.
    /// </summary>
    public interface IValvariaPropertiesForCutsTable
    {
        IValvariaCutsCollection Cuts { get; }

        IValvariaPropertiesCollection Properties { get; }

        /// <summary>
        /// Row and column are positions: per the interface summary, one row per cut and one column
        /// per property instance.
        /// </summary>
        IValvariaValue this[int row, int column] { get; }

        IValvariaValue CreateAt(IValvariaCutDescription cut, IValvariaPropertyInstance property);
    }

    public interface IValvariaCutsCollection
    {
        IEnumerable<IValvariaCutDescription> Cuts { get; }

        IValvariaCutDescription this[int index] { get; }

        IValvariaCutDescription CreateCut();

        int IndexOf(IValvariaCutDescription cut);
    }

    public interface IValvariaCutDescription
    {
        string Name { get; set; }

        IValvariaValue LowerTemperature { get; }

        IValvariaValue UpperTemperature { get; }
    }

    public interface IValvariaPropertiesCollection
    {
        IEnumerable<IValvariaPropertyInstance> PropertyInstances { get; }

        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);

        /// <summary>
        /// Returns a sequence because one property can have more than one instance in a table.
        /// </summary>
        IEnumerable<IValvariaPropertyInstance> PropertyInstancesForProperty(string propertyName);

        int IndexOf(IValvariaPropertyInstance propertyInstance);
    }

    public interface IValvariaPropertyInstance
    {
        IValvariaProperty Property { get; }

        IValvariaUnitDimension UnitDimension { get; }

        IValvariaUnitValue UnitValue { get; set; }

        IValvariaUnitValue ParameterUnitValue { get; set; }

        IValvariaValue Parameter { get; }
    }

    public interface IValvariaProperty
    {
        IValvariaUnitDimension ParameterUnits { get; }
    }

    /// <summary>
    /// One value: a cell, a temperature or a parameter.
    /// </summary>
    public interface IValvariaValue
    {
        /// <summary>
        /// ValueSI and ValueInCurrentUnits are two views of one value; SetValueInUnits sets it from
        /// a number in a named unit instead.
        /// </summary>
        double ValueSI { get; set; }

        double ValueInCurrentUnits { get; set; }

        string StringValue { get; set; }

        ValvariaValueType VType { get; set; }

        ValvariaValueState State { get; set; }

        void SetValueInUnits(double value, IValvariaUnitValue unit);
    }
}
