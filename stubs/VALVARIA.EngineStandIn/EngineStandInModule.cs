// Stand-in for the native assay engine (ABMLdll.dll) and the product's sibling modules: registers
// plain in-memory implementations under the interfaces and names the shell component resolves.
// It registers neither the options, the document nor the host's services, and does not answer
// the licence check (VALVARIACheckLicenseEvent): licensed commands stay refused.
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.VM.CM;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Modularity;
using Unity;
using Unity.Lifetime;

namespace VALVARIA.EngineStandIn
{
    [Module(ModuleName = "VALVARIA.EngineStandIn")]
    public class EngineStandInModule : IModule
    {
        /// <summary>
        /// The view model kinds that are plain nodes (no children of their own).
        /// </summary>
        private static readonly string[] PlainViewModels =
        {
            "VALVARIAAssayViewModel",
            "VALVARIABlendAssayViewModel",
            "HysysBackBlendingAssayViewModel",
            "VALVARIAAssayLibrarySummaryViewModel",
            "VALVARIAPimsTableViewModel",
            "ValvariaCharacterizationViewModel",
            "VALVARIAComponentManagerViewModel",
            "VALVARIAPropertyManagerViewModel",
            "VALVARIADownloadAssayViewModel"
        };

        private static readonly string[] AddIns =
        {
            "VALVARIATestAddIn",
            "VALVARIALibraryManageAddIn",
            "VALVARIAPimsIntegrator",
            "VALVARIALibraryMigrationAddIn"
        };

        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;
        private readonly List<string> _commandsRun = new List<string>();

        public EngineStandInModule(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// The names of the sibling modules' commands asked for through VALVARIARunCommandEvent
        /// (report, assay watcher, options, ...), in order.
        /// </summary>
        public IList<string> CommandsRun
        {
            get { return _commandsRun; }
        }

        public void Initialize()
        {
            _container.RegisterType<IValvariaUnitTable, StandInUnitTable>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaCaseManager, StandInCaseManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaComponentList, StandInComponentList>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaAssayLibraryManager, StandInAssayLibraryManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaCalculateAssay, StandInCalculateAssay>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaCharaterization, StandInCharacterization>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaAssaySummary, StandInAssaySummary>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaImportExternalAssay, StandInExternalAssayImporter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaGetAssaysFromExcel, StandInExcelReader>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaBuildAssaysFromDataSet, StandInDataSetBuilder>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaGetAssayFromCRUFile, StandInCruReader>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaPlotManager, StandInPlotManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IValvariaPimsEntrance, StandInPimsEntrance>("VALVARIAPimsEntrance", new ContainerControlledLifetimeManager());

            // View models: each Resolve gives a new one.
            _container.RegisterFactory<IValvariaViewModel>("VALVARIACaseViewModel", c => new StandInCaseViewModel(c));
            _container.RegisterFactory<IValvariaViewModel>("VALVARIAAssaysViewModel", c => new StandInAssaysViewModel(c));
            _container.RegisterFactory<IValvariaViewModel>("VALVARIALibraryViewModel", c => new StandInLibraryViewModel(c));
            foreach (string kind in PlainViewModels)
            {
                _container.RegisterFactory<IValvariaViewModel>(kind, c => new StandInViewModel(kind));
            }

            // Add-ins: one instance per name.
            foreach (string name in AddIns)
            {
                _container.RegisterInstance<IValvariaPlugIn>(name, new StandInAddIn(name));
            }

            // The module itself, so a host can read which commands it was asked to run.
            _container.RegisterInstance(this);
            _eventAggregator.GetEvent<VALVARIARunCommandEvent>().Subscribe(OnRunCommand);
        }

        private void OnRunCommand(VALVARIARunCommandEventArgs args)
        {
            if (args != null && !string.IsNullOrEmpty(args.CommandName))
            {
                _commandsRun.Add(args.CommandName);
            }
        }
    }
}
