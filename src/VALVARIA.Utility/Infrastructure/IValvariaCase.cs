using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A case of the assay engine: its assays, fluid packages and unit set.
    /// </summary>
    public interface IValvariaCase
    {
        Guid uuid { get; }

        IEnumerable<IValvariaAssay> Assays { get; }

        bool IsDirty { get; }

        IValvariaUnitSet CurrentUnits { get; set; }

        string DefaultRefsysFP { get; }

        /// <summary>
        /// Returns null when the case has no assay of this name.
        /// </summary>
        IValvariaAssay FindAssay(string name);

        /// <summary>
        /// Adds a new empty assay under the given name.
        /// </summary>
        IValvariaAssay CreateAssay(string name);

        /// <summary>
        /// Copies the assay into this case under the new name; position -1 appends it.
        /// </summary>
        object CopyAssay(IValvariaAssay sourceAssay, string newName, int position);

        /// <summary>
        /// Returns null when the case has no fluid package of this name.
        /// </summary>
        IValvariaFluidPackage FindFluidPackage(string name);

        /// <summary>
        /// Adds a fluid package made of the given components, or replaces the one of that name.
        /// The first package of a case becomes its default.
        /// </summary>
        IValvariaFluidPackage CreateFluidPackage(string name, List<VALVARIAComponentFormat> components);
    }

    public interface IValvariaCaseManager
    {
        List<IValvariaCase> CaseList { get; set; }

        IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// The engine's run mode code: 1 stand-alone, 2 Aspen Plus, 3 RefSYS, 0 any other.
        /// </summary>
        void SetVALVARIARunMode(int runMode);

        IValvariaCase NewCase();

        /// <summary>
        /// Returns null when the file cannot be read as a case.
        /// </summary>
        IValvariaCase OpenCase(string fileName);

        /// <summary>
        /// An empty or null file version saves in the current format.
        /// </summary>
        void SaveCaseAs(IValvariaCase valvariaCase, string fileName, string fileVersion = null);

        void CloseCase(IValvariaCase valvariaCase);
    }

    public interface IValvariaFluidPackage
    {
        bool IsValid { get; }
    }

    /// <summary>
    /// One component of a fluid package to be built: a pure component, or a hypothetical one made
    /// from a cut. Temperatures are in Kelvin.
    /// </summary>
    public class VALVARIAComponentFormat
    {
        public string Name { get; set; }

        public bool IsHypo { get; set; }

        public double MolecularWeight { get; set; }

        public double BoilingPoint { get; set; }

        public double Density { get; set; }

        public double LowTemperature { get; set; }

        public double HighTemperature { get; set; }
    }
}
