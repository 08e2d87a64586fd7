// Stand-in for the assay engine's assay libraries (native ABMLdll.dll): two built-in libraries
// ("Assay Library 2012" and "Assay Library 2013") of a few assays with distillation cuts each, and
// the user libraries opened from files.
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace VALVARIA.EngineStandIn
{
    public class StandInAssayLibraryManager : IValvariaAssayLibraryManager
    {
        private readonly List<StandInAssayLibrary> _builtInLibraries = new List<StandInAssayLibrary>
        {
            new StandInAssayLibrary("Assay Library 2012", null, null, "Arabian Light", "Brent", "Forties"),
            new StandInAssayLibrary("Assay Library 2013", null, null, "Arabian Heavy", "Ekofisk", "Maya", "West Texas Intermediate")
        };

        private readonly List<object> _userLibraries = new List<object>();

        /// <summary>
        /// The user libraries, each a StandInAssayLibrary.
        /// </summary>
        public ICollection<object> UserLibraries
        {
            get { return _userLibraries; }
        }

        public IValvariaAssayLibrary FindLibrary(string libraryName)
        {
            return _builtInLibraries.Concat(_userLibraries.OfType<StandInAssayLibrary>()).FirstOrDefault(l => l.Name == libraryName);
        }

        public StandInAssayLibrary AddUserLibrary(string libraryName, string filePath, string fileName, params string[] assayNames)
        {
            var library = new StandInAssayLibrary(libraryName, filePath, fileName, assayNames);
            _userLibraries.Add(library);
            return library;
        }

        public void RemoveUserLibrary(string filePath, string fileName)
        {
            _userLibraries.RemoveAll(l => l is StandInAssayLibrary && ((StandInAssayLibrary)l).FilePath == filePath && ((StandInAssayLibrary)l).FileName == fileName);
        }
    }

    /// <summary>
    /// A library's assays all have the same few distillation cuts (temperatures in C).
    /// </summary>
    public class StandInAssayLibrary : IValvariaAssayLibrary
    {
        private readonly List<string> _assayNames;

        public StandInAssayLibrary(string name, string filePath, string fileName, params string[] assayNames)
        {
            Name = name;
            FilePath = filePath;
            FileName = fileName;
            _assayNames = assayNames.ToList();
        }

        public string Name { get; private set; }

        public string FilePath { get; private set; }

        public string FileName { get; private set; }

        public bool IsOpenForCopy { get; private set; }

        public IEnumerable<string> AssayNames
        {
            get { return _assayNames; }
        }

        public void OpenForCopy()
        {
            IsOpenForCopy = true;
        }

        public void CloseOutLibrary()
        {
            IsOpenForCopy = false;
        }

        /// <summary>
        /// Creates the assay in the target case under the new name, as a library Assay, whether
        /// or not the library was opened for copying. Null for an unknown assay, no case or a taken name.
        /// </summary>
        public IValvariaAssay CopyToCase(string assayName, IValvariaCase targetCase, string newName)
        {
            if (!_assayNames.Contains(assayName) || targetCase == null)
            {
                return null;
            }
            var assay = targetCase.CreateAssay(newName) as StandInAssay;
            if (assay == null)
            {
                return null;
            }
            assay.AssayType = ValvariaAssayType.Assay;
            assay.Description.FromSource = Name;
            AddCut(assay, "Light ends", -50.0, 36.0);
            AddCut(assay, "Naphtha", 36.0, 180.0);
            AddCut(assay, "Kerosene", 180.0, 240.0);
            AddCut(assay, "Gas oil", 240.0, 370.0);
            AddCut(assay, "Residue", 370.0, 800.0);
            return assay;
        }

        private static void AddCut(IValvariaAssay assay, string name, double lower, double upper)
        {
            IValvariaCutDescription cut = assay.DistillationData.Cuts.CreateCut();
            cut.Name = name;
            cut.LowerTemperature.ValueSI = lower;
            cut.UpperTemperature.ValueSI = upper;
        }
    }

    /// <summary>
    /// No real blending: the target becomes a characterized Blend assay holding the union (by
    /// name) of the sources' distillation cuts.
    /// </summary>
    public class StandInCalculateAssay : IValvariaCalculateAssay
    {
        public void Blend_Calculation(List<IValvariaAssay> assays, List<double> portions, bool portionsAreVolume, string basisName, IValvariaAssay target)
        {
            var blend = target as StandInAssay;
            if (blend != null)
            {
                blend.AssayType = ValvariaAssayType.Blend;
                ((StandInAssayDescription)blend.Description).Status = ValvariaAssayStatus.Characterized;
            }
            IValvariaCutsCollection targetCuts = target.DistillationData.Cuts;
            foreach (IValvariaAssay source in assays)
            {
                foreach (IValvariaCutDescription cut in source.DistillationData.Cuts.Cuts)
                {
                    if (!targetCuts.Cuts.Any(c => c.Name == cut.Name))
                    {
                        IValvariaCutDescription copy = targetCuts.CreateCut();
                        copy.Name = cut.Name;
                        copy.LowerTemperature.ValueSI = cut.LowerTemperature.ValueSI;
                        copy.UpperTemperature.ValueSI = cut.UpperTemperature.ValueSI;
                    }
                }
            }
        }
    }
}
