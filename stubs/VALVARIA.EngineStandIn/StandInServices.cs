// Stand-in for the engine's characterization service and for the sibling modules' assay summary,
// plot manager and PIMS entrance: plain in-memory versions with no science.
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.VM.CM;

namespace VALVARIA.EngineStandIn
{
    /// <summary>
    /// Re-cutting copies the assay's distillation cuts into its property table.
    /// </summary>
    public class StandInCharacterization : IValvariaCharaterization
    {
        public void RecutPropertyTable(IValvariaAssay assay)
        {
            assay.ReCutRefSYSPropertyTable();
        }
    }

    public class StandInAssaySummary : IValvariaAssaySummary
    {
        /// <summary>
        /// The assays of the view model's children that are selected; none selected (or no view
        /// model) gives an empty list.
        /// </summary>
        public List<IValvariaAssay> GetAllSelectedAssays(IValvariaViewModel viewModel)
        {
            if (viewModel == null)
            {
                return new List<IValvariaAssay>();
            }
            return viewModel.Children.OfType<StandInViewModel>()
                .Where(vm => vm.IsSelected)
                .Select(vm => vm.GetDataObject() as IValvariaAssay)
                .Where(a => a != null)
                .ToList();
        }
    }

    /// <summary>
    /// Keeps the plot keys asked for, each once, in the order first asked.
    /// </summary>
    public class StandInPlotManager : IValvariaPlotManager
    {
        private readonly List<string> _plotKeys = new List<string>();

        public IList<string> PlotKeys
        {
            get { return _plotKeys; }
        }

        public void CreateOrActivePlotScreen(string plotKey, List<object> attachedData)
        {
            if (!_plotKeys.Contains(plotKey))
            {
                _plotKeys.Add(plotKey);
            }
        }
    }

    public class StandInPimsEntrance : IValvariaPimsEntrance
    {
        public bool IsInitialized { get; private set; }

        public void Intialize()
        {
            IsInitialized = true;
        }
    }
}
