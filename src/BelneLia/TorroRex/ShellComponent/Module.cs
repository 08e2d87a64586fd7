/*
 * Registers this module under a fixed name so the composite module loader can find it. The
 * container and two shell services are injected through the constructor. Initialize then maps
 * shell interfaces to concrete types in the Unity container. Most registrations are
 * container-controlled singletons, so every resolve of those interfaces shares one instance. The
 * navigator tree node mapping has no lifetime manager and follows Unity's default of a new
 * instance per resolve.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using enUtility = BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI;
using Unity;
using Unity.Lifetime;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.ShellComponent
{
    /// <summary>
    /// The loader identifies this module by the ModuleName string, so renaming it breaks any
    /// catalog entry that refers to it.
    /// </summary>
    [Module(ModuleName = "VALVARIA.ShellComponent")]
    public class Module : IModule
    {
        private IUnityContainer _container;
        private IScreenFactoryCatalog _screenFactoryCatalog;
        private ICommonShellViewRegistry _viewRegistry;

        public Module(IUnityContainer container, IScreenFactoryCatalog screenFactoryCatalog, ICommonShellViewRegistry viewRegistry)
        {
            this._container = container;
            this._screenFactoryCatalog = screenFactoryCatalog;
            this._viewRegistry = viewRegistry;
        }

        /// <summary>
        /// Initialize the module and register our services
        /// </summary>
        public void Initialize()
        {
            // Register our VALVARIADocument class for the IValvariaDocument interface
            this._container.RegisterType<IValvariaDocument, VALVARIADocument>(new ContainerControlledLifetimeManager());

            // With no lifetime manager, each Resolve creates a fresh VALVARIANavigatorTreeNode.
            this._container.RegisterType<IValvariaNavigatorTreeNode, enUtility.VALVARIANavigatorTreeNode>();
            // ContainerControlledLifetimeManager creates one instance on first resolve and keeps
            // it for the container's lifetime.
            this._container.RegisterType<IValvariaOptions, VALVARIAOptions>(new ContainerControlledLifetimeManager());
            this._container.RegisterType<IValvariaComponentManager, VALVARIAComponentManager>(new ContainerControlledLifetimeManager());
            this._container.RegisterType<IValvariaPropertyManager, VALVARIAPropertyManager>(new ContainerControlledLifetimeManager());

            // The implementation is named with its full namespace, from
            // BelneLia.TorroRex.UI.Infrastructure.
            this._container.RegisterType<IValvariaExternalAssayDownloadManager, BelneLia.TorroRex.UI.Infrastructure.VALVARIAExternalAssayDownloadManager>(new ContainerControlledLifetimeManager());
        }
    }
}
