// Stand-in for the assay engine's assay (native ABMLdll.dll): its description, molecular
// characterization input, fluid package and data tables, kept in memory. No science: a re-cut
// copies the distillation table into the property table.
using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace VALVARIA.EngineStandIn
{
    /// <summary>
    /// Each table is held in a StandInPropertiesTable field, and both re-cut methods and CopyFrom
    /// replace that field with a new table filled by CopyFrom, so a table read earlier from a
    /// property keeps its old contents. CopyFrom shares the source's fluid package object, copies
    /// the component-property entries one by one and gives every table, named raw ones included,
    /// its own new table. It keeps this assay's name and uuid, and it adds to existing dictionary
    /// entries without clearing them. MolecularCharacterization and the mol-char InputComplete are
    /// fixed at false, and a fluid package given null components gets an empty list.
    /// </summary>
    public class StandInAssay : IValvariaAssay
    {
        private readonly StandInAssayDescription _description = new StandInAssayDescription();
        private readonly StandInMolChar _molChar = new StandInMolChar();
        private readonly Dictionary<string, object> _pureRefsysCompProps = new Dictionary<string, object>();
        private readonly Dictionary<string, IValvariaPropertiesForCutsTable> _namedRawDataCuts = new Dictionary<string, IValvariaPropertiesForCutsTable>();
        private StandInPropertiesTable _distillationData = new StandInPropertiesTable();
        private StandInPropertiesTable _componentData = new StandInPropertiesTable();
        private StandInPropertiesTable _microCuts = new StandInPropertiesTable();
        private StandInPropertiesTable _refSYSPropertyTable = new StandInPropertiesTable();

        public StandInAssay(string name)
            : this(name, Guid.NewGuid())
        {
        }

        public StandInAssay(string name, Guid id)
        {
            Name = name;
            uuid = id;
            AssayType = ValvariaAssayType.Assay;
        }

        public Guid uuid { get; private set; }

        public string Name { get; private set; }

        public ValvariaAssayType AssayType { get; set; }

        public IValvariaAssayDescription Description
        {
            get { return _description; }
        }

        public bool IsBackBlend { get; set; }

        public bool IsRefSYSSimEnv { get; set; }

        public bool IsEditInput { get; set; }

        public bool MolecularCharacterization
        {
            get { return false; }
        }

        public IValvariaMolChar MolChar
        {
            get { return _molChar; }
        }

        public IValvariaFluidPackage RefsysFluidPkg { get; set; }

        public IDictionary<string, object> PureRefsysCompProps
        {
            get { return _pureRefsysCompProps; }
        }

        public IValvariaPropertiesForCutsTable DistillationData
        {
            get { return _distillationData; }
        }

        public IValvariaPropertiesForCutsTable ComponentData
        {
            get { return _componentData; }
        }

        public IValvariaPropertiesForCutsTable MicroCuts
        {
            get { return _microCuts; }
        }

        public IValvariaPropertiesForCutsTable RefSYSPropertyTable
        {
            get { return _refSYSPropertyTable; }
        }

        public IDictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts
        {
            get { return _namedRawDataCuts; }
        }

        /// <summary>
        /// No assay of the stand-in is read from a raw CSV file.
        /// </summary>
        public bool IsFromRawCSV()
        {
            return false;
        }

        /// <summary>
        /// Adds an empty raw-data table under the name, replacing one of that name.
        /// </summary>
        public IValvariaPropertiesForCutsTable CreateRawDataTable(string name)
        {
            var table = new StandInPropertiesTable();
            _namedRawDataCuts[name] = table;
            return table;
        }

        public void ReCutRefSYSPropertyTable()
        {
            RecutOverwritePropertyTable();
        }

        /// <summary>
        /// The property table becomes a copy of the distillation table.
        /// </summary>
        public void RecutOverwritePropertyTable()
        {
            var table = new StandInPropertiesTable();
            table.CopyFrom(_distillationData);
            _refSYSPropertyTable = table;
        }

        /// <summary>
        /// Takes the other assay's type, flags, description, fluid package and tables (copied).
        /// </summary>
        public void CopyFrom(StandInAssay source)
        {
            AssayType = source.AssayType;
            IsBackBlend = source.IsBackBlend;
            IsEditInput = source.IsEditInput;
            RefsysFluidPkg = source.RefsysFluidPkg;
            _description.FromSource = source.Description.FromSource;
            _description.ProfileName = source.Description.ProfileName;
            _description.Status = source.Description.Status;
            foreach (var pair in source._pureRefsysCompProps)
            {
                _pureRefsysCompProps[pair.Key] = pair.Value;
            }
            _distillationData = Copy(source._distillationData);
            _componentData = Copy(source._componentData);
            _microCuts = Copy(source._microCuts);
            _refSYSPropertyTable = Copy(source._refSYSPropertyTable);
            foreach (var pair in source._namedRawDataCuts)
            {
                _namedRawDataCuts[pair.Key] = Copy((StandInPropertiesTable)pair.Value);
            }
        }

        private static StandInPropertiesTable Copy(StandInPropertiesTable source)
        {
            var table = new StandInPropertiesTable();
            table.CopyFrom(source);
            return table;
        }
    }

    public class StandInAssayDescription : IValvariaAssayDescription
    {
        public StandInAssayDescription()
        {
            FromSource = string.Empty;
            ProfileName = string.Empty;
            Status = ValvariaAssayStatus.NotCharacterized;
        }

        public string FromSource { get; set; }

        public string ProfileName { get; set; }

        public ValvariaAssayStatus Status { get; set; }
    }

    public class StandInMolChar : IValvariaMolChar
    {
        public bool InputComplete
        {
            get { return false; }
        }
    }

    /// <summary>
    /// A fluid package: valid when it has at least one component.
    /// </summary>
    public class StandInFluidPackage : IValvariaFluidPackage
    {
        public StandInFluidPackage(string name, List<VALVARIAComponentFormat> components)
        {
            Name = name;
            Components = components ?? new List<VALVARIAComponentFormat>();
        }

        public string Name { get; private set; }

        public List<VALVARIAComponentFormat> Components { get; private set; }

        public bool IsValid
        {
            get { return Components.Count > 0; }
        }
    }
}
