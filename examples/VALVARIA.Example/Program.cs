/*
 * Builds a Unity container that plays the host shell, then runs the host actions named by the
 * command-line arguments. CreateHost registers the shared event aggregator, the shell application,
 * the screen factory catalog, the view registry and a module catalog of two modules, then loads
 * both modules through the module manager, engine module first. Main subscribes ShowScreen to
 * ShowScreenEvent before any action runs, so every screen an action asks for is printed. Arguments
 * run in order, and the first unknown one ends the run with exit code 1.
 */
using System;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using BelneLia.Visualisation.CommonShell.Infrastructure.Wpf;
using BelneLia.Visualisation.CommonShell.Wpf;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Modularity;
using Unity;
using Unity.Lifetime;
using VALVARIA.EngineStandIn;

namespace VALVARIA.Example
{
    /// <summary>
    /// Does what the host shell does for the module: a container with the event aggregator, the
    /// module catalog and manager and the shell's services; loads the engine stand-in and the
    /// shell component through the module manager; prints each screen that ShowScreenEvent asks
    /// for. Its arguments name the host actions to run.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            IUnityContainer container = CreateHost();
            // Subscribing before the loop means screen requests published while an action runs
            // reach ShowScreen; a later subscription would miss them.
            container.Resolve<IEventAggregator>().GetEvent<ShowScreenEvent>().Subscribe(ShowScreen);

            // With no arguments nothing opens and Main returns 0.
            foreach (string action in args)
            {
                if (!RunHostAction(container, action))
                {
                    Console.Error.WriteLine("Unknown action " + action + "; the actions are component-manager, property-manager and assay-download.");
                    // Actions before the unknown one have already run; the ones after it are
                    // skipped.
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Opens the screen the action names; false for an unknown action.
        /// </summary>
        public static bool RunHostAction(IUnityContainer container, string action)
        {
            // Matching is exact and case-sensitive. Each case resolves its interface from the
            // container, which must have been registered by a loaded module, or Unity throws on
            // Resolve.
            switch (action)
            {
                case "component-manager":
                    container.Resolve<IValvariaComponentManager>().GenerateComponentManager();
                    return true;
                case "property-manager":
                    container.Resolve<IValvariaPropertyManager>().GeneratePropertyManager();
                    return true;
                case "assay-download":
                    container.Resolve<IValvariaExternalAssayDownloadManager>().GenerateAssayDownloadData();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The host's container with both modules loaded.
        /// </summary>
        public static IUnityContainer CreateHost()
        {
            IUnityContainer container = new UnityContainer();
            // A single aggregator instance, so the modules and Main's subscription publish and
            // receive on the same events.
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            CommonShellApplication application = new CommonShellApplication();
            // The same application object goes under its class and under IShellApplication, so
            // both resolve to one instance.
            container.RegisterInstance(application);
            container.RegisterInstance<IShellApplication>(application);
            // ContainerControlledLifetimeManager makes each of these a single instance for the
            // container's lifetime.
            container.RegisterType<IScreenFactoryCatalog, ScreenFactoryCatalog>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICommonShellViewRegistry, CommonShellViewRegistry>(new ContainerControlledLifetimeManager());

            ModuleCatalog catalog = new ModuleCatalog();
            // The names given here are the ones LoadModule uses below; each module type is given
            // by its assembly-qualified name.
            catalog.AddModule(new ModuleInfo("VALVARIA.EngineStandIn", typeof(EngineStandInModule).AssemblyQualifiedName));
            catalog.AddModule(new ModuleInfo("VALVARIA.ShellComponent", typeof(BelneLia.TorroRex.ShellComponent.Module).AssemblyQualifiedName));
            container.RegisterInstance<IModuleCatalog>(catalog);
            // The catalog is registered above, so the module manager can receive it when it is
            // resolved.
            container.RegisterType<IModuleManager, ModuleManager>(new ContainerControlledLifetimeManager());

            IModuleManager moduleManager = container.Resolve<IModuleManager>();
            // The engine module is loaded before the shell component.
            moduleManager.LoadModule("VALVARIA.EngineStandIn");
            moduleManager.LoadModule("VALVARIA.ShellComponent");
            return container;
        }

        private static void ShowScreen(ShowScreenEventArgs e)
        {
            // The screen subject must have a public ViewModel property holding an
            // IValvariaViewModel; otherwise GetProperty returns null or the cast fails, and the
            // call throws.
            object viewModel = e.ScreenSubject.GetType().GetProperty("ViewModel").GetValue(e.ScreenSubject);
            Console.WriteLine("Show screen {0} in pane {1} (new tab: {2}, reuse: {3}), view model {4}",
                e.ScreenFactoryKey, e.Options.PaneName, e.Options.CreateNewTab, e.Options.ReuseExisting, ((IValvariaViewModel)viewModel).Type);
        }
    }
}
