/*
 * Declares the kinds and characterization states of an assay, and the interfaces through which the
 * module reaches an engine assay. These cover its identity, its description and status, its flags,
 * its fluid package and its property tables, each table being an IValvariaPropertiesForCutsTable.
 * Raw data tables are kept by name in namedRawDataCuts alongside CreateRawDataTable.
 */
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// With no explicit values the members are numbered 0 to 3 in order, so inserting one shifts
    /// the numbers of those after it.
    /// </summary>
    public enum ValvariaAssayType
    {
        Assay,
        Blend,
        CPAssay,
        Imported
    }

    /// <summary>
    /// Numbered 0 to 4 in order, since no member has an explicit value.
    /// </summary>
    public enum ValvariaAssayStatus
    {
        NotCharacterized,
        Characterized,
        BulkCharacterized,
        ReconciledCut,
        OutOfMemory
    }

    /// <summary>
    /// An assay of the engine with its data tables.
    /// </summary>
    public interface IValvariaAssay
    {
        Guid uuid { get; }

        string Name { get; }

        ValvariaAssayType AssayType { get; }

        IValvariaAssayDescription Description { get; }

        bool IsBackBlend { get; set; }

        bool IsRefSYSSimEnv { get; set; }

        bool IsEditInput { get; set; }

        bool MolecularCharacterization { get; }

        IValvariaMolChar MolChar { get; }

        IValvariaFluidPackage RefsysFluidPkg { get; set; }

        IDictionary<string, object> PureRefsysCompProps { get; }

        IValvariaPropertiesForCutsTable DistillationData { get; }

        IValvariaPropertiesForCutsTable ComponentData { get; }

        IValvariaPropertiesForCutsTable MicroCuts { get; }

        IValvariaPropertiesForCutsTable RefSYSPropertyTable { get; }

        /// <summary>
        /// Keyed by table name.
        /// </summary>
        IDictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts { get; }

        bool IsFromRawCSV();

        IValvariaPropertiesForCutsTable CreateRawDataTable(string name);

        void ReCutRefSYSPropertyTable();

        void RecutOverwritePropertyTable();
    }

    public interface IValvariaAssayDescription
    {
        string FromSource { get; set; }

        string ProfileName { get; set; }

        ValvariaAssayStatus Status { get; }
    }

    public interface IValvariaMolChar
    {
        bool InputComplete { get; }
    }
}
