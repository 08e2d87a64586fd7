using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.VM.CM;
using Unity;

namespace BelneLia.TorroRex.Utility
{
    public static class VALVARIAUtility
    {
        /// <summary>
        /// Newest write time of the PIMS model folder's files as last seen for each case.
        /// </summary>
        private static readonly Dictionary<Guid, DateTime> _checkedFileTimes = new Dictionary<Guid, DateTime>();

        /// <summary>
        /// The navigator path of an assay's node: the view model's DataId, or the assay's uuid
        /// when the assay has no view model.
        /// </summary>
        public static string GetAutoNavigatorToArgsPathOfAssayVM(IValvariaAssay assay, IValvariaViewModel assayViewModel)
        {
            return assayViewModel != null ? assayViewModel.DataId.ToString() : assay.uuid.ToString();
        }

        /// <summary>
        /// True when the file exists and another program holds it open.
        /// </summary>
        public static bool CheckFileAlreadyInUsing(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }
            try
            {
                using (new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// False when a file of the PIMS model folder was written after this case last passed the
        /// check, so the case may no longer match its model. The first check of a case, and a case
        /// without a model folder, pass. With update set, the times now seen are recorded, so the
        /// same change is reported once.
        /// </summary>
        public static bool CheckFileTime(IValvariaCase valvariaCase, IValvariaOptions options, bool update)
        {
            if (valvariaCase == null || options == null || string.IsNullOrEmpty(options.PimsModelPath) || !Directory.Exists(options.PimsModelPath))
            {
                return true;
            }
            DateTime newest = Directory.EnumerateFiles(options.PimsModelPath)
                .Select(f => File.GetLastWriteTimeUtc(f))
                .DefaultIfEmpty(DateTime.MinValue)
                .Max();
            lock (_checkedFileTimes)
            {
                DateTime seen;
                bool consistent = !_checkedFileTimes.TryGetValue(valvariaCase.uuid, out seen) || newest <= seen;
                if (update)
                {
                    _checkedFileTimes[valvariaCase.uuid] = newest;
                }
                return consistent;
            }
        }

        /// <summary>
        /// Hands every assay to the characterization service to re-cut its property table, several
        /// at a time. With checkFluidPackage set, an assay without a valid fluid package is
        /// skipped, since its table is cut against that package.
        /// </summary>
        public static void CalculatePropertyTableInParallel(List<IValvariaAssay> assays, IValvariaCharaterization wrapper, IValvariaDocument doc, IValvariaCaseManager caseManager, VALVARIARunMode runMode, bool checkFluidPackage)
        {
            Parallel.ForEach(assays, assay =>
            {
                if (checkFluidPackage && !IsWithValidFp(null, assay))
                {
                    return;
                }
                wrapper.RecutPropertyTable(assay);
            });
        }

        /// <summary>
        /// The cut yields are complete when the assay has distillation cuts and each cut has both
        /// its temperatures.
        /// </summary>
        public static bool IsCutYieldCompleted(IUnityContainer container, IValvariaAssay assay)
        {
            if (assay == null || assay.DistillationData == null)
            {
                return false;
            }
            List<IValvariaCutDescription> cuts = assay.DistillationData.Cuts.Cuts.ToList();
            return cuts.Count > 0 && cuts.All(c =>
                c.LowerTemperature.ValueSI != VALVARIAPreDefineValue.FEMPTY && c.UpperTemperature.ValueSI != VALVARIAPreDefineValue.FEMPTY);
        }

        public static bool IsWithValidFp(IUnityContainer container, IValvariaAssay assay)
        {
            return assay != null && assay.RefsysFluidPkg != null && assay.RefsysFluidPkg.IsValid;
        }
    }
}
