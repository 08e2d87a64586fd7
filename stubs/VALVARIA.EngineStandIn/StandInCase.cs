// Stand-in for the assay engine's case (native ABMLdll.dll): its assays, fluid packages and
// unit set, kept in memory. Assay names are unique within a case.
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace VALVARIA.EngineStandIn
{
    public class StandInCase : IValvariaCase
    {
        private readonly List<StandInAssay> _assays = new List<StandInAssay>();
        private readonly List<StandInFluidPackage> _fluidPackages = new List<StandInFluidPackage>();
        private IValvariaUnitSet _currentUnits;

        public StandInCase()
            : this(Guid.NewGuid())
        {
        }

        public StandInCase(Guid id)
        {
            uuid = id;
            DefaultRefsysFP = string.Empty;
        }

        public Guid uuid { get; private set; }

        public IEnumerable<IValvariaAssay> Assays
        {
            get { return _assays; }
        }

        public IEnumerable<StandInFluidPackage> FluidPackages
        {
            get { return _fluidPackages; }
        }

        /// <summary>
        /// Set by every change made through the case; cleared by saving.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Setting the unit set the case already has is no change.
        /// </summary>
        public IValvariaUnitSet CurrentUnits
        {
            get { return _currentUnits; }
            set
            {
                if (value != _currentUnits)
                {
                    _currentUnits = value;
                    IsDirty = true;
                }
            }
        }

        public string DefaultRefsysFP { get; set; }

        public IValvariaAssay FindAssay(string name)
        {
            return _assays.FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// A new case assay (CPAssay). Returns null when the name is empty or taken.
        /// </summary>
        public IValvariaAssay CreateAssay(string name)
        {
            if (!IsFreeName(name))
            {
                return null;
            }
            var assay = new StandInAssay(name) { AssayType = ValvariaAssayType.CPAssay };
            AddAssay(assay, -1);
            return assay;
        }

        /// <summary>
        /// Returns null when the name is empty or taken, or the source is not an assay of the
        /// stand-in engine.
        /// </summary>
        public object CopyAssay(IValvariaAssay sourceAssay, string newName, int position)
        {
            var source = sourceAssay as StandInAssay;
            if (source == null || !IsFreeName(newName))
            {
                return null;
            }
            var assay = new StandInAssay(newName);
            assay.CopyFrom(source);
            AddAssay(assay, position);
            return assay;
        }

        /// <summary>
        /// Adds an assay made elsewhere (read from a file); position -1 appends it.
        /// </summary>
        public void AddAssay(StandInAssay assay, int position)
        {
            if (position < 0 || position > _assays.Count)
            {
                position = _assays.Count;
            }
            _assays.Insert(position, assay);
            IsDirty = true;
        }

        public IValvariaFluidPackage FindFluidPackage(string name)
        {
            return _fluidPackages.FirstOrDefault(p => p.Name == name);
        }

        public IValvariaFluidPackage CreateFluidPackage(string name, List<VALVARIAComponentFormat> components)
        {
            var package = new StandInFluidPackage(name, components);
            int index = _fluidPackages.FindIndex(p => p.Name == name);
            if (index >= 0)
            {
                _fluidPackages[index] = package;
            }
            else
            {
                _fluidPackages.Add(package);
            }
            if (string.IsNullOrEmpty(DefaultRefsysFP))
            {
                DefaultRefsysFP = name;
            }
            IsDirty = true;
            return package;
        }

        private bool IsFreeName(string name)
        {
            return !string.IsNullOrEmpty(name) && FindAssay(name) == null;
        }
    }
}
