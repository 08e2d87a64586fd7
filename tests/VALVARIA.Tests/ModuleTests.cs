/*
 * Builds the host and checks how the module registered its services: options and the component,
 * property and download managers each resolve to one shared instance, while the navigator tree
 * node is new on every resolve.
 */
using BelneLia.TorroRex.ShellComponent;
using BelneLia.TorroRex.UI.Infrastructure;
using Unity;
using Xunit;

namespace VALVARIA.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void InitializeRegistersTheModuleServicesInTheHostContainer()
        {
            IUnityContainer container = TestHost.Create();

            // The document needs WPF to be built, so only its registration is checked here.
            Assert.True(container.IsRegistered<IValvariaDocument>());
            Assert.IsType<VALVARIAOptions>(container.Resolve<IValvariaOptions>());
            // Resolving twice and comparing references tells a single registered instance apart
            // from a per-resolve registration.
            Assert.Same(container.Resolve<IValvariaOptions>(), container.Resolve<IValvariaOptions>());
            Assert.Same(container.Resolve<IValvariaComponentManager>(), container.Resolve<IValvariaComponentManager>());
            Assert.Same(container.Resolve<IValvariaPropertyManager>(), container.Resolve<IValvariaPropertyManager>());
            Assert.Same(container.Resolve<IValvariaExternalAssayDownloadManager>(), container.Resolve<IValvariaExternalAssayDownloadManager>());
            Assert.NotSame(container.Resolve<IValvariaNavigatorTreeNode>(), container.Resolve<IValvariaNavigatorTreeNode>());
        }
    }
}
